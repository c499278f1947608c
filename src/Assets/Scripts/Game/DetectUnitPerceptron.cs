/*
 * Ranks candidate units by where their types appear in targetPriorities, sorting the given array
 * in place.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public abstract class DetectUnitPerceptron : PerceptronScript {
    protected GameObject detectedUnit;
    public List<UnitTypesEnum> targetPriorities;

    protected GameObject[] PrioritizeTargets(GameObject[] units) {
        Array.Sort(units, PrioritySort);
        return units;
    }

    private int PrioritySort(GameObject one, GameObject two) {
        UnitInfo u1 = one.GetComponent<UnitInfo>();
        UnitInfo u2 = two.GetComponent<UnitInfo>();

        int p1 = int.MaxValue;
        int p2 = int.MaxValue;

        int index = 0;
        // With priorities [Outpost, BruteM], an Outpost gets 0 and a BruteM gets 1, so the Outpost
        // sorts first. Dead or unlisted units keep int.MaxValue, and a type listed twice takes its
        // last index.
        foreach(var priority in targetPriorities) {

            if (!u1.IsDead && priority == u1.unitTypeEnum) {

                p1 = index;
            }

            if (!u2.IsDead && priority == u2.unitTypeEnum) {

                p2 = index;
            }

            index++;
        }

        return p1 - p2;
    }
}
