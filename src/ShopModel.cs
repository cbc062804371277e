/*
 * Runs in-app coin purchases through Unibill and the game server. Init loads the store coin
 * products from the table, hooks the Unibill events and initialises the biller, and OnBillerReady
 * then builds the ShopProduct map keyed by store coin product id. Purchase first asks the server
 * whether the product may be bought and only then opens the store purchase. On completion the
 * receipt is written to PlayerPrefs before it is sent, and it is deleted only after delivery
 * succeeds, so an undelivered receipt is resent on the next Init. Purchase outcomes reach the
 * caller through the two callbacks stored by Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MsgPack;
using StylishApi;
using Unibill;
using Unibill.Impl;
using UnityEngine;

public class ShopModel : BaseModel
{
	/// <summary>
	/// PlayerPrefs key for the receipt of a purchase the server has not yet confirmed.
	/// </summary>
	private const string PP_RECEIPT = "PP_RECEIPT";

	public enum PurchaseError
	{
		NotInited,
		NotPurchasable,
		AppHandleError,
		Error,
		Canceled,
	}

	/// <summary>
	/// Filled by Init from the table and keyed by the store product id string.
	/// </summary>
	private Dictionary<string, StoreCoinProducts> storeCoinProductsForProductId = new Dictionary<string, StoreCoinProducts>();
	/// <summary>
	/// Filled by OnBillerReady with only the items the biller reports, so it stays empty until the
	/// biller is ready.
	/// </summary>
	private Dictionary<ulong, ShopProduct> allProductsForStoreCoinProductId = new Dictionary<ulong, ShopProduct>();

	private bool initialized;
	/// <summary>
	/// Set true only when OnBillerReady gets SUCCESS; until then Purchase reports NotInited.
	/// </summary>
	private bool ready;
	private Action<ShopProduct, IEnumerable<ShopProduct>> onPurchaseComplete;
	private Action<PurchaseError> onPurchaseFailed;

	public ShopModel(GameModel model)
		: base(model)
	{
	}

	public void Init(Action<ShopProduct, IEnumerable<ShopProduct>> onPurchaseComplete, Action<PurchaseError> onPurchaseFailed)
	{
		// Later calls keep the first callbacks, and Cleanup does not reset this flag, so Init
		// never runs twice on one instance.
		if (initialized)
		{
			return;
		}
		initialized = true;

		// Stored before ResendIfReceiptExist, because a resent receipt reports its result through
		// these callbacks.
		this.onPurchaseComplete = onPurchaseComplete;
		this.onPurchaseFailed = onPurchaseFailed;

		ResendIfReceiptExist();

		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.onPurchaseComplete += OnPurchaseComplete;
		Unibiller.onPurchaseFailed += OnPurchaseFailed;

		var products = new List<ProductDefinition>();
		storeCoinProductsForProductId.Clear();

		foreach (var storeCoinProducts in BaseStoreCoinProductsPeer.RetrieveAllWithoutCache())
		{
			products.Add(new ProductDefinition(storeCoinProducts.ProductId(), PurchaseType.Consumable));
			// Add throws if the table holds the same product id twice.
			storeCoinProductsForProductId.Add(storeCoinProducts.ProductId(), storeCoinProducts);
		}
		if (0 < storeCoinProductsForProductId.Count)
		{
			// Skipped when the table has no products.
			Unibiller.Initialise(products);
		}
	}
		
	public override void Cleanup()
	{
		// The Unibill events are static, so unhooking them is what stops this instance from
		// getting further biller events.
		Unibiller.onBillerReady -= OnBillerReady;
		Unibiller.onPurchaseComplete -= OnPurchaseComplete;
		Unibiller.onPurchaseFailed -= OnPurchaseFailed;

		onPurchaseComplete = null;
		onPurchaseFailed = null;

		base.Cleanup();
	}

	private IEnumerable<ShopProduct> GetPurchasableProducts(PurchasableProduct[] products)
	{
		// Keeps products with no rest limit or a rest above zero, drops ids the biller did not
		// list, and sorts by store product id; a rest of 0 is dropped and a null rest is kept. The
		// query is lazy, so the map is read only when the result is enumerated.
		return products.Where(purchasable =>
			!purchasable.rest.HasValue ||
			0 < purchasable.rest.Value
		).Select(purchasable =>
			allProductsForStoreCoinProductId.ContainsKey(purchasable.store_coin_product_id)
									? allProductsForStoreCoinProductId[purchasable.store_coin_product_id] : null
		).Where(p => p != null).OrderBy(p => p.ProductId);
	}

	public void GetPurchasableProducts(Action<IEnumerable<ShopProduct>> onSuccess, Action<bool> onError)
	{
		// Before the biller is ready the map is empty, so an empty list is returned without a
		// server call.
		if (allProductsForStoreCoinProductId.Count <= 0)
		{
			onSuccess(new ShopProduct[] { });
			return;
		}
		Model.Api.Request(new PurchasesProductsCond(), (isSucceeded, isAppHandleError, response) =>
		{
			if (!isSucceeded)
			{
				onError(isAppHandleError);
				return;
			}

			var blob = (byte[])response.Data;
			// The response data is a MessagePack blob.
			var body = new ObjectPacker().Unpack<PurchasesProductsBody>(blob);
			onSuccess(GetPurchasableProducts(body.products));
		});
	}

	private void PurchasesPurchasable(ShopProduct product, Action<string> finishCallback, Action<bool> errorCallback)
	{
		Model.Api.Request(new PurchasesCheckCond(product.StoreCoinProductId), (isSucceeded, isAppHandleError, response) =>
		{
			if (!isSucceeded)
			{
				errorCallback(isAppHandleError);
				return;
			}

			if (response.StatusCode == 204)
			{
				// 購入可能
				finishCallback(null);
				return;
			}
			// Any other success status carries a body whose developer_payload is passed on to the
			// store purchase.
			var blob = (byte[])response.Data;
			var body = new ObjectPacker().Unpack<PurchasesPurchasableBody.Body>(blob);
			finishCallback(body.developer_payload);
		});
	}

	public void Purchase(ShopProduct product)
	{
		if (!ready)
		{
			onPurchaseFailed(PurchaseError.NotInited);
			return;
		}
		// The store purchase opens only after the server check succeeds; a failed check never
		// calls initiatePurchase.
		PurchasesPurchasable(product, developerPayload =>
		{
			// 購入可能（所持数オーバーでない）のでユーザに購入処理を行わせる
			Unibiller.initiatePurchase(product.ProductId, developerPayload);
		},
		isAppHandleError =>
		{
			// エラーで購入できないのでユーザに報告する
			onPurchaseFailed(isAppHandleError ? PurchaseError.AppHandleError : PurchaseError.NotPurchasable);
		});
	}

	private void ResendIfReceiptExist()
	{
		if (PlayerPrefs.HasKey(PP_RECEIPT))
		{
			SendReceipt(PlayerPrefs.GetString(PP_RECEIPT));
		}
	}

	private PurchasesDeliverCond CreatePurchasesDeliverCondForIos(string receipt)
	{
		// ここにいた時点でreceiptは意味ないデータかもしれないけどサーバーに全部送る
		return new PurchasesDeliverCond(receipt : receipt, signature : null);
	}

	private PurchasesDeliverCond CreatePurchasesDeliverCondForAndroid(string receipt)
	{
		// 呼び出す前にreceiptを必要ない値を落とすことで不要なデータを省いているので、
		// 落とさずに送った場合はfailした事も踏まえこちらでチェックする必要もある
		var items = MiniJSON.jsonDecode(receipt) as Dictionary<string, object>;
		// The receipt must be a JSON object with json and signature entries; if either is missing,
		// the indexer throws KeyNotFoundException.
		var json = items["json"].ToString();
		var signature = items["signature"].ToString();
		return new PurchasesDeliverCond(receipt : json, signature : signature);
	}

	private void SendReceipt(string receipt, ShopProduct product = null)
	{
		PurchasesDeliverCond purchasesDeliverCond = null;
		// Every receipt, including one resent at Init, is parsed in this JSON form.
		purchasesDeliverCond = CreatePurchasesDeliverCondForAndroid(receipt);

		Model.Api.Request(purchasesDeliverCond, (isSucceeded, isAppHandleError, response) =>
		{
			if (!isSucceeded)
			{
				onPurchaseFailed(isAppHandleError ? PurchaseError.AppHandleError : PurchaseError.Error);
				return;
			}

			var blob = (byte[])response.Data;
			var body = new ObjectPacker().Unpack<PurchasesDeliverBody>(blob);

			// The player state from the server replaces the local player before the stored receipt
			// is cleared.
			Model.User.SetPlayer(body.player);

			// Removed only on success; after a failure the receipt stays and is resent on the next
			// Init.
			PlayerPrefs.DeleteKey(PP_RECEIPT);
			PlayerPrefs.Save();

			// product is null for a receipt resent at Init, because ResendIfReceiptExist passes
			// none.
			onPurchaseComplete(product, GetPurchasableProducts(body.products));
		});
	}

	private void OnBillerReady(UnibillState state)
	{
		// Unsubscribes itself, so any later ready event is ignored.
		Unibiller.onBillerReady -= OnBillerReady;

		ready = (UnibillState.SUCCESS == state);

		if (!ready)
		{
			return;
		}

		allProductsForStoreCoinProductId.Clear();

		foreach (var item in Unibiller.AllPurchasableItems)
		{
			// The indexer throws if the biller lists an id that is not in the table.
			var storeCoinProduct = storeCoinProductsForProductId[item.Id];
			var product = new ShopProduct(
				storeCoinProduct.Id(),
				item.Id,
				storeCoinProduct.Name(),
				storeCoinProduct.Description(),
				item.localizedPriceString,
				item.priceInLocalCurrency,
				item.isoCurrencySymbol
			);
			allProductsForStoreCoinProductId.Add(storeCoinProduct.Id(), product);
		}
	}

	private void OnPurchaseComplete(PurchasableItem item)
	{
		OnPurchaseCompleteForDevice(item);
	}

	private void OnPurchaseCompleteForEditor(PurchasableItem item)
	{
		onPurchaseFailed(PurchaseError.Canceled);
	}

	private void OnPurchaseCompleteForDevice(PurchasableItem item)
	{
		// product stays null when the item id is unknown, but the receipt is still saved and sent.
		ShopProduct product = null;
		StoreCoinProducts storeCoinProduct;
		if (storeCoinProductsForProductId.TryGetValue(item.Id, out storeCoinProduct))
		{
			allProductsForStoreCoinProductId.TryGetValue(storeCoinProduct.Id(), out product);
		}
		// Saved before sending, so a failed request or a crash leaves the receipt for
		// ResendIfReceiptExist.
		PlayerPrefs.SetString(PP_RECEIPT, item.receipt);
		PlayerPrefs.Save();

		SendReceipt(item.receipt, product);
	}

	private void OnPurchaseFailed(PurchaseFailedEvent obj)
	{
		// Only a user cancel maps to Canceled; every other reason becomes Error.
		switch (obj.Reason)
		{
			case PurchaseFailureReason.UserCancelled:
				onPurchaseFailed(PurchaseError.Canceled);
				break;
			default:
				onPurchaseFailed(PurchaseError.Error);
				break;
		}
	}
}
