using UnityEngine;

/// <summary>
/// マルチルームロビーのViewModel。
/// </summary>
public class MultiRoomLobbyInfo {
	/// <param name="friendBody">プレイヤーステータス</param>
	/// <param name="isMutualFollow">相互フォローの状態かどうか</param>
	/// <param name="isLeader">リーダーかどうか</param>
	/// <param name="isSelf">自分が対象かどうか</param>
	public MultiRoomLobbyInfo( FriendBody.Body friendBody , bool isLeader , bool isMutualFollow , bool isSelf ) {
		// Holds the full player body so the lobby can show detail without a further lookup.
		this.friendBody = friendBody ;
		this.isLeader = isLeader ;
		this.isMutualFollow = isMutualFollow ;
		this.isSelf = isSelf ;
	}

	//===========================
	// フィールド
	//===========================

	/// <summary>
	/// プレイヤーステータス（レベル、特殊能力など）
	/// </summary>
	public FriendBody.Body friendBody ;

	/// <summary>
	/// 相互フォローの状態かどうか
	/// </summary>
	public bool isMutualFollow ;

	/// <summary>
	/// リーダーかどうか
	/// </summary>
	public bool isLeader;

	/// <summary>
	/// 自分が対象かどうか
	/// </summary>
	public bool isSelf ;
}
