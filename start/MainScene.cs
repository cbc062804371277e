// The host's part of the main scene: what the scene file would hold, laid out in code, and the commands
// a user types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
		NGUIStandIn.NGUIScreen.Install ();
		// what the project's asset folders hold: the backgrounds are textures, the policies texts
		Assets.SetFolderType ("Backgrounds", typeof (Texture2D));
		Assets.SetFolderType ("backgrounds", typeof (Texture2D));
		foreach (var texts in new[] { "PageAcceptableUsePolicy", "PagePrivacyPolicy", "PageChatPolicy", "PageActOnSettlement", "PageActOnSpecifiedCommercialTransactions" }) {
			Assets.SetFolderType (texts, typeof (TextAsset));
		}
		// the image cache's settings asset: its one group, the banners
		Assets.Placeholder<DZCacheConf> ("Stylish/DZCache/CacheConf").groups = new[] { new DZCacheGroupConf { Name = "banner_images", MemoryLimitSize = 8 << 20, StorageLimitSize = 32 << 20 } };
		LayViews (Path.Combine (AppContext.BaseDirectory, "views"));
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
		uiRoot.AddComponent<UIRoot> ();
		AddCamera (uiRoot, "Camera", "NguiCamera");
		AddCamera (uiRoot, "DialogCamera", "NguiDialogCamera");

		var bg = new GameObject ("BGRoot");
		new GameObject ("BG").AddComponent<SpriteRenderer> ().transform.parent = bg.transform;
		new GameObject ("BGCamera").AddComponent<Camera> ().transform.parent = bg.transform;
		bg.AddComponent<BGRoot> ();

		var lockObject = new GameObject ("Lock");
		lockObject.AddComponent<BoxCollider> ();

		Main = new GameObject ("Main");
		Main.SetActive (false);
		Main.AddComponent<ScreenRaycaster> ();
		var mainCtrl = Main.AddComponent<MainCtrl> ();
		Engine.SetField (mainCtrl, "lockObject", lockObject);
		Engine.SetField (mainCtrl, "bgRoot", bg.GetComponent<BGRoot> ());
		Main.SetActive (true);
	}

	/// <summary>
	/// What the views' prefabs hold beyond their scripts' serialized fields (objects found by name, buttons whose names
	/// give their roles): each line of views/*.txt is a prefab path, a child path in it ("." the prefab itself) and the
	/// components on that child; a type named twice is two components, and Type:field=value sets that component's field
	/// (an array or list field gets the children of the child path the value names, a reference field the object at that
	/// path in the prefab, else the prefab of that path, as a cell prefab, a button's onClick=Script.Method a delegate to
	/// that method of the script on the child or its nearest parent, as wired in the prefab); the word inactive leaves the
	/// child inactive, as a template in a prefab; the word plain makes it hold only the components given it (a placeholder
	/// adds any asked of it); a reference field given none stays empty.
	/// </summary>
	static void LayViews (string folder)
	{
		var types = AppDomain.CurrentDomain.GetAssemblies ().SelectMany (a => a.GetTypes ()).Where (t => typeof (Component).IsAssignableFrom (t)).GroupBy (t => t.Name).ToDictionary (g => g.Key, g => g.First ());
		foreach (var file in Directory.GetFiles (folder, "*.txt").OrderBy (f => f)) {
			foreach (var line in File.ReadAllLines (file)) {
				var words = line.Split (new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length >= 2 && !words [0].StartsWith ("#")) {
					var go = words [1] == "." ? Assets.Placeholder<GameObject> (words [0]) : NGUIStandIn.NGUIScreen.PrefabChild (words [0], words [1]);
					var counts = new Dictionary<Type, int> ();
					foreach (var word in words.Skip (2)) {
						if (word == "inactive") {
							go.SetActive (false);
							continue;
						}
						if (word == "plain") {
							Assets.Plain (go);
							continue;
						}
						var parts = word.Split (':', '=');
						var type = types [parts [0]];
						var n = counts [type] = counts.GetValueOrDefault (type) + 1;
						var all = go.GetComponents (type);
						var c = all.Length >= n ? all [n - 1] : go.AddComponent (type);
						if (parts.Length == 3) {
							Engine.SetField (c, parts [1], ViewValue (c, parts [1], parts [2]));
						}
					}
				}
			}
		}
	}

	static object ViewValue (Component c, string field, string text)
	{
		var f = c.GetType ().GetField (field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
		if (f != null && f.FieldType == typeof (List<EventDelegate>)) {
			// Script.Method: a delegate to that method of the script on the nearest of the child's parents that has it
			var script = AppDomain.CurrentDomain.GetAssemblies ().Select (a => a.GetType (text.Substring (0, text.LastIndexOf ('.')))).First (t => t != null);
			var holder = c.transform;
			while (holder.parent != null && holder.GetComponents (script).Length == 0) {
				holder = holder.parent;
			}
			var target = holder.GetComponents (script).FirstOrDefault () ?? holder.gameObject.AddComponent (script);
			return new List<EventDelegate> { new EventDelegate ((MonoBehaviour)target, text.Substring (text.LastIndexOf ('.') + 1)) };
		}
		if (f != null && typeof (UnityEngine.Object).IsAssignableFrom (f.FieldType)) {
			// a reference: the object at that path in the prefab ("." the prefab itself), else the prefab of that path
			if (text == "none") {
				return null;
			}
			var t = text == "." ? c.transform.root : c.transform.root.Find (text) ?? Assets.Placeholder<GameObject> (text).transform;
			return f.FieldType == typeof (GameObject) ? (object)t.gameObject : t.GetComponent (f.FieldType);
		}
		if (f != null && f.FieldType == typeof (string[])) {
			// words: an EventButton's args, separated by commas
			return text.Split (',');
		}
		var isList = f != null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition () == typeof (List<>);
		if (f == null || !f.FieldType.IsArray && !isList) {
			return text;
		}
		var element = isList ? f.FieldType.GetGenericArguments () [0] : f.FieldType.GetElementType ();
		var children = c.transform.Find (text).Cast<Transform> ().Select (t => element == typeof (GameObject) ? (object)t.gameObject : t.GetComponent (element)).ToArray ();
		var array = Array.CreateInstance (element, children.Length);
		Array.Copy (children, array, children.Length);
		return isList ? Activator.CreateInstance (f.FieldType, array) : array;
	}

	static void AddCamera (GameObject parent, string name, string tag)
	{
		var go = new GameObject (name);
		go.tag = tag;
		go.transform.parent = parent.transform;
		go.AddComponent<Camera> ();
		go.AddComponent<UICamera> ();
	}

	/// <summary>A tap on a text lands on what holds it and answers taps (a row of a list; NGUI's collider is on the row,
	/// not on its label): the nearest with a button or an OnClick, up from the last active label showing that text.</summary>
	static GameObject RowOfText (string text)
	{
		var label = Engine.AllActiveObjects ().LastOrDefault (g => g.GetComponents<UILabel> ().Any (l => l.printedText == text));
		for (var t = label == null ? null : label.transform; t != null; t = t.parent) {
			if (t.GetComponents<MonoBehaviour> ().Any (m => m is UIButton || m.GetType ().GetMethod ("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null)) {
				return t.gameObject;
			}
		}
		return null;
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
			if (!Engine.Click (rest) && !Engine.Click (RowOfText (rest)) && !ImmediateGUI.Tap (rest) && !SRDebugger.StandIn.Panel.Tap (rest)) {
				output.WriteLine ("no active object named " + rest);
			}
			break;
		case "drag":
			var from = Engine.FindActive (words [1]);
			var to = words.Length > 2 ? Engine.FindActive (words [2]) : null;
			if (from == null || to == null) {
				output.WriteLine ("no active objects named " + rest);
			} else {
				NGUIStandIn.NGUIScreen.Drag (from, to);
			}
			break;
		case "hold":
			// a long press: pressed, held a second, let go
			if (!Engine.Send (rest, "OnPress", true)) {
				output.WriteLine ("no active object named " + rest);
				break;
			}
			Engine.RunFor (1f);
			Engine.Send (rest, "OnPress", false);
			break;
		case "tap":
			// a tap on a 3D object of the world (an enemy, a unit at home): the scene's FingerGestures tap recognizer sits on
			// MainCtrl's object and sends it OnTap with the object under the finger
			var tapped = Engine.FindActive (rest);
			if (tapped == null || !Engine.Send (Main.name, "OnTap", new TapGesture (tapped))) {
				output.WriteLine ("no active object named " + rest);
			}
			break;
		case "event":
			MainCtrl.PostEvents (new ArgsPageEvent (words.Skip (1).ToArray ()));
			break;
		case "url":
			OuterUrlReceiver.Open (rest);
			break;
		case "type":
			var target = words.Length > 1 ? Engine.FindActive (words [1]) : null;
			var text = words.Length > 1 ? rest.Substring (words [1].Length).Trim () : "";
			if (target != null && target.GetComponents<UIInput> ().Length > 0) {
				target.GetComponents<UIInput> () [0].value = text;
			} else if (target != null && target.GetComponents<UIProgressBar> ().Length > 0) {
				// a slider dragged to the value and let go
				var slider = target.GetComponents<UIProgressBar> () [0];
				slider.value = float.Parse (text, System.Globalization.CultureInfo.InvariantCulture);
				if (slider.onDragFinished != null) {
					slider.onDragFinished ();
				}
			} else {
				output.WriteLine ("no active input or slider named " + (words.Length > 1 ? words [1] : ""));
			}
			break;
		case "wait":
			// as a user waits: the frames keep pace with the clock, so the server's answers over the sockets come in meanwhile
			var seconds = double.Parse (rest, System.Globalization.CultureInfo.InvariantCulture);
			var clock = System.Diagnostics.Stopwatch.StartNew ();
			for (var waited = 0.0; waited < seconds; waited += Engine.FrameDelta) {
				Engine.Step ();
				var ahead = waited - clock.Elapsed.TotalSeconds;
				if (ahead > 0) {
					System.Threading.Thread.Sleep (TimeSpan.FromSeconds (ahead));
				}
			}
			break;
		case "show":
			output.Write (NGUIStandIn.NGUIScreen.Dump ());
			// the world's objects that a tap can select (they have a collider and are outside the NGUI root), each with the texts
			// shown on it (home's present box: its badge's count)
			foreach (var world in Engine.AllActiveObjects ().Where (g => g.GetComponents<Collider> ().Length > 0 && g.GetComponentInParent<UIRoot> () == null)) {
				output.WriteLine ("object " + world.name);
				foreach (var mesh in world.GetComponentsInChildren<TextMesh> ().Where (m => m.text.Length > 0)) {
					output.WriteLine ("  text " + mesh.name + ": " + mesh.text);
				}
			}
			// what OnGUI drew last frame, and the debug panel's close and options while it is shown
			foreach (var button in ImmediateGUI.Buttons) {
				output.WriteLine ("gui button " + button);
			}
			if (SRDebugger.StandIn.Panel.Shown) {
				output.WriteLine (SRDebugger.StandIn.Panel.Close);
			}
			foreach (var option in SRDebugger.StandIn.Panel.Options) {
				output.WriteLine ("debug panel option " + option.Name);
			}
			break;
		default:
			output.WriteLine ("commands: click NAME, hold NAME, tap OBJECT, type INPUT|SLIDER TEXT|VALUE, drag NAME ONTO, event ARG..., url URL, wait SECONDS, show, quit");
			break;
		}
		Engine.RunUntilIdle ();
		return !Engine.QuitRequested;
	}
}
