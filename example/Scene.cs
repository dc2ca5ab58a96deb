using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds in code what the Unity scene and its prefabs hold; the example and the tests share it.
/// Positions are world positions.
/// </summary>
public static class Scene
{
    public const float ring_Radius = 60f;

    /// <summary>
    /// BondWithGamma seats a unit 75 above its site; BondWithL2Dimer stacks one 98 above the unit
    /// below; Reset2Level0 spawns a carrier this far from the body.
    /// </summary>
    public static readonly Vector3 gamma_Offset = new Vector3(0f, 75f, 0f);
    public static readonly Vector3 stack_Offset = new Vector3(0f, 98f, 0f);
    public static readonly Vector3 carrier_Offset = new Vector3(5f, 10.5f, 0f);

    public static GameObject dummyGO_Obj;
    public static GameObject agent_GTP_PF;

    /// <summary>
    /// Indexed by column, 1 to 13.
    /// </summary>
    public static GameObject[] gamma_Sites;

    private static Material[] materials;

    /// <summary>
    /// Empties the scene, then builds the dummy partner, the Environment with the carrier prefab,
    /// the shared materials and the ring of 13 gamma sites.
    /// </summary>
    public static void Ring()
    {
        Engine.Clear();
        dummyGO_Obj = new GameObject("DummyGO") { tag = "DummyGO" };

        agent_GTP_PF = new GameObject("GTP") { tag = "GTP" };
        agent_GTP_PF.AddComponent<SphereCollider>().radius = 5f;
        agent_GTP_PF.AddComponent<State_Manager_GTP>().GTP_State = true;
        agent_GTP_PF.SetActive(false);

        new GameObject("Environment") { tag = "Environment" }.AddComponent<TrialInitialize>().agent_GTP_PF = agent_GTP_PF;

        materials = new[] { "alpha 0", "beta 0", "alpha 1", "beta 1", "alpha 2", "beta 2", "alpha 2 DH", "beta 2 DH" }
            .Select(name => new Material { name = name }).ToArray();

        gamma_Sites = new GameObject[14];
        for (int column = 1; column <= 13; column++)
        {
            float angle = column * 2f * (float)Math.PI / 13f;
            GameObject site = new GameObject("Gamma " + column) { tag = "Gamma-Bond1-G" + column };
            site.transform.position = new Vector3(ring_Radius * (float)Math.Cos(angle), 0f, ring_Radius * (float)Math.Sin(angle));
            site.transform.eulerAngles = new Vector3(0f, -angle * 180f / (float)Math.PI, 0f);
            site.AddComponent<Rigidbody>().isKinematic = true;
            site.AddComponent<SphereCollider>().radius = 20f;
            site.AddComponent<Bond1_State_Manager_Gamma>().bond1_Obj = dummyGO_Obj;
            gamma_Sites[column] = site;
        }
    }

    /// <summary>
    /// A unit as its prefab holds it: the body and its children, wired to one another, at level 0.
    /// Sensors 1 and 2 reach the unit below and above; 3 and 4 reach the neighbouring columns only.
    /// </summary>
    public static States_Manager_Dimer Unit(Vector3 position)
    {
        GameObject body = new GameObject("Dimer") { tag = "Dimer" };
        body.transform.position = position;
        body.AddComponent<Rigidbody>();
        body.AddComponent<SphereCollider>().radius = 10f;
        States_Manager_Dimer state = body.AddComponent<States_Manager_Dimer>();
        body.AddComponent<Body_Sense_Dimer>().state_manager_Obj = body;
        body.AddComponent<body_Actuate_Dimer>().thisBody_Obj = body;
        Actions_Manager_Dimer actions = body.AddComponent<Actions_Manager_Dimer>();
        BT_Manager_Dimer tree = body.AddComponent<BT_Manager_Dimer>();

        tree.Actions_Manager_Obj = body;
        tree.State_Manager_Obj = body;
        actions.bodyActuator_Obj = body;
        actions.stateManager_Obj = body;
        actions.dimerThisBody_Obj = body;

        actions.alpha_Obj = Child(body, "alpha", new Vector3(0f, -24.5f, 0f));
        actions.beta_Obj = Child(body, "beta", new Vector3(0f, 24.5f, 0f));
        actions.alpha_Obj.AddComponent<Renderer>().material = materials[0];
        actions.beta_Obj.AddComponent<Renderer>().material = materials[1];
        actions.alpha_Level0_Material = materials[0];
        actions.beta_Level0_Material = materials[1];
        actions.alpha_Level1_Material = materials[2];
        actions.beta_Level1_Material = materials[3];
        actions.alpha_Level2_Material = materials[4];
        actions.beta_Level2_Material = materials[5];
        actions.alpha_Level2_DH_Material = materials[6];
        actions.beta_Level2_DH_Material = materials[7];

        state.bond1_Obj = Sensor(body, "bond1", new Vector3(0f, -49f, 0f), 12f);
        state.bond1_Obj.AddComponent<Bond1_Sense_Dimer>().stateManager_Obj = body;
        Bond1_State_Manager_Dimer bond1_Manager = state.bond1_Obj.AddComponent<Bond1_State_Manager_Dimer>();
        bond1_Manager.stateManager_Obj = body;
        bond1_Manager.dimerBody_Obj = body;

        state.bond2_Obj = Sensor(body, "bond2", new Vector3(0f, 49f, 0f), 12f);
        state.bond2_Obj.tag = "Dimer-Bond2";
        Bond2_State_Manager_Dimer bond2_Manager = state.bond2_Obj.AddComponent<Bond2_State_Manager_Dimer>();
        bond2_Manager.stateManager_Obj = body;
        bond2_Manager.dimerBody_Obj = body;

        state.bond3_Obj = Sensor(body, "bond3", new Vector3(0f, 0f, 0f), 25f);
        state.bond3_Obj.AddComponent<Bond3_Sense_Dimer>().stateManager_Obj = body;
        state.bond4_Obj = Sensor(body, "bond4", new Vector3(0f, 0f, 0f), 25f);
        state.bond4_Obj.AddComponent<Bond4_Sense_Dimer>().stateManager_Obj = body;

        // The prefab is saved in the reset state: partners are the dummy and all sensors closed.
        state.dummyGO_Obj = dummyGO_Obj;
        state.ResetStates();
        return state;
    }

    /// <summary>
    /// A GTP carrier touching the unit, where Reset2Level0 would spawn it.
    /// </summary>
    public static GameObject Carrier(States_Manager_Dimer unit) =>
        UnityEngine.Object.Instantiate(agent_GTP_PF, unit.transform.position + carrier_Offset, Quaternion.identity);

    /// <summary>
    /// The default scene: over the sites columns of 4, 2 and 1 units in turn, each unit touching a
    /// carrier, so that some units lack side neighbours and can drop.
    /// </summary>
    public static List<States_Manager_Dimer> Build()
    {
        Ring();
        List<States_Manager_Dimer> units = new List<States_Manager_Dimer>();
        for (int column = 1; column <= 13; column++)
        {
            for (int level = 0; level < new[] { 1, 4, 2 }[column % 3]; level++)
            {
                units.Add(Unit(gamma_Sites[column].transform.position + gamma_Offset + stack_Offset * level));
                Carrier(units[units.Count - 1]);
            }
        }
        return units;
    }

    private static GameObject Child(GameObject body, string name, Vector3 offset)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = body.transform;
        child.transform.position = body.transform.position + offset;
        return child;
    }

    private static GameObject Sensor(GameObject body, string name, Vector3 offset, float radius)
    {
        GameObject sensor = Child(body, name, offset);
        sensor.AddComponent<SphereCollider>().radius = radius;
        return sensor;
    }
}
