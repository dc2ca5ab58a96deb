/*
 * While another level-2 dimer stays in this trigger, checks whether it sits one gamma level higher
 * and, if so, records it as the bond-3 neighbour for BondWithAdjDimer3. If a recorded neighbour
 * drops below level 2, the record is cleared. Levels wrap, so level 13's neighbour is level 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bond3_Sense_Dimer : MonoBehaviour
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
                    // The level string must be one character followed by an integer: x12 becomes
                    // 12. Own x13 with other x1 passes through the wrap case.
                    other_gamma_level = other_gamma_level.Remove(0, 1);
                    own_gamma_level = state_Manager.gamma_Level.Remove(0, 1);

                    int ownBeta_Level = int.Parse(own_gamma_level);
                    int otherBeta_Level = int.Parse(other_gamma_level);

                    if (otherBeta_Level == (ownBeta_Level + 1) || (ownBeta_Level == 13 && otherBeta_Level == 1))
                    {
                        state_Manager.bond3Dimer_Dimer_Sense = true;
                        state_Manager.bond3Dimer_Obj = other.gameObject;
                    }
                }

            }
            else if (other.gameObject.GetComponent<States_Manager_Dimer>().level2Dimer_State == false)
            {
                // Only clears the slot when the demoted dimer is the recorded one, so an unrelated
                // dimer passing through leaves the record alone.
                if (state_Manager.bond3Dimer_Obj == other.gameObject)
                {
                    state_Manager.bond3Dimer_Dimer_Sense = false;
                    state_Manager.bond3Dimer_Obj = state_Manager.dummyGO_Obj;
                }
            }
        }
    }
}
