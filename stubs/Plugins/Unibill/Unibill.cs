// Unibill stand-in (not the maker's billing library; no store is reached): it lists the products it is given and answers every purchase as unpaid. Only a test's own call (Unibill.StandIn.TestStore.PayNext) makes one purchase succeed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Unibill;

namespace Unibill
{
	public enum PurchaseType { Consumable, NonConsumable, Subscription }
	public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }
	public enum PurchaseFailureReason { UserCancelled, PaymentDeclined }

	public class ProductDefinition
	{
		public ProductDefinition(string id, PurchaseType type) { Id = id; Type = type; }
		public string Id { get; private set; }
		public PurchaseType Type { get; private set; }
	}

	/// <summary>A product as the store lists it. No store answers here, so its price is 0.</summary>
	public class PurchasableItem
	{
		internal PurchasableItem(ProductDefinition d) { Id = d.Id; PurchaseType = d.Type; localizedPriceString = "0"; isoCurrencySymbol = "JPY"; }
		public string Id { get; private set; }
		public PurchaseType PurchaseType { get; private set; }
		public string localizedPriceString { get; private set; }
		public decimal priceInLocalCurrency { get; private set; }
		public string isoCurrencySymbol { get; private set; }
		/// <summary>The last purchase's receipt (Android form: JSON with "json" and "signature").</summary>
		public string receipt { get; internal set; }
	}

	public class PurchaseFailedEvent
	{
		public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason, string message) { PurchasedItem = item; Reason = reason; Message = message; }
		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }
		public string Message { get; private set; }
	}
}

namespace Unibill.StandIn
{
	/// <summary>For tests only: the program has no way to pay.</summary>
	public static class TestStore
	{
		internal static Action<string> payNext;
		/// <summary>The next purchase is paid; onPaid gets its developer payload before the completion is reported.</summary>
		public static void PayNext(Action<string> onPaid) { payNext = onPaid ?? (_ => { }); }
		/// <summary>A new program in the same process: the store forgets the last one's products and listeners.</summary>
		public static void Reset() { payNext = null; Unibiller.Forget(); }
	}
}

namespace Unibill.Impl
{
	public class MiniJSON
	{
		/// <summary>JSON text to Dictionary&lt;string, object&gt; / List&lt;object&gt; / string / long / double / bool / null; null for bad JSON.</summary>
		public static object jsonDecode(string json)
		{
			try { using (var doc = JsonDocument.Parse(json)) return Convert(doc.RootElement); }
			catch (JsonException) { return null; }
		}
		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}

public static class Unibiller
{
	static readonly List<PurchasableItem> items = new List<PurchasableItem>();
	static int orders;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;

	public static PurchasableItem[] AllPurchasableItems { get { return items.ToArray(); } }

	/// <summary>Lists the given products and reports ready.</summary>
	public static void Initialise(List<ProductDefinition> products)
	{
		items.Clear();
		items.AddRange(products.Select(p => new PurchasableItem(p)));
		if (onBillerReady != null) onBillerReady(UnibillState.SUCCESS);
	}

	/// <summary>Answers unpaid, unless a test has paid for this purchase.</summary>
	public static void initiatePurchase(string productId, string developerPayload)
	{
		var item = items.FirstOrDefault(i => i.Id == productId);
		var paid = Unibill.StandIn.TestStore.payNext;
		Unibill.StandIn.TestStore.payNext = null;
		if (item == null || paid == null)
		{
			if (onPurchaseFailed != null) onPurchaseFailed(new PurchaseFailedEvent(item, PurchaseFailureReason.PaymentDeclined, item == null ? "unknown product" : "not paid"));
			return;
		}
		paid(developerPayload);
		var data = JsonSerializer.Serialize(new Dictionary<string, object> { ["orderId"] = "standin." + ++orders, ["productId"] = productId, ["purchaseState"] = 0, ["developerPayload"] = developerPayload });
		item.receipt = JsonSerializer.Serialize(new Dictionary<string, string> { ["json"] = data, ["signature"] = "" });
		if (onPurchaseComplete != null) onPurchaseComplete(item);
	}

	/// <summary>Forgets the receipts of earlier purchases.</summary>
	internal static void Forget() { items.Clear(); onBillerReady = null; onPurchaseComplete = null; onPurchaseFailed = null; }

	public static void clearTransactions() { foreach (var i in items) i.receipt = null; }
}
