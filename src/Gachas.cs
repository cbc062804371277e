/*
 * Gacha entity with enum views over its raw type columns, plus a Details property that loads its
 * detail rows through GachaDetailsPeer.
 */
using System.Collections.Generic;

public class Gachas : BaseGachas
{
	public static class Types
	{
		public enum GachaType
		{
			/// <summary>
			/// Values start at 1 and count up from there, so Equipment is 2 and Item is 3.
			/// </summary>
			Character = 1,
			Equipment,
			Item
		}

		public enum CostType
		{
			FreeGold = 1,
			PurchasedCoin,
			Ticket
		}

		public enum PlayableType
		{
			Playable = 1,
			OnlyBonus,
		}
	}

	public Types.GachaType	GachaType()		{ return (Types.GachaType)gacha_type; }
	public Types.CostType	CostType()		{ return (Types.CostType)cost_type; }
	public Types.PlayableType	PlayableType() { return (Types.PlayableType)playable_type; }
	public List<GachaDetails> Details
	{
		get
		{
			// Runs the lookup on every access; nothing is held on this instance.
			return GachaDetailsPeer.RetrieveByGachaId(id);
		}
	}
}
