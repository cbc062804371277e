/*
 * Holds shared constants and lookups for the battle scene: field bundle names, cache-relative USM
 * movie paths, an enemy shader, damage-flash settings and spawn positions. Static readonly fields
 * are set when the class is first used, so PathUtil.CacheDataPath and Shader.Find are evaluated at
 * that moment. Spawn lookups never fail. An unknown player index or enemy key falls back to a
 * fixed position.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

// バトルシーンで共通して使用する定数・データなどをまとめたクラス
public static class BattleCommon
{
	// *** フィールドアセットバンドル関連
	// 指定したフィールド適用IDからアセットバンドル名を生成する
	public static string FieldAssetBundleName( ulong fieldID ) { return string.Format( FIELD_BUNDLE_NAME_FORMAT, fieldID ); }
	/// <summary>
	/// D4 zero-pads the ID to at least four digits, so 12 gives "f0012" and 12345 gives "f12345".
	/// </summary>
	const string FIELD_BUNDLE_NAME_FORMAT = "f{0:D4}";
	public const string FIELD_PREFAB_NAME = "field";

	// *** エフェクトアニメーションUSMファイル関連
	public const string EFFECT_ANIMATION_FILE_NAME_FORMAT = "skill_effect_{0}.usm";
	/// <summary>
	/// This resolves to CacheDataPath/skill_effect/usm. It must stay above the fields that combine
	/// with it, because static readonly initializers run in textual order.
	/// </summary>
	public static readonly string USM_DIR_PATH = Path.Combine( Path.Combine( PathUtil.CacheDataPath, "skill_effect" ), "usm" );

	// *** バトルシーン用USMファイル関連
	public static readonly string BATTLE_USM_DIR_PATH = Path.Combine( Path.Combine( PathUtil.CacheDataPath, "battle" ), "usm" );
	/// <summary>
	/// BATTLE_USM_DIR_PATH is declared on the line above, so it is already set here. If it were
	/// moved below, it would still be null and Path.Combine would throw.
	/// </summary>
	public static readonly string BOSS_APPEAR_USM_FILE_PATH = Path.Combine( BATTLE_USM_DIR_PATH, "bossAppear.usm" );
	public static readonly string GAME_OVER_USM_FILE_PATH = Path.Combine( BATTLE_USM_DIR_PATH, "gameover.usm" );
	public static readonly string BATTLE_START_USM_FILE_PATH = Path.Combine( BATTLE_USM_DIR_PATH, "battleStart.usm" );
	public static readonly string STAGE_CLEAR_USM_FILE_PATH = Path.Combine( BATTLE_USM_DIR_PATH, "stageclear.usm" );

	/// <summary>
	/// The format yields skill_effect_401010001.usm inside USM_DIR_PATH, the same folder as the
	/// per-skill effect files.
	/// </summary>
	public static readonly string POISON_DAMAGE_USM_FILE_PATH = Path.Combine( USM_DIR_PATH, string.Format( EFFECT_ANIMATION_FILE_NAME_FORMAT, "401010001" ) );
	public static readonly string REGEN_RECOVERY_NORMAL_USM_FILE_PATH = Path.Combine( USM_DIR_PATH, string.Format( EFFECT_ANIMATION_FILE_NAME_FORMAT, "303110001" ) );

	public const int CONTINUE_USE_COIN_COUNT = 5;
	public const float END_COUNT_DOWN_SEC = 10f;

	// シェーダー
	public static readonly Shader ENEMY_SHADER = Shader.Find( "Custom/Battle/EnemySkeleton" );

	// ダメージ点滅処理関連
	public static readonly Color FLASHING_COLOR_OF_DAMAGE = new Color( 1, 0.4f, 0.4f );
	public const float FLASHING_INTERVAL_OF_DAMAGE = 0.07f;
	public const int FLASHING_COUNT_OF_DAMAGE = 2;

	// 奥義の有効時間(単位:秒)
	public const float OUGI_EXPIRE_TIME = 5f;

	// *** プレイヤースポーン関連
	static readonly Vector3[] playerSpawnPositions =
	{
		new Vector3(1.20f, 0f, 13.42f),
		new Vector3(2.60f, 0f, 13.75f),
		new Vector3(3.63f, 0f, 14.09f),
		new Vector3(4.88f, 0f, 14.488f)
	};

	// プレイヤーユニット表示サイズ割合
	// 1.0f = 指定したサイズ
	public const float PLAYER_UNIT_SIZE_RATE = 0.55f;

	// *** エネミースポーン関連
	static readonly Dictionary<ulong, Vector3> enemySpawnPositionMap =
		new Dictionary<ulong, Vector3>()
		{
            { 10000ul, new Vector3( 0.00f, 1.20f, 27.00f ) },
			{ 10011ul, new Vector3(-1.50f, 0.90f, 25.00f ) },
			{ 10020ul, new Vector3( 0.00f, 1.20f, 26.00f ) },
			{ 10030ul, new Vector3( 0.00f, 1.20f, 25.00f ) },

			{ 11000ul, new Vector3(-1.50f, 0.90f, 26.00f ) },
			{ 12000ul, new Vector3(-2.50f, 0.90f, 26.00f ) },
			
			{ 21001ul, new Vector3(-4.50f, 0.90f, 25.00f ) },
			{ 21002ul, new Vector3( 2.00f, 0.90f, 26.00f ) },
			{ 22001ul, new Vector3(-5.50f, 0.90f, 25.00f ) },
			{ 22002ul, new Vector3(-1.00f, 0.90f, 26.00f ) },
			{ 23001ul, new Vector3(-4.00f, 0.90f, 25.00f ) },
			{ 23002ul, new Vector3( 1.00f, 0.90f, 26.00f ) },
			{ 32000ul, new Vector3(-1.50f, 0.90f, 26.00f ) },
			{ 32001ul, new Vector3(-5.50f, 0.90f, 25.00f ) },
			{ 32002ul, new Vector3( 2.50f, 0.90f, 27.00f ) },
			{ 33000ul, new Vector3(-1.00f, 0.90f, 26.00f ) },
			{ 33001ul, new Vector3(-5.00f, 0.90f, 25.00f ) },
			{ 33002ul, new Vector3( 4.00f, 0.90f, 27.00f ) },
			{ 33010ul, new Vector3(-1.00f, 0.90f, 26.00f ) },
			{ 33011ul, new Vector3(-5.50f, 0.90f, 25.00f ) },
			{ 33012ul, new Vector3( 3.50f, 0.90f, 27.00f ) }
		};

	/// <summary>
	/// Returned by EnemySpawnPosition for any key that is not in the map above.
	/// </summary>
	static readonly Vector3 defaultEnemySpawnPosition = new Vector3( -0.22f, 1.5f, 27.27f );

	// 雑魚敵ユニット表示サイズ割合
	// 1.0f = 指定したサイズ
	public const float ENEMY_NORMAL_UNIT_SIZE_RATE = 1.6f;

	// ボスユニット表示サイズ割合
	// 1.0f = 指定したサイズ
	public const float ENEMY_BOSS_UNIT_SIZE_RATE = 1.8f;

	// 指定したインデックスに対応するプレイヤー位置を返す(範囲外なら先頭の位置)
	public static Vector3 PlayerSpawnPosition( int posIndex )
	{
		// Any index outside 0 to 3 falls back to the first slot. For example, -1 or 4 both return
		// (1.20, 0, 13.42).
		if( (posIndex < 0) || (posIndex >= playerSpawnPositions.Length) ) {
			return playerSpawnPositions[0];
		}

		return playerSpawnPositions[posIndex];
	}

	// 指定した座標値に対応するエネミー位置を返す(未定義ならデフォルト位置)
	public static Vector3 EnemySpawnPosition( ulong coordValue )
	{
		Vector3 p;
		// A key of 10011 returns (-1.5, 0.9, 25). A key missing from the map, such as 99999,
		// returns the default position.
		if( enemySpawnPositionMap.TryGetValue( coordValue, out p ) ) {
			return p;
		} else {
			return defaultEnemySpawnPosition;
		}
	}

	public static readonly Color CHAT_NORMAL_TEXT_COLOR = new Color( 0.0f, 0.0f, 0.0f );
	public static readonly Color CHAT_SYSTEM_TEXT_COLOR = new Color( 1.0f, 0.0f, 0.0f );
}
