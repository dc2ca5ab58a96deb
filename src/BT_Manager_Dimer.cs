/*
 * Builds and runs the behavior tree that drives one dimer. A parallel root holds four branches,
 * and the tree is ticked once per physics step. One branch counts toward hydrolysis. One, once
 * hydrolyzed, estimates and carries out depolymerization. A priority selector chooses one bonding
 * move. The last selector chooses between breaking bonds, random walk and stopping. Conditions
 * read flags on States_Manager_Dimer that the sensor components write. Actions call
 * Actions_Manager_Dimer, which changes those flags in turn.
 */
using UnityEngine;
using System;
using CleverCrow.Fluid.BTs.Trees;
using CleverCrow.Fluid.BTs.Tasks;

public class BT_Manager_Dimer : MonoBehaviour
{
    public GameObject Actions_Manager_Obj;
    public GameObject State_Manager_Obj;

    Actions_Manager_Dimer Actions_Manager;
    States_Manager_Dimer State_Manager;
    
    [SerializeField]
    private BehaviorTree _thisTree;

    void Awake()
    {
        Actions_Manager = Actions_Manager_Obj.GetComponent<Actions_Manager_Dimer>();
        State_Manager = State_Manager_Obj.GetComponent<States_Manager_Dimer>();

        // Each Do below returns Success, so a sequence whose conditions all pass completes in the
        // same tick, and a selector stops at its first passing sequence.
        _thisTree = new BehaviorTreeBuilder(gameObject)
           .Parallel("parallel")
                // ==== Detect Hydrolysis ===== //
                .Sequence("sequence")
                    .Condition("Check to DeHydrolyze", () => State_Manager.level2Dimer_State && !State_Manager.deHydrolyzef)

                    .Do("Estimate Hydrolyze Probability", () =>
                    {
                        // Runs only while the dimer is level 2 and not yet hydrolyzed; once
                        // deHydrolyzef is set, this branch's condition fails on later ticks.
                        Actions_Manager.HydrolyzeDimer_ProbEstimate();
                        return TaskStatus.Success;
                    })
                .End()

                // ==== Check Depolymerization with Hydrolysis ===== //
                .Sequence("sequence")
                    .Condition("Check if DeHydrolyzed", () => State_Manager.deHydrolyzef)

                    .Do("Estimate Probability", () =>
                    {
                        // Runs every tick once the dimer is hydrolyzed; the result lands in
                        // drop2Level_0f, which the next condition reads in the same tick.
                        Actions_Manager.Depolymerization_ProbEstimate();
                        return TaskStatus.Success;
                    })

                    .Condition("Check to DePolymerize", () => State_Manager.drop2Level_0f)

                    .Do("DePolymerize - Drop to Level 0", () =>
                    {
                        // A drop decided on this tick resets the dimer right away instead of
                        // waiting for the break-bonds branch.
                        Actions_Manager.Reset2Level0();
                        return TaskStatus.Success;
                    })
               .End()

                // ==== Rule-Based Decision Tree for Symmetry Breaking ===== //
                .Selector("selector")
                    // ==== Check and Get ACTIVATE ===== //
                    .Sequence("sequence") // Check for Dimer
                        .Condition("Check Level - 0", () => State_Manager.level0Dimer_State)
                        .Condition("Check for GTP", () => State_Manager.bondBDimer_GTP_Sense)

                        .Do("Change Dimer State to Active", () =>
                        {
                            // First priority: a level-0 dimer touching an active GTP is activated
                            // before any bonding is tried.
                            Actions_Manager.ActivateDimerFromGTP();
                            return TaskStatus.Success;
                        })
                    .End()

                    // ==== Check and unfold gamma bonds ===== //
                    .Sequence("sequence") // Only for Level - 1
                        .Condition("Check Level - 1", () => State_Manager.level1Dimer_State)
                        .Condition("Check Bond - 1 Status", () => !State_Manager.bond1Dimer_Status)

                        .Selector("selector") // Priority to Gamma Bonding Followed by Alpha Bonding
                            // Check for Gamma Bonding
                            .Sequence("sequence")
                                .Condition("Check Gamma Bond Detection", () => State_Manager.bond1Dimer_Gamma_Sense)
                                .Do("Form Gamma Bond", () =>
                                {
                                    // A level-1 dimer without bond 1 prefers a gamma site; the
                                    // dimer-bond sequence is tried only if no gamma was sensed.
                                    Actions_Manager.BondWithGamma();
                                    return TaskStatus.Success;
                                })
                            .End()
                            // Check for Alpha Bonding
                            .Sequence("sequence")
                                .Condition("Check Active Tubulin", () => State_Manager.bond1Dimer_Dimer_Sense)
                                .Condition("Check Max Length for Simulations Purposes", () => State_Manager.detectedVertical_Level < State_Manager.max_Level)

                                .Do("Form Dimer Bond", () =>
                                {
                                    // Guarded by detectedVertical_Level < max_Level, so with
                                    // max_Level 10 the new unit can be at most level 10.
                                    Actions_Manager.BondWithL2Dimer();
                                    return TaskStatus.Success;
                                })
                            .End()
                        .End()
                    .End()

                    // ==== Check and Form Bond-3 or Bond-4 ===== //
                    .Sequence("sequence") // Check for Level -2 Dimer
                        .Condition("Check Level - 2", () => State_Manager.level2Dimer_State)

                        .Selector("selector")
                            // Attempts to Bond with Adjourning Unit on +Bond3
                            .Sequence("sequence")
                                .Condition("Check Bond3 Status", () => !State_Manager.bond3Dimer_Status)
                                .Condition("Check Bond3 Detection", () => State_Manager.bond3Dimer_Dimer_Sense)
                                .Do("Bond with adj unit", () =>
                                {
                                    // A level-2 dimer tries its free bond-3 side first; bond 4 is
                                    // tried only if bond 3 is bonded or nothing is sensed there.
                                    Actions_Manager.BondWithAdjDimer3();
                                    return TaskStatus.Success;
                                })
                            .End()
                            // Attempts to Bond with Adjourning Unit on -Bond4
                            .Sequence("sequence")
                                .Condition("Check Bond4 Status", () => !State_Manager.bond4Dimer_Status)
                                .Condition("Check Bond4 Detection", () => State_Manager.bond4Dimer_Dimer_Sense)
                                .Do("Bond with adj unit", () =>
                                {
                                    // Each tick forms at most one side bond, so a dimer with both
                                    // neighbours present bonds on two consecutive ticks.
                                    Actions_Manager.BondWithAdjDimer4();
                                    return TaskStatus.Success;
                                })
                             .End()
                        .End()
                    .End()
                .End()

                // ==== Breaking Bonds ===== //
                .Selector("selector")
                    // Breaks Bonds
                    .Sequence("sequence")
                        .Condition("Break Bonds Flag", () => State_Manager.drop2Level_0f)
                        .Do("Break Bonds", () =>
                        {
                            // Takes priority over motion, so a dimer flagged to drop resets before
                            // any walk force is set.
                            Actions_Manager.Reset2Level0();
                            return TaskStatus.Success;
                        })
                    .End()

                    // Brownian Motion
                    .Sequence("sequence")
                        .Condition("Check RandomWalk Flag", () => State_Manager.brownian_Motionf)
                        .Do("Random Walk", () =>
                        {
                            // Sets a new random force each tick while brownian_Motionf holds; the
                            // stop branch is reached only when it is false.
                            Actions_Manager.RandomMotion();
                            return TaskStatus.Success;
                        })
                    .End()

                    .Sequence("sequence")
                        .Condition("Stop Motion Flag", () => State_Manager.stop_Motionf)
                        .Do("Stop Walk", () =>
                        {
                            Actions_Manager.StopMotion();
                            return TaskStatus.Success;
                        })
                    .End()
                .End()
                .Build();
    }

    void FixedUpdate()
    {
        // Ticked in FixedUpdate, so decisions run at the physics rate in step with the joints and
        // forces they change.
        _thisTree.Tick();
    }
}
