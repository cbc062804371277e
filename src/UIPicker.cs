using System;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class UIPicker : MonoBehaviour
{
	[SerializeField] UIPanel pickerPanel;
	[SerializeField] UITable table;
	[SerializeField] GameObject baseCell;
	[SerializeField] UISprite cellBackground;

	int cellInterval;
	int maxIndex;
	UnityEngine.Camera uiCamera;
	float tableInitialY;
	float panelInitialHeight;
	float panelInitialSoftnessHeight;
	bool isDragging;
	bool isPickerVisible;
    Action onDragEnd;

	public int SelectedIndex
	{
		get { return Mathf.RoundToInt(Mathf.Abs(table.gameObject.transform.localPosition.y - tableInitialY) / cellInterval); }
	}

    public void Setup(string[] labelTexts, int firstSelectIndex, UnityEngine.Camera uiCamera, Action onDragEnd)
	{
		this.uiCamera = uiCamera;
		this.onDragEnd = onDragEnd;
		cellInterval = cellBackground.height;
		maxIndex = labelTexts.Length - 1;
		tableInitialY = table.gameObject.transform.localPosition.y;
		panelInitialHeight = pickerPanel.baseClipRegion.w;
		panelInitialSoftnessHeight = pickerPanel.clipSoftness.y;

		for (int i = 0; i < labelTexts.Length; i++)
		{
			var cell = U.Instantiate(baseCell.gameObject, table.gameObject.transform);
			var label = cell.GetComponentInChildren<UILabel>();
			label.text = labelTexts[i];
		}
		baseCell.gameObject.SetActive(false);

		table.Reposition();
		AdjustPosition(firstSelectIndex);
		SetPickerVisible(false);
	}

	void AdjustPosition(int toIndex = -1)
	{
		float toDistance = toIndex >= 0 ? cellInterval * toIndex : table.gameObject.transform.localPosition.y - tableInitialY;
		toDistance = Mathf.Clamp(toDistance, 0, cellInterval * maxIndex);
		float toY = Mathf.RoundToInt(toDistance / cellInterval) * cellInterval + tableInitialY;
		table.gameObject.transform.localPosition = new Vector3(table.gameObject.transform.localPosition.x, toY, table.gameObject.transform.localPosition.z);
	}

	void OnPress(bool pressed)
	{
		if (!pressed && isDragging)
		{
			isDragging = false;
			AdjustPosition();
			onDragEnd();
		}
		else if (!pressed && !isDragging)
		{
			isPickerVisible = !isPickerVisible;
			SetPickerVisible(isPickerVisible);
		}
	}

	void OnDrag(Vector2 delta)
	{
		isDragging = true;
		if (!isPickerVisible)
		{
			return;
		}
		Vector2 screenPos = uiCamera.WorldToScreenPoint(table.gameObject.transform.position);
		Vector2 dragPos = screenPos + delta;
		Vector2 newWorldPos = uiCamera.ScreenToWorldPoint(dragPos);
		Vector2 newLocalPos = table.gameObject.transform.parent.InverseTransformPoint(newWorldPos);
		float toY = Mathf.Clamp(newLocalPos.y, tableInitialY, tableInitialY + cellInterval * maxIndex);
		table.gameObject.transform.localPosition = new Vector3(table.gameObject.transform.localPosition.x, toY, table.gameObject.transform.localPosition.z);
	}

	void SetPickerVisible(bool isVisible)
	{
		float height = isVisible ? panelInitialHeight : cellInterval;
		float softnessHeight = isVisible ? panelInitialSoftnessHeight : 0;
		pickerPanel.baseClipRegion = new Vector4(pickerPanel.baseClipRegion.x, pickerPanel.baseClipRegion.y, pickerPanel.baseClipRegion.z, height);
		pickerPanel.clipSoftness = new Vector2(pickerPanel.clipSoftness.x, softnessHeight);
	}
}
