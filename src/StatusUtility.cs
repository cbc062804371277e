/*
 * Computes a character's stats and the total power derived from them. GetStatusData starts from
 * the level-based character parameters plus the additional status. It adds each non-null equipped
 * item's Status, then the optional items whose category the character can equip. GetTotalPower
 * sums the eight basic stats of such a result. GetParameterAtLevel is the linear level curve.
 */
using System.Collections.Generic;

/// <summary>
/// ステータス計算
/// </summary>
public static class StatusUtility
{
	/// <summary>
	/// レベルに応じたパラメータ。minLevel で minValue、maxLevel で maxValue になる直線補間(端数切り捨て)。
	/// レベルは minLevel..maxLevel に丸める。
	/// </summary>
	public static ulong GetParameterAtLevel(ulong level, ulong minValue, ulong maxValue, ulong minLevel, ulong maxLevel)
	{
		// These checks run before the division, so it is reached only when minLevel < level <
		// maxLevel and its divisor is never zero. If minLevel >= maxLevel, the result is maxValue
		// or minValue.
		if (level >= maxLevel) return maxValue;
		if (level <= minLevel) return minValue;
		if (maxValue >= minValue)
		{
			// The difference is taken in the direction that cannot go below zero, and multiplying
			// before dividing keeps precision. Example: from 100 to 200 over levels 1..11, level 5
			// gives 100 + 100*4/10 = 140.
			return minValue + (maxValue - minValue) * (level - minLevel) / (maxLevel - minLevel);
		}
		// Decreasing curve: from 200 to 100 over levels 1..11, level 5 gives 200 - 100*4/10 = 160.
		return minValue - (minValue - maxValue) * (level - minLevel) / (maxLevel - minLevel);
	}

	/// <summary>
	/// オプション装備のステータス係数。レアリティ1つにつき1割
	/// </summary>
	public static float GetOptionalEquipmentCoefficient(ulong rarity)
	{
		// Rarity 3 gives about 0.3, and rarity 0 gives 0.
		return rarity * 0.1f;
	}

	/// <summary>
	/// キャラのレベル時のステータスに装備(メイン/サブ武器、アクセサリ、防具)、追加ステータスを足したもの。
	/// オプション装備は、そのキャラが装備できるカテゴリのものだけが係数を掛けて加わる。null の装備は足さない。
	/// </summary>
	public static StatusData GetStatusData(List<CharacterEquipments> characterEquipments, CharacterParameters characterParameter, ulong level,
		EquipmentInventory mainWeaponInventory, EquipmentInventory subWeaponInventory, EquipmentInventory[] accessoryInventories, EquipmentInventory armorInventory,
		StatusData additionalStatus, List<EquipmentInventory> optionalEquippedInventories)
	{
		var status = characterParameter.GetStatus(level) + additionalStatus;
		// Accessories are appended after the three fixed slots, and the loop skips null slots.
		var equipments = new List<EquipmentInventory> { mainWeaponInventory, subWeaponInventory, armorInventory };
		if (accessoryInventories != null) equipments.AddRange(accessoryInventories);
		foreach (var equipment in equipments)
		{
			if (equipment != null) status += equipment.Status;
		}
		if (optionalEquippedInventories != null && characterEquipments != null)
		{
			foreach (var optional in optionalEquippedInventories)
			{
				// An optional item counts only if some CharacterEquipments entry has its category.
				// If either list is null, no optional item is added.
				if (optional != null && characterEquipments.Exists(ce => ce.EquipmentCategoryType == optional.CategoryType))
				{
					status += optional.GetOptionalStatus();
				}
			}
		}
		return status;
	}

	/// <summary>
	/// 総合力: 基本8項目(HP、攻撃、防御、魔攻、魔防、素早さ、器用さ、会心)の合計
	/// </summary>
	public static ulong GetTotalPower(StatusData status)
	{
		return status.hp + status.attack + status.defense + status.magicAttack + status.magicDefense + status.agility + status.dexterity + status.critical;
	}

	/// <summary>
	/// ユニットの総合力。空き枠(null)は0
	/// </summary>
	public static ulong GetTotalPower(this UnitInfo unitInfo)
	{
		// null gives 0.
		return unitInfo == null ? 0 : GetTotalPower(unitInfo.GetStatus());
	}

	public static ulong GetTotalPower(PlayerUnits unit, EquipmentInventory mainWeaponInventory, EquipmentInventory subWeaponInventory,
		EquipmentInventory[] accessoryInventories, EquipmentInventory armorInventory, List<EquipmentInventory> optionalEquippedInventories)
	{
		return GetTotalPower(GetStatusData(unit.CharacterEquipments, unit.CharacterParameter, unit.Level(), mainWeaponInventory, subWeaponInventory,
			accessoryInventories, armorInventory, unit.AdditionalStatus, optionalEquippedInventories));
	}
}
