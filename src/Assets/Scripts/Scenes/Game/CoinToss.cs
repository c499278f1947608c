/*
 * Defines the enum that labels a play as defense (0) or offense (1).
 */
using Synerex;

public class CoinToss : Parent
{
	#region Const Variables
	public enum GamePlayType
	{
		DEFENSE = 0,
		OFFENSE = 1
	}
	#endregion
}
