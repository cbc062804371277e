/*
 * Carries the state of the character enhancement screen for one unit. Only the level values are
 * derived here: the current level, the level and exp-to-next after adding expToGet, and whether
 * the current and projected levels reach the master max. Gold, the selection and availability
 * flags, and the bar arguments are copied from the caller, which has already evaluated them.
 */
using UnityEngine;

/// <summary>
/// キャラクター強化ViewModelクラス。
/// </summary>
public class CharacterEnhanceInfo {
	public ulong currentLevel;
	public ulong enhancedLevel;
	public ulong expToGet;
	public ulong expToNextLevel;
	public ulong goldToExpend;
	public bool playerHasEnoughGold;
	public bool isAnyItemSelected;
	public bool isInEnhanceAvailableCondition;
	public bool isCurrentLevelMax;
	public bool isEnhancedLevelMax;
	public bool isEnhancedSpecialSkillLevelMax;
	public ProgressBarArg[] expBarArgs;

	/// <param name="unit">キャラクターユニットの情報</param>
	/// <param name="expToGet">強化によって得られる経験値</param>
	/// <param name="goldToExpend">強化する為に消費するゴールド</param>
	/// <param name="playerHasEnoughGold">プレイヤーが必要ゴールド分所持しているかどうか</param>
	/// <param name="isAnyItemSelected">強化に使用するアイテムを選択しているかどうか</param>
	/// <param name="isInEnhanceAvailableCondition">強化可能な条件を満たしているかどうか</param>
	/// <param name="isEnhancedSpecialSkillLevelMax">特殊能力の強化の結果、強化可能な上限に達しているかどうか</param>
	/// <param name="expBarArgs">経験値バー表示を切り替える為のパラメタ</param>
	public CharacterEnhanceInfo( PlayerUnits unit , ulong expToGet , ulong goldToExpend , bool playerHasEnoughGold , bool isAnyItemSelected , bool isInEnhanceAvailableCondition , bool isEnhancedSpecialSkillLevelMax , ProgressBarArg[] expBarArgs ) {
		this.currentLevel = unit.Level() ;
		// enhancedLevel and expToNextLevel are both projected with the same expToGet, so they
		// describe one hypothetical state.
		this.enhancedLevel = unit.GetLevelIfAddExp( expToGet ) ;
		this.expToGet = expToGet ;
		this.expToNextLevel = unit.GetExpToNextLevelIfAddExp( expToGet ) ;
		this.goldToExpend = goldToExpend ;
		this.playerHasEnoughGold = playerHasEnoughGold ;
		this.isAnyItemSelected = isAnyItemSelected ;
		this.isInEnhanceAvailableCondition = isInEnhanceAvailableCondition ;
		// Uses >= rather than ==, so a level at or beyond the master max counts as maxed.
		// isEnhancedLevelMax applies the same test to the projected level.
		this.isCurrentLevelMax = unit.Level() >= unit.CharacterParameter.MaxLevel() ;
		this.isEnhancedLevelMax = enhancedLevel >= unit.CharacterParameter.MaxLevel() ;
		this.isEnhancedSpecialSkillLevelMax = isEnhancedSpecialSkillLevelMax ;
		this.expBarArgs = expBarArgs ;
	}
}
