/*
 * Specializes the generic list cell for present cells and their Setting.
 */
using UnityEngine;

public class UIPresentListCell : UIListCellBase<UIPresentCell, UIPresentCell.Setting>
{
}
