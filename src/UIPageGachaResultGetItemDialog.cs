/*
 * A dialog that lists the bonus items of a gacha result, one cell per item. Create loads the
 * prefab from Resources and instantiates it through ResMng as a dialog. Setup hides the template
 * cell, clones it for each bonus item, and fills each clone when the caller's loader delivers its
 * thumbnail. It then calls finishCallback and repositions the table. The OK button forwards to the
 * stored handler.
 */
using StylishRPG;
using UnityEngine;

public class UIPageGachaResultGetItemDialog : UIDialogBase
{
	const string RES_PATH_GACHA_RESULT_GET_ITEM = "PageGacha/UIPageGachaResultGetItemDialog";
	[SerializeField]
	UICommonItemCell baseItemCell;
	[SerializeField]
	UITable uiTable;

	System.Action okHandler;

	public static UIPageGachaResultGetItemDialog Create(ResMng res)
	{
		var source = Resources.Load(RES_PATH_GACHA_RESULT_GET_ITEM);
		return res.CreateDialog(source, false)
			.GetComponent<UIPageGachaResultGetItemDialog>();
	}

	public void Setup(GachaBody.Result.Item[] bonusItems, System.Action okCallback, System.Action<ulong, System.Action<ulong, Texture2D>> loadThumbnailTexture, System.Action finishCallback)
	{
		okHandler = okCallback;

		// The template stays hidden so that only the clones show in the table.
		baseItemCell.gameObject.gameObject.SetActive(false);

		for (int i = 0; i < bonusItems.Length; i++)
		{
			var itemMaster = BaseItemsPeer.RetrieveByPK(bonusItems[i].item_id, null);
			CreateCell(itemMaster, bonusItems[i], loadThumbnailTexture);
		}

		// Runs once every thumbnail has been requested; the textures, and with them the cell
		// contents, can still arrive later.
		finishCallback();
		uiTable.Reposition();
	}

	public void OnOkButtonClick()
	{
		if (okHandler != null) okHandler();
	}

	void CreateCell(Items item, GachaBody.Result.Item bonusItems, System.Action<ulong, System.Action<ulong, Texture2D>> loadThumbnailTexture)
	{
		var cell = U.Instantiate(baseItemCell.gameObject, uiTable.gameObject.transform).GetComponent<UICommonItemCell>();
		cell.gameObject.SetActive(true);

		// The clone is captured by the callback, so its texture and count label are set only when
		// the loader answers.
		loadThumbnailTexture(item.Id(), (itemId, texture) =>
		{
			cell.Setup(texture, string.Empty, Localization.Format("DIC_COUNT_FORMAT1", bonusItems.count), false, null);
		});
	}

	/// <summary>
	/// An empty override, so this dialog adds no action for the Android back key.
	/// </summary>
	protected override void OnAndroidBackClick()
	{
	}
}
