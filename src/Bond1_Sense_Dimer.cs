/*
 * Watches the bottom bond site while bond 1 is free and reserves a partner: a free gamma site or
 * the top site of a level-2 dimer. The partner, its gamma level and for dimers its vertical level
 * go to the state manager, and the sense flag set here makes the behavior tree call BondWithGamma
 * or BondWithL2Dimer.
 */
using UnityEngine;
using System;

public class Bond1_Sense_Dimer : MonoBehaviour
{
    public GameObject stateManager_Obj;

    private States_Manager_Dimer state_Manager;

    void Awake()
    {
        state_Manager = stateManager_Obj.GetComponent<States_Manager_Dimer>();
    }

    void OnTriggerStay(Collider other)
    {
        // DETECT AND BOND WITH GAMMA

        if (state_Manager.bond1Dimer_Status == false)
        {
            // Gamma Bond-1
            if (other.tag.Contains("Gamma-Bond1"))
            {
                if (other.gameObject.GetComponent<Bond1_State_Manager_Gamma>().Bond1f == false)
                {
                    // Marking the site taken at once keeps other dimers touching the same site in
                    // later callbacks from claiming it too.
                    other.gameObject.GetComponent<Bond1_State_Manager_Gamma>().Bond1f = true;
                    state_Manager.bond1Dimer_Gamma_Sense = true;
                    state_Manager.bond1Gamma_Status = true;

                    state_Manager.gammaBond_Obj = other.gameObject;

                    string[] tagVector = other.tag.Split('-');

                    // A tag such as Gamma-Bond1-x5 yields x5; Bond3_Sense_Dimer and
                    // Bond4_Sense_Dimer later compare it with the neighbours' values.
                    state_Manager.gamma_Level = tagVector[2];
                }
            
            }
            else if (other.tag == "Dimer-Bond2")
            {
                // Configuring incoming BOND-2 to be BOND-1
                Bond2_State_Manager_Dimer bond2_stateManager = other.gameObject.GetComponent<Bond2_State_Manager_Dimer>();

                if (bond2_stateManager.state_Manager.level2Dimer_State == true
                    && state_Manager.level1Dimer_State == true
                    && bond2_stateManager.state_Manager.bond2Dimer_Status == false &&
                    bond2_stateManager.state_Manager.vertical_Level < state_Manager.max_Level)
                {
                    // Reserves the lower dimer's top site so no second dimer can claim it.
                    bond2_stateManager.state_Manager.bond2Dimer_Status = true;
                    state_Manager.bond1Dimer_Dimer_Sense = true;
                    // Actions_Manager_Dimer later reads both a States_Manager_Dimer and a
                    // Rigidbody from this object.
                    state_Manager.bond1Dimer_Obj = bond2_stateManager.stateManager_Obj;
                    state_Manager.gamma_Level = bond2_stateManager.state_Manager.gamma_Level;
                    state_Manager.detectedVertical_Level = bond2_stateManager.state_Manager.vertical_Level;
                }

            }
        }
    }
}
