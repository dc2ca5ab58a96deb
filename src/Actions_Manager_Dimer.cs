/*
 * Carries out the physical and state changes that the behavior tree picks for one dimer. It moves
 * and freezes the body, adds FixedJoints to a gamma site or to neighbouring dimers, recolors the
 * two halves, and sets level and bond flags on the shared States_Manager_Dimer. Sensors write
 * partner objects and *_Sense flags to that state manager. The bond methods read them, store the
 * new joint back on it and clear the matching sense flag, so the tree's condition for that bond
 * stops passing. For a level-2 dimer, Reset2Level0 uses the stored statuses to unlink partners.
 * The two ProbEstimate methods only raise flags that the tree acts on later.
 */
using UnityEngine;
using System;

public class Actions_Manager_Dimer : MonoBehaviour
{
    public GameObject bodyActuator_Obj;
    public GameObject stateManager_Obj;
    /// <summary>
    /// The body that gets jointed, teleported and made kinematic; it is also handed to partner
    /// objects to identify this dimer.
    /// </summary>
    public GameObject dimerThisBody_Obj;

    public GameObject alpha_Obj;
    public GameObject beta_Obj;

    public GameObject GTP_Obj;

    /// <summary>
    /// Material pairs recolor both halves by stage: Level0 on reset, Level1 on GTP activation,
    /// Level2 on bonding, and Level2_DH once hydrolysis is flagged.
    /// </summary>
    public Material alpha_Level1_Material;
    public Material beta_Level1_Material;

    public Material alpha_Level2_Material;
    public Material beta_Level2_Material;

    public Material alpha_Level0_Material;
    public Material beta_Level0_Material;

    public Material alpha_Level2_DH_Material;
    public Material beta_Level2_DH_Material;

	body_Actuate_Dimer body_Actuator;
	States_Manager_Dimer state_Manager;
    
    Rigidbody dimerThis_RigidBody;

    /// <summary>
    /// Copied once in Start, so later changes to the state manager's value do not reach
    /// RandomMotion.
    /// </summary>
    float brownian_Force_Magnitude;

	void Start ()
	{
        body_Actuator = bodyActuator_Obj.GetComponent<body_Actuate_Dimer>();
        state_Manager = stateManager_Obj.GetComponent<States_Manager_Dimer>();

        dimerThis_RigidBody = dimerThisBody_Obj.GetComponent<Rigidbody>();

        brownian_Force_Magnitude = state_Manager.brownian_Force_Magnitude;
	}

    public void StopMotion()
    {
        body_Actuator.StopMotion();
    }

    public void RandomMotion()
    {
        // Each axis is drawn uniformly from [-m, m]; with m = 5, a force such as (3.1, -4.7, 0.2).
        // The actuator keeps applying it every physics step until the next call.
        body_Actuator.SetForce(new Vector3(UnityEngine.Random.Range(-brownian_Force_Magnitude, brownian_Force_Magnitude),
                                            UnityEngine.Random.Range(-brownian_Force_Magnitude, brownian_Force_Magnitude),
                                                UnityEngine.Random.Range(-brownian_Force_Magnitude, brownian_Force_Magnitude)));
    }


    /// <summary>
    /// Snaps this dimer onto the gamma site the Bond1 sensor recorded, joins it with a FixedJoint
    /// and makes it the first level-2 unit in the column (vertical level 1).
    /// </summary>
    public void BondWithGamma()
    {
        GameObject bond1Gamma_Obj = state_Manager.gammaBond_Obj;

        Vector3 dimerPosition_Offset = new Vector3(0f, 75f, 0f);

        // Bond1_State_Manager_Gamma rereads Bond1f from this reference every physics step, so the
        // site stays marked as taken while this body carries the Dimer tag.
        bond1Gamma_Obj.GetComponent<Bond1_State_Manager_Gamma>().bond1_Obj = dimerThisBody_Obj;

        // Kinematic before the teleport, so forces such as RandomMotion's no longer move the body
        // while it is placed and held.
        dimerThis_RigidBody.isKinematic = true;
        dimerThis_RigidBody.transform.eulerAngles = new Vector3(180f, bond1Gamma_Obj.transform.eulerAngles.y, 0f);

        // Updating Body Position
        dimerPosition_Offset += bond1Gamma_Obj.transform.position;
        // The gamma site at (10, 0, 20) puts the dimer at (10, 75, 20).
        dimerThis_RigidBody.transform.position = dimerPosition_Offset;


        FixedJoint newJoint = dimerThis_RigidBody.gameObject.AddComponent<FixedJoint>();
        newJoint.connectedBody = bond1Gamma_Obj.GetComponent<Rigidbody>();

        newJoint.anchor = new Vector3(0f, 10.3f, 0f);
        newJoint.connectedAnchor = bond1Gamma_Obj.transform.position;

        state_Manager.bond1_Joint = newJoint;

        newJoint.enablePreprocessing = false;

        // Set here as well as in the sensor, so the site counts as taken even before the gamma's
        // own FixedUpdate runs.
        state_Manager.gammaBond_Obj.GetComponent<Bond1_State_Manager_Gamma>().Bond1f = true;
        state_Manager.bond1Dimer_Gamma_Sense = false;

        alpha_Obj.GetComponent<Renderer>().material = alpha_Level2_Material;
        beta_Obj.GetComponent<Renderer>().material = beta_Level2_Material;

        state_Manager.level0Dimer_State = false;
        state_Manager.level1Dimer_State = false;
        state_Manager.level2Dimer_State = true;

        // Disabling the gamma's sphere collider stops it from raising further trigger callbacks in
        // other dimers' Bond1 sensors.
        bond1Gamma_Obj.GetComponent<SphereCollider>().enabled = false;

        // The bottom site is hidden once it is bonded; the top site and the two side sites are
        // shown for the next units.
        state_Manager.bond1_Obj.SetActive(false);
        state_Manager.bond2_Obj.SetActive(true);
        state_Manager.bond3_Obj.SetActive(true);
        state_Manager.bond4_Obj.SetActive(true);

        state_Manager.vertical_Level = 1;
    }

    /// <summary>
    /// Joins bond 1 to the recorded dimer without moving or turning this body, and leaves the dimer
    /// at level 1 rather than level 2.
    /// </summary>
    public void BondWithL1Dimer()
    {
        GameObject bond1Dimer_Object = state_Manager.bond1Dimer_Obj;

        FixedJoint newJoint1 = dimerThis_RigidBody.gameObject.AddComponent<FixedJoint>();
        newJoint1.connectedBody = bond1Dimer_Object.GetComponent<Rigidbody>();

        newJoint1.anchor = new Vector3(0f, 10.3f, 0f);
        newJoint1.connectedAnchor = bond1Dimer_Object.transform.position;

        newJoint1.enablePreprocessing = false;

        state_Manager.bond1_Joint = newJoint1;

        state_Manager.bond1Dimer_Status = true;
        state_Manager.bond1Dimer_Dimer_Sense = false;

        alpha_Obj.GetComponent<Renderer>().material = alpha_Level2_Material;
        beta_Obj.GetComponent<Renderer>().material = beta_Level2_Material;

        state_Manager.level0Dimer_State = false;
        state_Manager.level1Dimer_State = true;
        state_Manager.level2Dimer_State = false;

        state_Manager.bond1_Obj.SetActive(true);
        state_Manager.bond2_Obj.SetActive(true);
        state_Manager.bond3_Obj.SetActive(false);
        state_Manager.bond4_Obj.SetActive(false);

        dimerThis_RigidBody.isKinematic = true;
    }

    /// <summary>
    /// Stacks this dimer on top of the level-2 dimer that the Bond1 sensor found, and registers
    /// itself as that dimer's bond-2 partner.
    /// </summary>
    public void BondWithL2Dimer()
    {
        GameObject bond1Dimer_Object = state_Manager.bond1Dimer_Obj;

        Vector3 dimerPosition_Offset = new Vector3(0f, 98f, 0f);

        // Writing this body into the lower dimer's state manager lets that dimer's Reset2Level0
        // reach this dimer through bond2Dimer_Obj.
        bond1Dimer_Object.GetComponent<States_Manager_Dimer>().bond2Dimer_Obj = dimerThisBody_Obj;
        bond1Dimer_Object.GetComponent<States_Manager_Dimer>().bond2Dimer_Status = true;

        dimerThis_RigidBody.isKinematic = true;
        // The extra 180 on the yaw turns this unit half a turn relative to the one below.
        dimerThis_RigidBody.transform.eulerAngles = new Vector3(180f, 180f + bond1Dimer_Object.transform.eulerAngles.y, 0f);

        // Updating Body Position
        dimerPosition_Offset += bond1Dimer_Object.transform.position;
        // A lower dimer at (0, 75, 0) puts this one at (0, 173, 0).
        dimerThis_RigidBody.transform.position = dimerPosition_Offset;


        FixedJoint newJoint1 = dimerThis_RigidBody.gameObject.AddComponent<FixedJoint>();
        newJoint1.connectedBody = bond1Dimer_Object.GetComponent<Rigidbody>();

        newJoint1.anchor = new Vector3(0f, 10.3f, 0f);
        newJoint1.connectedAnchor = bond1Dimer_Object.transform.position;
        newJoint1.enablePreprocessing = false;

        state_Manager.bond1_Joint = newJoint1;

        state_Manager.bond1Dimer_Status = true;
        state_Manager.bond1Dimer_Dimer_Sense = false;

        alpha_Obj.GetComponent<Renderer>().material = alpha_Level2_Material;
        beta_Obj.GetComponent<Renderer>().material = beta_Level2_Material;

        state_Manager.level0Dimer_State = false;
        state_Manager.level1Dimer_State = false;
        state_Manager.level2Dimer_State = true;

        // A lower dimer at vertical level 3 makes this one level 4; the tree checks
        // detectedVertical_Level against max_Level before calling this.
        state_Manager.vertical_Level = state_Manager.detectedVertical_Level + 1;

        state_Manager.bond1_Obj.SetActive(false);
        state_Manager.bond2_Obj.SetActive(true);
        state_Manager.bond3_Obj.SetActive(true);
        state_Manager.bond4_Obj.SetActive(true);
    }

    /// <summary>
    /// Adds a side joint to the neighbour found by Bond3_Sense_Dimer without repositioning this
    /// body.
    /// </summary>
    public void BondWithAdjDimer3()
    {
        GameObject bond3Dimer_Object = state_Manager.bond3Dimer_Obj;

        dimerThis_RigidBody.isKinematic = true;
        FixedJoint newJoint3 = dimerThis_RigidBody.gameObject.AddComponent<FixedJoint>();
        newJoint3.connectedBody = bond3Dimer_Object.GetComponent<Rigidbody>();

        newJoint3.anchor = this.gameObject.transform.position;
        newJoint3.connectedAnchor = bond3Dimer_Object.transform.position;

        // Stored so that Reset2Level0 can destroy it.
        state_Manager.bond3_Joint = newJoint3;

        state_Manager.bond3Dimer_Status = true;
        state_Manager.bond3Dimer_Dimer_Sense = false;

        newJoint3.enablePreprocessing = false;

        // Hides the side site once it is bonded, which also keeps it from being offered again.
        state_Manager.bond3_Obj.SetActive(false);
    }

    /// <summary>
    /// Same as BondWithAdjDimer3, but for the neighbour on the other side, found by
    /// Bond4_Sense_Dimer.
    /// </summary>
    public void BondWithAdjDimer4()
    {
        GameObject bond4Dimer_Object = state_Manager.bond4Dimer_Obj;

        dimerThis_RigidBody.isKinematic = true;
        FixedJoint newJoint4 = dimerThis_RigidBody.gameObject.AddComponent<FixedJoint>();
        newJoint4.connectedBody = bond4Dimer_Object.GetComponent<Rigidbody>();

        newJoint4.anchor = this.gameObject.transform.position;
        newJoint4.connectedAnchor = bond4Dimer_Object.transform.position;

        state_Manager.bond4_Joint = newJoint4;

        state_Manager.bond4Dimer_Status = true;
        state_Manager.bond4Dimer_Dimer_Sense = false;

        state_Manager.bond4_Obj.SetActive(false);

        newJoint4.enablePreprocessing = false;
    }

    /// <summary>
    /// Consumes the GTP that Body_Sense_Dimer recorded and moves the dimer from level 0 to level 1,
    /// with its top and bottom sites shown.
    /// </summary>
    public void ActivateDimerFromGTP()
    {
        GameObject bodyGTP_Obj = state_Manager.bondBodyGTP_Obj;

        state_Manager.level0Dimer_State = false;
        state_Manager.level1Dimer_State = true;
        state_Manager.level2Dimer_State = false;

        Destroy(bodyGTP_Obj);

        // Clearing the sense flag stops the tree's activation sequence from passing again until
        // another GTP is detected.
        state_Manager.bondBDimer_GTP_Sense = false;

        state_Manager.bond1_Obj.SetActive(true);
        state_Manager.bond2_Obj.SetActive(true);

        alpha_Obj.GetComponent<Renderer>().material = alpha_Level1_Material;
        beta_Obj.GetComponent<Renderer>().material = beta_Level1_Material;
    }

    /// <summary>
    /// Drops the dimer back to level 0. If it was level 2, it first tells each bonded partner to
    /// reset its side, destroys this dimer's joints and releases a new GTP.
    /// </summary>
    public void Reset2Level0()
    {
        if (state_Manager.level2Dimer_State)
        {
            if (state_Manager.bond1Dimer_Status)
            {
                try
                {
                    // The partner resets its bond 2, which points at this dimer; the slot then
                    // points at the dummy object, which Bond1_State_Manager_Gamma-style tag checks
                    // read as unbonded.
                    state_Manager.bond1Dimer_Obj.GetComponent<States_Manager_Dimer>().RequestBond2Reset();
                    Destroy(state_Manager.bond1_Joint);
                    state_Manager.bond1Dimer_Obj = state_Manager.dummyGO_Obj;
                }
                catch
                {
                    // Reached when the partner call throws, for example when the partner has no
                    // States_Manager_Dimer; the joint is still destroyed.
                    Destroy(state_Manager.bond1_Joint);
                    state_Manager.bond1Dimer_Status = false;
                    state_Manager.bond1Dimer_Obj = state_Manager.dummyGO_Obj;
                }
            }

            // No joint is destroyed here, because BondWithL2Dimer stores the joint on the upper
            // dimer as its bond1_Joint.
            if (state_Manager.bond2Dimer_Status)
            {
                try
                {
                    state_Manager.bond2Dimer_Obj.GetComponent<States_Manager_Dimer>().RequestBond1Reset();
                    state_Manager.bond2Dimer_Obj = state_Manager.dummyGO_Obj;
                }
                catch
                {
                    state_Manager.bond1Dimer_Status = false;
                    state_Manager.bond1Dimer_Obj = state_Manager.dummyGO_Obj;
                }
            }

            if (state_Manager.bond3Dimer_Status)
            {
                try
                {
                    state_Manager.bond3Dimer_Obj.GetComponent<States_Manager_Dimer>().RequestBond4Reset();
                    Destroy(state_Manager.bond3_Joint);
                    state_Manager.bond3Dimer_Obj = state_Manager.dummyGO_Obj;
                }
                catch
                {
                    Destroy(state_Manager.bond3_Joint);
                    state_Manager.bond1Dimer_Status = false;
                    state_Manager.bond3Dimer_Obj = state_Manager.dummyGO_Obj;
                }
            }

            if (state_Manager.bond4Dimer_Status)
            {
                try
                {
                    state_Manager.bond4Dimer_Obj.GetComponent<States_Manager_Dimer>().RequestBond3Reset();
                    Destroy(state_Manager.bond4_Joint);
                    state_Manager.bond4Dimer_Obj = state_Manager.dummyGO_Obj;
                }
                catch
                {
                    Destroy(state_Manager.bond4_Joint);
                    state_Manager.bond1Dimer_Status = false;
                    state_Manager.bond4Dimer_Obj = state_Manager.dummyGO_Obj;
                }
            }
            
            // Requires an object tagged Environment that carries a TrialInitialize.
            TrialInitialize trialInitialize = GameObject.FindGameObjectWithTag("Environment").GetComponent<TrialInitialize>();
            // A body at (0, 173, 0) spawns the GTP at (5, 183.5, 0).
            Vector3 newGTP_Position = dimerThisBody_Obj.transform.position + new Vector3(5f, 10.5f, 0f);

            Instantiate(trialInitialize.agent_GTP_PF, newGTP_Position, Quaternion.identity);
        }

        // Runs for dimers at any level, not only level 2.
        state_Manager.ResetStates();

        alpha_Obj.GetComponent<Renderer>().material = alpha_Level0_Material;
        beta_Obj.GetComponent<Renderer>().material = beta_Level0_Material;

        // Returns the body to physics, so Brownian forces move it again.
        dimerThis_RigidBody.isKinematic = false;
    }

    /// <summary>
    /// Decides whether a hydrolyzed dimer that is not on a gamma site should drop to level 0. Each
    /// bonded side adds its probability to a total, and a larger total makes dropping less likely.
    /// </summary>
    public void Depolymerization_ProbEstimate()
    {
        state_Manager.prob_Factor = 0;
        float totalDepoly_Prob = 0;

        if(state_Manager.bond1Gamma_Status == false)
        {
            if (state_Manager.bond1Dimer_Status)
            {
                // Each active bond status adds one of the b*_prob values; bond 3 adds b2_prob and
                // bond 2 adds b3_prob.
                totalDepoly_Prob = totalDepoly_Prob + state_Manager.b1_prob;
            }

            if (state_Manager.bond3Dimer_Status)
            {
                totalDepoly_Prob = totalDepoly_Prob + state_Manager.b2_prob;
            }

            if (state_Manager.bond4Dimer_Status)
            {
                totalDepoly_Prob = totalDepoly_Prob + state_Manager.b4_prob;
            }

            if (state_Manager.bond2Dimer_Status)
            {
                totalDepoly_Prob = totalDepoly_Prob + state_Manager.b3_prob;
            }

            if(totalDepoly_Prob > 0)
            {
                // The counter only advances while at least one bond contributes, so the roll
                // happens after maxBreak_Iter such calls.
                state_Manager.break_Iter++;
            }
            // With no bond 1 the dimer rolls on every call without waiting for the counter.
            bool breakIter_BreakCondition = (!state_Manager.bond1Dimer_Status);

            if (state_Manager.break_Iter >= state_Manager.maxBreak_Iter || breakIter_BreakCondition)
            {
                // With a total of 0.3 the dimer drops if the roll is below 0.7, a 70% chance. With
                // a total of 0 a drop is almost certain.
                if (UnityEngine.Random.Range(0f, 1f) < (1 - totalDepoly_Prob))
                {
                    state_Manager.drop2Level_0f = true;
                }

                // The counter restarts after every roll, whether or not a drop was chosen.
                state_Manager.break_Iter = 0;
            }
        }
    }

    /// <summary>
    /// Counts calls and marks the level-2 dimer as hydrolyzed once the count reaches
    /// maxDeHydrolyze_Iter, or at once if it has no bond 1.
    /// </summary>
    public void HydrolyzeDimer_ProbEstimate()
    {
        state_Manager.deHydrolyze_Iter++;
        bool breakIter_BreakCondition = (!state_Manager.bond1Dimer_Status);

        if (state_Manager.deHydrolyze_Iter >= state_Manager.maxDeHydrolyze_Iter || breakIter_BreakCondition)
        {
            state_Manager.deHydrolyze_Iter = 0;
            state_Manager.deHydrolyzef = true;
            // Draws a new threshold for the next cycle from the configured range.
            state_Manager.maxDeHydrolyze_Iter = UnityEngine.Random.Range(state_Manager.rangeMinDeHydrolyze_Iter, state_Manager.rangeMaxDeHydrolyze_Iter);

            alpha_Obj.GetComponent<Renderer>().material = alpha_Level2_DH_Material;
            beta_Obj.GetComponent<Renderer>().material = beta_Level2_DH_Material;

        }
    }

}
