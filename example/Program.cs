/*
 * Runs the default scene for the number of fixed steps given as the first argument, or 1000 when
 * there is none, and after each step reduces every unit to a level of 0, 1 or 2. Activations and
 * drops are counted against each unit's level after the previous step, and that level starts at 0
 * for all units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the engine's part: builds the scene, runs the fixed steps given as the one argument and
/// prints what the units do in the first steps, every 100 steps and at the end.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int steps = args.Length > 0 ? int.Parse(args[0]) : 1000;
        List<States_Manager_Dimer> units = Scene.Build();
        int[] levels = new int[units.Count];
        int activations = 0;
        int drops = 0;

        for (int step = 1; step <= steps; step++)
        {
            Engine.Step();
            for (int i = 0; i < units.Count; i++)
            {
                // Level 2 wins when both flags are set. level0Dimer_State is not read, so a unit
                // with neither flag counts as 0.
                int level = units[i].level2Dimer_State ? 2 : units[i].level1Dimer_State ? 1 : 0;
                // Only the moves from 0 to 1 and from 2 to 0 are counted, so a unit that goes from
                // 0 to 2 in one step counts as neither.
                activations += levels[i] == 0 && level == 1 ? 1 : 0;
                drops += levels[i] == 2 && level == 0 ? 1 : 0;
                levels[i] = level;
            }

            if (step <= 8 || step % 100 == 0 || step == steps)
            {
                IEnumerable<int> heights = Enumerable.Range(1, 13).Select(column => units
                    .Where(unit => unit.level2Dimer_State && unit.gamma_Level == "G" + column)
                    .Select(unit => unit.vertical_Level).DefaultIfEmpty(0).Max());
                Console.WriteLine($"step {step,5}: level 0/1/2 {levels.Count(l => l == 0)}/{levels.Count(l => l == 1)}/{levels.Count(l => l == 2)}"
                    + $", hydrolysed {units.Count(unit => unit.deHydrolyzef)}, columns {string.Join(" ", heights)}"
                    + $", side bonds {units.Count(unit => unit.bond3Dimer_Status) + units.Count(unit => unit.bond4Dimer_Status)}"
                    + $", carriers {Engine.objects.Count(o => o.tag == "GTP" && o.activeSelf)}"
                    + $", activations {activations}, drops {drops}");
            }
        }
    }
}
