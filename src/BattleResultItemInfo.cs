/// <summary>
/// Wraps an item master record with a count; ID and Name read through to that record on each
/// access.
/// </summary>
public class BattleResultItemInfo {
    public BattleResultItemInfo(Items mItem, ulong count)
    {
        MItem = mItem;
        Count = count;
    }
    public Items MItem { get; private set; }
    public ulong ID { get { return MItem.Id(); } }
    public string Name { get { return MItem.Name(); } }
    public ulong Count { get; private set; }
}
