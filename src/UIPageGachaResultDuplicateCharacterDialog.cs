/*
 * Dialog shown for a duplicate character result, listing bonus items with thumbnails and counts.
 * Create instantiates it from a Resources prefab and Setup fills it; the OK button runs the
 * optional callback and then destroys the dialog.
 */
using System;
using UnityEngine;

public class UIPageGachaResultDuplicateCharacterDialog : UIDialogBase
{
	private const string RESOURCE_KEY = "PageGacha/UIPageGachaResultDuplicateCharacterDialog";

	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UIGrid itemContainer;
	[SerializeField]
	private UITexture itemThumbnailBase;
	[SerializeField]
	private UILabel itemNameAndAmountLabel;
	[SerializeField]
	private UILabel descriptionLabel;

	private Action onClick;

	void Awake()
	{

		this.itemThumbnailBase.gameObject.SetActive(false);
	}

	public static UIPageGachaResultDuplicateCharacterDialog Create(ResMng resourceManager)
	{
		var prefab = Resources.Load(RESOURCE_KEY);
		var obj = resourceManager.CreateDialog(prefab, false);

		return obj.GetComponent<UIPageGachaResultDuplicateCharacterDialog>();
	}
	
	public void Setup(Characters character, BonusItem[] bonusItems, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture, Action onClick = null)
	{
		this.titleLabel.text = Localization.Get("DIC_GACHA_RESULT_CHARACTER_DUPLICATE_DIALOG_TITLE");

		foreach (var bonusItem in bonusItems)
		{
			// One clone of the hidden thumbnail template is added per bonus item; its child label
			// shows the item name and count.
			var itemObj = NGUITools.AddChild(this.itemContainer.gameObject, this.itemThumbnailBase.gameObject);
			itemObj.SetActive(true);

			var thumbnail = itemObj.GetComponent<UITexture>();
			var label = thumbnail.gameObject.GetComponentInChildren<UILabel>();
			label.text = Localization.Format("DIC_GACHA_RESULT_CHARACTER_DUPLICATE_DIALOG_ITEM_LABEL_FORMAT2", bonusItem.item.Name(), bonusItem.count);

			loadThumbnailTexture(bonusItem.item.Id(), (itemId, texture) =>
			{
				// The dialog may be closed before a thumbnail loads; the Unity null check skips
				// destroyed dialogs.
				if (!this)
				{
					return;
				}
				thumbnail.mainTexture = texture;
			});
		}
		// Laid out once, after all items are added.
		this.itemContainer.Reposition();

		this.descriptionLabel.text = Localization.Format("DIC_GACHA_RESULT_CHARACTER_DUPLICATE_DIALOG_MESSAGE_FORMAT1", character.Name());

		this.onClick = onClick;
	}

	public void OnClickOkButton()
	{
		if (null != onClick)
		{
			onClick();
		}
		Destroy(this.gameObject);
	}

	protected override void OnAndroidBackClick()
	{
		// The Android back key closes the dialog without calling onClick.
		Destroy(this.gameObject);
	}

	public struct BonusItem
	{
		public BonusItem(Items item, ulong count)
		{
			this.item = item;
			this.count = count;
		}

		public Items item { get; private set; }
		public ulong count { get; private set; }
	}
}
