using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Party selection before a quest: shows one party at a time (its members, name and total power)
/// with the quest title and its required power; a swipe or an arrow moves to the next or previous
/// party and reports its ID, and the enter button confirms.
/// </summary>
public class UIPagePartySelect : MonoBehaviour
{
	[SerializeField] private UIPartySelectCell partyCell;
	[SerializeField] private UILabel questTitleLabel;
	[SerializeField] private UILabel partyNameLabel;
	[SerializeField] private UILabel partyTotalPowerLabel;
	[SerializeField] private UILabel requiredTotalPowerLabel;
	[SerializeField] private UIButton enterButton;
	[SerializeField] private UIButton leftArrowButton;
	[SerializeField] private UIButton rightArrowButton;

	private List<PartySelectInfo> partySelectInfos;
	private int index;
	private bool isSolo;
	private Action onEnter;
	private Action<ulong> onSwipe;
	private Action<UICharacterCell> onCharaThumbnailPress;
	private Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler;

	private void Awake()
	{
		enterButton.onClick.Add(new EventDelegate(OnEnterClick));
		leftArrowButton.onClick.Add(new EventDelegate(() => Move(-1)));
		rightArrowButton.onClick.Add(new EventDelegate(() => Move(1)));
	}

	/// <summary>
	/// A required power of 0 hides the requirement.
	/// </summary>
	public void Setup(List<PartySelectInfo> partySelectInfos, string questTitle, ulong selectedPartyId, bool isSolo, Action onEnter, Action<ulong> onSwipe, Action<UICharacterCell> onCharaThumbnailPress, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler, ulong requiredTotalPower)
	{
		this.partySelectInfos = partySelectInfos;
		this.isSolo = isSolo;
		this.onEnter = onEnter;
		this.onSwipe = onSwipe;
		this.onCharaThumbnailPress = onCharaThumbnailPress;
		this.charaThumbnailLoadHandler = charaThumbnailLoadHandler;

		questTitleLabel.text = questTitle;
		requiredTotalPowerLabel.gameObject.SetActive(requiredTotalPower > 0);
		requiredTotalPowerLabel.text = U.PartyTotalPowerLabelText(requiredTotalPower);

		index = Math.Max(0, partySelectInfos.FindIndex(info => info.partyId == selectedPartyId));
		Show();
	}

	public void SetupPartyTotalPowerWithPartner(List<PartySelectInfo> partySelectInfos)
	{
		this.partySelectInfos = partySelectInfos;
		ShowTotalPower();
	}

	/// <summary>
	/// A left swipe moves to the next party, a right swipe to the previous one.
	/// </summary>
	public void OnSwipe(SwipeGesture gesture)
	{
		switch (gesture.Direction)
		{
			case FingerGestures.SwipeDirection.Left:
				Move(1);
				break;
			case FingerGestures.SwipeDirection.Right:
				Move(-1);
				break;
		}
	}

	private void Move(int amount)
	{
		if (partySelectInfos == null || partySelectInfos.Count == 0)
		{
			return;
		}
		index = (index + amount + partySelectInfos.Count) % partySelectInfos.Count;
		Show();
		if (onSwipe != null)
		{
			onSwipe(partySelectInfos[index].partyId);
		}
	}

	private void Show()
	{
		if (partySelectInfos.Count == 0)
		{
			return;
		}
		var info = partySelectInfos[index];
		partyNameLabel.text = info.partyName;
		partyCell.Setup(info, isSolo, onCharaThumbnailPress, charaThumbnailLoadHandler);
		ShowTotalPower();
	}

	private void ShowTotalPower()
	{
		if (partySelectInfos.Count > index)
		{
			partyTotalPowerLabel.text = U.PartyTotalPowerLabelText(partySelectInfos[index].partyTotalPower);
		}
	}

	private void OnEnterClick()
	{
		if (onEnter != null)
		{
			onEnter();
		}
	}
}
