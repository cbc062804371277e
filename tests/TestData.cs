using System;
using System.IO;
using SQLiteKit.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>What the tests lay out: a fresh data folder with the shipped settings pointed at a test's server.</summary>
static class TestData
{
	static readonly string Shipped = Path.Combine (AppContext.BaseDirectory, "StreamingAssets");

	/// <summary>A new data folder whose AppConfig points at the given port (0: the shipped one); returns its path.</summary>
	public static string NewFolder (string name, int serverPort)
	{
		Engine.Reset ();
		Unibill.StandIn.TestStore.Reset ();
		// a new program starts with the debug panel closed
		if (SRDebug.Instance != null) {
			SRDebug.Instance.HideDebugPanel ();
		}
		var data = Path.Combine (Path.GetTempPath (), name + "-" + Guid.NewGuid ().ToString ("N"));
		var streaming = Path.Combine (data, "StreamingAssets");
		Directory.CreateDirectory (streaming);
		var config = File.ReadAllText (Path.Combine (Shipped, "AppConfig.json"));
		File.WriteAllText (Path.Combine (streaming, "AppConfig.json"), serverPort == 0 ? config : config.Replace ("127.0.0.1:18080", "127.0.0.1:" + serverPort));
		return data;
	}

	/// <summary>The main scene as the start lays it out over a new data folder; device() runs first, as on a used device.</summary>
	public static MainCtrl OpenMainScene (string name, int serverPort = 0, Action device = null)
	{
		var data = NewFolder (name, serverPort);
		Engine.SetPaths (data, Path.Combine (data, "StreamingAssets"));
		if (device != null) {
			device ();
		}
		MainScene.Open (data);
		Engine.RunUntilIdle ();
		return UnityEngine.Object.FindObjectOfType<MainCtrl> ();
	}

	/// <summary>The start on a device that a player of the server has used (past the tutorial and the user policy): the
	/// title page is tapped through until home is up. <paramref name="device"/> sets up the device further before the start.</summary>
	public static MainCtrl StartAtHome (GameServer.Server server, string name, Action device = null)
	{
		var account = server.State.Accounts [0];
		account.Uuid = name + "-device";
		var main = OpenMainScene (name, server.Port, () => {
			PlayerPrefs.SetString ("PP_ACCOUNT_UUID_KEY", account.Uuid);
			PlayerPrefs.SetInt ("AGREED_USER_POLICY_VERSION", StylishVersion.USER_POLICY_VERSION);
			if (device != null) {
				device ();
			}
		});
		Run ("event TitleGameStartClick");
		RunUntil (() => main.ActiveCtrlType == typeof (HomeCtrl) && main.IsNoLock ());
		Assert.Equal (typeof (HomeCtrl), main.ActiveCtrlType);
		return main;
	}

	/// <summary>Runs the start's commands, one a line, as a user types them; returns what they print.</summary>
	public static string Run (params string[] commands)
	{
		var output = new StringWriter ();
		foreach (var command in commands) {
			MainScene.Command (command, output);
		}
		return output.ToString ();
	}

	/// <summary>Steps frames (network replies come in on other threads) until the condition holds or a minute has passed.</summary>
	public static void RunUntil (Func<bool> condition)
	{
		var until = DateTime.UtcNow.AddSeconds (60);
		while (DateTime.UtcNow < until && !condition ()) {
			Engine.RunFor (0.5f);
			System.Threading.Thread.Sleep (5);
		}
	}

	/// <summary>Runs frames until a callback has set the result (15 s of real time at most), then takes it.</summary>
	public static string Take (ref string result)
	{
		var watch = System.Diagnostics.Stopwatch.StartNew ();
		while (result == null && watch.Elapsed.TotalSeconds < 15) { Engine.Step (); System.Threading.Thread.Sleep (1); }
		var r = result;
		result = null;
		return r;
	}

	/// <summary>A new data folder with a new master database from the shipped schema, for the models alone.</summary>
	public static void NewDatabase (string name, int serverPort)
	{
		var data = NewFolder (name, serverPort);
		Engine.SetPaths (data, Path.Combine (data, "StreamingAssets"));
		SQLiteKitHost.CreateDatabase (SQLiteConf.OriginalFilePath, File.ReadAllText (Path.Combine (Shipped, "schema.sql")), SQLiteConf.CryptoKey);
		DataBaseManager.Reset ();
		EntityCache.RemoveAllEntity ();
		if (File.Exists (SQLiteConf.EditableFilePath))
			File.Delete (SQLiteConf.EditableFilePath);
		StylishVersion.MasterDataVersion = null;
		MainThreadTaskRunner.Setup ();
	}
}
