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
	public void TheEvolutionAnimationShowsItsRootAndAnEquipmentListsCellsHoldTheirPieces()
	{
		using (var server = GameServer.Server.Start(0))
		{
			Start(server);
			// each cell of an equipment list tells the piece it shows
			TestData.Run("click EquipmentEnhanceButton");
			var cells = UnityEngine.Object.FindObjectsOfType<UIEquipmentCell>().Where(c => c.EquipmentInventory != null).ToArray();
			Assert.NotEmpty(cells);
			Assert.All(cells, c => Assert.Same(c.EquipmentInventory, c.EquipmentInfo.equipmentInventory));

			// the root of what the evolution's animation shows is shown while it plays
			TestData.Run("click backButton", "click CharacterEvolutionButton", "click cellPrefab(Clone)", "click evolutionButton", "click ButtonPositive");
			var page = UnityEngine.Object.FindObjectOfType<UIPageCharacterEvolution>();
			Assert.True(page.transform.Find("activateRootForEvolutionAnim").gameObject.activeSelf);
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
			Assert.Contains("slider expSlider: 0\n", screen);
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

	[Fact]
	public void SellEquipmentThenExpandTheInventory()
	{
		using (var server = GameServer.Server.Start(0))
		{
			var player = Start(server);
			var last = player["equipment_inventory"].Last();
			var coins = player.Player.U("purchased_coin_service");
			var screen = TestData.Run("click SellEquipmentsButton", "click cellPrefab(Clone)", "click sellButton", "click enterButton", "show");
			Assert.Contains("label messageLabelBase(Clone): DIC_EQUIPMENT_SALE_RESULT_DIALOG_NO_ITEMS_MESSAGE", screen);
			Assert.DoesNotContain(last, player["equipment_inventory"]);
			Assert.Equal(100100UL, player.Player.U("gold"));
			Assert.Contains("label goldLabel: DIC_GOLD_FORMAT1 100100\n", screen);

			screen = TestData.Run("click ButtonPositive", "click spreadInventoryButton", "click ButtonPositive", "show");
			Assert.Contains("label messageLabelBase(Clone): DIC_EXPAND_BOX_DIALOG_RESULT_MESSAGE", screen);
			Assert.Contains("label coinLabel: " + (coins - 1) + "\n", screen);
			Assert.Equal(5UL, player.Player.U("additional_equipment_inventory"));
		}
	}

	[Fact]
	public void AProtectedPieceIsNotPickedForSaleAndAnEquippedOneIsDetachedFirst()
	{
		using (var server = GameServer.Server.Start(0))
		{
			var player = server.State.Accounts[0].Player;
			// the last piece of the list is リナ's weapon
			var last = player["equipment_inventory"].Last();
			var rina = player["player_units"].Single(u => u.U("character_id") == 2);
			player["player_unit_equipments"].Single(e => e.U("player_unit_id") == rina.U("id") && e.U("equipment_type") == 1 && e.U("number") == 1)["stock_equipment_id"] = last["id"];
			Start(server);

			// an equipped piece asks to be detached, then it can be picked
			var screen = TestData.Run("click SellEquipmentsButton", "click cellPrefab(Clone)", "show");
			Assert.Contains("button detachButton", screen);
			screen = TestData.Run("click detachButton", "click ButtonPositive", "click cellPrefab(Clone)", "show");
			Assert.Contains("label badgeLabel: 1\n", screen);
			Assert.Contains("button sellButton\n", screen);

			// once protected (from its description, a long press away) it is no longer picked, nor can be
			screen = TestData.Run("hold cellPrefab(Clone)", "click favoriteButton", "click backButton", "click cellPrefab(Clone)", "show");
			Assert.True((bool)last["is_protected"]);
			Assert.DoesNotContain("label badgeLabel", screen);
			Assert.Contains("button sellButton (disabled)", screen);
		}
	}

	[Fact]
	public void EvolveAnItemListTheItemsAndDescribeACharacter()
	{
		using (var server = GameServer.Server.Start(0))
		{
			var player = Start(server);
			// five crystals make a large one
			var screen = TestData.Run("click ItemEvolutionListButton", "click 進化の結晶", "click evolutionButton", "show");
			Assert.Contains("UIItemEvolutionResultDialog(Clone)\n", screen);
			Assert.Equal(5UL, player["item_inventory"].Single(i => i.U("item_id") == 11).U("count"));
			Assert.Equal(1UL, player["item_inventory"].Single(i => i.U("item_id") == 12).U("count"));

			// the menu's item list: the items it shows, with what Bot A holds
			screen = TestData.Run("click okButton", "event change_page menu", "event MenuItemListClick", "show");
			Assert.Contains("UIPageItemsList(Clone)\n", screen);
			Assert.Contains("label nameLabel: 精霊の欠片\n", screen);

			// a long press on the last unit of a list (マルク, at his max level) describes him
			screen = TestData.Run("event change_page enhance_top", "click CharacterEnhanceButton", "hold cellPrefab(Clone)", "show");
			Assert.Contains("UICharaDescription(Clone)\n", screen);
			Assert.Contains("label charactrDescriptionLabel: 黒魔道士\n", screen);
			Assert.Contains("label levelLabel: DIC_LEVEL_EMPHASIZED_FORMAT1 50\n", screen);
			Assert.Contains("UIPageCharacterListRoot(Clone)\n", TestData.Run("click backButton", "show"));
			// opened again, it shows the same
			Assert.Equal(screen, TestData.Run("hold cellPrefab(Clone)", "show"));
		}
	}
}
