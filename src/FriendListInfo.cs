using UnityEngine;

public class FriendListInfo {
	public FriendListInfo( PlayersBody.Player playerData , bool isFollowingTarget , bool isFollower  ) {
		this.playerId = playerData.player_id ;
		// The leader unit must be present; its element may be missing and then becomes null.
		this.leaderCharacterId = playerData.leader_unit.character_id;
		this.name = playerData.name;
		this.rank = playerData.rank;
		this.totalPower = playerData.total_power;
		this.level = playerData.leader_unit.level;
		this.lastLoginUnixTimestampMilliSec = playerData.last_updated_at ;
		// A missing element maps to null rather than a default enum value, so the UI can tell
		// "none" from a real element.
		this.elementType = (playerData.leader_unit.element.HasValue)? (ElementType?)(ElementType)(int)playerData.leader_unit.element.Value : null;
		this.rarity = playerData.leader_unit.rarity;
		this.isFollowingTarget = isFollowingTarget ;
		this.isFollower = isFollower ;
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
	/// ランクの値
	/// </summary>
	public ulong rank;

	/// <summary>
	/// 総合戦闘力
	/// </summary>
	public ulong totalPower;

	/// <summary>
	/// キャラクターのレベル
	/// </summary>
	public ulong level;

	/// <summary>
	/// 最終ログイン日時
	/// </summary>
	public ulong lastLoginUnixTimestampMilliSec ;

	/// <summary>
	/// キャラクターの属性タイプ
	/// </summary>
	public ElementType? elementType;

	/// <summary>
	/// キャラクターのレアリティ
	/// </summary>
	public ulong rarity;

	/// <summary>
	/// フォローしているかどうか
	/// </summary>
	public bool isFollowingTarget;

	/// <summary>
	/// フォローされているかどうか
	/// </summary>
	public bool isFollower;
}
