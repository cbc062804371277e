/*
 * Serializable snapshot of the player's own state: parties, units, inventories, equipment links,
 * follows, stamps, missions, released chapters, gacha counts and promotions, plus a raw
 * application status code.
 */
using System;

[Serializable]
public class PlayersSelfBody : BaseBody {
	public Players player;
	public Parties[] parties;
	public QuestResults[] quest_results;
	public PlayerUnits[] player_units;
	public EquipmentInventory[] equipment_inventory;
	public ItemInventory[] item_inventory;
	public OptionalEquipments[] optional_equipments;
	public PlayerUnitEquipments[] player_unit_equipments;
	public Follows[] follows;
	public PlayerStamps[] player_stamps;
	public PlayerMissionResults[] player_mission_results;
	public PlayerReleasedChapters[] player_released_chapters;
	public PlayerQuestStamps[] player_quest_stamps;
	public PlayerGachaCounts[] player_gacha_counts;
	public PlayerPromotionPresents[] player_promotion_presents;
	public uint application_status; //keep type safety for jsonutility

	/// <summary>
	/// Casts the raw uint and maps 0 to InService, so a payload without application_status reads as
	/// in service. Any other number is returned as cast, even one that ApplicationStatus does not
	/// define.
	/// </summary>
	public ApplicationStatus ApplicationStatus {
		get {
			ApplicationStatus result = (ApplicationStatus)application_status;
			if (result == 0) {
				// not set.
				return global::ApplicationStatus.InService;
			}
			return result;
		}
	}
}
