/*
 * Filters and orders character and equipment lists and picks the label each thumbnail shows. Each
 * Filter keeps an item when, for each attribute group it checks, either no bit of that group is
 * set or the item matches a set bit. The groups are combined with AND. Each public Sort turns an
 * item into a long key through GetSortValue, which hands status sort types on to
 * GetStatusSortValue. The shared generic Sort then orders the list by that key. The thumbnail
 * label methods reuse the same status values, so a list sorted by a stat shows that stat's number.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// キャラ・装備リストの絞り込みと並べ替え。
/// 絞り込みは項目(属性、性別、装備種別、武器カテゴリ)ごとに、選ばれたビットのどれかに合えば通り、
/// その項目のビットが一つも選ばれていなければ全て通る。
/// </summary>
public static class SortUtility
{
	public static List<UnitInfo> Filter(this List<UnitInfo> unitInfos, FilterType filterTypeBits)
	{
		// FindAll builds a new list and leaves the input as it is. For units only the element and
		// gender groups are checked, so equipment-type and weapon-category bits do not affect the
		// result.
		return unitInfos.FindAll(unitInfo =>
			(filterTypeBits.IsNoElementTypeBits() || filterTypeBits.IsMatchElementType(unitInfo.elementType))
			&& (filterTypeBits.IsNoGenderTypeBits() || filterTypeBits.IsMatchGenderType(unitInfo.unit.Character.Gender)));
	}

	public static List<EquipmentInventory> Filter(this List<EquipmentInventory> equipmentInventories, FilterType filterTypeBits)
	{
		// Equipment is not checked for gender. With one element bit and one weapon category bit
		// set, only items of that element and that category are kept.
		return equipmentInventories.FindAll(equipment =>
			(filterTypeBits.IsNoElementTypeBits() || filterTypeBits.IsMatchElementType(equipment.ElementType))
			&& (filterTypeBits.IsNoEquipmentTypeBits() || filterTypeBits.IsMatchEquipmentType(equipment.EquipmentType))
			&& (filterTypeBits.IsNoWeaponCategoryBits() || filterTypeBits.IsMatchWeaponCategory(equipment.CategoryType)));
	}

	/// <summary>
	/// 並べ替え(同じ値の間は元の順)
	/// </summary>
	public static List<UnitInfo> Sort(this List<UnitInfo> unitInfos, SortType sortType, SortOrder sortOrder)
	{
		// The sort type is captured in the key lambda, so both list types share one generic Sort.
		return Sort(unitInfos, sortOrder, unitInfo => GetSortValue(unitInfo, sortType));
	}

	public static List<EquipmentInventory> Sort(this List<EquipmentInventory> equipmentInventories, SortType sortType, SortOrder sortOrder)
	{
		return Sort(equipmentInventories, sortOrder, equipment => GetSortValue(equipment, sortType));
	}

	/// <summary>
	/// サムネイルに出す文字: レアリティ順は星を出すので空、ステータス順はその値、それ以外はレベル
	/// </summary>
	public static string GetUnitThumbnailLabelAlongWithSortType(this UnitInfo unitInfo, SortType sortType)
	{
		return GetThumbnailLabel(sortType, unitInfo.unit.Level(), () => unitInfo.GetStatus());
	}

	public static string GetEquipmentThumbnailLabelAlongWithSortType(this EquipmentInventory equipmentInventory, SortType sortType)
	{
		return GetThumbnailLabel(sortType, equipmentInventory.Level(), () => equipmentInventory.Status);
	}

	/// <summary>
	/// OrderBy and OrderByDescending are stable, so items with equal keys keep their input order in
	/// both directions. Any SortOrder other than Descendant sorts ascending, and the result is a
	/// new list.
	/// </summary>
	static List<T> Sort<T>(List<T> list, SortOrder sortOrder, Func<T, long> key)
	{
		return (sortOrder == SortOrder.Descendant ? list.OrderByDescending(key) : list.OrderBy(key)).ToList();
	}

	/// <summary>
	/// None and Type give 0 for every unit, so under the stable sort the list keeps its input
	/// order. Sort types not listed in the switch fall through to the status lookup. The status is
	/// only computed in that case.
	/// </summary>
	static long GetSortValue(UnitInfo unitInfo, SortType sortType)
	{
		var unit = unitInfo.unit;
		switch (sortType)
		{
		case SortType.GetTime: return unit.CreatedAt();
		case SortType.Rarity: return (long)unit.Rarity();
		case SortType.Level: return (long)unit.Level();
		case SortType.Element: return (long)unitInfo.elementType;
		case SortType.CrystalNumber: return (long)unit.CharacterId();
		case SortType.None:
		case SortType.Type: return 0;
		}
		return GetStatusSortValue(unitInfo.GetStatus(), sortType);
	}

	/// <summary>
	/// Unlike units, equipment sorted by Type orders by its category. Enum values are cast to long,
	/// so the order follows their numeric values.
	/// </summary>
	static long GetSortValue(EquipmentInventory equipment, SortType sortType)
	{
		switch (sortType)
		{
		case SortType.GetTime: return equipment.CreatedAt();
		case SortType.Rarity: return (long)equipment.Rarity;
		case SortType.Level: return (long)equipment.Level();
		case SortType.Element: return (long)equipment.ElementType;
		case SortType.Type: return (long)equipment.CategoryType;
		case SortType.CrystalNumber: return (long)equipment.EquipmentId();
		case SortType.None: return 0;
		}
		return GetStatusSortValue(equipment.Status, sortType);
	}

	/// <summary>
	/// Any sort type not listed, TotalPower included, uses the sum of the eight basic stats.
	/// </summary>
	static long GetStatusSortValue(StatusData status, SortType sortType)
	{
		switch (sortType)
		{
		case SortType.HP: return (long)status.hp;
		case SortType.Attack: return (long)status.attack;
		case SortType.Defense: return (long)status.defense;
		case SortType.MagicAttack: return (long)status.magicAttack;
		case SortType.MagicDefense: return (long)status.magicDefense;
		default: return (long)StatusUtility.GetTotalPower(status);
		}
	}

	/// <summary>
	/// The status is passed as a delegate so it is only computed when a stat label is needed. For
	/// example, Attack with attack 1234 shows "1234". Every other type, including None and GetTime,
	/// shows the level in the localized format.
	/// </summary>
	static string GetThumbnailLabel(SortType sortType, ulong level, Func<StatusData> status)
	{
		switch (sortType)
		{
		case SortType.Rarity: return string.Empty;
		case SortType.TotalPower:
		case SortType.HP:
		case SortType.Attack:
		case SortType.Defense:
		case SortType.MagicAttack:
		case SortType.MagicDefense:
			return GetStatusSortValue(status(), sortType).ToString();
		}
		return Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", level);
	}
}
