/*
 * Holds the owning dimer's state-manager object and body for colliders that other dimers' sensors
 * touch.
 */
using UnityEngine;

public class Bond1_State_Manager_Dimer : MonoBehaviour
{
    public GameObject stateManager_Obj;
    public GameObject dimerBody_Obj;
    
    public States_Manager_Dimer state_Manager; 

    void Awake()
    {
        state_Manager = stateManager_Obj.GetComponent<States_Manager_Dimer>();
    }
}
