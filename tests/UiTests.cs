using System;
using System.Collections.Generic;
using NGUIStandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

public class UiTests
{
	/// <summary>A fresh scene with the UI root and its camera, the tap installed.</summary>
	static UIRoot NewUIRoot ()
	{
		Engine.Reset ();
		NGUIScreen.Install ();
		var root = new GameObject ("UIRoot").AddComponent<UIRoot> ();
		var camera = new GameObject ("Camera");
		camera.transform.SetParent (root.transform, false);
		camera.AddComponent<UICamera> ();
		return root;
	}

	/// <summary>A view made as ResMng makes one: a copy of its prefab (a placeholder: its wiring is children named after its fields) under the UI root.</summary>
	static T CreateView<T> (string path) where T : Component
	{
		var root = NewUIRoot ();
		var prefab = Assets.Placeholder<GameObject> (path);
		prefab.GetComponent<T> ();
		return ((GameObject)Object.Instantiate (prefab, root.transform)).GetComponent<T> ();
	}

	[Fact]
	public void RenamePageShowsWhatItIsGivenAndItsTappedButtonsCallBackWithTheFilteredName ()
	{
		var page = CreateView<UIPageSignUpPlayerName> ("PageSignUpPlayerName/UIPageSignUpPlayerNameRoot");
		string entered = null;
		bool cancelled = false;
		page.Setup (name => entered = name, () => cancelled = true, "DIC_RENAME", "Alice");

		var screen = NGUIScreen.Dump ();
		Assert.Contains ("UIPageSignUpPlayerNameRoot(Clone)\n", screen);
		Assert.Contains ("label titleLabel: DIC_RENAME\n", screen);
		Assert.Contains ("label label: Alice\n", screen);
		Assert.Contains ("button okButton\n", screen);
		Assert.DoesNotContain ("button registerButton", screen);

		Assert.True (Engine.Click ("okButton"));
		Assert.Equal ("Alice", entered);

		var input = page.GetComponentInChildren<UIInput> ();
		input.value = "Bob";
		input.value = "[b]Eve[/b]";   // markup is refused: the last accepted name comes back
		Engine.Click ("okButton");
		Assert.Equal ("Bob", entered);
		Assert.False (cancelled);
		Engine.Click ("cancelButton");
		Assert.True (cancelled);
	}
}
