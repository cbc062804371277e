/*
 * Equipment grid whose cells are set up from EquipmentInfo settings.
 */
using UnityEngine;

public class UIEquipmentListCell : UIListCellBase<UIEquipmentCell,UIEquipmentCell.SettingForEquipmentInfo>
{
}
