/*
 * Shows one promotion's banner and its selectable presents as swipeable pages of 15 cells, with
 * page dots that follow the centered page. Setup must run before the recycle table asks for rows.
 * It converts each promotion present into a cell setting, starts the banner load, and rebuilds the
 * dots and table on the next frame. The table calls back through the two RecycleTable methods to
 * count pages and fill each page cell from the stored settings. A cell click records the selection
 * and enables the receive button. The receive button hands that selection to the caller's
 * callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(Collider))]
public class UIPromotionPresent : MonoBehaviour, IUIRecycleTableDelegate
{
	[SerializeField]
	private GameObject bannerContainer;

	[SerializeField]
	private UITexture bannerTexture;

	[SerializeField]
	private GameObject spinnerPrefab;

	[SerializeField]
	private UISprite basePageDot;

	[SerializeField]
	private UITable pageDotsTable;

	[SerializeField]
	private GameObject presentListGo;

	[SerializeField]
	private UIRecycleTable presentRecycleTable;

	[SerializeField]
	private UICenterOnChild presentCenterOnChild;

	[SerializeField]
	private UIPanel presentPanel;

	[SerializeField]
	private UIButton receiveButton;

	[SerializeField]
	private UILabel noticeLabel;

	private List<UIPresentCell.Setting> settingsForPresentCell;

	private List<UISprite> pageDots = new List<UISprite>();

	private UserModel.PromotionPresent selectedPresent;

	private Action<UserModel.PromotionPresent> onReceiveButtonClick;

	public Action<ulong, Action<Texture2D>> loadBannerTexture;

	public UserModel.Promotion Promotion { get; private set; }

	public List<UserModel.PromotionPresent> PromotionPresents { get; private set; }

	private const int CELL_COUNT_PER_LINE = 5;

	private const int LINE_COUNT_PER_PAGE = 3;

	private const int CELL_COUNT_PER_PAGE = 15;

	private const string PAGE_DOTS_ACTIVE_NAME = "carrousel_pointer";

	private const string PAGE_DOTS_INACTIVE_NAME = "carrousel_pointer_bg";

	public void Setup(UserModel.Promotion promotion, IEnumerable<UserModel.PromotionPresent> promotionPresents, Action<UserModel.PromotionPresent> onReceiveButtonClick, Action<UIPresentCell> onPresentCellLongPress, PresentThumbnailTexturesLoader presentThumbnailTexturesLoader)
	{
		// Clears any earlier selection so that the receive button stays disabled until a present
		// is clicked again.
		this.selectedPresent = null;
		this.receiveButton.isEnabled = false;
		this.Promotion = promotion;
		this.PromotionPresents = promotionPresents.ToList<UserModel.PromotionPresent>();
		this.onReceiveButtonClick = onReceiveButtonClick;
		this.SetupBanner(promotion);
		// A LimitCount of zero shows the received notice, and onPresentCellClick then ignores
		// every click.
		this.noticeLabel.text = ((promotion.LimitCount != 0UL) ? Localization.Format("DIC_PROMOTION_PRESENT_NOTICE_FORMAT1", new object[]
		{
			promotion.LimitCount
		}) : Localization.Get("DIC_PROMOTION_PRESENT_NOTICE_RECEIVED"));
		// Each setting's click delegate captures its own promotion present, so a click reports
		// that present rather than whatever the cell shows after being recycled.
		this.settingsForPresentCell = (from promotionPresent in this.PromotionPresents
		select new UIPresentCell.Setting(PresentInfo.Create(promotionPresent.Present), promotionPresent, delegate(UIPresentCell cell)
		{
			this.onPresentCellClick(cell, promotionPresent);
		}, onPresentCellLongPress, presentThumbnailTexturesLoader, false, !promotionPresent.IsSelectable)).ToList<UIPresentCell.Setting>();
		this.InitPresentListCells();
	}

	private void SetupBanner(UserModel.Promotion promotion)
	{
		this.bannerContainer.gameObject.SetActive(true);
		// The spinner sits in the banner container until the texture callback destroys it.
		GameObject spinnerObj = NGUITools.AddChild(this.bannerContainer, this.spinnerPrefab);
		this.loadBannerTexture(promotion.Id, delegate(Texture2D bannerTexture)
		{
			// The load can finish after this component is destroyed, and Unity's overloaded bool
			// check then returns early before touching destroyed objects.
			if (!this)
			{
				return;
			}
			UnityEngine.Object.Destroy(spinnerObj);
			this.bannerTexture.mainTexture = bannerTexture;
			this.bannerTexture.MakePixelPerfect();
		});
	}

	private void InitPresentListCells()
	{
		base.StartCoroutine(this._InitPresentListCells());
	}

	private IEnumerator _InitPresentListCells()
	{
		this.CleanupPageDots();
		this.presentCenterOnChild.onCenter = delegate(GameObject centerObject)
		{
			UIPresentListCell centeredCell = centerObject.GetComponent<UIPresentListCell>();
			if (!centeredCell)
			{
				return;
			}
			this.UpdatePageDots(centeredCell.PageIndex);
		};
		// The sequence is old dots removed, the center handler set, new dots built, and then the
		// table refreshed one frame later.
		this.presentRecycleTable.IsWrap = true;
		this.SetupPageDots();
		yield return null;
		this.presentRecycleTable.Refresh();
		yield break;
	}

	private void SetupPageDots()
	{
		// This takes the ceiling of settings over 15, so 16 settings give (16 + 14) / 15 = 2 dots.
		int pageCount = (this.settingsForPresentCell.Count + CELL_COUNT_PER_PAGE - 1) / CELL_COUNT_PER_PAGE;
		for (int index = 0; index < pageCount; index++)
		{
			UISprite pageDot = U.Instantiate(this.basePageDot.gameObject, this.pageDotsTable.gameObject.transform).GetComponent<UISprite>();
			pageDot.gameObject.SetActive(true);
			this.pageDots.Add(pageDot);
		}
		this.pageDotsTable.Reposition();
		this.UpdatePageDots(0);
	}

	private void UpdatePageDots(int index)
	{
		for (int dotIndex = 0; dotIndex < this.pageDots.Count; dotIndex++)
		{
			this.pageDots[dotIndex].spriteName = ((dotIndex != index) ? PAGE_DOTS_INACTIVE_NAME : PAGE_DOTS_ACTIVE_NAME);
		}
	}

	private void CleanupPageDots()
	{
		this.basePageDot.gameObject.SetActive(false);
		foreach (UISprite uisprite in this.pageDots)
		{
			// Destroy only takes effect at the end of the frame, so unparenting first keeps the
			// old dots out of the Reposition in SetupPageDots.
			uisprite.transform.parent = null;
			UnityEngine.Object.Destroy(uisprite.gameObject);
		}
		this.pageDots.Clear();
	}

	public int RecycleTableNumberOfRows(UIRecycleTable table)
	{
		// This returns zero before Setup has run or when there are no presents, and otherwise the
		// same ceiling page count as SetupPageDots.
		return (this.settingsForPresentCell == null || this.settingsForPresentCell.Count < 1) ? 0 : ((this.settingsForPresentCell.Count + CELL_COUNT_PER_PAGE - 1) / CELL_COUNT_PER_PAGE);
	}

	public void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index)
	{
		UIPresentListCell listCell = cell.GetComponent<UIPresentListCell>();
		listCell.SetPaging(CELL_COUNT_PER_LINE, LINE_COUNT_PER_PAGE);
		listCell.PageIndex = index;
		// For page 1 this skips 15 settings. With 16 presents, that page receives a one-element
		// array while the cell count stays 15.
		int firstSettingIndex = index * CELL_COUNT_PER_PAGE;
		UIPresentCell.Setting[] settings = this.settingsForPresentCell.Skip(firstSettingIndex).Take(CELL_COUNT_PER_PAGE).ToArray();
		listCell.SetupCells(CELL_COUNT_PER_PAGE, settings);
	}

	private void onPresentCellClick(UIPresentCell cell, UserModel.PromotionPresent promotionPresent)
	{
		if (this.Promotion.LimitCount == 0UL)
		{
			return;
		}
		if (!promotionPresent.IsSelectable)
		{
			return;
		}
		// Clears the badge on every live cell, including those on other pages, before marking the
		// clicked one.
		IEnumerable<UIPresentListCell> enumerable = from gameObject in this.presentRecycleTable.AllCells
		select gameObject.GetComponent<UIPresentListCell>();
		List<UIPresentCell> presentCells = enumerable.SelectMany((UIPresentListCell listCell) => listCell.AllCells).ToList<UIPresentCell>();
		presentCells.ForEach(delegate(UIPresentCell _cell)
		{
			_cell.ShowCheckBadge(false);
		});
		cell.ShowCheckBadge(true);
		// The flag is also stored in the settings so that page cells refilled later by
		// RecycleTableCellForRowAtIndex still show the current selection.
		foreach (UIPresentCell.Setting setting in this.settingsForPresentCell)
		{
			setting.ShowCheckBadge = (setting.PromotionPresent == promotionPresent);
		}
		this.receiveButton.isEnabled = (promotionPresent != null && promotionPresent.IsSelectable);
		this.selectedPresent = promotionPresent;
	}

	public void OnReceiveButtonClick()
	{
		// The selection is null until a click passes the checks in onPresentCellClick.
		this.onReceiveButtonClick(this.selectedPresent);
	}

	public void Hidden(bool ishidden)
	{
		// The panel's alpha is set separately from the widget's own alpha.
		base.GetComponent<UIWidget>().alpha = (ishidden ? 0f : 1f);
		this.presentPanel.alpha = (ishidden ? 0f : 1f);
	}
}
