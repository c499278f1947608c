using UnityEngine;

/// <summary>The single-player lobby's part the other menus use: the AI skill for the next match.</summary>
public class SinglePlayerLobbyActions : MonoBehaviour
{
	public const string AI_SKILL_LEVEL = "AI_SKILL_LEVEL"; // read by RuleController

	public static void SetDifficulty(int difficulty)
	{
		FFUtility.SetGamePlayVar(AI_SKILL_LEVEL, difficulty);
	}
}
