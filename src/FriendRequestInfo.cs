using UnityEngine;

/// <summary>
/// Follow flags are never set here and keep false until assigned.
/// </summary>
public class FriendRequestInfo {
	public FriendRequestInfo( PlayersBody.Player player ) {
		this.playerId = player.player_id;
		this.leaderCharacterId = player.leader_unit.character_id;
		this.name = player.name;
		this.totalPower = player.total_power;
		this.level = player.leader_unit.level;
		// A missing element stays null instead of defaulting to an enum value.
		this.elementType = (player.leader_unit.element.HasValue)? (ElementType?)(ElementType)(int)player.leader_unit.element.Value : null;
		this.rarity = player.leader_unit.rarity;
		this.rank = player.rank;
	}

	//=============================
	// フィールド
	//=============================

	/// <summary>
	/// フレンド登録対象のプレイヤーID
	/// </summary>
	public ulong playerId;

	/// <summary>
	/// リーダーキャラクターのID
	/// </summary>
	public ulong leaderCharacterId;

	/// <summary>
	/// プレイヤー名
	/// </summary>
	public string name;

	/// <summary>
	/// 総合戦闘力
	/// </summary>
	public ulong totalPower;

	/// <summary>
	/// キャラクターのレベル
	/// </summary>
	public ulong level;

	/// <summary>
	/// キャラクターの属性タイプ
	/// </summary>
	public ElementType? elementType;

	/// <summary>
	/// キャラクターのレアリティ
	/// </summary>
	public ulong rarity;

	/// <summary>
	/// ランクの値
	/// </summary>
	public ulong rank;

	/// <summary>
	/// フォローしているかどうか
	/// </summary>
	public bool isFollowingTarget;

	/// <summary>
	/// フォローされているかどうか
	/// </summary>
	public bool isFollower;
}
