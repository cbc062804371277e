/*
 * Presents the battle screen for a controller that pushes state into it. This covers the loading
 * view with per-player percentages, the wave label and dialog, and skill points. It also covers
 * per-unit flick cells, status bars and player panels, short-lived balloons and drop effects, and
 * the special skill chain panel. Per-unit widgets are cloned from template objects and stored in
 * dictionaries keyed by unit or player ID, so later calls find them by ID and do nothing for
 * unknown IDs. The IEnumerator methods only run when the caller starts them as coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle page driven by BattleCtrl: the title and loading view, wave number, skill points, the
/// units' flick cells and status bars, player panels, balloons (damage, chat, stamps), skill toasts,
/// target line, drop items, the special skill chain panel, the menu button and the end countdown.
/// </summary>
public class UIPageBattle : MonoBehaviour
{
	[SerializeField] private GameObject titleView;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UIDownloadingTips downloadingTips;
	[SerializeField] private UILabel tipsTitleLabel;
	[SerializeField] private UILabel tipsBodyLabel;
	[SerializeField] private UITable loadingTable;
	[SerializeField] private UILabel loadingCellBase;
	[SerializeField] private UILabel commonMessageLabel;
	[SerializeField] private UILabel waveNumberLabel;
	[SerializeField] private UIPageWaveNumberDialog waveNumberDialog;
	[SerializeField] private UISkillPointBar skillPointBar;
	[SerializeField] private UIButton menuButton;
	[SerializeField] private GameObject statusBarRoot;
	[SerializeField] private UIUnitStatus unitStatusBase;
	[SerializeField] private UIUnitStatus bossStatusBase;
	[SerializeField] private UIBattlePlayerStatePanel playerStatePanelBase;
	[SerializeField] private UITable playerStatePanelTable;
	[SerializeField] private UIPageBattleUnitFlickCell flickCellBase;
	[SerializeField] private UITable flickCellTable;
	[SerializeField] private UINumericBalloon numericBalloonBase;
	[SerializeField] private UIChatBalloon chatBalloonBase;
	[SerializeField] private UIEmoticonBalloon emoticonBalloonBase;
	[SerializeField] private UIBattleSkillNameToast skillNameToast;
	[SerializeField] private UITargetLine targetLine;
	[SerializeField] private UITargetPointer playerTargetPointer;
	[SerializeField] private UITargetPointer enemyTargetPointer;
	[SerializeField] private DropItemAnimation dropItemAnimationBase;
	[SerializeField] private GameObject chainPanel;
	[SerializeField] private UILabel chainCountLabel;
	[SerializeField] private UILabel specialSkillNameLabel;
	[SerializeField] private GameObject resumeView;
	[SerializeField] private UILabel countDownLabel;
	[SerializeField] private Transform boxShootPoint;
	[SerializeField] private Transform evoItemShootPoint;
	[SerializeField] private Transform coinShootPoint;
	/// <summary>
	/// These objects are shown or hidden together by HiddenWhenFullUSM.
	/// </summary>
	[SerializeField] private GameObject[] hiddenWhenFullUSM;

	/// <summary>
	/// Status bars by unit ID; AddStatus removes any old bar first, so each ID has one bar.
	/// </summary>
	private readonly Dictionary<ulong, UIUnitStatus> statusMap = new Dictionary<ulong, UIUnitStatus>();
	private readonly Dictionary<ulong, UIBattlePlayerStatePanel> panelMap = new Dictionary<ulong, UIBattlePlayerStatePanel>();
	private readonly Dictionary<ulong, UIPageBattleUnitFlickCell> flickCellMap = new Dictionary<ulong, UIPageBattleUnitFlickCell>();
	/// <summary>
	/// Loading labels by player ID; AddLoadingCell never creates a second label for the same ID.
	/// </summary>
	private readonly Dictionary<ulong, UILabel> loadingCellMap = new Dictionary<ulong, UILabel>();
	private readonly Dictionary<ulong, GameObject> scopeMap = new Dictionary<ulong, GameObject>();
	/// <summary>
	/// Parent for drop item effects; CreateDropItemEffect falls back to this page when it is unset
	/// or destroyed.
	/// </summary>
	private GameObject dropItemParent;
	/// <summary>
	/// The Time.time at which Update hides the chain panel.
	/// </summary>
	private float chainEndTime;

	public Action OnClickMenuButtonDelegate { get; set; }

	public Vector3 BoxShootPosition { get { return boxShootPoint.position; } }
	public Vector3 EvoItemShootPosition { get { return evoItemShootPoint.position; } }
	public Vector3 CoinShootPosition { get { return coinShootPoint.position; } }

	public bool MenuButtonEnable
	{
		set { menuButton.isEnabled = value; }
	}

	public bool TitleHidden
	{
		set { titleView.SetActive(!value); }
	}

	/// <summary>
	/// Null hides the message.
	/// </summary>
	public string CommonMesseage
	{
		set
		{
			// Only null hides the label; an empty string still shows it.
			commonMessageLabel.gameObject.SetActive(value != null);
			commonMessageLabel.text = value;
		}
	}

	public string SpecialSkillName
	{
		set
		{
			specialSkillNameLabel.gameObject.SetActive(value != null);
			specialSkillNameLabel.text = value;
		}
	}

	/// <summary>
	/// Applies only to cells that exist now; cells created later by SetupUnitCell do not get this
	/// value.
	/// </summary>
	public bool PauseRecast
	{
		set
		{
			foreach (var cell in flickCellMap.Values)
			{
				cell.PauseRecast = value;
			}
		}
	}

	private void Awake()
	{
		// The delegate is read at click time, so it can be set or replaced after Awake.
		menuButton.onClick.Add(new EventDelegate(() =>
		{
			if (OnClickMenuButtonDelegate != null)
			{
				OnClickMenuButtonDelegate();
			}
		}));
		// Templates and transient views start hidden, so only clones and explicit Show calls make
		// them visible.
		loadingCellBase.gameObject.SetActive(false);
		chainPanel.SetActive(false);
		resumeView.SetActive(false);
		countDownLabel.gameObject.SetActive(false);
		// Goes through the setter, which hides the label.
		SpecialSkillName = null;
	}

	public void InitTitleView(string questName, ulong[] memberIds, DownloadTipsInfo tipsInfo)
	{
		titleLabel.text = questName;
		// Without tips, both tip labels are cleared.
		tipsTitleLabel.text = tipsInfo != null ? tipsInfo.title : null;
		tipsBodyLabel.text = tipsInfo != null ? tipsInfo.body : null;
		foreach (var id in memberIds)
		{
			AddLoadingCell(id);
		}
	}

	public void AddLoadingCell(ulong playerID)
	{
		if (loadingCellMap.ContainsKey(playerID))
		{
			return;
		}
		// Each new label starts at "0%", and the table is flagged to lay itself out again.
		var cell = U.Instantiate(loadingCellBase.gameObject, loadingTable.transform).GetComponent<UILabel>();
		cell.gameObject.SetActive(true);
		cell.text = "0%";
		loadingCellMap[playerID] = cell;
		loadingTable.repositionNow = true;
	}

	/// <summary>
	/// The player's loading progress as a percentage of the whole.
	/// </summary>
	public void UpdateLoadingMessage(ulong playerID, int allCount, int nowCount, float progress)
	{
		AddLoadingCell(playerID);
		// Example: allCount 4, nowCount 2, progress 0.5 gives 2.5/5 = 50%. The extra 1 in the
		// divisor keeps the value below 100% until the completion case below. An allCount of 0
		// counts as done.
		float rate = allCount > 0 ? (nowCount + Mathf.Clamp01(progress)) / (allCount + 1) : 1f;
		// Only finished counts together with full progress reach exactly 100%.
		if (nowCount >= allCount && progress >= 1f)
		{
			rate = 1f;
		}
		// Flooring means 99.9% shows as 99%.
		loadingCellMap[playerID].text = Mathf.FloorToInt(rate * 100f) + "%";
	}

	public void SetWaveNumber(ulong currentWaveNumber, ulong lastWaveNumber)
	{
		waveNumberLabel.text = Localization.Format("DIC_FRACTION_FORMAT2", currentWaveNumber, lastWaveNumber);
	}

	public IEnumerator StartShowWaveNumberDialog(ulong currentWaveNumber, ulong lastWaveNumber)
	{
		SetWaveNumber(currentWaveNumber, lastWaveNumber);
		waveNumberDialog.gameObject.SetActive(true);
		// The dialog's Play runs as a nested coroutine on this component, and the dialog is hidden
		// only after it finishes.
		yield return StartCoroutine(waveNumberDialog.Play(currentWaveNumber, lastWaveNumber));
		waveNumberDialog.gameObject.SetActive(false);
	}

	public IEnumerator StartPalyGameStartUSM()
	{
		yield return null;
	}

	public IEnumerator StartPalyGameOverUSM()
	{
		yield return null;
	}

	/// <summary>
	/// Counts down a second at a time, showing the seconds left.
	/// </summary>
	public IEnumerator StartBattleEndCountDown(int seconds)
	{
		countDownLabel.gameObject.SetActive(true);
		// Seconds 3 shows 3, 2, 1 for a second each, then hides the label. Zero or a negative
		// value hides it at once.
		for (int i = seconds; i > 0; i--)
		{
			countDownLabel.text = i.ToString();
			yield return new WaitForSeconds(1f);
		}
		countDownLabel.gameObject.SetActive(false);
	}

	public void SetSkillPoint(ulong point)
	{
		// The bar and every existing cell get the same point value.
		skillPointBar.SetPoint(point);
		foreach (var cell in flickCellMap.Values)
		{
			cell.SkillPoint = point;
		}
	}

	public void SetSkillPoint(ulong maxPoint, ulong point)
	{
		// Setup sets the bar's maximum, and the other overload then passes the point to the bar
		// and the cells.
		skillPointBar.Setup(maxPoint, point);
		SetSkillPoint(point);
	}

	/// <summary>
	/// Cells are keyed by UnitID. Each call adds cells and leaves the ones already in the table in
	/// place.
	/// </summary>
	public void SetupUnitCell(SoldierInfo[] players, Action<ulong, Action<ulong, Texture2D>> charaThumbnailLoadHandler, bool isMulti, Action<ulong, ulong> onUseSkill)
	{
		flickCellBase.gameObject.SetActive(false);
		foreach (var info in players)
		{
			var cell = U.Instantiate(flickCellBase.gameObject, flickCellTable.transform).GetComponent<UIPageBattleUnitFlickCell>();
			cell.gameObject.SetActive(true);
			cell.SetUp(info, isMulti, onUseSkill, null, info.UnitInfo.BodyID, charaThumbnailLoadHandler);
			flickCellMap[info.UnitID] = cell;
		}
		flickCellTable.repositionNow = true;
	}

	/// <summary>
	/// As in the other per-cell methods, unknown unit IDs are ignored.
	/// </summary>
	public void DisableFlickCell(ulong unitID)
	{
		UIPageBattleUnitFlickCell cell;
		if (flickCellMap.TryGetValue(unitID, out cell))
		{
			cell.Disable();
		}
	}

	public void EnableFlickCell(ulong unitID)
	{
		UIPageBattleUnitFlickCell cell;
		if (flickCellMap.TryGetValue(unitID, out cell))
		{
			cell.Enable();
		}
	}

	public void EnableAllFlickCell()
	{
		foreach (var cell in flickCellMap.Values)
		{
			cell.Enable();
		}
	}

	public void StartRecast(ulong unitID, ulong skillNumber)
	{
		UIPageBattleUnitFlickCell cell;
		if (flickCellMap.TryGetValue(unitID, out cell))
		{
			cell.StartRecast(skillNumber);
		}
	}

	public void UpdateWhenSendSkill(ulong unitID, ulong skillNumber)
	{
		UIPageBattleUnitFlickCell cell;
		if (flickCellMap.TryGetValue(unitID, out cell))
		{
			cell.UpdateWhenSendSkill(skillNumber);
		}
	}

	public void UpdateWhenReceiveUseSkillResult(bool isSuccess, ulong unitID, ulong skillNumber)
	{
		UIPageBattleUnitFlickCell cell;
		if (flickCellMap.TryGetValue(unitID, out cell))
		{
			cell.UpdateWhenReceiveUseSkillResult(isSuccess, skillNumber);
		}
	}

	/// <summary>
	/// A unit with a skill waiting to be sent shows that skill as waiting.
	/// </summary>
	public void UpdateSkillButton(Dictionary<ulong, BattleCtrl.SendDelaySkill> delayExecSkillMap)
	{
		foreach (var pair in flickCellMap)
		{
			BattleCtrl.SendDelaySkill delay;
			// Units not in the map are set to SkillType.None, so one call both sets and clears
			// waiting marks.
			pair.Value.WaitingSkillNumber = delayExecSkillMap.TryGetValue(pair.Key, out delay) ? delay.skillNumber : (ulong)SoldierSkillInfo.SkillType.None;
		}
	}

	public UIUnitStatus AddUnitStatus(ulong unitID, string name, BattleUnit.UnitType unitType, ElementType elementType)
	{
		return AddStatus(unitStatusBase, unitID, name, unitType, elementType, false);
	}

	public UIUnitStatus AddBossStatus(ulong unitID, string name, BattleUnit.UnitType unitType, ElementType elementType)
	{
		return AddStatus(bossStatusBase, unitID, name, unitType, elementType, true);
	}

	private UIUnitStatus AddStatus(UIUnitStatus baseStatus, ulong unitID, string name, BattleUnit.UnitType unitType, ElementType elementType, bool isBoss)
	{
		// Any existing bar for this ID is destroyed first, so a unit has at most one bar, normal
		// or boss.
		RemoveUnitStatus(unitID);
		var status = U.Instantiate(baseStatus.gameObject, statusBarRoot.transform).GetComponent<UIUnitStatus>();
		status.gameObject.SetActive(true);
		status.Init(name, unitType, elementType, isBoss);
		statusMap[unitID] = status;
		return status;
	}

	public void RemoveUnitStatus(ulong unitID)
	{
		UIUnitStatus status;
		if (statusMap.TryGetValue(unitID, out status))
		{
			statusMap.Remove(unitID);
			// If Unity has already destroyed the object, its overloaded null check skips Destroy,
			// but the entry is still removed.
			if (status)
			{
				Destroy(status.gameObject);
			}
		}
	}

	public void RemoveScope(ulong unitID)
	{
		GameObject scope;
		if (scopeMap.TryGetValue(unitID, out scope))
		{
			scopeMap.Remove(unitID);
			if (scope)
			{
				Destroy(scope);
			}
		}
	}

	public void AddPlayerStatePanel(SoldierInfo info, int index, Action<ulong> onSelectUnit)
	{
		// The template is hidden on every call. Each clone is named by index and keyed by UnitID.
		playerStatePanelBase.gameObject.SetActive(false);
		var panel = U.Instantiate(playerStatePanelBase.gameObject, playerStatePanelTable.transform).GetComponent<UIBattlePlayerStatePanel>();
		panel.name = "PlayerStatePanel" + index;
		panel.gameObject.SetActive(true);
		panel.Init(info, onSelectUnit);
		panelMap[info.UnitID] = panel;
		playerStatePanelTable.repositionNow = true;
	}

	/// <summary>
	/// Follows one unit: its status bar over its head, its panel's HP and effects, and the target
	/// pointers.
	/// </summary>
	public void UpdateUI(SoldierInfo soldier, BattleUnit battleUnit, Vector3 position, Vector3 topPosition, Vector3 centerPosition, BattleUnit playerTarget, BattleUnit enemyTarget, bool isLeader)
	{
		UIUnitStatus status;
		// Units without a bar or panel are skipped. topPosition is used as the bar's local
		// position.
		if (statusMap.TryGetValue(soldier.UnitID, out status) && status)
		{
			status.transform.localPosition = topPosition;
			status.Setup(soldier.HP, soldier.MaxHP, soldier.Effects);
		}
		UIBattlePlayerStatePanel panel;
		if (panelMap.TryGetValue(soldier.UnitID, out panel) && panel)
		{
			panel.Setup(soldier.HP, soldier.MaxHP, soldier.Effects);
		}
		// Pointer visibility depends only on the targets passed in, so the last unit updated
		// decides it.
		playerTargetPointer.gameObject.SetActive(playerTarget != null);
		enemyTargetPointer.gameObject.SetActive(enemyTarget != null);
	}

	public void PlayStatusDamageAnimation(ulong unitID)
	{
		UIUnitStatus status;
		if (statusMap.TryGetValue(unitID, out status) && status)
		{
			status.PlayDamageAnimation();
		}
	}

	public void HiddenStatusBar(bool hidden)
	{
		statusBarRoot.SetActive(!hidden);
	}

	public void HiddenWhenFullUSM(bool hidden)
	{
		foreach (var go in hiddenWhenFullUSM)
		{
			go.SetActive(!hidden);
		}
	}

	/// <summary>
	/// One balloon per value, each a little later than the one before.
	/// </summary>
	public void ShowNumericBalloons(ulong unitID, Vector3 position, BPValue[] values, bool isContainWeakValue, float delay)
	{
		// null values show nothing. Example: delay 0.5 with three values starts them at 0.5, 0.6
		// and 0.7.
		if (values == null)
		{
			return;
		}
		for (int i = 0; i < values.Length; i++)
		{
			var balloon = U.Instantiate(numericBalloonBase.gameObject, transform).GetComponent<UINumericBalloon>();
			balloon.gameObject.SetActive(true);
			balloon.Run(unitID, position, values[i].value, delay + i * 0.1f, values[i].flag);
		}
	}

	public void AddChat(ulong playerID, string text, Color textColor)
	{
		var balloon = U.Instantiate(chatBalloonBase.gameObject, transform).GetComponent<UIChatBalloon>();
		balloon.gameObject.SetActive(true);
		balloon.Setup(playerID, text, 15, textColor);
	}

	public void AddEmoticon(ulong playerID, Texture2D texture)
	{
		var balloon = U.Instantiate(emoticonBalloonBase.gameObject, transform).GetComponent<UIEmoticonBalloon>();
		balloon.gameObject.SetActive(true);
		balloon.Setup(playerID, texture);
	}

	public void ShowSkillNameToast(ulong unitID, SoldierSkillInfo skillInfo, BattleUnit.UnitType unitType)
	{
		skillNameToast.Show(unitID, skillInfo, unitType, null);
	}

	public void ShowTargetLine(Vector3 startPoint, Vector3 endPoint)
	{
		targetLine.Show(startPoint, endPoint);
	}

	public void SetupDropItem(GameObject parent)
	{
		dropItemParent = parent;
	}

	public void CreateDropItemEffect(Vector3 startPosition, Vector3 targetPosition, DropInfo dropInfo, Action<DropItemType> playSeDropItem, Action playSeDropItemAbsorption)
	{
		// Falls back to this page when no parent was set or the parent has been destroyed.
		var parent = dropItemParent ? dropItemParent.transform : transform;
		var anime = U.Instantiate(dropItemAnimationBase.gameObject, parent).GetComponent<DropItemAnimation>();
		anime.gameObject.SetActive(true);
		// Each effect destroys its own object when its run completes.
		anime.Run(startPosition, targetPosition, dropInfo.Type, dropInfo.Rare, playSeDropItem, playSeDropItemAbsorption, () => Destroy(anime.gameObject));
	}

	/// <summary>
	/// The chain panel shows the chain count until endTime; a start also highlights the
	/// triggering unit's special skill.
	/// </summary>
	public void UpdateSpecialSkillChainPanel(ulong chainCount, float endTime, ulong triggerUnitID, bool isStart)
	{
		chainEndTime = endTime;
		// Shown only when the chain count is positive and the end time is still ahead. Only the
		// triggering unit's cell is highlighted, only on a start, and every other cell's highlight
		// is cleared.
		bool show = chainCount > 0 && endTime > Time.time;
		chainPanel.SetActive(show);
		chainCountLabel.text = chainCount.ToString();
		foreach (var pair in flickCellMap)
		{
			pair.Value.HilightOugiEff(show && isStart && pair.Key == triggerUnitID);
		}
	}

	public void UpdateSpecialSkillChainPanelForRresume(BPDumpedBattle dumpedBattle)
	{
		// A count of 0 and an end time of 0 hide the panel and clear every highlight.
		UpdateSpecialSkillChainPanel(0, 0f, 0, false);
	}

	public void UpdateSpecialSkillChainPanelForTutorialBattle(ulong triggerUnitID, ulong chainCount)
	{
		// The tutorial chain panel stays for five seconds from now.
		UpdateSpecialSkillChainPanel(chainCount, Time.time + 5f, triggerUnitID, true);
	}

	public void ShowResumeView()
	{
		resumeView.SetActive(true);
	}

	public void HideResumeView()
	{
		resumeView.SetActive(false);
	}

	private void Update()
	{
		// Hides the panel once Time.time reaches the end time set by UpdateSpecialSkillChainPanel.
		if (chainPanel.activeSelf && Time.time >= chainEndTime)
		{
			chainPanel.SetActive(false);
		}
	}
}
