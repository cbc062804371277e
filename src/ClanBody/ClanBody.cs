/*
 * Clan data bodies: a clan record, its members, the lobby view that combines a membership flag,
 * the clan, members, in-clan ranking and event chapter, search results, and single and listed join
 * requests. Only Member holds logic: it derives the character figure shown in the lobby from
 * master data.
 */
namespace ClanBody
{
	//クラン
	public class Clan : BaseBody {
		public ulong id; //nullable
		public ulong clan_type; //nullable
		public string name; //nullable
		public string message; //nullable
		public string announcement; //nullable
		public ulong requirement_total_power; //nullable
		public bool is_auto_approval; //nullable
		public ulong owner_player_id; //nullable
		public ulong capacity; //nullable
		public ulong member_count; //nullable
		public ulong created_at; //nullable
		public ulong updated_at; //nullable
	}

	//メンバー
	public class Member : BaseBody {
		public ulong player_id; //nullable
		public string player_name; //nullable
		public ulong character_id; //nullable
		public ulong? weapon_id; //nullable
		public ulong? effectual_armor_id; //nullable
		public ulong? appearance_armor_id; //nullable

		/// <summary>
		/// Built again on every read. It first picks the shown armor from the appearance armor,
		/// effectual armor and character. It then pairs the basic motion set for the bare-hand
		/// equipment's animation type with the character's bust size and an asset name built from
		/// the character, that armor and the bare-hand id, so the figure never carries a weapon.
		/// </summary>
		public SpineHelper.UnitData ClanLobbySpineData {
			get {
				ulong looksArmorId = UnitInfo.GetLooksArmorId (appearance_armor_id, effectual_armor_id, character_id);
				return new SpineHelper.UnitData (
					UnitCtrl.CreateMotionType (UnitCtrl.MotionPackType.Basic, BaseEquipmentsPeer.RetrieveByPK (Equipments.BARE_HAND_ID, null).GetAnimationType ()), BaseCharactersPeer.RetrieveByPK (character_id, null).BustSize (), UnitCtrl.CreateAssetName (character_id, looksArmorId, Equipments.BARE_HAND_ID));
			}
		}
	}

	//クランロビーのレスポンス
	public class Lobby : BaseBody {
		public bool is_join; //nullable
		public Clan clan;
		public Member[] members;
		public RankingLobby ranking;
		/// <summary>
		/// A nullable ulong lets a missing value be told apart from id zero.
		/// </summary>
		public ulong? current_event_chapter_id; //nullable
		public long? join_request_count; //nullable //加入申請中である場合のみ存在
	}

	//クラン検索結果
	public class Search : BaseBody {
		public Clan[] clans;
	}

	//プレイヤーがクラン参加申請している情報一つ分
	public class PlayerClanJoinRequests : BaseBody {
		public ulong id; //nullable
		public ulong clan_id; //nullable
		public ulong player_id; //nullable
		public ulong created_at; //nullable
		public ulong updated_at; //nullable
	}

	//クラン申請一覧
	public class Requests : BaseBody {
		public PlayerClanJoinRequests[] requests;
	}

	//クラン内ランキング
	public class RankingLobby : BaseBody {
		public bool is_in_session; //nullable
		public ulong rank; //nullable
		public long next_score_diff; //nullable
	}
}
