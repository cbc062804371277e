// The host's part of the main scene: what the scene file would hold, laid out in code, and the commands
// a user types. Types of the program and its libraries are found by name, as the engine finds a scene's scripts.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

public static class MainScene
{
	public static GameObject Main { get; private set; }

	/// <summary>Sets the engine's paths to a data folder and lays the scene out; the program starts on the next frames.</summary>
	public static void Open (string dataFolder)
	{
		var streaming = Path.Combine (dataFolder, "StreamingAssets");
		Directory.CreateDirectory (streaming);
		Engine.SetPaths (dataFolder, streaming);
		PrepareStreamingAssets (streaming);
		Engine.OnLoadLevel = _ => Lay ();
		Lay ();
	}

	static void PrepareStreamingAssets (string streaming)
	{
		var shipped = Path.Combine (AppContext.BaseDirectory, "StreamingAssets");
		if (Directory.Exists (shipped)) {
			foreach (var file in Directory.GetFiles (shipped)) {
				var target = Path.Combine (streaming, Path.GetFileName (file));
				if (!File.Exists (target)) {
					File.Copy (file, target);
				}
			}
		}
		// The original master database is made from the shipped schema, keyed as DataBaseManager opens it.
		if (!File.Exists (SQLiteConf.OriginalFilePath)) {
			SQLiteKit.StandIn.SQLiteKitHost.CreateDatabase (SQLiteConf.OriginalFilePath, File.ReadAllText (Path.Combine (streaming, "schema.sql")), SQLiteConf.CryptoKey);
		}
	}

	static void Lay ()
	{
		var mainCamera = new GameObject ("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera> ();

		var uiRoot = new GameObject ("UI Root");
		AddByName (uiRoot, "UIRoot");
		AddCamera (uiRoot, "Camera", "NguiCamera");
		AddCamera (uiRoot, "DialogCamera", "NguiDialogCamera");

		var bg = new GameObject ("BGRoot");
		new GameObject ("BG").AddComponent<SpriteRenderer> ().transform.parent = bg.transform;
		new GameObject ("BGCamera").AddComponent<Camera> ().transform.parent = bg.transform;
		AddByName (bg, "BGRoot");

		var lockObject = new GameObject ("Lock");
		lockObject.AddComponent<BoxCollider> ();

		Main = new GameObject ("Main");
		Main.SetActive (false);
		var mainCtrl = AddByName (Main, "MainCtrl");
		Engine.SetField (mainCtrl, "lockObject", lockObject);
		Engine.SetField (mainCtrl, "bgRoot", bg.GetComponent (FindType ("BGRoot")));
		Main.SetActive (true);
	}

	static void AddCamera (GameObject parent, string name, string tag)
	{
		var go = new GameObject (name);
		go.tag = tag;
		go.transform.parent = parent.transform;
		go.AddComponent<Camera> ();
		AddByName (go, "UICamera");
	}

	static Component AddByName (GameObject go, string typeName)
	{
		return go.AddComponent (FindType (typeName));
	}

	public static Type FindType (string name)
	{
		var type = AppDomain.CurrentDomain.GetAssemblies ()
			.Select (a => a.GetType (name, false))
			.FirstOrDefault (t => t != null);
		if (type == null) {
			throw new InvalidOperationException ("The build has no " + name);
		}
		return type;
	}

	/// <summary>Runs one command line; returns false on quit.</summary>
	public static bool Command (string line, TextWriter output)
	{
		var words = line.Trim ().Split (new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) {
			return true;
		}
		var rest = line.Trim ().Substring (words [0].Length).Trim ();
		switch (words [0]) {
		case "quit":
			return false;
		case "click":
			if (!Engine.Click (rest)) {
				output.WriteLine ("no active object named " + rest);
			}
			break;
		case "event":
			var ev = Activator.CreateInstance (FindType ("ArgsPageEvent"), new object[] { words.Skip (1).ToArray () });
			FindType ("MainCtrl").GetMethod ("PostEvents", BindingFlags.Public | BindingFlags.Static).Invoke (null, new[] { ev });
			break;
		case "url":
			FindType ("OuterUrlReceiver").GetMethod ("Open", BindingFlags.Public | BindingFlags.Static).Invoke (null, new object[] { rest });
			break;
		case "wait":
			Engine.RunFor (float.Parse (rest, System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "show":
			output.Write (FindType ("NGUIScreen").GetMethod ("Dump", BindingFlags.Public | BindingFlags.Static).Invoke (null, null));
			break;
		default:
			output.WriteLine ("commands: click NAME, event ARG..., url URL, wait SECONDS, show, quit");
			break;
		}
		Engine.RunUntilIdle ();
		return !Engine.QuitRequested;
	}
}
