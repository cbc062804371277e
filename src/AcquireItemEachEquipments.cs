/// <summary>
/// Skeleton subclass for representing a row from the 'acquire_item_each_equipments' table.
///
///  プレイヤーが所持した、装備アイテムごとの履歴
/// </summary>
public class AcquireItemEachEquipments : BaseAcquireItemEachEquipments
{
}
