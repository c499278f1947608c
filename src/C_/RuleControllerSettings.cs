using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The spawn rules and stats of every unit type (RuleController.settings).</summary>
public class RuleControllerSettings : ScriptableObject
{
    public UnitSpawnInfo[] units = new UnitSpawnInfo[]
    {
        UnitTypesEnum.Base, UnitTypesEnum.RallyPoint, UnitTypesEnum.Outpost,
        UnitTypesEnum.BruteM, UnitTypesEnum.BruteF, UnitTypesEnum.ScoutM, UnitTypesEnum.ScoutF,
        UnitTypesEnum.SaboM, UnitTypesEnum.SaboF, UnitTypesEnum.TechM, UnitTypesEnum.TechF,
        UnitTypesEnum.Tank, UnitTypesEnum.Heli
    };

    private Dictionary<UnitTypesEnum, UnitSpawnInfo> listing;

    /// <summary>Indexes the inspector list by type; a type missing from it gets the default values.</summary>
    public void BuildUnitsListing()
    {
        listing = new Dictionary<UnitTypesEnum, UnitSpawnInfo>();
        foreach (UnitSpawnInfo info in units)
        {
            if (info != null) listing[info.unitType] = info;
        }
        foreach (UnitTypesEnum type in Enum.GetValues(typeof(UnitTypesEnum)))
        {
            if (!listing.ContainsKey(type)) listing[type] = new UnitSpawnInfo(type);
        }
    }

    public UnitSpawnInfo GetSpawnInfo(UnitTypesEnum type)
    {
        if (listing == null) BuildUnitsListing();
        return listing[type];
    }
}
