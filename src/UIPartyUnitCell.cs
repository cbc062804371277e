/*
 * Shows one unit slot of a party view: total power, element, level, a frame that is highlighted
 * when selected, and a preview model that is scaled with it. Clicks, long presses and
 * character-cell drops are forwarded to callbacks given in SetUp, tagged with this slot's index.
 * SetUp must run before any input, since the callbacks are unset until then.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPartyUnitCell : MonoBehaviour, IEventSystemHandler, UICharacterCell.IDropEventHandler
{
	private const string DEFAULT_FRAME = "party_frame_character";

	private const string SELECT_FRAME = "party_frame_character_select";

	[SerializeField]
	private UISprite frameSprite;

	[SerializeField]
	private GameObject unitStatusRoot;

	[SerializeField]
	private UILabel unitTotalPowerLabel;

	[SerializeField]
	private UISprite unitElement;

	[SerializeField]
	private UILabel unitLevelLabel;

	[SerializeField]
	private GameObject spinner;

	[SerializeField]
	private GameObject previewUnitParent;

	[SerializeField]
	private UISprite selectedArrow;

	/// <summary>
	/// Preview models are moved onto this layer when parented.
	/// </summary>
	private const int NGUI_LAYER = 15;

	private Action<int> onClick;

	private Action<int, ulong> onUnitExchange;

	private Action<PlayerUnits> onCharaLongPress;

	private PlayerUnits unit;

	private int index;

	/// <summary>
	/// These scales apply to the preview parent; a highlighted slot grows from 50 to 55.
	/// </summary>
	private readonly Vector3 DEFAULT_SCALE = Vector3.one * 50f;

	private readonly Vector3 SELECT_SCALE = Vector3.one * 55f;

	public void SetUp(PartyCtrl.ViewMode viewMode, ulong unitTotalPower, UnitInfo unitInfo, int index, Action<int> onClick, Action<int, ulong> onUnitExchange, Action<PlayerUnits> onCharaLongPress)
	{
		this.unit = unitInfo.unit;
		this.index = index;
		this.onClick = onClick;
		this.onUnitExchange = onUnitExchange;
		this.onCharaLongPress = onCharaLongPress;
		GameObjectExtensions.AddOrGetComponent<LongPress>(base.gameObject).SetActionHoldPress(new Action(OnLongPress));
		this.unitTotalPowerLabel.text = unitTotalPower.ToString();
		this.unitElement.spriteName = NameHelper.GetElementSpriteName(unitInfo.elementType);
		this.unitLevelLabel.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", new object[]
		{
			unitInfo.unit.Level()
		});
		// The spinner shows until a preview model is parented; SetPreviewUnit then hides it.
		this.spinner.SetActive(this.previewUnitParent.transform.childCount <= 0);
		// Slot 0 starts highlighted.
		this.SetSelectedState(index == 0, viewMode);
	}

	public void SetSelectedState(bool isSelected, PartyCtrl.ViewMode viewMode)
	{
		// A slot is only highlighted in PartyTop mode, even when selected.
		bool isHighlighted = isSelected && viewMode == PartyCtrl.ViewMode.PartyTop;
		this.frameSprite.spriteName = ((!isHighlighted) ? DEFAULT_FRAME : SELECT_FRAME);
		this.selectedArrow.gameObject.SetActive(isHighlighted);
		this.previewUnitParent.transform.localScale = ((!isHighlighted) ? this.DEFAULT_SCALE : this.SELECT_SCALE);
	}

	public void SetPreviewUnit(GameObject unitObj, bool isSelected)
	{
		unitObj.transform.parent = this.previewUnitParent.transform;
		unitObj.layer = NGUI_LAYER;
		unitObj.transform.localPosition = Vector3.zero;
		unitObj.transform.localScale = Vector3.one;
		this.previewUnitParent.transform.localScale = ((!isSelected) ? this.DEFAULT_SCALE : this.SELECT_SCALE);
		this.spinner.SetActive(false);
	}

	public void ActivateUnitStatus(bool isActive)
	{
		this.unitStatusRoot.SetActive(isActive);
	}

	public void OnCharacterCellDrop(UICharacterCell cell)
	{
		// Reports this slot's index and the dropped unit's id so the caller can swap them.
		this.onUnitExchange(this.index, cell.PlayerUnit.Id());
	}

	private void OnClick()
	{
		this.onClick(this.index);
	}

	private void OnLongPress()
	{
		this.onCharaLongPress(this.unit);
	}
}
