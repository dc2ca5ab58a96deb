/*
 * When this dimer's body trigger meets a GTP marked active, its state manager records the contact
 * and the GTP object, which ActivateDimerFromGTP later destroys.
 */
using UnityEngine;

public class Body_Sense_Dimer : MonoBehaviour
{
    public GameObject state_manager_Obj;

    private States_Manager_Dimer state_Manager;

    void Awake()
    {
        state_Manager = state_manager_Obj.GetComponent<States_Manager_Dimer>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "GTP" && other.gameObject.GetComponent<State_Manager_GTP>().GTP_State == true)
        {
            state_Manager.bondBDimer_GTP_Sense = true;
            state_Manager.bondBodyGTP_Obj = other.gameObject;
        }
    }
}
