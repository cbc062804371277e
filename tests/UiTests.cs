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

	[Fact]
	public void SelectDialogShowsItsTextAndEachTappedButtonCallsBackItsTypeAndCloses ()
	{
		var root = NewUIRoot ();
		// The select dialog's prefab in its plainest form: two buttons whose names give their roles, each with its label.
		foreach (var button in new[] { "ButtonPositive", "ButtonNegative" }) {
			NGUIScreen.PrefabChild ("PageCommon/UIDialogSelect", button, typeof (UIButton));
			NGUIScreen.PrefabChild ("PageCommon/UIDialogSelect", button + "/Label", typeof (UILabel));
		}
		var res = new ResMng (root.GetComponentInChildren<UICamera> (), root);
		var pressed = new List<UIDialog.ButtonType> ();

		var dialog = UIDialog.Create (res, UIDialog.DialogType.Select);
		dialog.Setup ("DIC_TITLE", "DIC_MESSAGE", pressed.Add);
		var screen = NGUIScreen.Dump ();
		Assert.Contains ("UIDialogSelect(Clone)\n", screen);
		Assert.Contains ("button ButtonPositive\n  label Label: DIC_COMMON_BUTTON_OK\n", screen);
		Assert.Contains ("button ButtonNegative\n  label Label: DIC_COMMON_BUTTON_CANCEL\n", screen);
		Assert.Contains ("label titleLabel: DIC_TITLE\n", screen);
		Assert.Contains (": DIC_MESSAGE\n", screen);

		Assert.True (Engine.Click ("ButtonNegative"));
		Assert.Equal (new[] { UIDialog.ButtonType.Negative }, pressed);
		Engine.Step ();
		Assert.False (dialog);

		// A second dialog from the same prefab works the same way.
		UIDialog.Create (res, UIDialog.DialogType.Select).Setup ("t", "m", pressed.Add);
		Engine.Click ("ButtonPositive");
		Assert.Equal (new[] { UIDialog.ButtonType.Negative, UIDialog.ButtonType.Positive }, pressed);
	}

	[Fact]
	public void TheEquipmentEvolutionPageShowsTheRootOfItsAnimationWhenItStarts ()
	{
		var page = CreateView<UIPageEquipmentEvolution> ("PageEquipmentEvolution/UIPageEquipmentEvolutionRoot");
		page.StartEvolutionAnimation ();
		Assert.True (page.transform.Find ("activateRootForEvolutionAnim").gameObject.activeSelf);
	}
}
