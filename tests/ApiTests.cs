/*
 * Drives the game model's requests against a game server started in-process, chaining account
 * registration, master data sync, player initialization and the self sync as the title flow does.
 * The constructor builds a new database aimed at that server's port and wires callbacks that count
 * token refreshes, authentication errors and master data updates, and that fail the test on a
 * network or version error. Each test then changes the server's state under its lock to provoke a
 * 403, 400 or 406 answer and checks which callback fired. Wait returns only once a callback writes
 * result, so every request here sets result on each path it reports.
 */
using System;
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

/// <summary>The models' requests to the server stand-in, chained as the title and download pages chain them.</summary>
public class ApiTests : IDisposable
{
	/// <summary>
	/// Started on port 0; the port it actually listens on is read back from server.Port in the
	/// constructor.
	/// </summary>
	readonly Server server = Server.Start (0);
	readonly GameModel model = new GameModel ();
	ApiManager.ErrorCodeError commonApiError;
	int refreshes, authErrors, masterDataUpdates;
	string result;

	public ApiTests ()
	{
		// The shipped settings pointed at this test's server, and a new database made from the shipped schema.
		TestData.NewDatabase ("api-tests", server.Port);

		// The common error handler keeps the last error-code error in commonApiError, which
		// A400ErrorCodeReachesTheCaller reads after the request fails.
		model.Init (new BundleMng (null), e => { commonApiError = e; return null; }, e => e is ProcessedError);
		model.OnNetworkError = reason => Assert.Fail (reason);
		model.OnErrorCheckVersion = () => Assert.Fail ("version check");
		model.OnAuthenticationError = () => authErrors++;
		model.OnUpdateMasterData = () => masterDataUpdates++;
		// The model's own refresh handler is kept and called from the wrapper, so each refresh is
		// counted and still resends the request.
		var refresh = model.Api.RefreshTokenOnAuthenticationError;
		model.Api.RefreshTokenOnAuthenticationError = (resend, fail) => { refreshes++; refresh (resend, fail); };
	}

	public void Dispose () { server.Dispose (); }

	/// <summary>Runs frames until a callback has set the result, and returns it.</summary>
	string Wait () { return TestData.Take (ref result); }

	void SyncMasterData ()
	{
		// The fail callback also sets result, so a failed sync ends Wait with a string that makes
		// the Equal fail.
		model.Mst.StartMasterDataSync (progress => { }, () => result = "synced", (handled, e) => result = "failed " + e);
		Assert.Equal ("synced", Wait ());
	}

	void PlayersSelf ()
	{
		model.User.StartPlayersSelfSync (() => result = "self", status => result = "ended " + status, (handled, e) => result = "failed " + e);
		Assert.Equal ("self", Wait ());
	}

	void NewPlayer ()
	{
		model.User.RegisterAccount (() => result = "registered", handled => result = "failed");
		Assert.Equal ("registered", Wait ());
		SyncMasterData ();
		model.User.StartPlayersInitialize (() => result = "initialized", handled => result = "failed");
		Assert.Equal ("initialized", Wait ());
		PlayersSelf ();
	}

	[Fact]
	public void AMasterDatabaseThatCannotBeOpenedReachesTheFailCallback ()
	{
		model.User.RegisterAccount (() => result = "registered", handled => result = "failed");
		Assert.Equal ("registered", Wait ());
		// A new manager with an empty pool, then a folder where its database file was.
		DataBaseManager.Reset ();
		Assert.NotNull (DataBaseManager.Instance);
		File.Delete (SQLiteConf.EditableFilePath);
		Directory.CreateDirectory (SQLiteConf.EditableFilePath);
		try {
			model.Mst.StartMasterDataSync (progress => { }, () => result = "synced", (handled, e) => result = "failed " + handled + " " + e.Message);
			Assert.StartsWith ("failed False SQLite open failed", Wait ());
		} finally {
			Directory.Delete (SQLiteConf.EditableFilePath);
			DataBaseManager.Reset ();
		}
	}

	[Fact]
	public void A403RefreshesTheTokenOnceAndResends ()
	{
		NewPlayer ();
		var account = server.State.Accounts.Single (a => a.Player.Id == model.User.Player.Id ());
		// An ExpiresAt of 0 makes the server refuse the token, so this self sync takes exactly one
		// refresh and one resend.
		lock (server.State) account.ExpiresAt = 0;
		var before = refreshes;
		PlayersSelf ();
		Assert.Equal (before + 1, refreshes);

		// A token refused again after the refresh is not refreshed a second time.
		lock (server.State) { server.State.TokenLifetimeMs = -60000; account.ExpiresAt = 0; }
		model.User.StartPlayersSelfSync (() => result = "self", status => result = "ended", (handled, e) => result = "failed");
		Assert.Equal ("failed", Wait ());
		Assert.Equal (before + 2, refreshes);
		Assert.Equal (1, authErrors);
	}

	[Fact]
	public void A400ErrorCodeReachesTheCaller ()
	{
		NewPlayer ();
		model.User.UpdatePlayers (() => result = "updated", (handled, status) => result = "failed " + status, "ngword");
		Assert.Equal ("failed 400", Wait ());
		Assert.Equal (ErrorCode.IncludeNGWord, commonApiError.Code);
	}

	[Fact]
	public void A406ReportsANewMasterDataVersion ()
	{
		NewPlayer ();
		// Raising the server's master data version makes the next request answer 406, which
		// reaches OnUpdateMasterData once and the caller's fail callback.
		lock (server.State) server.State.MasterDataVersion++;
		model.User.StartPlayersSelfSync (() => result = "self", status => result = "ended", (handled, e) => result = "failed");
		Assert.Equal ("failed", Wait ());
		Assert.Equal (1, masterDataUpdates);
	}
}
