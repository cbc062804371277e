using System.Linq;

public class GachaTicketsPeer : BaseGachaTicketsPeer
{
	/// <summary>
	/// gachaIdを条件に単一レコードを取得
	/// </summary>
	/// <param name="gachaId">指定Id.</param>
	/// <param name="con">Con.</param>
	public static GachaTickets RetrieveByGachaId(ulong gachaId, SQLiteConnection con = null)
	{
		return RetrieveAll().First(gachaTicket => gachaTicket.GachaId() == gachaId);
	}
}
