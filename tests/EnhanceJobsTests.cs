using System.Linq;
using GameServer;
using Xunit;

/// <summary>
/// The enhance menu's jobs from the start, as a user taps them: Bot A (data/start.json) holds gold, coins, items,
/// spare equipment and マルク at his max level. A tap on "cellPrefab(Clone)" picks the list's last cell.
/// </summary>
public class EnhanceJobsTests
{
	static GameServer.PlayerState Start(GameServer.Server server)
	{
		TestData.StartAtHome(server, "enhance-jobs");
		TestData.Run("event change_page enhance_top");
		return server.State.Accounts[0].Player;
	}

	[Fact]
	public void EvolveACharacterThenEnhanceOneWithItems()
	{
		using (var server = GameServer.Server.Start(0))
		{
			var player = Start(server);
			var marc = player["player_units"].Single(u => u.U("character_id") == 3);
			var screen = TestData.Run("click CharacterEvolutionButton", "click cellPrefab(Clone)", "click evolutionButton", "click ButtonPositive", "wait 5", "click screenCollider", "show");
			// the evolved unit's description: level 1 again
			Assert.Contains("UICharaDescription(Clone)\n", screen);
			Assert.Contains("label levelLabel: 1\n", screen);
			Assert.Equal((4UL, 1UL), (marc.U("rarity"), marc.U("level")));
			Assert.Equal(7UL, player["item_inventory"].Single(i => i.U("item_id") == 11).U("count"));

			// back at the menu, two books of experience for the last unit of the list, リナ
			Assert.Contains("button CharacterEnhanceButton", TestData.Run("click backButton", "show"));
			screen = TestData.Run("click CharacterEnhanceButton", "click cellPrefab(Clone)", "click plusButton", "click plusButton", "click enhanceButton", "click enterButton", "wait 5", "click closeButton", "show");
			Assert.Contains("label elemAndRarityTitleLabel: リナ", screen);
			Assert.Contains("label currentLevelLabel: 6\n", screen);
			Assert.Equal(6UL, player["player_units"].Single(u => u.U("character_id") == 2).U("level"));
			Assert.Equal(8UL, player["item_inventory"].Single(i => i.U("item_id") == 1).U("count"));
		}
	}

	[Fact]
	public void EnhanceEquipmentThenEvolveProtectAndUnprotectIt()
	{
		using (var server = GameServer.Server.Start(0))
		{
			var player = Start(server);
			// the last sword of the list, with the last piece of the materials' list (the spare bow) as material
			var sword = player["equipment_inventory"].Last(e => e.U("equipment_id") == 101001);
			var screen = TestData.Run("click EquipmentEnhanceButton", "click cellPrefab(Clone)", "click cellPrefab(Clone)", "click enterButton", "click enterButton", "wait 5", "click closeButton", "show");
			Assert.Contains("label elemAndRarityTitleLabel: ブロードソード", screen);
			Assert.Equal(20UL, sword.U("level"));
			Assert.Single(player["equipment_inventory"], e => e.U("equipment_id") == 102001);

			// at its max level it evolves; its description follows, where it is protected
			screen = TestData.Run("click backButton", "click backButton", "click EquipmentEvolutionButton", "click cellPrefab(Clone)", "click evolutionButton", "click ButtonPositive", "wait 5", "click screenCollider", "show");
			Assert.Contains("UIEquipmentDescription(Clone)\n", screen);
			Assert.Equal((101002UL, 1UL), (sword.U("equipment_id"), sword.U("level")));
			Assert.Equal(8UL, player["item_inventory"].Single(i => i.U("item_id") == 11).U("count"));
			TestData.Run("click favoriteButton");
			Assert.True((bool)sword["is_protected"]);

			// a long press on it in a list shows its description again, where it is unprotected
			Assert.Contains("button EquipmentEnhanceButton", TestData.Run("click backButton", "show"));
			screen = TestData.Run("click EquipmentEnhanceButton", "hold cellPrefab(Clone)", "show");
			Assert.Contains("UIEquipmentDescription(Clone)\n", screen);
			TestData.Run("click favoriteButton", "click backButton");
			Assert.False((bool)sword["is_protected"]);
		}
	}
}
