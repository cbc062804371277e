/*
 * Friend list page. Setup configures the optional header buttons, footer button, marquee and
 * friend count, copies the friends, and asks the recycle table to refresh lazily. The table then
 * calls back through IUIRecycleTableDelegate for the row count and for each row it fills. Each row
 * goes to the onCellSetup callback with its friend, so the caller builds all row content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIPageFriendsList : MonoBehaviour, IUIRecycleTableDelegate
{
	[SerializeField] private UIRecycleTable table;
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private GameObject friendCountArea;
	[SerializeField] private UILabel friendCountNumerator;
	[SerializeField] private UILabel friendCountDenominator;
	[SerializeField] private UITweener friendCountTween;
	[SerializeField] private LabelTrimAligner friendCountTrimAligner;
	[SerializeField] private UIMarquee marquee;
	[SerializeField] private LabelActionButton upperButton;
	[SerializeField] private LabelActionButton upperLeftButton;
	[SerializeField] private LabelActionButton upperRightButton;
	[SerializeField] private LabelActionButton lowerButton;
	[SerializeField] private UILabel emptyMessage;
	private Action<UIFriendCell, FriendListInfo> onCellSetup;
	private List<FriendListInfo> friends;

    private void Awake()
    {
        emptyMessage.gameObject.SetActive(false);
    }

	public void Setup(
		IEnumerable<FriendListInfo> friends,
		Action<UIFriendCell, FriendListInfo> onCellSetup,
		Button[] upperButtons = null,
		string messageIfEmptyFriends = null,
		Button lowerButton = null,
		string marquee = null,
		CountFractionLabel countFractionLabel = null)
	{
		SetupUpperButton(upperButtons);
		SetupButton(this.lowerButton, lowerButton);
		SetupMarquee(marquee);
		SetupCountFractionLabel(countFractionLabel);
		this.onCellSetup = onCellSetup;
		// Copied into a list so row counting and index lookups work even when the source is a lazy
		// sequence.
		this.friends = friends == null ? null : friends.ToList();
		table.LazyRefresh();
		// The empty message appears only when one is passed and there are no friends, whether the
		// list is null or empty.
		emptyMessage.gameObject.SetActive(messageIfEmptyFriends != null && (this.friends == null || !(this.friends.Count > 0)));
		emptyMessage.text = messageIfEmptyFriends;
	}

	void SetupUpperButton(Button[] upperButtons)
	{
		// Zero buttons hide all three slots, one uses the centered slot, and two use the left and
		// right slots; more than two throws.
		var length = upperButtons == null ? 0 : upperButtons.Count();
		if (2 < length) {
			throw new ArgumentOutOfRangeException("upperButtons は 2 個以下が必要。");
		}
		SetupButton(upperButton, length == 1 ? upperButtons[0] : null);
		SetupButton(upperLeftButton, length == 2 ? upperButtons[0] : null);
		SetupButton(upperRightButton, length == 2 ? upperButtons[1] : null);
	}

	void SetupButton(LabelActionButton buttonComponent, Button buttonSetting)
	{
		if (buttonSetting == null) {
			// A missing setting hides the slot rather than leaving its previous content.
			buttonComponent.Hide();
		} else {
			buttonComponent.Setup(buttonSetting.Label, buttonSetting.OnClick);
		}
	}

	void SetupCountFractionLabel(CountFractionLabel countFractionLabel)
	{
		friendCountArea.SetActive(countFractionLabel != null);
		if (countFractionLabel != null) {
			var currentCount = countFractionLabel.CurrentCount;
			var maxCount = countFractionLabel.MaxCount;
			// With WarningIfMax, 50 of 50 shows the red numerator and runs the tween; 49 of 50
			// shows plain text, stops the tween and sets alpha back to 1.
			if (countFractionLabel.WarningIfMax &&
				maxCount <= currentCount) {
				friendCountNumerator.text = Localization.Format("DIC_FRACTION_NUMERATOR_RED_SEPARATE_FORMAT1", currentCount);
				friendCountTween.enabled = true;
			}
			else {
				friendCountNumerator.text = currentCount.ToString();
				friendCountTween.enabled = false;
				friendCountNumerator.alpha = 1;
			}
			friendCountDenominator.text = Localization.Format("DIC_FRACTION_DENOMINATOR_SEPARATE_FORMAT1", maxCount);
			friendCountTrimAligner.TrimAlign(UIWidget.Pivot.Right);
		} else {
			friendCountNumerator.text = string.Empty;
			friendCountDenominator.text = string.Empty;
		}
	}

	void SetupMarquee(string text)
	{
		marquee.gameObject.SetActive(!string.IsNullOrEmpty(text));
		// Setup runs even for empty text, which leaves the hidden marquee holding that empty text.
		marquee.Setup(text);
	}

	public int RecycleTableNumberOfRows(UIRecycleTable table)
	{
        return this.friends != null ? this.friends.Count : 0;
	}

	public void RecycleTableCellForRowAtIndex(UIRecycleTable table, GameObject cell, int index)
	{
		var friendCell = cell.GetComponent<UIFriendCell>();
		// Rows beyond the current list, and cells without a UIFriendCell, are skipped and left as
		// they were.
		if (friendCell && this.friends != null && index < this.friends.Count)
		{
			if (onCellSetup != null) {
				onCellSetup(friendCell, this.friends[index]);
			}
		}
	}

	/// <summary>
	/// Numerator and denominator for the count label, with an optional warning once the count
	/// reaches the maximum.
	/// </summary>
	public class CountFractionLabel
	{
		public CountFractionLabel(int currentCount, int maxCount, bool warningIfMax = false)
		{
			CurrentCount = currentCount;
			MaxCount = maxCount;
			WarningIfMax = warningIfMax;
		}

		public int CurrentCount { get; private set; }
		public int MaxCount { get; private set; }
		public bool WarningIfMax { get; private set; }
	}

	/// <summary>
	/// Label and click action for one of the page's LabelActionButton slots.
	/// </summary>
	public class Button
	{
		public Button(string label, Action onClick)
		{
			OnClick = onClick;
			Label = label;
		}

		public Action OnClick { get; private set; }
		public string Label { get; private set; }
	}
}
