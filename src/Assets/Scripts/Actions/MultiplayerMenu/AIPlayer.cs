/*
 * Plain data for a computer opponent: a name, an integer skill level and two float skill
 * coordinates.
 */
using System;

public class AIPlayer
{
	public enum Skill { Easy = 0, Medium = 1, Hard = 2, VeryHard = 3 }

	public String name;
	public int skill;
	public float skillX;
	public float skillY;

	public AIPlayer (String name, int skill, float skillX, float skillY)
	{
		this.name= name;
		this.skill = skill;
		this.skillX = skillX;
		this.skillY = skillY;
	}
}
