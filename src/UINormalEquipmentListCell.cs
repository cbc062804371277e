/*
 * Equipment grid fed with Equipments settings that can gray out every cell.
 */
using UnityEngine;

public class UINormalEquipmentListCell : UIListCellBase<UIEquipmentCell,UIEquipmentCell.SettingForEquipments>
{
	public void MaskAll (bool mask)
	{
		// Only applies the mask; passing false leaves the current masks as they are.
		if (!mask) {
			return;
		}
		if (AllCells == null) {
			return;
		}
		for (var i = 0; i < AllCells.Length; i++) {
			AllCells [i].ShowMask (true);
		}
	}
}
