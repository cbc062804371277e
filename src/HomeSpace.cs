/*
 * Holds the 3D home scene: the quest globe, the present box with its count badge, and placeholders
 * where party units stand. HomeCtrl passes in tap callbacks through Setup, forwards taps to OnTap,
 * and attaches units by index with SetSpineUnit.
 */
using UnityEngine;
using System;

public class HomeSpace : MonoBehaviour
{
	[SerializeField]
	private GameObject questGlobeObject;

	[SerializeField]
	private GameObject presentBoxObject;

	[SerializeField]
	private GameObject presentBadgeObject;
	[SerializeField]
	private TextMesh presentBadgeText;

	/// <summary>
	/// Marks where a unit stands and which way it faces.
	/// </summary>
	[Serializable]
	private class UnitPlaceholder
	{
		public GameObject gameObject;
		public bool lookToRight;
	}
	[SerializeField]
	private UnitPlaceholder[] unitPlaceholders;

	private Action onTapQuest;
	private Action onTapPresentBox;
	private Action<HomeUnit> onTapUnit;

	private void Awake()
	{
		// The badge stays hidden until SetPresentBadge is given a count above zero.
		HidePresentBadge();
	}

	public void Setup(Action onTapQuest, Action onTapPresentBox, Action<HomeUnit> onTapUnit)
	{
		this.onTapQuest = onTapQuest;
		this.onTapPresentBox = onTapPresentBox;
		this.onTapUnit = onTapUnit;
	}

	public void SetPresentBadge(ulong presentCount)
	{
		if (presentCount == 0) {
			presentBadgeObject.SetActive(false);
			return;
		}

		presentBadgeObject.SetActive(true);
		presentBadgeText.text = presentCount.ToString();
	}

	public void HidePresentBadge()
	{
		presentBadgeObject.SetActive(false);
	}

	public void SetSpineUnit(int index, SpineUnit unit)
	{
		// An out-of-range index is ignored, so units beyond the placeholder count are not placed.
		if (index < 0 || unitPlaceholders.Length - 1 < index) {
			return;
		}
		var placeholder = unitPlaceholders[index];
		// Passing false keeps the unit's local transform, so it takes the placeholder's position.
		unit.gameObject.transform.SetParent(placeholder.gameObject.transform, false);
		unit.LookToRight(placeholder.lookToRight);
	}

	public void OnTap(TapGesture g)
	{
		var obj = g.Selection;
		if (!obj) {
			return;
		}

		// Tested by direct object equality; any other selection is checked for a HomeUnit on that
		// object.
		if (obj == questGlobeObject) {
			if (onTapQuest != null) {
				onTapQuest();
			}
		} else if (obj == presentBoxObject) {
			if (onTapPresentBox != null) {
				onTapPresentBox();
			}
		} else {
			// PartyUnits

			var homeUnit = obj.GetComponent<HomeUnit>();
			if (homeUnit && onTapUnit != null) {
				onTapUnit(homeUnit);
			}
		}
	}
}
