using UnityEngine;

/// <summary>
/// キャラクター強化確認ViewModelクラス。
/// </summary>
public class CharacterEnhanceConfirmInfo {

	/// <param name="unit">ユニットのキャラクター情報</param>
	/// <param name="expToGet">強化によって得られる経験値</param>
	public CharacterEnhanceConfirmInfo( PlayerUnits unit , ulong expToGet , ElementType element , ProgressBarArg[] expBarArgs , EnhanceSpendItemInfo[] spendItemInfos , ulong goldToExpend ) {
		// Current and post-enhancement values are computed together so the confirm dialog can show
		// before and after side by side.
		this.CurrentLevel = unit.Level() ;
		this.EnhancedLevel = unit.GetLevelIfAddExp( expToGet ) ;
		this.Rarity = unit.Rarity() ;
		this.Element = element ;
		this.CharaName = unit.Name ;
		this.ExpBarArgs = expBarArgs ;
		this.ExpToGet = expToGet ;
		this.ExpToNextLevel = unit.GetExpToNextLevelIfAddExp( expToGet ) ;
		this.SpendItemInfos = spendItemInfos ;
		this.GoldToExpend = goldToExpend ;
		// True when adding expToGet would reach or pass the character's level cap.
		this.IsEnhancedLevelMax = EnhancedLevel >= unit.CharacterParameter.MaxLevel() ;
		this.CurrentSpecialSkillLevel = unit.SpecialSkillLevel() ;
	}

	//====================================
	// プロパティ
	//====================================

	/// <summary>
	/// 強化前のレベルを取得する。
	/// </summary>
	public ulong CurrentLevel{ get ; private set ; }

	/// <summary>
	/// 強化後のレベルを取得する。
	/// </summary>
	public ulong EnhancedLevel{ get ; private set ; }

	/// <summary>
	/// キャラクターのレアリティを取得する。
	/// </summary>
	public ulong Rarity{ get ; private set; }

	/// <summary>
	/// キャラクターの属性を取得する。
	/// </summary>
	public ElementType Element{ get ; private set; }

	/// <summary>
	/// キャラクター名を取得する。
	/// </summary>
	public string CharaName{ get ; private set ; }

	/// <summary>
	/// 強化後のプログレスバー情報を取得する。
	/// </summary>
	public ProgressBarArg[] ExpBarArgs{ get ; private set ; }

	/// <summary>
	/// 強化によって得られる経験値を取得する。
	/// </summary>
	public ulong ExpToGet{ get ; private set ; }

	/// <summary>
	/// 次のレベルに上がるのに必要な経験値を取得する。
	/// </summary>
	public ulong ExpToNextLevel{ get ; private set ; }

	/// <summary>
	/// 消費アイテム毎の必要数と所持数を取得する。
	/// </summary>
	public EnhanceSpendItemInfo[] SpendItemInfos{ get ; private set ; }

	/// <summary>
	/// 強化する為に消費するゴールドの量を取得する。
	/// </summary>
	public ulong GoldToExpend { get ; private set ; }

	/// <summary>
	/// キャラクターの強化後が上限レベルかどうか
	/// </summary>
	public bool IsEnhancedLevelMax { get ; private set; }

	/// <summary>
	/// キャラクターの現特殊能力レベルを取得する。
	/// </summary>
	public ulong CurrentSpecialSkillLevel { get ; private set ; }
}
