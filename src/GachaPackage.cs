/// <summary>
/// Snapshot of one draw option for a gacha: its id, draw count, cost type, total cost and gacha
/// type.
/// </summary>
public class GachaPackage
{
	public GachaPackage(Gachas gacha, ulong count, Items ticketItem)
	{
		GachaId = gacha.Id();
		RequestCount = count;
		CostType = gacha.CostType();
		// Total price for all draws, e.g. a unit cost of 300 with count 10 gives 3000.
		Cost = gacha.Cost() * count;
		GachaType = gacha.GachaType();

		// ticketItem is read only for ticket costs; otherwise TicketItemId stays 0 and TicketName
		// stays null.
		if (this.CostType == Gachas.Types.CostType.Ticket)
		{
			TicketItemId = ticketItem.Id();
			TicketName = ticketItem.Name();
		}
	}

	public ulong GachaId { get; private set; }
	public ulong RequestCount { get; private set; }
	public Gachas.Types.CostType CostType { get; private set; }
	public ulong Cost { get; private set; }
	public Gachas.Types.GachaType GachaType { get; private set; }
	public ulong TicketItemId { get; private set; }
	public string TicketName { get; private set; }
}
