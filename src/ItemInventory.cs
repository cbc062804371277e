
/// <summary>
/// Inventory entry that looks up its Items master row by ItemId on each property access. Its type,
/// value and name come from that row, with value falling back to 0 when unset. It also implements
/// IUpdatableEntity.
/// </summary>
public class ItemInventory : BaseItemInventory, IUpdatableEntity
{
	//所持アイテムのmaster情報を取得する
	public Items Item
	{
		get
		{
			return ItemsPeer.RetrieveByPK(ItemId());
		}
	}

	public ItemType ItemType
	{
		get
		{
			return Item.GetItemType();
		}
	}

	public ulong Value
	{
		get
		{
			var val = Item.Value();

			return val.HasValue ? val.Value : 0UL;
		}
	}

	public string Name
	{
		get
		{
			return Item.Name();
		}
	}

	ulong IUpdatableEntity.Id()
	{
		return this.Id();
	}

	long IUpdatableEntity.UpdatedAt()
	{
		return this.UpdatedAt();
	}

}
