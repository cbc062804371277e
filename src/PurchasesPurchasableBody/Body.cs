/*
 * Serializable body carrying one developer payload string for a purchase.
 */
using System;

namespace PurchasesPurchasableBody
{
	[Serializable]
	public class Body : BaseBody {
		public string developer_payload;
	}
}
