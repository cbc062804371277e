/*
 * Holds one gacha result as either a character or an equipment entry. The constructor used sets
 * Type, the matching data and its detail callback, and nulls the other pair, so callers should
 * check Type before reading PlayerUnitInfo or EquipmentInventory.
 */
using System;


namespace Gacha
{
	public struct ResultItem
	{
		public enum ItemType
		{
			CHARACTER,
			EQUIPMENT,
		}

		public ItemType Type { get; private set; }
		public UnitInfo PlayerUnitInfo { get; private set; }
		public EquipmentInventory EquipmentInventory { get; private set; }
		public System.Action onShowCharaDetailPage { get; private set; }
		public Action<UIEquipmentCell> onShowEquipDetailPage { get; private set; }

		public ResultItem(UnitInfo unitInfo, System.Action showDetail)
		{
			Type = ItemType.CHARACTER;
			PlayerUnitInfo = unitInfo;
			EquipmentInventory = null;
			onShowCharaDetailPage = showDetail;
			onShowEquipDetailPage = null;
		}

		public ResultItem(EquipmentInventory equipmentInventory, Action<UIEquipmentCell> showDetail)
		{
			Type = ItemType.EQUIPMENT;
			PlayerUnitInfo = null;
			EquipmentInventory = equipmentInventory;
			onShowEquipDetailPage = showDetail;
			onShowCharaDetailPage = null;
		}
	}

}
