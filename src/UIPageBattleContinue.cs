using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Continue screen after the party falls: first asks whether to continue (with the coins held and
/// the time limit), then shows who continued, the bonus boxes (only that player picks one) and the
/// bonuses gained so far.
/// </summary>
public class UIPageBattleContinue : MonoBehaviour
{
	[SerializeField] private GameObject selectRoot;
	[SerializeField] private UILabel coinLabel;
	[SerializeField] private UILabel timeoutLabel;
	[SerializeField] private UIButton continueButton;
	[SerializeField] private UIButton giveupButton;
	[SerializeField] private GameObject bonusRoot;
	[SerializeField] private UILabel continuedPlayerLabel;
	[SerializeField] private UIContinueBonuseBox[] bonusBoxes;
	[SerializeField] private UIContinueBonuseLabel[] bonusLabels;

	private Action<bool> onContinue;
	private Action<int> onSelectBonus;
	private bool isSelectedContinue;
	private bool isSelectedBonus;
	private int selectedBonusIndex = -1;

	private void Awake()
	{
		continueButton.onClick.Add(new EventDelegate(() => SelectContinue(true)));
		giveupButton.onClick.Add(new EventDelegate(() => SelectContinue(false)));
		bonusRoot.SetActive(false);
	}

	public void Init(Action<bool> onContinue, Action<int> onSelectBonus)
	{
		this.onContinue = onContinue;
		this.onSelectBonus = onSelectBonus;
	}

	/// <summary>
	/// The question: continue or give up.
	/// </summary>
	public void Show(BPEndWave endWave, ulong hasCoin)
	{
		selectRoot.SetActive(true);
		bonusRoot.SetActive(false);
		coinLabel.text = hasCoin.ToString();
		timeoutLabel.text = endWave.continue_timeout.ToString();
		isSelectedContinue = false;
	}

	/// <summary>
	/// Someone chose to continue: the boxes close again and only that player (isSelf) can pick one.
	/// </summary>
	public void Show(BPRepliedContinue repliedContinue, BPContinueBonusType[] bonuses, RoomsBattleBody.Player user, bool isSelf)
	{
		selectRoot.SetActive(false);
		bonusRoot.SetActive(true);
		continuedPlayerLabel.text = user != null ? user.name : null;
		isSelectedBonus = !isSelf;
		selectedBonusIndex = -1;
		for (int i = 0; i < bonusBoxes.Length; i++)
		{
			int index = i;
			bonusBoxes[i].Setup(box => SelectBonus(index));
		}
		ShowBonusLabels(bonuses);
	}

	/// <summary>
	/// The continue went through: the boxes open on their bonuses, the picked one highlighted.
	/// </summary>
	public void Show(BPContinued continued, BPContinueBonusType[] bonuses)
	{
		selectRoot.SetActive(false);
		bonusRoot.SetActive(true);
		var opened = continued.Bonuses ?? new BPContinueBonusType[0];
		for (int i = 0; i < bonusBoxes.Length && i < opened.Length; i++)
		{
			bonusBoxes[i].OpenBox(opened[i], i == selectedBonusIndex);
		}
		isSelectedBonus = true;
		ShowBonusLabels(bonuses);
	}

	public void ResetSelectedContinueFlag()
	{
		isSelectedContinue = false;
	}

	private void ShowBonusLabels(BPContinueBonusType[] bonuses)
	{
		var types = BPContinueBonusTypeExt.GetAll();
		for (int i = 0; i < bonusLabels.Length && i < types.Length; i++)
		{
			int count = bonuses == null ? 0 : bonuses.Count(b => b == types[i]);
			bonusLabels[i].Setup(types[i].Title(), types[i].EffectStringFormat(count), count > 0);
		}
	}

	private void SelectContinue(bool isContinue)
	{
		// One answer per question; a failed continue resets the flag.
		if (isSelectedContinue)
		{
			return;
		}
		isSelectedContinue = true;
		if (onContinue != null)
		{
			onContinue(isContinue);
		}
	}

	private void SelectBonus(int index)
	{
		if (isSelectedBonus)
		{
			return;
		}
		isSelectedBonus = true;
		selectedBonusIndex = index;
		if (onSelectBonus != null)
		{
			onSelectBonus(index);
		}
	}
}
