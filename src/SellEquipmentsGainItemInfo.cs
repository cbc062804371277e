/// <summary>
/// Records one item gained from selling equipment: its id, its display name and the count received.
/// </summary>
public class SellEquipmentsGainItemInfo
{
    public ulong itemId;
    public string itemName;
    public ulong gainCount;

    public SellEquipmentsGainItemInfo(ulong itemId, string itemName, ulong gainCount)
    {
        this.itemId = itemId;
        this.itemName = itemName;
        this.gainCount = gainCount;
    }
}
