/*
 * Tests game rules on real objects: a unit's status and total power from its level and equipment,
 * filtering and sorting of the equipment list, and a battle unit's damage and death motions timed
 * on the engine's clock. The status and list tests set up master rows in the entity cache through
 * the Inventory helper, each test under its own block of ids. The battle tests build a unit on a
 * spine object, advance time with Engine.RunFor, and check when each callback fires.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class RulesTests
{
	// Master rows go into the program's own entity cache, under ids no other test uses, so the
	// peers find them without a database.
	static EquipmentInventory Inventory (ulong id, ulong level, long createdAt, Equipments.EquipmentType type, EquipmentCategoryType category,
		ulong rarity, ulong minAttack, ulong maxAttack, ulong fire, ulong water)
	{
		// Each call takes three ids: id for the inventory row, id + 1 for the equipment master and
		// id + 2 for its parameters, so the ids passed in must be at least three apart.
		var equipment = new Equipments ();
		equipment.SetId (id + 1);
		equipment.SetEquipmentType ((ulong)type);
		equipment.SetCategory ((ulong)category);
		equipment.SetRarity (rarity);
		EntityCache.SetEntityForKey (equipment, id + 1);

		var parameter = new EquipmentParameters ();
		parameter.SetId (id + 2);
		parameter.SetEquipmentId (id + 1);
		// With levels 1 to 10, a level-4 item sits 3/9 of the way from min to max attack; for 100
		// to 190 that gives 100 + 90 * 3 / 9 = 130.
		parameter.SetMaxLevel (10);
		parameter.SetMinAttack (minAttack);
		parameter.SetMaxAttack (maxAttack);
		// The element min equals the max, so the element value is the same at every level.
		parameter.SetMinElementFire (fire);
		parameter.SetMaxElementFire (fire);
		parameter.SetMinElementWater (water);
		parameter.SetMaxElementWater (water);
		EntityCache.SetEntityForKey (parameter, id + 2);
		// This lookup key lets the parameters be found from the equipment id alone.
		EntityCache.SetPrimaryKeyForKey<EquipmentParameters> (id + 2, "RetrieveByEquipmentId_" + (id + 1));

		var inventory = new EquipmentInventory ();
		inventory.SetId (id);
		inventory.SetEquipmentId (id + 1);
		inventory.SetLevel (level);
		inventory.SetCreatedAt (createdAt);
		return inventory;
	}

	[Fact]
	public void UnitStatusAndTotalPowerAtItsLevelAddEquipmentAndOnlyTheOptionalEquipmentItCanEquip ()
	{
		var parameter = new CharacterParameters ();
		parameter.SetId (97101);
		parameter.SetCharacterId (97100);
		parameter.SetRarity (3);
		parameter.SetMaxLevel (50);
		parameter.SetMinHp (100);
		parameter.SetMaxHp (590);
		parameter.SetMinAttack (10);
		parameter.SetMaxAttack (59);
		EntityCache.SetEntityForKey (parameter, 97101);
		// The key combines character id and rarity, so it must match the unit's rarity of 3 set
		// below.
		EntityCache.SetPrimaryKeyForKey<CharacterParameters> (97101, "RetrieveByCharacterIdAndRarity_97100_3");
		var sword = new CharacterEquipments ();
		sword.SetId (97102);
		sword.SetCharacterId (97100);
		sword.SetCategory ((ulong)EquipmentCategoryType.Sword);
		EntityCache.SetEntityForKey (sword, 97102);
		// Sword is the only category this character may equip, so the optional bow's 1000 attack
		// must not appear in the status.
		EntityCache.SetPrimaryKeyArrayForKey<CharacterEquipments> (new ulong[] { 97102 }, "RetrieveByCharacterId_97100");
		var unit = new PlayerUnits ();
		unit.SetCharacterId (97100);
		unit.SetRarity (3);
		unit.SetLevel (11);
		unit.SetAdditionalAttack (5);

		var weapon = Inventory (97110, 4, 0, Equipments.EquipmentType.Weapon, EquipmentCategoryType.Sword, 4, 100, 190, 10, 0);
		var optionalSword = Inventory (97120, 1, 0, Equipments.EquipmentType.Weapon, EquipmentCategoryType.Sword, 5, 100, 190, 10, 0);
		var optionalBow = Inventory (97130, 1, 0, Equipments.EquipmentType.Weapon, EquipmentCategoryType.Bow, 5, 1000, 1000, 0, 0);
		// The optional sword and bow are passed in the same list; only the sword counts, because
		// the character can equip only that category.
		var unitInfo = new UnitInfo (unit, weapon, null, new EquipmentInventory[3], null, null, null,
			new List<EquipmentInventory> { optionalSword, optionalBow }, ElementType.Fire);

		var status = unitInfo.GetStatus ();
		// level 11 of 1..50: hp 100 + 490 * 10 / 49, attack 10 + 49 * 10 / 49 + 5 added; the sword
		// at level 4 of 1..10 has 130; the optional sword at rarity 5 gives half of its 100 and 10.
		Assert.Equal (200ul, status.hp);
		Assert.Equal (205ul, status.attack);
		Assert.Equal (15ul, status.fire);
		Assert.Equal (ElementType.Fire, status.HighestElementType);
		// The expected 405 equals the hp of 200 plus the attack of 205.
		Assert.Equal (405ul, unitInfo.GetTotalPower ());
		// The static overload, given the same unit and equipment directly, must give the same
		// total as the UnitInfo.
		Assert.Equal (405ul, StatusUtility.GetTotalPower (unit, weapon, null, new EquipmentInventory[3], null, new List<EquipmentInventory> { optionalSword, optionalBow }));
		// A null unit info gives a power of zero instead of throwing.
		Assert.Equal (0ul, StatusUtility.GetTotalPower ((UnitInfo)null));
	}

	[Fact]
	public void EquipmentListIsFilteredWithinEachGroupAndSortedBothWays ()
	{
		var sword = Inventory (97210, 5, 100, Equipments.EquipmentType.Weapon, EquipmentCategoryType.Sword, 3, 50, 50, 20, 0);
		var bow = Inventory (97220, 2, 200, Equipments.EquipmentType.Weapon, EquipmentCategoryType.Bow, 5, 80, 80, 0, 30);
		var ring = Inventory (97230, 9, 300, Equipments.EquipmentType.Accessory, EquipmentCategoryType.Accessory, 4, 10, 10, 40, 0);
		var dagger = Inventory (97240, 7, 400, Equipments.EquipmentType.Weapon, EquipmentCategoryType.Dagger, 2, 60, 60, 0, 0);
		var all = new List<EquipmentInventory> { sword, bow, ring, dagger };

		// FilterType.None keeps every item in its input order.
		Assert.Equal (new[] { sword, bow, ring, dagger }, SortUtility.Filter (all, FilterType.None));
		Assert.Equal (new[] { sword, bow, dagger }, SortUtility.Filter (all, FilterType.Weapon));
		Assert.Equal (new[] { dagger }, SortUtility.Filter (all, FilterType.Dagger));
		// Flags from different groups narrow the result: of the weapons only the bow is a bow, and
		// it is also the only one with water.
		Assert.Equal (new[] { bow }, SortUtility.Filter (all, FilterType.Weapon | FilterType.Bow | FilterType.Water));
		// Fire keeps the sword (20) and the ring (40), whatever their type.
		Assert.Equal (new[] { sword, ring }, SortUtility.Filter (all, FilterType.Fire));
		// The ring is the only accessory, and it has no water, so the result is empty.
		Assert.Empty (SortUtility.Filter (all, FilterType.Accessory | FilterType.Water));

		// Levels are bow 2, sword 5, dagger 7 and ring 9.
		Assert.Equal (new[] { bow, sword, dagger, ring }, SortUtility.Sort (all, SortType.Level, SortOrder.Ascendant));
		Assert.Equal (new[] { ring, dagger, sword, bow }, SortUtility.Sort (all, SortType.Level, SortOrder.Descendant));
		var byAttack = all.Filter (FilterType.Weapon).Sort (SortType.Attack, SortOrder.Descendant);
		// Attacks are bow 80, dagger 60 and sword 50.
		Assert.Equal (new[] { bow, dagger, sword }, byAttack);
		Assert.Equal ("80", byAttack[0].GetEquipmentThumbnailLabelAlongWithSortType (SortType.Attack));
		// Rarity sorting shows no label on the thumbnail.
		Assert.Equal (string.Empty, SortUtility.GetEquipmentThumbnailLabelAlongWithSortType (bow, SortType.Rarity));
	}

	static BattleUnit CreateBattleUnit (BattleUnit.UnitType type)
	{
		// The skeleton data asset is an empty instance, so no motion clip exists.
		var spineUnit = SpineUnit.Create ("unit");
		spineUnit.Init (ScriptableObject.CreateInstance<SkeletonDataAsset> ());
		var unit = spineUnit.gameObject.AddComponent<BattleUnit> ();
		unit.Init (1, 97100, 2, type);
		return unit;
	}

	[Fact]
	public void PlayerUnitGoesThroughDamageToDeadWithItsCallbacksAtTheEndOfEachMotion ()
	{
		Engine.Reset ();
		var unit = CreateBattleUnit (BattleUnit.UnitType.Player);
		var calls = new List<string> ();

		unit.state = BattleUnit.State.Knocking;
		// The callback does not fire when the call is made. It fires between 0.5 and 1.1 seconds,
		// when the motion ends.
		unit.PlayDamageAction (u => { calls.Add ("damage"); u.state = BattleUnit.State.Breath; });
		Assert.True (unit.IsPlayingAction);
		Engine.RunFor (0.5f);
		Assert.Empty (calls);
		Engine.RunFor (0.6f);
		Assert.Equal (new[] { "damage" }, calls);
		Assert.True (unit.IsBreath && unit.IsAlive && !unit.IsPlayingAction);

		// A player unit that is becoming dead is no longer alive, but it can still be targeted.
		unit.state = BattleUnit.State.BecomingDead;
		Assert.False (unit.IsAlive);
		Assert.True (unit.IsEffectiveTarget);
		unit.PlayDeadAction (u => { calls.Add ("dead"); u.state = BattleUnit.State.Dead; });
		Engine.RunFor (1.1f);
		Assert.Equal (new[] { "damage", "dead" }, calls);
		Assert.True (unit.IsDead);
		// A dead unit stays down: it does not go back to the breath loop.
		Engine.RunFor (2f);
		var current = unit.GetComponent<SkeletonAnimation> ().state.GetCurrent (0);
		Assert.True (current == null || current.Animation.Name != "breath");
	}

	[Fact]
	public void DyingEnemyStopsBeingATargetAndABossVanishesSlower ()
	{
		Engine.Reset ();
		var boss = CreateBattleUnit (BattleUnit.UnitType.Enemy);
		boss.IsBoss = true;
		Assert.Equal (SkillEffPlayer.SizeType.EnemySoloL, boss.SkillEffPlayerSoloSize);
		Assert.True (boss.IsEffectiveTarget);

		// An enemy stops being a target as soon as it starts dying.
		boss.state = BattleUnit.State.BecomingDead;
		Assert.False (boss.IsEffectiveTarget);
		int dead = 0;
		boss.PlayDeadAction (u => dead++, true);
		Engine.RunFor (1f);
		Assert.Equal (0, dead);
		// A boss's callback arrives after more than one second but by 1.6 seconds, later than the
		// player's 1.1.
		Engine.RunFor (0.6f);
		Assert.Equal (1, dead);
	}
}
