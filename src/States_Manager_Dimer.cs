using UnityEngine;

/// <summary>
/// Holds a unit's state on its body: the trigger scripts write what they sense here, the behaviour
/// tree reads it, and Actions_Manager_Dimer changes it.
/// </summary>
public class States_Manager_Dimer : MonoBehaviour
{
    // Trial settings
    public float brownian_Force_Magnitude = 10f;
    public float b1_prob = 0.3f;
    public float b2_prob = 0.4f;
    public float b3_prob = 0.3f;
    public float b4_prob = 0.4f;
    public int maxBreak_Iter = 50;
    public int rangeMinDeHydrolyze_Iter = 100;
    public int rangeMaxDeHydrolyze_Iter = 200;
    public int maxDeHydrolyze_Iter = 100;
    public int max_Level = 10;
    public bool brownian_Motionf = true;
    public bool stop_Motionf = false;

    // Levels: 0 inactive, 1 active (GTP), 2 in a column
    public bool level0Dimer_State = true;
    public bool level1Dimer_State;
    public bool level2Dimer_State;

    public int vertical_Level;
    public int detectedVertical_Level;
    public string gamma_Level;

    // Bond sensors: 1 below, 2 above, 3 and 4 toward the next and the previous column
    public GameObject bond1_Obj;
    public GameObject bond2_Obj;
    public GameObject bond3_Obj;
    public GameObject bond4_Obj;

    // Partners
    public GameObject bond1Dimer_Obj;
    public GameObject bond2Dimer_Obj;
    public GameObject bond3Dimer_Obj;
    public GameObject bond4Dimer_Obj;
    public GameObject gammaBond_Obj;
    public GameObject bondBodyGTP_Obj;
    public GameObject dummyGO_Obj;

    public bool bond1Dimer_Status;
    public bool bond2Dimer_Status;
    public bool bond3Dimer_Status;
    public bool bond4Dimer_Status;
    public bool bond1Gamma_Status;

    public bool bond1Dimer_Gamma_Sense;
    public bool bond1Dimer_Dimer_Sense;
    public bool bond3Dimer_Dimer_Sense;
    public bool bond4Dimer_Dimer_Sense;
    public bool bondBDimer_GTP_Sense;

    public FixedJoint bond1_Joint;
    public FixedJoint bond3_Joint;
    public FixedJoint bond4_Joint;

    public bool deHydrolyzef;
    public int deHydrolyze_Iter;
    public bool drop2Level_0f;
    public int break_Iter;
    public float prob_Factor;

    /// <summary>
    /// Back to the starting state at level 0, every partner pointed at the dummy and all four
    /// sensors closed; ActivateDimerFromGTP opens 1 and 2 again.
    /// </summary>
    public void ResetStates()
    {
        level0Dimer_State = true;
        level1Dimer_State = false;
        level2Dimer_State = false;

        vertical_Level = 0;
        detectedVertical_Level = 0;
        gamma_Level = null;

        bond1Dimer_Obj = dummyGO_Obj;
        bond2Dimer_Obj = dummyGO_Obj;
        bond3Dimer_Obj = dummyGO_Obj;
        bond4Dimer_Obj = dummyGO_Obj;
        gammaBond_Obj = dummyGO_Obj;
        bondBodyGTP_Obj = dummyGO_Obj;

        bond1Dimer_Status = false;
        bond2Dimer_Status = false;
        bond3Dimer_Status = false;
        bond4Dimer_Status = false;
        bond1Gamma_Status = false;

        bond1Dimer_Gamma_Sense = false;
        bond1Dimer_Dimer_Sense = false;
        bond3Dimer_Dimer_Sense = false;
        bond4Dimer_Dimer_Sense = false;
        bondBDimer_GTP_Sense = false;

        deHydrolyzef = false;
        deHydrolyze_Iter = 0;
        drop2Level_0f = false;
        break_Iter = 0;
        prob_Factor = 0;

        bond1_Obj.SetActive(false);
        bond2_Obj.SetActive(false);
        bond3_Obj.SetActive(false);
        bond4_Obj.SetActive(false);
    }

    /// <summary>
    /// The unit below has left.
    /// </summary>
    public void RequestBond1Reset()
    {
        Destroy(bond1_Joint);
        bond1Dimer_Status = false;
        bond1Dimer_Obj = dummyGO_Obj;
    }

    /// <summary>
    /// The unit above has left, so another can stack here.
    /// </summary>
    public void RequestBond2Reset()
    {
        bond2Dimer_Status = false;
        bond2Dimer_Obj = dummyGO_Obj;
    }

    /// <summary>
    /// The neighbour in the next column has left; bond 3 senses again.
    /// </summary>
    public void RequestBond3Reset()
    {
        Destroy(bond3_Joint);
        bond3Dimer_Status = false;
        bond3Dimer_Dimer_Sense = false;
        bond3Dimer_Obj = dummyGO_Obj;
        bond3_Obj.SetActive(true);
    }

    /// <summary>
    /// The neighbour in the previous column has left; bond 4 senses again.
    /// </summary>
    public void RequestBond4Reset()
    {
        Destroy(bond4_Joint);
        bond4Dimer_Status = false;
        bond4Dimer_Dimer_Sense = false;
        bond4Dimer_Obj = dummyGO_Obj;
        bond4_Obj.SetActive(true);
    }
}
