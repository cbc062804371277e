/*
 * Page header showing rank, name, gold and coin, and a title in one of two modes: plain text, or
 * text with an element icon and rarity stars. It also has an upper-right area holding a button, a
 * text, or custom widgets. Awake builds the star pool, made of the base star plus MAX_RARITY
 * copies under the rarity table. It also wires the upper-right click to whatever action
 * SetupUpperRightAreaButton last stored. That button is active only while an action is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPageHeader : MonoBehaviour
{
	private const string DEFAULT_BUTTON_ATLAS_NAME = "common_title_btn";
	/// <summary>
	/// Awake adds this many copies on top of the base star, so the pool holds MAX_RARITY + 1 stars.
	/// </summary>
	private const ulong MAX_RARITY = 10;

	[SerializeField]
	private GameObject header;
	[SerializeField]
	private UILabel rankLabel;
	[SerializeField]
	private UILabel nameLabel;
	[SerializeField]
	private UILabel goldLabel;
	[SerializeField]
	private UILabel coinLabel;

	[SerializeField]
	private GameObject title;
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private GameObject elemAndRarityTitleRoot;
	[SerializeField]
	private UILabel elemAndRarityTitleLabel;
	[SerializeField]
	private UITable elemAndRarityTable;
	[SerializeField]
	private UISprite rarityStarBase;
	[SerializeField]
	private UISprite elemSprite;

	[SerializeField]
	private UIButton upperRightAreaButtonParent;
	[SerializeField]
	private UISprite upperRightAreaButtonSprite;
	[SerializeField]
	private UILabel upperRightAreaButtonLabel;

	[SerializeField]
	private GameObject upperRightAreaTextParent;
	[SerializeField]
	private UILabel upperRightAreaTextLabel;

	[SerializeField]
	private UIWidget upperRightAreaCustomContainer;

	/// <summary>
	/// Set from outside and invoked by OnHeaderShopButtonClick.
	/// </summary>
	public System.Action OnShopButtonClick {private get; set;}
	private Action OnUpperRightAreaButtonClick;

	private UIButton uiButton;

	private System.Collections.Generic.List<GameObject> rarityStars = new System.Collections.Generic.List<GameObject>();

	public UIButton UpperRightAreaButtonParent
	{
		get
		{
			return upperRightAreaButtonParent;
		}
	}

	private void Awake()
	{
		// The base star is pool entry 0, so star i shows when the rarity is greater than i.
		rarityStars.Add(rarityStarBase.gameObject);

		// The sprite states of this button are set in SetupUpperRightAreaButton, while clicks
		// arrive through upperRightAreaButtonParent.
		uiButton = upperRightAreaButtonSprite.GetComponent<UIButton>();

		for(ulong i = 0; i < MAX_RARITY; ++i)
		{
			GameObject star = U.Instantiate(rarityStarBase.gameObject, elemAndRarityTable.transform);
			rarityStars.Add(star);
		}

		// Clicks route through UpperRightAreaButtonClick, so replacing the stored action later
		// needs no new registration.
		upperRightAreaButtonParent.onClick.Add(new EventDelegate(()=>
		{
			UpperRightAreaButtonClick();
		}));
	}

	public void UpdateLabel(ulong rank, string name, ulong gold, ulong coin)
	{
		rankLabel.text = rank.ToString();
		nameLabel.text = name;
		// Gold goes through a localized format, while rank and coin are written as plain numbers.
		goldLabel.text = Localization.Format("DIC_GOLD_FORMAT1", gold);
		coinLabel.text = coin.ToString();
	}

	public void SetVisible(bool isVisible)
	{
		header.SetActive(isVisible);
	}

	public void ShowTitle(string titleText)
	{
		titleLabel.text = titleText;
		titleLabel.gameObject.SetActive(true);
		elemAndRarityTitleRoot.SetActive(false);
		title.SetActive(true);
	}

	public void ShowTitleWithElemAndRarity(string titleText, ulong rarity, ElementType element, bool addGlowStar)
	{
		elemAndRarityTitleLabel.text = titleText;
		titleLabel.gameObject.SetActive(false);
		elemAndRarityTitleRoot.SetActive(true);

		for(int i = 0;i < rarityStars.Count;++i)
		{
			// Example: rarity 3 activates stars 0, 1 and 2 and hides the rest; every glow effect
			// is switched off first.
			rarityStars[i].SetActive((ulong)i < rarity);
			rarityStars[i].transform.FindChild("starEffect").gameObject.SetActive(false);
		}

		// Only the highest active star can glow; rarity 3 addresses index 2.
		rarityStars[(int)rarity - 1].transform.FindChild("starEffect").gameObject.SetActive(addGlowStar);

		elemSprite.SetSpriteIfExist(NameHelper.GetElementSpriteName(element));

		title.SetActive(true);
		// Re-lays out the table after the stars change so the row follows the new set.
		elemAndRarityTable.Reposition();
	}

	public void HideTitle()
	{
		title.SetActive(false);
		elemAndRarityTitleRoot.SetActive(false);
	}

	public void SetupUpperRightAreaButton(UpperRightAreaButtonSetting buttonOrNull)
	{
		if (buttonOrNull == null)
		{
			// A null setting clears the action, which also hides the button.
			SetUpperRightAreaButtonAction(null);
		}
		else
		{
			string label = buttonOrNull.Label;
			Action action = buttonOrNull.OnClick;
			string spriteNameOrNull = buttonOrNull.SpriteNameOrNull;

			SetUpperRightAreaButtonAction(action);
			upperRightAreaButtonLabel.text = label;

			// A null or empty name falls back to the default sprite. Normal, hover and pressed all
			// use the same sprite, so the look does not change on hover or press.
			string spriteName = string.IsNullOrEmpty(spriteNameOrNull) ? DEFAULT_BUTTON_ATLAS_NAME : spriteNameOrNull;
			upperRightAreaButtonSprite.spriteName = spriteName;
			uiButton.normalSprite = spriteName;
			uiButton.hoverSprite = spriteName;
			uiButton.pressedSprite = spriteName;

			// Resizes the sprite to the native size of the chosen sprite.
			upperRightAreaButtonSprite.MakePixelPerfect();
		}
	}

	public void SetupUpperRightAreaText(string textOrNull)
	{
		// Null hides the area and leaves the old label text in place, while an empty string shows
		// the area with empty text.
		upperRightAreaTextParent.SetActive(textOrNull != null);
		if (textOrNull != null)
		{
			upperRightAreaTextLabel.text = textOrNull;
		}
	}

	public void AddUpperRightAreaCustomContent(UIWidget customContent)
	{
		// Reparents under the container and anchors all four edges with zero offsets so the
		// content matches the container; the anchors update once at start.
		customContent.transform.parent = upperRightAreaCustomContainer.transform;
		customContent.transform.localScale = Vector3.one;
		customContent.updateAnchors = UIRect.AnchorUpdate.OnStart;
		customContent.SetAnchor(upperRightAreaCustomContainer.gameObject, 0, 0, 0, 0);
	}

	private void SetUpperRightAreaButtonAction(Action onUpperRightAreaButtonClick)
	{
		OnUpperRightAreaButtonClick = onUpperRightAreaButtonClick;
		upperRightAreaButtonParent.gameObject.SetActive(OnUpperRightAreaButtonClick != null);
	}

	public void OnHeaderShopButtonClick()
	{
		OnShopButtonClick();
	}

	private void UpperRightAreaButtonClick()
	{
		// Guards against clicks arriving while no action is stored.
		if (OnUpperRightAreaButtonClick != null)
		{
			OnUpperRightAreaButtonClick();
		}
	}

	public class UpperRightAreaButtonSetting
	{
		public string Label { get; private set; }
		public System.Action OnClick { get; private set; }
		public string SpriteNameOrNull { get; private set; }

		public UpperRightAreaButtonSetting(string label, System.Action onClick, string spriteNameOrNull)
		{
			Label = label;
			OnClick = onClick;
			SpriteNameOrNull = spriteNameOrNull;
		}
	}
}
