/*
 * List cell that binds UIStampIncentiveCell to its Setting type through UIListCellBase.
 */
using UnityEngine;

public class UIStampIncentiveListCell : UIListCellBase<UIStampIncentiveCell, UIStampIncentiveCell.Setting>
{}
