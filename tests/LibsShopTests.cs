/*
 * Drives one paid coin-shop purchase end to end against a server started for each test, through
 * the game model's account, master data and shop calls. Registration, master data sync and player
 * initialization each have to finish, in that order, before the shop is set up and its products
 * are listed. Every callback writes its outcome into the shared result field, which Wait hands
 * back to the test thread, so each step's string shows which callback ran.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using SQLiteKit.StandIn;
using Stylish;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>The coin shop's purchases through ShopModel, the store stand-in and the server stand-in (set up as in ApiTests).</summary>
public class LibsShopTests : IDisposable
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test has its own server, which Dispose
	/// closes.
	/// </summary>
	readonly Server server = Server.Start (0);
	readonly GameModel model = new GameModel ();
	string result;

	public LibsShopTests ()
	{
		TestData.NewDatabase ("libs-shop-tests", server.Port);
		model.Init (new BundleMng (null), e => null, e => e is ProcessedError);
		// A network error fails the test at once, rather than showing up only as a missing result.
		model.OnNetworkError = reason => Assert.Fail (reason);
	}

	public void Dispose () { server.Dispose (); }

	string Wait () { return TestData.Take (ref result); }

	[Fact]
	public void PaidPurchaseIsDelivered ()
	{
		model.User.RegisterAccount (() => result = "registered", handled => result = "failed");
		Assert.Equal ("registered", Wait ());
		model.Mst.StartMasterDataSync (progress => { }, () => result = "synced", (handled, e) => result = "failed " + e);
		Assert.Equal ("synced", Wait ());
		model.User.StartPlayersInitialize (() => result = "initialized", handled => result = "failed");
		Assert.Equal ("initialized", Wait ());

		ShopProduct delivered = null;
		model.Shop.Init ((product, products) => { delivered = product; result = "delivered"; }, error => result = error.ToString ());
		ShopProduct[] list = null;
		model.Shop.GetPurchasableProducts (products => { list = products.ToArray (); result = "listed"; }, handled => result = "failed");
		Assert.Equal ("listed", Wait ());
		Assert.NotEmpty (list);

		// The next payment the test store takes is marked paid on the server before Purchase runs,
		// so the delivery callback given to Shop.Init fires for the listed product.
		Unibill.StandIn.TestStore.PayNext (payload => server.State.MarkPaid (payload));
		model.Shop.Purchase (list[0]);
		Assert.Equal ("delivered", Wait ());
		Assert.Equal (list[0].ProductId, delivered.ProductId);
		// Once a purchase is delivered, no receipt is left stored under PP_RECEIPT.
		Assert.False (PlayerPrefs.HasKey ("PP_RECEIPT"));
	}
}
