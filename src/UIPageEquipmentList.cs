/*
 * View for an equipment page that lays out entries in a recycled grid table, several per row, and
 * shows a count and an empty-list message. Setup turns each EquipmentInfo into a cell setting and
 * asks the table to refresh lazily. The table then calls back through the IUIRecycleTableDelegate
 * methods to get the row count and fill each row with its slice of settings. Badge numbers record
 * selection order, and UpdateBadge and ClearBadge change both the stored settings and the cells
 * currently in the table, so rows built later match the visible ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 装備一覧
/// </summary>
public class UIPageEquipmentList : UnityEngine.MonoBehaviour, IUIRecycleTableDelegate
{
	/// <summary>
	/// Default clip offsets, used when Setup receives no ScrollClipSizeFromCenter.
	/// </summary>
	private const int SCROLL_CLIP_TOP_FROM_CENTER = 505;
	private const int SCROLL_CLIP_BOTTOM_FROM_CENTER = 457;
	private const int SCROLL_CLIP_LEFT_FROM_CENTER = 313;
	private const int SCROLL_CLIP_RIGHT_FROM_CENTER = 313;
	private const int SCROLL_CLIP_SOFTNESS_X = 0;
	private const int SCROLL_CLIP_SOFTNESS_Y = 96;
	
	/// <summary>
	/// Column count used when Setup receives zero or a negative value.
	/// </summary>
	private const int DEFAULT_COLUMN_COUNT = 5;
	
	
	[SerializeField]
	private UIPanel panel;
	
	public UIPanel Panel
	{
		get
		{
			return panel;
		}
	}
	
	[SerializeField]
	private UITransitionBase transition;

	public UITransitionBase Transition
	{
		get
		{
			return transition;
		}
	}
	
	[SerializeField]
	private UIScrollView scroll;

	[SerializeField]
	private UIRecycleTable recycleTable;
	
	[SerializeField]
	private UILabel inventoryCount;
	
	/// <summary>
	/// 所持数を含めた画像のオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject countFrame;
	
	[SerializeField]
	private UILabel noEquipsMessage;
	
	private UIWidget uiWidget;
	
	private UIEquipmentCell.SettingForEquipmentInfo[] cellSettings;
	private int columnCount;
	/// <summary>
	/// Maps an equipment inventory id to the 1-based selection number shown on its badge.
	/// </summary>
	private Dictionary<ulong, ulong> badgeDic = new Dictionary<ulong, ulong>();
	
	public void Setup(EquipmentInfo[] infos,
	                  ulong inventoryLimit,
	                  Action<UIEquipmentCell> onCellClick,
	                  Action<UIEquipmentCell> onCellLongPress,
	                  Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler,
	                  UIPageEquipmentList.ScrollClipSizeFromCenter scrollClipSizeFromCenter = null,
	                  int columnCount = 0)
	{
		// Badges start over because the cell settings are rebuilt below.
		badgeDic.Clear();
		
		// Shows the number of entries passed in against the inventory limit.
		inventoryCount.text = Localization.Format("DIC_FRACTION_FORMAT2",new object[]{infos.Length,inventoryLimit});
		SetupScrollClipSize(scrollClipSizeFromCenter);
		
		// リストの設定
		cellSettings = infos.Select(x => new UIEquipmentCell.SettingForEquipmentInfo(x, onCellClick, onCellLongPress, equipThumbnailLoadHandler)).ToArray();
		
		this.columnCount = columnCount > 0 ? columnCount : DEFAULT_COLUMN_COUNT;
		
		noEquipsMessage.gameObject.SetActive(infos.Length <= 0);
		
		// Rows are built later through the delegate methods, from the cellSettings and columnCount
		// set above.
		recycleTable.LazyRefresh();
	}
	
	/// <summary>
	/// Toggles the badge for one id. Removing a badge renumbers the higher ones to close the gap:
	/// with A=1, B=2, C=3, removing A gives B=1 and C=2. Adding one gives it the next number, Count
	/// plus 1.
	/// </summary>
	public void UpdateBadge(ulong clickedEquipmentInventoryId)
	{
		if (badgeDic.ContainsKey(clickedEquipmentInventoryId)) {
			ulong oldValue = badgeDic[clickedEquipmentInventoryId];
			badgeDic.Remove(clickedEquipmentInventoryId);
			
			List<ulong> targetKeys = new List<ulong>();
			foreach (var item in badgeDic) {
				if (item.Value > oldValue) {
					targetKeys.Add(item.Key);
				}
			}
			// Sorting by old number keeps the remaining badges in their relative order during
			// renumbering.
			targetKeys.Sort((x, y) => badgeDic[x].CompareTo(badgeDic[y]));
			
			ulong newValue = oldValue;
			foreach (ulong key in targetKeys) {
				badgeDic[key] = newValue;
				newValue += 1;
			}
		}
		else {
			badgeDic[clickedEquipmentInventoryId] = (ulong)badgeDic.Count + 1;
		}
		
		// Settings are updated too, so rows the table creates later show the same numbers; ids
		// without a badge get 0.
		for (int i = 0; i < cellSettings.Length; i++) {
			ulong badgeNum;
			badgeDic.TryGetValue(cellSettings[i].Info.equipmentInventory.Id(), out badgeNum);
			cellSettings[i].Info.badgeNumber = badgeNum;
		}
		
		UIEquipmentCell[] cells = recycleTable.GetComponentsInChildren<UIEquipmentCell>();
		if (cells == null) {
			return;
		}
		
		for (int i = 0; i < cells.Length; i++) {
			bool isSelected = badgeDic.ContainsKey(cells[i].EquipmentInventory.Id());
			bool showBadge = isSelected;
			cells[i].ShowBadge(showBadge, showBadge ? badgeDic[cells[i].EquipmentInventory.Id()].ToString() : null);
		}
	}
	
	public void ClearBadge()
	{
		badgeDic.Clear();
		
		for (int i = 0; i < cellSettings.Length; i++) {
			cellSettings[i].Info.badgeNumber = 0;
		}
		
		UIEquipmentCell[] cells = recycleTable.GetComponentsInChildren<UIEquipmentCell>();
		if (cells == null) {
			return;
		}
		
		for (int i = 0; i < cells.Length; i++) {
			cells[i].ShowBadge(false, string.Empty);
		}
	}
	
	public void UpdateEquippedState(ulong equipmentInventoryId, bool isUnitEquipped, bool isOptionalEquipped)
	{
		// First throws when no setting has this id, so the id must belong to the current list.
		var equipmentInfo = cellSettings.First(x => x.Info.equipmentInventory.Id() == equipmentInventoryId).Info;
		equipmentInfo.isUnitEquipped     = isUnitEquipped;
		equipmentInfo.isOptionalEquipped = isOptionalEquipped;
		
		// テーブルに並んでるCellを取得
		var cells = recycleTable.GetComponentsInChildren<UIEquipmentCell>();
		if (cells == null)
			return;
		
		// 並んでるCellにデータが反映されているか確認できなかったので、以下のフラグ変更を行なっている
		var targetCell = new List<UIEquipmentCell>(cells).Find(d => d.EquipmentInventory.Id() == equipmentInventoryId);
		if (targetCell != null) {
			targetCell.SetEquipped(isUnitEquipped);
			targetCell.SetOptionalEquipped(isOptionalEquipped);
		}
	}
	
	// クリッピングサイズの調整
	private void SetupScrollClipSize(ScrollClipSizeFromCenter scrollClipSizeFromCenter)
	{
		if (scrollClipSizeFromCenter == null) {
			scrollClipSizeFromCenter = new ScrollClipSizeFromCenter (
				SCROLL_CLIP_TOP_FROM_CENTER,
				SCROLL_CLIP_BOTTOM_FROM_CENTER,
				SCROLL_CLIP_LEFT_FROM_CENTER,
				SCROLL_CLIP_RIGHT_FROM_CENTER,
				SCROLL_CLIP_SOFTNESS_X,
				SCROLL_CLIP_SOFTNESS_Y);
		}
		
		uiWidget = uiWidget ?? GetComponentInChildren<UIWidget>();
		
		// Offsets come from the root widget's size. With a height of 1920 and the default top of
		// 505, the top offset is -960 + 505 = -455, and the bottom is 960 - 457 = 503.
		int scrollClipTop = -uiWidget.height / 2 + scrollClipSizeFromCenter.top;
		int scrollClipBottom = uiWidget.height / 2 - scrollClipSizeFromCenter.bottom;
		int scrollClipLeft = -uiWidget.width / 2 + scrollClipSizeFromCenter.right;
		int scrollClipRight = uiWidget.width / 2 - scrollClipSizeFromCenter.left;
		// Anchors are applied on start rather than on every update.
		scroll.panel.updateAnchors = UIRect.AnchorUpdate.OnStart;
		scroll.panel.SetAnchor(uiWidget.gameObject,
		                       scrollClipRight,
		                       scrollClipBottom,
		                       scrollClipLeft,
		                       scrollClipTop);
		scroll.panel.clipSoftness = new Vector2(scrollClipSizeFromCenter.softnessX, scrollClipSizeFromCenter.softnessY);
	}
	
	#region IUIRecycleTableDelegate
	public int RecycleTableNumberOfRows(UIRecycleTable table)
	{
		// Ceiling division: 12 settings with 5 columns gives (12 + 4) / 5 = 3 rows.
		return cellSettings == null ? 0 : (cellSettings.Length + columnCount - 1) / columnCount;
	}
	
	// セル生成時処理
	public void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index)
	{
		var listCell = cell.GetComponent<UIEquipmentListCell>();
		// Each row takes the next columnCount settings, and the last row may be shorter. For
		// example, with 12 settings and 5 columns, row 2 gets only the items at indexes 10 and 11.
		var skip = index * columnCount;
		listCell.SetupCells(columnCount, cellSettings.Skip(skip).Take(columnCount).ToArray());
	}
	#endregion
	
	#region Scroll Clip size
	/// <summary>
	/// Clip offsets and edge softness that a caller passes to Setup to replace the defaults.
	/// </summary>
	public class ScrollClipSizeFromCenter
	{
		public int top;
		public int bottom;
		public int left;
		public int right;
		public int softnessX;
		public int softnessY;
		
		public ScrollClipSizeFromCenter(int top, int bottom, int left, int right, int softnessX, int softnessY)
		{
			this.top = top;
			this.bottom = bottom;
			this.left = left;
			this.right = right;
			this.softnessX = softnessX;
			this.softnessY = softnessY;
		}
	}
	#endregion Scroll Clip size
}
