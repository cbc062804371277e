/*
 * List cell that binds a UICharacterCell to its Setting; all of its behavior comes from
 * UIListCellBase.
 */
using UnityEngine;

public class UICharacterListCell : UIListCellBase<UICharacterCell, UICharacterCell.Setting>
{
}
