using UnityEngine;

/// <summary>
/// プレビューに再生する Motion のアニメーション名
/// </summary>
public enum MotionPreviewAnimationNames
{ 
	breath,
	dash
}


/// <summary>
/// カットインに再生する Motion のアニメーション名
/// </summary>
public enum MotionWeaponAnimationNames
{
	attack_large,
	attack_middle,
	breath,
	breath_step,
	cast,
	cast_step,
	cast_opening,
	damage_back,
	damage_down,
	damage_knockout,
	dash,
	pleasure,
	pleasure_loop,
	resurrection,
	support,
	walk,
}


/// <summary>
/// マルチのターゲットルーム表示 ( ClanQuestLobby用 ) のタブの種類です。
/// </summary>
public enum MultiRoomTargetRoomType
{
    Solo,
    Everyone,
    FriendOnly,
    Private,
    ClanMemberOnly,
}


/// <summary>
/// ナビが再生できるアニメーション名
/// </summary>
/// <remarks>
/// ナビが再生できるアニメーションの情報は XLSX では管理してない。Unity で再生してリストアップして、
/// XML に書き出した。そこから C# を生成した。
/// </remarks>
public enum NaviSDAnimationNames
{
	anger, 
	breath,
	damage,
	laugh,
	ridicule,
	sad,
	shy,
	stretch,
	surprise,
	sweet,
	talk, 
	walk, 
}


/// <summary>
/// さまざまなプレゼントの種類です。データベースにもこの値を絵登録しているので、数値を変えないでください。
/// </summary>
public enum PresentType : int
{
	Character = 1,	
	Equipment = 2,
	Item = 3,
	PurchasedCoin = 4,		//	有償コイン
	Gold = 5,
	ChatStamp = 6,
	
	/// <summary>
	/// A new present type must take a number not already stored; 8 is the next unused one.
	/// </summary>
	AdditionalEquipmentInventory = 7,
}


/// <summary>
/// プログレスゲージが tween する数値の情報です。
/// </summary>
public struct ProgressBarArg
{
    /// <summary>
    /// For example startVal 0, endVal 1 and durationSecond 0.5 tween from 0 to 1 in half a second.
    /// A default value has all three fields at 0.
    /// </summary>
    public float startVal;
    public float endVal;
    public float durationSecond;
}


/// <summary>
/// 表示するSpineモデルの基本モーションを表したenumです。
/// </summary>
public enum ScenarioBasicMotion
{
	Normal		= 0x01,		//!< 直立の基本モーション
	Walk		= 0x02,		//!< 歩く動き
	Talk		= 0x04,		//!< しゃべっている動き
	/// <summary>
	/// These values are not bits: Talk | Normal gives 0x05, which is Stretch, so members must not
	/// be combined.
	/// </summary>
	Stretch		= 0x05,		//!< 背伸び
	Laugh		= 0x06,		//!< 笑顔
	Anger		= 0x07,		//!< 怒り
	Surprise	= 0x08,		//!< 驚き
	Shy			= 0x09,		//!< 恥ずかしがり
	Sweet		= 0x0A,		//!< 甘え
	Damage		= 0x0B,		//!< だめー
	Sad			= 0x0C,		//!< 残念
	Decide		= 0x0D,		//!< 決め
	Tired		= 0x0E,		//!< 疲れ
	Victory		= 0x0F,		//!< 勝利
	Defeat		= 0x10,		//!< 敗北
	/// <summary>
	/// 0x15 is 21, so the values 17 to 20 between Defeat and Ridicule have no name.
	/// </summary>
	Ridicule	= 0x15,		//!< かかってきな
	NaviWalk	= 0x16,		//ナビ専用の歩き
}


/// <summary>
/// シナリオ上の敵のモーション
/// </summary>
public enum ScenarioEnemyMotion
{
}


/// <summary>
/// 装備専用Spineが再生するモーション名のenumです。
/// </summary>
public enum ScenarioEquippedCharaMotion
{
	/// <summary>
	/// Starts at 0x65 (101), so these values never overlap ScenarioBasicMotion's 0x01–0x16.
	/// </summary>
	Breath			= 0x65,		//!< キャラクターが待機
	AttackMiddle	= 0x66,		//!< 弱攻撃
	AttackLarge		= 0x67,		//!< 強攻撃
	CastOpening		= 0x68,		//!< 魔法詠唱開始
	Cast			= 0x69,		//!< 魔法詠唱
	Support			= 0x6A,		//!< 支援モーション
	DamageKnockOut	= 0x6B,		//!< 大ダメージ
	DamageBack		= 0x6C,		//!< 小回転ダメージ
	DamageDown		= 0x6D,		//!< 回転ダメージ
	Pleasure		= 0x6E,		//!< 嬉しがるモーション
	ReSurrection		= 0x6F,		//!< 復活　一旦名前っぽいのを用意しました
	Dash			= 0x70,		//!< 戦闘ダッシュ
	BreathStep		= 0x71,		//!< キャラクターが細かく移動
	CastStep		= 0x72,		//!< 魔法詠唱中の細かい動き
	Walk			= 0x73,		//!< 移動
}


/// <summary>
/// シナリオモード
/// </summary>
/// <remarks>
/// 使うモードが増えたら随時追加してください
/// </remarks>
public enum ScenarioMode
{
	None				= 0x00,
	TwoDbgStandSpine	= 0x01,
	ThreeDbgSDSpine		= 0x02,
	ThreeDbgStandSpine	= 0x03,

	/// <summary>
	/// 0x63 is 99; the values from 0x04 up to 98 have no name.
	/// </summary>
	Battle				= 0x63,
}


/// <summary>
/// シナリオ上のポジション
/// </summary>
public enum ScenarioPosition
{
	None	= 0x00,
	Left	= 0x01,
	Center	= 0x02,
	Right	= 0x03,
}


/// <summary>
/// シナリオ用Spineの種類
/// </summary>
public enum ScenarioSpineType
{
	BasicSD				= 0x00,
	WeaponEquippingSD	= 0x01,
	Stand				= 0x02,
	NaviSD				= 0x03,
}


/// <summary>
/// シナリオ中に使うSEのenumです(命名規約はclass参照)
/// </summary>
/// <remarks>
/// 外から呼ぶ時はSoundManager.Instance.Play(SeType)
/// </remarks>
public enum SeType
{
	/// <summary>
	/// The hundreds digit groups the sounds: 1xx for screen input and gauges, 2xx for battle, 3xx
	/// for results.
	/// </summary>
	SeGameStart							= 101,		//クエスト開始

	SeTargetLine						= 102,		//ターゲットライン

	SeGaugeUp							= 103,		//上昇ゲージ

	SePushButton						= 104,		//タップ音
	SeNegativePushButton				= 105,		//拒否音

	SeSellButton						= 106,		//売却音

	SeBattleAppearMonster				= 201,		//バトル中表示のアニメ
	SeBattleDisappearMonster			= 202,		//バトル中消去のアニメ
	SeBattleDamage						= 203,		//ダメージエフェクトアニメ
	SeBattleSkill						= 204,		//通常スキル発動時
	SeBattleSpecialSkill				= 205,		//特技発動時
	SeBattleItemDrop					= 207,		//バトルアイテムドロップ時
	SeBattleTreasureBoxDrop				= 208,		//宝箱ドロップ時
	SeDropItemAbsorption				= 209,		//ドロップアイテムを獲得表示
	SeUltimateBreakCutin				= 210,		//ULブレイクのカットイン
	SeBattleDisappearBoss				= 211,		//ボスのキャラ消去
	SeBattleGoldDrop					= 212,		//獲得ゴールド演出

	SeResultStar						= 301,		//リザルト★点灯音
}


/// <summary>
/// キャラクターボイスの種類(値がボイスID: character_voice_{キャラID}_{ID:D3})
/// </summary>
public enum VoiceType
{
	Conversation1	= 1,
	Conversation2	= 2,
	Conversation3	= 3,
	Conversation4	= 4,
	Conversation5	= 5,
	Service1	= 6,
	Service2	= 7,
	Service3	= 8,
	Service4	= 9,
	TapGlad	= 10,
	TapPleasure	= 11,
	TapPleasure2	= 12,
	TapShy	= 13,
	TapSurprise	= 14,
	TapAngly	= 15,
	Glad	= 16,
	VeryGlad	= 17,
	BattleStartFiresWave	= 18,
	BattleStartBossWave	= 19,
	AutoAttackLow	= 20,
	AutoAttackMiddle	= 21,
	AutoAttackHight	= 22,
	TriggerAttack	= 23,
	TriggerBuff	= 24,
	TriggerDebuff	= 25,
	TargetDamageLow	= 26,
	TargetDamageMiddle	= 27,
	TargetDamageHight	= 28,
	TargetBuff	= 29,
	Guard	= 30,
	Dead	= 31,
	SpecialSkill1	= 32,
	SpecialSkill2	= 33,
	SpecialSkill3	= 34,
	SpecialSkill4	= 35,
	SpecialSkill5	= 36,
	UltimateBreak	= 37,
}


/// <summary>
/// 基本パラメータ(値はステータスを読むレベル)
/// </summary>
public enum BasicParameter
{
	Pow = 1,
}


/// <summary>
/// 並び順
/// </summary>
public enum SortOrder
{
	/// <summary>
	/// There is no 0, so default(SortOrder) is not a named member.
	/// </summary>
	Ascendant = 1,	// 昇順
	Descendant = 2,	// 降順
}


/// <summary>
/// キャラクターのソート
/// </summary>
public enum SortType
{
	/// <summary>
	/// Each member is its own bit, so members can be OR'd into one mask, e.g. Rarity | Level is 4 +
	/// 8 = 12. None is 1, not 0, so a zero mask matches no member.
	/// </summary>
	None		= 1 << 0,
	GetTime		= 1 << 1,
	Rarity		= 1 << 2,
	Level		= 1 << 3,
	TotalPower	= 1 << 4,
	HP			= 1 << 5,
	Attack		= 1 << 6,
	Defense		= 1 << 7,
	MagicAttack	= 1 << 8,
	MagicDefense= 1 << 9,
	Element		= 1 << 10,
	Type		= 1 << 11,	// 装備種別
	CrystalNumber	= 1 << 12,	// キャラクター番号
}


/// <summary>
/// ステータス属性表示種類
/// </summary>
public enum StatusElementType
{
	/// <summary>
	/// Values count up from 0 with no explicit numbers after Fire, so inserting a member shifts
	/// every later one; Dark is 4.
	/// </summary>
	Fire = 0,		//!< 火
	Water,			//!< 水
	Wood,			//!< 木
	Light,			//!< 光
	Dark,			//!< 闇
}


/// <summary>
/// ステータス表示種類
/// </summary>
public enum StatusParameterType
{
	/// <summary>
	/// Same implicit numbering from 0: inserting a member shifts every later value; Critical is 7.
	/// </summary>
	Hp = 0,				//!< HP
	Attack,				//!< 攻撃力
	Defense,			//!< 防御力
 	MagicAttack,		//!< 魔法攻撃力
 	MagicDefense,		//!< 魔法防御力
	Agility,			//!< 敏捷性
	Dexterity,			//!< 器用さ
	Critical,			//!< クリティカル率
}


/// <summary>
/// ストーリー画面のアニメーション名室
/// </summary>
public enum StoryAnimationNames
{
	anger,
	damage,
	laugh,
	normal,
	ridicule,
	sad,
	shy,
	surprise,
	sweet,
}


/// <summary>
/// 垂直同期の種類(QualitySettings.vSyncCount の値)
/// </summary>
public enum VSyncType
{
	OffVsync = 0,
}


/// <summary>
/// ゲームで使用するフレームレートタイプ
/// </summary>
public enum TargetFrameRateType
{
	/// <summary>
	/// Read as frames per second: 15 gives about 67 ms per frame, 30 about 33 ms, 60 about 16.7 ms.
	/// </summary>
	LessMovementPage = 15,
	DefaultPage = 30,
	EffectPage = 60,
}


/// <summary>
/// スキルのターゲットの種類を表します。
/// </summary>
/// <remarks>
/// このファイルは MasterData の再生成の時は自動生成されません。
/// MasterData で定義が変更されたら、ここを変更する。
/// </remarks>
public enum TargetType : int
{
	Unknown					= 0x00,
	SelectedEnemy			= 0x01,
	RandomEnemy				= 0x02,
	AllEnemies				= 0x03,
	SelectedMember			= 0x04,
	RandomMember			= 0x05,
	AllMembers				= 0x06,
	Trigger					= 0x07,
	SelectedDeadMember		= 0x08,
	RandomDeadMember		= 0x09,
	AllDeadMembers			= 0x0a,
}


/// <summary>
/// キャラクター画像、装備画像、アイテム画像などの種類です。
/// 各画像閲覧ツールで分けて、定型サイズ画像を加工量を減らす
/// </summary>
public enum ThumbnailType
{
	characterThumbnail,
	equipmentThumbnail,
	itemThumbnail,
	etcThumbnail,
}


/// <summary>
/// チュートリアルダイアログのタイプ
/// </summary>
public enum TutorialBattleDialogType
{
	Flick,								//フリック誘導
	SpecialSkill,						//特性使用誘導
	UltimateSpecialSkill,				//UL武器スキル使用誘導
}


/// <summary>
/// チュートリアルのクリア条件ポイントの種類です。
/// id に値を代入するのであって、true のフラグの回数を意味しないので注意してください。
/// </summary>
public enum TutorialClearType
{
	Start							= 0,	// オートで進むポイント
	DisplayedFirstLandedHome		= 5,
	DisplayedOptionalEquipment		= 10,	// オート
	DisplayedEventQuest				= 20,	// オート
	DisplayedMultiQuest				= 30,	// オート
	Finished						= 100,	// オート
}


/// <summary>
/// チュートリアルで頻出するミッションの種類です。
/// 弱いが、手っ取り早くエリアを絞って探せる。
/// クエストタイプが header0 = 2 で、help_id が以下のリストに入っているのを探す。
/// </summary>
public enum TutorialMissionType
{
	PartyChange			= 45,	//パーティ編成
	CharacterEnhance	= 46,	//キャラ育成（強化）
	EquipmentChange		= 47,	//装備
	OptionalEquipment	= 48,	//オプション装備

	//--- メインボタン入力場所 ---//
	EquipmentEnhance	= 49,
	CharacterEvolution	= 50,
	EquipmentEvolution	= 51,
	
	QuestMulti			= 52,
}
