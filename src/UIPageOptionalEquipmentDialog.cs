/*
 * Confirmation dialog for equipping an optional item. It shows the new item's name and cell, plus
 * the status change from the old item, and reports the choice through ok or cancel callbacks.
 * Create loads the prefab and builds it through ResMng. Until Setup stores the handlers, the
 * buttons do nothing.
 */
using System;
using UnityEngine;

public class UIPageOptionalEquipmentDialog : UIDialogBase
{
	const string RES_PATH_SUB_EQUIPMENT_DIALOG = "PageOptionalEquipment/UIPageOptionalEquipmentDialog";

	[SerializeField] UIEquipmentCell equipCellBase;
	[SerializeField] Transform equipCellPlaceholder;
	[SerializeField] UILabel equipmentName;
	[SerializeField] Transform statusUiParent;

	Action okHandler;
	Action cancelHandler;

	public static UIPageOptionalEquipmentDialog Create(ResMng res)
	{
		var prefab = Resources.Load(RES_PATH_SUB_EQUIPMENT_DIALOG);
		return res.CreateDialog(prefab, false).GetComponent<UIPageOptionalEquipmentDialog>();
	}

	public void Setup(EquipmentInventory newEquipment, EquipmentInventory oldEquipment, Action okCallback, Action cancelCallback, Action<ulong, Action<ulong, Texture2D>> loadTextureHandler)
	{
		okHandler = okCallback;
		cancelHandler = cancelCallback;
		equipmentName.text = newEquipment.Name;

		// The cell is created unparented and given the placeholder's layer. It is then reparented,
		// with position and scale reset, so it sits at the placeholder's origin at unit scale.
		var equipCell = U.Instantiate(equipCellBase.gameObject, null).GetComponent<UIEquipmentCell>();
		equipCell.gameObject.ChangeLayersRecursively(equipCellPlaceholder.gameObject.layer);
		equipCell.transform.parent = equipCellPlaceholder;
		equipCell.transform.localPosition = Vector3.zero;
		equipCell.transform.localScale = Vector3.one;
		equipCell.gameObject.SetActive(true);
		equipCell.SetupNormalCell(newEquipment, loadTextureHandler);

		var statusChange = UIStatusChange.Create(statusUiParent);
		// With no old equipment, the new item's stats are compared against StatusData.ZERO.
		statusChange.SetupEquipment(oldEquipment != null ? oldEquipment.GetOptionalStatus() : StatusData.ZERO, newEquipment.GetOptionalStatus());
	}

	public void OnOkButtonClick()
	{
		if (okHandler != null)
		{
			okHandler();
		}
	}

	public void OnCancelButtonClick()
	{
		if (cancelHandler != null)
		{
			cancelHandler();
		}
	}

	/// <summary>
	/// The Android back button is handled exactly as cancel.
	/// </summary>
	protected override void OnAndroidBackClick()
	{
		OnCancelButtonClick();
	}
}
