/*
 * Holds serializable stats for one unit type, with a separate spawn cap for each difficulty. Copy
 * gives a shallow clone, GetMaxSpawnable picks the cap for RuleController's current difficulty,
 * and a unit type converts implicitly into a default instance.
 */
using UnityEngine;

[System.Serializable]
public class UnitSpawnInfo {
	[HideInInspector]
	public UnitTypesEnum unitType;

	[Range(0.0f,100.0f)]
	public float avoid = 0;
	public bool isEnabled = true;

	[Tooltip("The max number of units spawnable in Easy mode")]
	public int maxSpawnableEasy = -1;
	public int maxSpawnableMed  = -1;
	public int maxSpawnableHard = -1;
	public int maxSpawnablePro  = -1;
	
	public int cost = 1; 

	public float movement = 1;

	public int health = 2;
	public int healthMaximum = 2;

	public int damage = 1;
	public int damageMaximum = 1;

	public float reload = 1;
	public float reloadMaximum = 1;

	public float range = 1;
	public float rangeMaximum = 1;

	public UnitSpawnInfo(UnitTypesEnum unitName)
	{
		unitType = unitName;
	}

	public UnitSpawnInfo Copy()
	{
		return (UnitSpawnInfo)MemberwiseClone();
	}

	public int GetMaxSpawnable()
	{
		// The Easy cap is the fallback, so any difficulty other than Med, Hard or Pro returns
		// maxSpawnableEasy.
		int difMaxSpawns = maxSpawnableEasy;
		
		switch(RuleController.Instance.difficulty)
		{
			case (int)DifficultySettingEnum.Med:
				difMaxSpawns = maxSpawnableMed;
				break;
				
			case (int)DifficultySettingEnum.Hard:
				difMaxSpawns = maxSpawnableHard;
				break;
				
			case (int)DifficultySettingEnum.Pro:
				difMaxSpawns = maxSpawnablePro;
				break;
		}
		
		return difMaxSpawns;
	}

	/// <summary>
	/// Lets a UnitTypesEnum be used wherever a UnitSpawnInfo is expected, with every other field at
	/// its default.
	/// </summary>
	public static implicit operator UnitSpawnInfo (UnitTypesEnum unitName) 
	{
		return new UnitSpawnInfo(unitName);
	}
}
