/*
 * Mirrors Bond3_Sense_Dimer for the other side. It accepts a level-2 dimer one gamma level lower,
 * records it as the bond-4 neighbour and clears that record if the neighbour drops below level 2.
 * Levels wrap, so level 1's neighbour is level 13.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bond4_Sense_Dimer : MonoBehaviour
{
    public GameObject stateManager_Obj;

    public States_Manager_Dimer state_Manager;

    void Awake()
    {
        state_Manager = stateManager_Obj.GetComponent<States_Manager_Dimer>();
    }

    void OnTriggerStay(Collider other)
    {
        if (other.tag == "Dimer")
        {
            if (other.gameObject.GetComponent<States_Manager_Dimer>().level2Dimer_State == true)
            {
                string other_gamma_level = other.gameObject.GetComponent<States_Manager_Dimer>().gamma_Level;
                string own_gamma_level = state_Manager.gamma_Level;

                if (!string.IsNullOrEmpty(other_gamma_level) && !string.IsNullOrEmpty(own_gamma_level))
                {
                    other_gamma_level = other_gamma_level.Remove(0, 1);
                    // Own x1 with other x13 gives 1 and 13 and passes through the wrap case.
                    own_gamma_level = own_gamma_level.Remove(0, 1);

                    int ownBeta_Level = int.Parse(own_gamma_level);
                    int otherBeta_Level = int.Parse(other_gamma_level);

                    if (otherBeta_Level == (ownBeta_Level - 1) || (ownBeta_Level == 1 && otherBeta_Level == 13))
                    {
                        state_Manager.bond4Dimer_Dimer_Sense = true;
                        state_Manager.bond4Dimer_Obj = other.gameObject;
                    }
                }

            }
            else if (other.gameObject.GetComponent<States_Manager_Dimer>().level2Dimer_State == false)
            {
                // Only clears the slot when the demoted dimer is the recorded one, so an unrelated
                // dimer passing through leaves the record alone.
                if (state_Manager.bond4Dimer_Obj == other.gameObject)
                {
                    state_Manager.bond4Dimer_Dimer_Sense = false;
                    state_Manager.bond4Dimer_Obj = state_Manager.dummyGO_Obj;
                }
            }
        }
    }
}
