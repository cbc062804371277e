/*
 * A message dialog built from one of three prefabs by Create, which also sets default button
 * labels. Awake sorts each child button into Positive, Negative or Etc by its name. It wires every
 * button to call the handler with that type and then destroy the dialog, and it loads the template
 * objects used for messages. Setup depends on those templates, so it must run after Awake. The
 * message is split into lines, and each line is laid out in its own table as label pieces mixed
 * with gold or purchased-coin icons wherever inline tags appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIDialog : UIDialogBase
{
	public enum ButtonType
	{
		Negative,
		Positive,
		Etc
	}

	public enum DialogType
	{
		Single,
		Select,
		Three
	}

	private enum IconType
	{
		Gold,
		PurchasedCoin,
		Invalid
	}

	private const string POSITIVE_STRING = "Positive";
	private const string NEGATIVE_STRING = "Negative";

	private const string RES_PATH_SINGLE = "PageCommon/UIDialogSingle";
	private const string RES_PATH_SELECT = "PageCommon/UIDialogSelect";
	private const string RES_PATH_3ITEMS = "PageCommon/UIDialog3Items";
	private const string RES_PATH_BASE_OBJECTS = "PageCommon/UIDialogBaseObjects";

	private const string GOLD_ICON_TAG = "[icon-gold]";
	private const string PURCHASED_COIN_ICON_TAG = "[icon-purchased-coin]";
	private const string BASE_LABEL_COLOR = "[965619]";

	public static UIDialog Create(ResMng res, DialogType dialogType)
	{
		string path = null;

		switch (dialogType)
		{
		case DialogType.Single:
			path = RES_PATH_SINGLE;
			break;
		case DialogType.Select:
			path = RES_PATH_SELECT;
			break;
		case DialogType.Three:
			path = RES_PATH_3ITEMS;
			break;
		}

		var orig = Resources.Load(path);
		var dialog = res.CreateDialog(orig).GetComponent<UIDialog>();

		switch (dialogType)
		{
		case DialogType.Single:
			dialog.SetButtonLabel(ButtonType.Positive, Localization.Get("DIC_COMMON_BUTTON_CLOSE"));
			break;
		case DialogType.Select:
			dialog.SetButtonLabel(ButtonType.Positive, Localization.Get("DIC_COMMON_BUTTON_OK"));
			dialog.SetButtonLabel(ButtonType.Negative, Localization.Get("DIC_COMMON_BUTTON_CANCEL"));
			break;
		// Three-button dialogs get no default labels; the caller sets them.
		case DialogType.Three:
			break;
		}

		return dialog;
	}

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UITable messageRootTable;

	[SerializeField]
	private UIButton[] buttons;

	private Action<ButtonType> handler;

	private UIDialogBaseObjects baseObjects;

	private Dictionary<ButtonType, UILabel> buttonLabels = new Dictionary<ButtonType, UILabel>();

	private void Awake()
	{
		// Replaces the serialized array with every UIButton found under the dialog.
		buttons = GetComponentsInChildren<UIButton>();

		foreach (var x in buttons)
		{
			ButtonType type = ButtonType.Etc;
			var label = x.GetComponentInChildren<UILabel>();

			// Positive is checked first, so a name containing both words counts as Positive.
			if (x.name.Contains(POSITIVE_STRING))
			{
				type = ButtonType.Positive;
			}
			else if (x.name.Contains(NEGATIVE_STRING))
			{
				type = ButtonType.Negative;
			}

			// Each type may belong to only one button: a second button of the same type, for
			// example two with neither word in the name, makes Add throw.
			buttonLabels.Add(type, label);

			x.onClick.Add(new EventDelegate(new EventDelegate.Callback(() =>
			{
				if (handler != null)
				{
					handler(type);
				}

				// The handler runs before Destroy, which takes effect at the end of the frame.
				Destroy(gameObject);
			})));
		}

		var resource = Resources.Load(RES_PATH_BASE_OBJECTS);
		baseObjects = U.Instantiate(resource, transform).GetComponent<UIDialogBaseObjects>();
		baseObjects.gameObject.SetActive(false);
	}

	public void Setup(string title, string message, Action<ButtonType> callback = null)
	{
		titleLabel.text = title;
		SetMessage(message);

		handler = callback;
	}

	public void SetButtonLabelL(ButtonType buttonType, string localizationKey)
	{
		SetButtonLabel(buttonType, Localization.Get(localizationKey));
	}

	public void SetButtonLabel(ButtonType buttonType, string text)
	{
		// Types with no button are ignored, so a Single dialog ignores a Negative label.
		if (!buttonLabels.ContainsKey(buttonType))
		{
			return;
		}

		buttonLabels[buttonType].text = text;
	}

	private void SetMessage(string message)
	{
		// For example, "Cost: [icon-gold]100\nOK" gives two line tables. The first holds the label
		// "Cost: ", a gold icon and the label "100"; the second holds the label "OK".
		var messages = message.Split(new string[] { "\n" }, StringSplitOptions.None);

		foreach (var x in messages)
		{
			var table = U.Instantiate(baseObjects.MessageParentTableBase.gameObject, messageRootTable.transform).GetComponent<UITable>();
			var text = x;

			while (IsAnyIconTagIncluded(text))
			{
				var iconType = GetIconType(text);
				GameObject iconObj = null;
				string iconTag = null;

				switch (iconType)
				{
				case IconType.Gold:
					iconObj = baseObjects.GoldIconBase;
					iconTag = GOLD_ICON_TAG;
					break;
				case IconType.PurchasedCoin:
					iconObj = baseObjects.PurchasedCoinIconBase;
					iconTag = PURCHASED_COIN_ICON_TAG;
					break;
				}

				var label = U.Instantiate(baseObjects.MessageLabelBase.gameObject, table.transform).GetComponent<UILabel>();
				label.text = text.Substring(0, text.IndexOf(iconTag));

				// White label color leaves the text color to the inline color markup wrapped
				// around the text.
				label.color = Color.white;
				label.text = BASE_LABEL_COLOR + label.text + "[-]";
				label.Trim(label.width, label.height);

				U.Instantiate(iconObj, table.transform);
				// Cuts the text through the end of the tag, so each pass uses up one tag and the
				// loop ends once none remain.
				text = text.Remove(0, text.IndexOf(iconTag) + iconTag.Length);
			}

			var last = U.Instantiate(baseObjects.MessageLabelBase.gameObject, table.transform).GetComponent<UILabel>();
			last.text = text;

			last.color = Color.white;
			last.text = BASE_LABEL_COLOR + last.text + "[-]";
			last.Trim(last.width, last.height);

			// Each line table lays itself out first and then re-lays the root table, so lines
			// stack using their final sizes.
			table.repositionNow = true;
			table.onReposition = () =>
			{
				messageRootTable.Reposition();
			};
		}
	}

	private bool IsAnyIconTagIncluded(string str)
	{
		return str.IndexOf(GOLD_ICON_TAG) >= 0 || str.IndexOf(PURCHASED_COIN_ICON_TAG) >= 0;
	}

	/// <summary>
	/// Returns the tag that appears earliest. For "[icon-purchased-coin]a[icon-gold]" the coin tag
	/// is at 0 and the gold tag at 22, giving PurchasedCoin. SetMessage calls this only when
	/// IsAnyIconTagIncluded is true.
	/// </summary>
	private IconType GetIconType(string str)
	{
		var goldIndex = str.IndexOf(GOLD_ICON_TAG);
		var purchasedCoinIndex = str.IndexOf(PURCHASED_COIN_ICON_TAG);
		var list = new List<int>();

		if (goldIndex >= 0)
		{
			list.Add(goldIndex);
		}

		if (purchasedCoinIndex >= 0)
		{
			list.Add(purchasedCoinIndex);
		}

		var minIndex = Mathf.Min(list.ToArray());

		if (minIndex == goldIndex)
		{
			return IconType.Gold;
		}
		else if (minIndex == purchasedCoinIndex)
		{
			return IconType.PurchasedCoin;
		}
		else
		{
			return IconType.Invalid;
		}
	}

	/// <summary>
	/// Acts like the Negative button only when the dialog has one. Otherwise nothing happens,
	/// though the base class still reports the key as handled.
	/// </summary>
	protected override void OnAndroidBackClick()
	{
		if (buttonLabels.ContainsKey(ButtonType.Negative))
		{
			if (handler != null)
			{
				handler(ButtonType.Negative);
			}

			Destroy(gameObject);
		}
	}
}
