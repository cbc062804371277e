using UnityEngine;

/// <summary>
/// マルチルームの検索画面のViewModel。
/// </summary>
public class MultiRoomSearchInfo {
	/// <param name="player">プレイヤー情報</param>
	/// <param name="room">部屋の情報</param>
	public MultiRoomSearchInfo( PlayersBody.Player player , RoomsSearchBody.Room room ) {
		this.playerId = player.player_id;
		this.roomId = room.id;
		this.questId = room.quest_id;
		// Resolves the quest name at construction; the room's quest id must exist in master data.
		this.QuestName = BaseQuestsPeer.RetrieveByPK( room.quest_id ).Name();
		this.playerName = player.name;
		this.rank = player.rank;
		this.leaderCharacterId = player.leader_unit.character_id;
		this.leaderUnitLevel = player.leader_unit.level;
		this.roomTitle = room.title;
		// The room target value is cast to the enum without validation.
		this.roomTarget = (MultiRoomTargetRoomType)room.room_target;
		this.elementType = (player.leader_unit.element.HasValue) ? (ElementType?)(ElementType)(int)player.leader_unit.element.Value : null ;
		this.rarity = player.leader_unit.rarity ;
	}

	//===========================
	// プロパティ
	//===========================

	/// <summary>
	/// クエスト名
	/// </summary>
	public string QuestName { get ; private set ; }

	//===========================
	// フィールド
	//===========================

	/// <summary>
	/// プレイヤーId
	/// </summary>
	public ulong playerId;

	/// <summary>
	/// 部屋のId
	/// </summary>
	public ulong roomId;

	/// <summary>
	/// クエストのId
	/// </summary>
	public ulong questId;

	/// <summary>
	/// プレイヤー名
	/// </summary>
	public string playerName;

	/// <summary>
	/// プレイヤーのランク
	/// </summary>
	public ulong rank;

	/// <summary>
	/// リーダーキャラクターのID
	/// </summary>
	public ulong leaderCharacterId;

	/// <summary>
	/// リーダーキャラクターのレベル
	/// </summary>
	public ulong leaderUnitLevel;

	/// <summary>
	/// 部屋のタイトル
	/// </summary>
	public string roomTitle;

	/// <summary>
	/// ルームの募集条件のタイプ
	/// </summary>
	public MultiRoomTargetRoomType roomTarget;

	/// <summary>
	/// キャラクターの属性タイプ
	/// </summary>
	public ElementType? elementType;

	/// <summary>
	/// キャラクターのレアリティ
	/// </summary>
	public ulong rarity;
}
