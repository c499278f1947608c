/*
 * Tests whether a unit type equals any of the given values; with no values it returns false.
 */
using UnityEngine;


public static class EnumExtensions
{
	public static bool IsAny(this UnitTypesEnum enumeration, params UnitTypesEnum[] values)
	{		
		bool comparison = false;
		foreach (var val in values)
		{
			comparison |= enumeration == val;
		}
		return comparison;					
	}
}
