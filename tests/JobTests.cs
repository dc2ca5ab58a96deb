/*
 * Exercises the unit scripts through the stub engine. Each test places units, carriers and sites
 * by hand, advances Engine.Step a set number of times, then asserts on the fields of
 * States_Manager_Dimer, on the sensors' active flags and on the objects left in the scene.
 * Positions are chosen from the radii and offsets in Scene so that only the intended colliders
 * overlap.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds units and the ring as the example does and runs them with the stand-in's
/// fixed step; the tests share its scene, so each starts from an empty one.
/// </summary>
public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this clears the shared scene before every test
    /// and rebuilds the dummy, the inactive carrier prefab and the 13 sites.
    /// </summary>
    public JobTests()
    {
        Scene.Ring();
    }

    private static void Steps(int count)
    {
        for (int step = 0; step < count; step++)
        {
            Engine.Step();
        }
    }

    /// <summary>
    /// Where a unit sits on the site of the column, at the given number of units above the first.
    /// </summary>
    private static Vector3 Seat(int column, int level) =>
        Scene.gamma_Sites[column].transform.position + Scene.gamma_Offset + Scene.stack_Offset * level;

    private static States_Manager_Dimer UnitWithCarrier(Vector3 position)
    {
        States_Manager_Dimer unit = Scene.Unit(position);
        Scene.Carrier(unit);
        return unit;
    }

    /// <summary>
    /// Counts only the active carriers in the scene, which leaves out the inactive prefab that Ring
    /// makes.
    /// </summary>
    private static int Carriers() => Engine.objects.Count(o => o.tag == "GTP" && o.activeSelf);

    private static bool[] Sensors(States_Manager_Dimer unit) =>
        new[] { unit.bond1_Obj.activeSelf, unit.bond2_Obj.activeSelf, unit.bond3_Obj.activeSelf, unit.bond4_Obj.activeSelf };

    [Fact]
    public void RandomWalk_MovesFreeUnitsWithinTheForceBound_AndStopsOnRequest()
    {
        // The units stand 300 apart at height 500, far beyond any two collider radii and well
        // above the sites, so none of them touches anything.
        States_Manager_Dimer free = Scene.Unit(new Vector3(0f, 500f, 0f));
        States_Manager_Dimer held = Scene.Unit(new Vector3(300f, 500f, 0f));
        held.GetComponent<Rigidbody>().isKinematic = true;
        States_Manager_Dimer stopped = Scene.Unit(new Vector3(600f, 500f, 0f));
        stopped.brownian_Motionf = false;
        stopped.stop_Motionf = true;
        stopped.GetComponent<Rigidbody>().velocity = new Vector3(1f, 1f, 1f);

        Rigidbody body = free.GetComponent<Rigidbody>();
        // In one step velocity changes by force times fixedDeltaTime. With at most 10 of force on
        // each axis, the change per axis is at most 0.2; the extra 1e-5 absorbs float rounding.
        float bound = free.brownian_Force_Magnitude * Engine.fixedDeltaTime + 1e-5f;
        for (int step = 0; step < 20; step++)
        {
            Vector3 before = body.velocity;
            Engine.Step();
            Vector3 change = body.velocity - before;
            Assert.True(Math.Abs(change.x) <= bound && Math.Abs(change.y) <= bound && Math.Abs(change.z) <= bound);
        }

        Assert.NotEqual(new Vector3(0f, 500f, 0f), free.transform.position);
        Assert.Equal(new Vector3(300f, 500f, 0f), held.transform.position);
        Assert.Equal(0f, stopped.GetComponent<Rigidbody>().velocity.magnitude);
    }

    [Fact]
    public void Activation_ConsumesACarrierHoldingGTP_AndIgnoresOneWithout()
    {
        States_Manager_Dimer unit = Scene.Unit(new Vector3(0f, 500f, 0f));
        // The carrier sits at carrier_Offset, about 11.6 from the body's centre. That is inside
        // the 15 that the body's radius of 10 and the carrier's radius of 5 allow, so the two
        // overlap at once.
        GameObject carrier = Scene.Carrier(unit);
        States_Manager_Dimer ignored = Scene.Unit(new Vector3(300f, 500f, 0f));
        Scene.Carrier(ignored).GetComponent<State_Manager_GTP>().GTP_State = false;

        Steps(3);

        Assert.True(unit.level1Dimer_State);
        Assert.False(unit.level0Dimer_State);
        Assert.DoesNotContain(carrier, Engine.objects);
        Assert.Equal(new[] { true, true, false, false }, Sensors(unit));
        Assert.True(ignored.level0Dimer_State);
        Assert.Equal(1, Carriers());
    }

    [Fact]
    public void Nucleation_SeatsOneUnitOnAFreeGammaSite_AndRefusesTheNext()
    {
        // Both units hang near the seat on site 5. Once sensor 1 is open, its sphere of radius 12,
        // placed 49 below the body, lies 29 from the site's centre for the first unit and about
        // 26.2 for the second. Both distances are inside the 32 that the two radii allow, so both
        // units can reach the site and only one may seat.
        States_Manager_Dimer unit = UnitWithCarrier(Seat(5, 0) + new Vector3(0f, 3f, 0f));
        States_Manager_Dimer second = UnitWithCarrier(Seat(5, 0) + new Vector3(3f, 0f, 0f));
        GameObject site = Scene.gamma_Sites[5];

        Steps(5);

        Assert.True(unit.level2Dimer_State);
        Assert.Equal(site.transform.position + Scene.gamma_Offset, unit.transform.position);
        Assert.True(unit.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(1, unit.vertical_Level);
        Assert.Equal("G5", unit.gamma_Level);
        Assert.True(site.GetComponent<Bond1_State_Manager_Gamma>().Bond1f);
        Assert.False(site.GetComponent<SphereCollider>().enabled);
        Assert.Equal(new[] { false, true, true, true }, Sensors(unit));
        Assert.True(second.level1Dimer_State);
        Assert.False(second.bond1Gamma_Status);
    }

    [Fact]
    public void Stacking_PutsAUnitAboveTheColumnTop_UpToMaxLevel()
    {
        // Upper's sensor 1 starts about 2.2 from lower's sensor 2, within their combined radius of
        // 24. refused would be the third unit in the column, while its max_Level is 2.
        States_Manager_Dimer lower = UnitWithCarrier(Seat(2, 0));
        States_Manager_Dimer upper = UnitWithCarrier(Seat(2, 1) + new Vector3(1f, 2f, 0f));
        States_Manager_Dimer refused = UnitWithCarrier(Seat(2, 2));
        refused.max_Level = 2;

        Steps(8);

        Assert.True(upper.level2Dimer_State);
        Assert.Equal(lower.transform.position + Scene.stack_Offset, upper.transform.position);
        Assert.Equal(2, upper.vertical_Level);
        Assert.Equal("G2", upper.gamma_Level);
        Assert.True(lower.bond2Dimer_Status);
        Assert.Same(upper.gameObject, lower.bond2Dimer_Obj);
        Assert.True(refused.level1Dimer_State);
        Assert.False(upper.bond2Dimer_Status);
    }

    [Fact]
    public void SideBonds_JoinNeighbouringColumns_AcrossTheWrapFrom13To1()
    {
        // Adjacent sites are about 28.7 apart and sites two columns apart about 55.8, against the
        // 50 that two side sensors of radius 25 span. So only neighbouring columns can bond, and
        // that includes 13 with 1.
        States_Manager_Dimer last = UnitWithCarrier(Seat(13, 0));
        States_Manager_Dimer first = UnitWithCarrier(Seat(1, 0));
        States_Manager_Dimer second = UnitWithCarrier(Seat(2, 0));

        Steps(8);

        Assert.Same(first.gameObject, last.bond3Dimer_Obj);
        Assert.Same(last.gameObject, first.bond4Dimer_Obj);
        Assert.Same(second.gameObject, first.bond3Dimer_Obj);
        Assert.Same(first.gameObject, second.bond4Dimer_Obj);
        Assert.Same(second.GetComponent<Rigidbody>(), first.bond3_Joint.connectedBody);
        Assert.True(last.bond3Dimer_Status && first.bond4Dimer_Status && first.bond3Dimer_Status && second.bond4Dimer_Status);
        Assert.False(last.bond4Dimer_Status || second.bond3Dimer_Status);
        Assert.False(first.bond3_Obj.activeSelf || first.bond4_Obj.activeSelf);
    }

    /// <summary>
    /// A unit held at level 2 as if on a gamma site, so it never drops, with both side sensors open.
    /// </summary>
    private static States_Manager_Dimer Placed(float x, string gamma_Level)
    {
        States_Manager_Dimer unit = Scene.Unit(new Vector3(x, 1000f, 0f));
        unit.GetComponent<Rigidbody>().isKinematic = true;
        unit.level0Dimer_State = false;
        unit.level2Dimer_State = true;
        unit.bond1Gamma_Status = true;
        unit.gamma_Level = gamma_Level;
        unit.bond3_Obj.SetActive(true);
        unit.bond4_Obj.SetActive(true);
        return unit;
    }

    [Fact]
    public void SideBonds_SkipUnitsTwoColumnsAway_NotAtLevel2_OrWithNoColumn()
    {
        // Each group stands 300 from the next. Inside a group the units are 20 or 40 apart, within
        // the 50 that two side sensors span: columns 7 and 9; columns 3 and 5 once the unit in
        // column 4 is set to level 1 below; and column 5 beside a unit with no column.
        States_Manager_Dimer[] units =
        {
            Placed(0f, "G7"), Placed(20f, "G9"),
            Placed(300f, "G3"), Placed(320f, "G4"), Placed(340f, "G5"),
            Placed(600f, "G5"), Placed(620f, null),
        };
        units[3].level2Dimer_State = false;
        units[3].level1Dimer_State = true;

        Steps(4);

        Assert.All(units, unit => Assert.False(unit.bond3Dimer_Status || unit.bond4Dimer_Status));
    }

    [Fact]
    public void Hydrolysis_AfterMaxIterOrAtOnceWithoutBond1_DrawsTheNextLimit()
    {
        States_Manager_Dimer lower = UnitWithCarrier(Seat(3, 0));
        States_Manager_Dimer upper = UnitWithCarrier(Seat(3, 1));
        // maxBreak_Iter of 1000 lies far beyond the steps run here. If the next limit is drawn
        // with the integer Random.Range, which excludes its maximum, a range of 20 to 21 can only
        // give 20.
        upper.maxDeHydrolyze_Iter = 5;
        upper.rangeMinDeHydrolyze_Iter = 20;
        upper.rangeMaxDeHydrolyze_Iter = 21;
        upper.maxBreak_Iter = 1000;

        // Steps until upper is seated, for at most 10 steps. lower sits on the site with no unit
        // below it and is expected to be hydrolysed by then.
        for (int step = 0; step < 10 && !upper.level2Dimer_State; step++)
        {
            Engine.Step();
        }
        Assert.True(lower.deHydrolyzef);

        // The limit of 5 is expected to be reached on the fifth step after the one in which upper
        // seated, and not on the fourth.
        Steps(4);
        Assert.False(upper.deHydrolyzef);
        Steps(1);
        Assert.True(upper.deHydrolyzef);
        Assert.Equal(20, upper.maxDeHydrolyze_Iter);
    }

    [Fact]
    public void Depolymerisation_NeverDropsOnGammaOrWithBondsSummingTo1_AndSpawnsOnlyFromLevel2()
    {
        States_Manager_Dimer seated = UnitWithCarrier(Seat(4, 0));
        States_Manager_Dimer held = UnitWithCarrier(Seat(4, 1));
        foreach (States_Manager_Dimer unit in new[] { seated, held })
        {
            // held's four probabilities add up to 1 and seated's add up to 0, and seated sits on
            // the site. Neither unit is expected to drop within the 60 steps below.
            unit.maxDeHydrolyze_Iter = 1;
            unit.maxBreak_Iter = 0;
            unit.b1_prob = unit.b2_prob = unit.b3_prob = unit.b4_prob = 0f;
        }
        held.b1_prob = 1f;
        States_Manager_Dimer active = Scene.Unit(new Vector3(0f, 500f, 0f));
        active.level0Dimer_State = false;
        active.level1Dimer_State = true;
        active.drop2Level_0f = true;

        Steps(1);
        Assert.True(active.level0Dimer_State);
        // The two carriers counted are the ones placed beside seated and held, so the drop from
        // level 1 spawned none.
        Assert.Equal(2, Carriers());

        Steps(60);
        Assert.True(held.deHydrolyzef);
        Assert.True(seated.level2Dimer_State && held.level2Dimer_State);
        Assert.Equal(0, Carriers());
    }

    [Fact]
    public void Depolymerisation_BreaksEveryBondOnBothSides_AndSpawnsACarrier()
    {
        UnitWithCarrier(Seat(1, 0));
        States_Manager_Dimer left = UnitWithCarrier(Seat(1, 1));
        UnitWithCarrier(Seat(3, 0));
        States_Manager_Dimer right = UnitWithCarrier(Seat(3, 1));
        States_Manager_Dimer lower = UnitWithCarrier(Seat(2, 0));
        // dropped sits between lower and top in column 2, and between left and right at the same
        // height in columns 1 and 3, so it holds a bond on every side.
        States_Manager_Dimer top = UnitWithCarrier(Seat(2, 2));
        States_Manager_Dimer dropped = UnitWithCarrier(Seat(2, 1));
        dropped.maxDeHydrolyze_Iter = 10;
        dropped.maxBreak_Iter = 0;
        dropped.b1_prob = dropped.b2_prob = dropped.b3_prob = dropped.b4_prob = 0f;

        Steps(8);
        // The joint is kept so it can be checked later: the stub's Destroy sets a removed
        // component's gameObject to null.
        FixedJoint topJoint = top.bond1_Joint;
        for (int step = 0; step < 30 && !dropped.level0Dimer_State; step++)
        {
            Engine.Step();
        }

        Assert.True(dropped.level0Dimer_State);
        Assert.False(dropped.GetComponent<Rigidbody>().isKinematic);
        Assert.Null(dropped.GetComponent<FixedJoint>());
        Assert.Equal(new[] { false, false, false, false }, Sensors(dropped));
        Assert.False(lower.bond2Dimer_Status);
        Assert.Same(Scene.dummyGO_Obj, lower.bond2Dimer_Obj);
        Assert.False(top.bond1Dimer_Status);
        Assert.Null(topJoint.gameObject);
        Assert.False(left.bond3Dimer_Status);
        Assert.True(left.bond3_Obj.activeSelf);
        Assert.False(right.bond4Dimer_Status);
        Assert.True(right.bond4_Obj.activeSelf);
        GameObject carrier = Assert.Single(Engine.objects, o => o.tag == "GTP" && o.activeSelf);
        // dropped was seated exactly at Seat(2, 1), so the new carrier is expected carrier_Offset
        // from there.
        Assert.Equal(Seat(2, 1) + Scene.carrier_Offset, carrier.transform.position);
    }

    [Fact]
    public void Depolymerisation_StillReleasesTheBond4Partner_WhenTheBond3PartnerIsGone()
    {
        States_Manager_Dimer left = UnitWithCarrier(Seat(1, 0));
        States_Manager_Dimer dropped = UnitWithCarrier(Seat(2, 0));
        States_Manager_Dimer right = UnitWithCarrier(Seat(3, 0));
        Steps(8);
        // Destroy only marks right. The next step removes it from the scene, and after that the
        // stub's GetComponent on it throws.
        UnityEngine.Object.Destroy(right.gameObject);
        Steps(1);

        dropped.drop2Level_0f = true;
        Steps(1);

        Assert.True(dropped.level0Dimer_State);
        Assert.False(left.bond3Dimer_Status);
        Assert.True(left.bond3_Obj.activeSelf);
    }

    [Fact]
    public void GammaSite_ReadsTakenWhileADimerHoldsIt_AndFreeWithTheDummy()
    {
        Bond1_State_Manager_Gamma site = Scene.gamma_Sites[6].GetComponent<Bond1_State_Manager_Gamma>();
        // Bond1f is expected to follow bond1_Obj at each step, whatever it was set to: false with
        // the dummy and true with a unit body.
        site.Bond1f = true;
        Steps(1);
        Assert.False(site.Bond1f);

        site.bond1_Obj = Scene.Unit(new Vector3(0f, 500f, 0f)).gameObject;
        Steps(1);
        Assert.True(site.Bond1f);

        site.bond1_Obj = Scene.dummyGO_Obj;
        Steps(1);
        Assert.False(site.Bond1f);
    }

    [Fact]
    public void BondWithL1Dimer_JoinsThePartnerWhereTheUnitStands()
    {
        States_Manager_Dimer below = Scene.Unit(new Vector3(0f, 500f, 0f));
        States_Manager_Dimer unit = Scene.Unit(new Vector3(0f, 600f, 0f));
        // One step runs Awake and Start on both units, which the stub does only inside
        // Engine.Step. The units stand 100 apart with all their sensors closed, so nothing bonds
        // on its own.
        Steps(1);
        unit.bond1Dimer_Obj = below.gameObject;
        Vector3 position = unit.transform.position;

        unit.GetComponent<Actions_Manager_Dimer>().BondWithL1Dimer();

        Assert.Same(unit.gameObject, unit.bond1_Joint.gameObject);
        Assert.Same(below.GetComponent<Rigidbody>(), unit.bond1_Joint.connectedBody);
        Assert.True(unit.bond1Dimer_Status);
        Assert.True(unit.level1Dimer_State);
        Assert.False(unit.level0Dimer_State || unit.level2Dimer_State);
        Assert.Equal(new[] { true, true, false, false }, Sensors(unit));
        Assert.True(unit.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal(position, unit.transform.position);
    }
}
