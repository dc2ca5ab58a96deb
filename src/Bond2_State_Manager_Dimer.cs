/*
 * Lets Bond1_Sense_Dimer reach the owning dimer's state manager and its object through this bond-2
 * collider.
 */
using UnityEngine;

public class Bond2_State_Manager_Dimer : MonoBehaviour
{
    public GameObject stateManager_Obj;
    public GameObject dimerBody_Obj;

    public States_Manager_Dimer state_Manager;

    void Awake()
    {
        state_Manager = stateManager_Obj.GetComponent<States_Manager_Dimer>();
    }
}
