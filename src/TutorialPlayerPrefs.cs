/*
 * Marks tutorial steps done in PlayerPrefs; only the presence of the key counts, not the stored 0.
 */
using UnityEngine;

public static class TutorialPlayerPrefs
{
	public const string PLAYER_PREFS_KEY_TUTORIAL_PROLOGE = "TutorialProloge";

	public const string PLAYER_PREFS_KEY_BATTLE_RESULT_SCENARIO = "BattleResultScenario";

	public static void FinishTutorial(string key)
	{
		PlayerPrefs.SetInt(key, 0);
	}

	public static bool isFinishTutorial(string key)
	{
		return PlayerPrefs.HasKey(key);
	}
}
