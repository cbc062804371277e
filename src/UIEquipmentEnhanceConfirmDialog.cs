/*
 * Shows a confirmation dialog for enhancing one piece of equipment by consuming others, and then
 * plays and reports the result. Setup fills in the confirm phase: current and projected level, exp
 * and gold figures, rarity stars and one cell per consumed item. It also loads the base thumbnail
 * and starts the exp bar after a short delay. The caller then drives the phases in order.
 * ShowEnhanceAnimation plays the animation. ShowSuccessOnFinishAnimation waits for it to end and
 * shows the new skill levels against those captured in Setup. CancelEnhanceAnimationOnError
 * returns to the confirm layout. Which buttons are visible marks the current phase, and the
 * Android back handler relies on this.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIEquipmentEnhanceConfirmDialog : UIDialogBase
{
	[SerializeField]
	private UITexture equipThumbnail;
	[SerializeField]
	private Transform statusUiParent;
	[SerializeField]
	private LabelTrimAligner levelAligner;
	[SerializeField]
	private UILabel currentLevelLabel;
	[SerializeField]
	private UILabel enhancedLevelLabel;
	[SerializeField]
	private UITweener enhancedLevelTween;
	[SerializeField]
	private UITweener levelMaxTween;
	[SerializeField]
	private UISprite element;
	[SerializeField]
	private UITable rarityStarTable;
	[SerializeField]
	private GameObject starBase;
	[SerializeField]
	private UILabel equipName;
	[SerializeField]
	private UIProgressBar expBar;
	[SerializeField]
	private UILabel expToGetLabel;
	[SerializeField]
	private UILabel expToNextLevelLabel;
	[SerializeField]
	private UILabel goldToExpendLabel;
	[SerializeField]
	private UIEquipmentCell spendItemBaseCell;
	[SerializeField]
	private GameObject spendItemsParent;
	[SerializeField]
	private UITable spendItemsTable;
	[SerializeField]
	private UIButton enterButton;
	[SerializeField]
	private UIButton cancelButton;
	[SerializeField]
	private UIButton closeButton;
	[SerializeField]
	private UILabel closeButtonLabel;
	[SerializeField]
	private UILabel alertLabel;
	[SerializeField]
	private EnhanceAnimationPlayer enhanceAnimationPlayer;
	[SerializeField]
	private UITable skillsTable;
	[SerializeField]
	private GameObject activeSkill1Root;
	[SerializeField]
	private GameObject activeSkill2Root;
	[SerializeField]
	private GameObject attackSkillRoot;
	[SerializeField]
	private GameObject passiveSkill1Root;
	[SerializeField]
	private GameObject passiveSkill2Root;
	[SerializeField]
	private UILabel activeSkill1Name;
	[SerializeField]
	private UILabel activeSkill1Level;
	[SerializeField]
	private UILabel activeSkill2Name;
	[SerializeField]
	private UILabel activeSkill2Level;
	[SerializeField]
	private UILabel attackSkillName;
	[SerializeField]
	private UILabel attackSkillLevel;
	[SerializeField]
	private UILabel passiveSkill1Name;
	[SerializeField]
	private UILabel passiveSkill1Level;
	[SerializeField]
	private UILabel passiveSkill2Name;
	[SerializeField]
	private UILabel passiveSkill2Level;

	/// <summary>
	/// Callbacks stored by Setup; the public click handlers and the Android back key forward to
	/// them.
	/// </summary>
	private Action onEnterClick;
	private Action onCancelClick;
	private Action onCloseClick;
	/// <summary>
	/// Clones created by SetupSpendEquipCells, passed as an array to the animation player in
	/// ShowEnhanceAnimation.
	/// </summary>
	private List<GameObject> spendItems = new List<GameObject>();
	/// <summary>
	/// Kept so the delayed StartExpBarAnimation, which Invoke calls with no arguments, can still
	/// reach the bar data.
	/// </summary>
	private ProgressBarArg[] expBarArgs;
	/// <summary>
	/// Skill levels captured before enhancing; SetupSkills compares the enhanced levels against
	/// these to decide which get the emphasized format.
	/// </summary>
	private PreEnhanceSkillLevel preEnhanceSkillLevel;

	private const float DISABLED_TEXT_ALPHA = 0.6f;
	private const float ENHANCE_ANIM_DURATION = 3;

	/// <summary>
	/// Read-only access to the serialized statusUiParent for callers; this class places nothing
	/// under it.
	/// </summary>
	public Transform StatusUiParent
	{
		get
		{
			return statusUiParent;
		}
	}

	/// <summary>
	/// finishCallback is not called at the end of this method, only from the thumbnail load
	/// callback, so it fires whenever the loader delivers the texture.
	/// </summary>
	public void Setup(EquipmentInventory baseEquipInventory, ulong expToGet, ulong goldToExpend, ProgressBarArg[] expBarArgs, List<EquipmentInventory> spendEquipInventories, bool isHighRarityEquipIncluded, Action onEnterClick, Action onCancelClick, Action onCloseClick, Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler, Action finishCallback)
	{
		this.onEnterClick = onEnterClick;
		this.onCancelClick = onCancelClick;
		this.onCloseClick = onCloseClick;
		this.expBarArgs = expBarArgs;

		// Confirm phase layout: enter and cancel visible, close hidden, and the skills table
		// hidden until results are shown.
		enterButton.gameObject.SetActive(true);
		cancelButton.gameObject.SetActive(true);
		closeButton.gameObject.SetActive(false);

		alertLabel.gameObject.SetActive(isHighRarityEquipIncluded);
		skillsTable.gameObject.SetActive(false);

		equipThumbnailLoadHandler(baseEquipInventory.EquipmentId(), (id, texture) => {
			equipThumbnail.mainTexture = texture;
			equipThumbnail.MakePixelPerfect();
			finishCallback();
		});
		currentLevelLabel.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", baseEquipInventory.Level());
		ulong enhancedLevel = baseEquipInventory.GetLevelIfAddExp(expToGet);
		enhancedLevelLabel.text = enhancedLevel.ToString();
		// After the aligner lays out the level labels, only the MAX marker's x is moved. The
		// enhanced label's world position is converted into the marker parent's local space, and
		// the marker keeps its own y and z.
		levelAligner.TrimAlign(UIWidget.Pivot.Left, () => {
			Vector3 enhancedLevelLabePosition = levelMaxTween.transform.parent.InverseTransformPoint(enhancedLevelLabel.transform.position);
			levelMaxTween.transform.localPosition = new Vector3(enhancedLevelLabePosition.x, this.levelMaxTween.transform.localPosition.y, this.levelMaxTween.transform.localPosition.z);
		});

		// Reaching or passing max level restarts both tweens. Otherwise the tween is disabled and
		// alpha set back to 1, so the label shows at full opacity whatever the tween last applied.
		if (enhancedLevel >= baseEquipInventory.EquipmentParameter.MaxLevel())
		{
			enhancedLevelTween.Play(true);
			enhancedLevelTween.ResetToBeginning();
			levelMaxTween.gameObject.SetActive(true);
			levelMaxTween.Play(true);
			levelMaxTween.ResetToBeginning();
		}
		else
		{
			enhancedLevelTween.enabled = false;
			enhancedLevelLabel.alpha = 1;
			levelMaxTween.gameObject.SetActive(false);
		}

		// Captured before any enhancement happens, because the inventory later passed to
		// ShowSuccessOnFinishAnimation carries only post-enhance levels.
		preEnhanceSkillLevel = new PreEnhanceSkillLevel
		{
			attackSkillLevel = baseEquipInventory.AttackSkillLevel(),
			activeSkill1Level = baseEquipInventory.ActiveSkill1Level(),
			activeSkill2Level = baseEquipInventory.ActiveSkill2Level(),
			passiveSkill1Level = baseEquipInventory.PassiveSkill1Level(),
			passiveSkill2Level = baseEquipInventory.PassiveSkill2Level(),
		};

		element.SetSpriteIfExist(NameHelper.GetElementSpriteName(baseEquipInventory.ElementType));
		equipName.text = baseEquipInventory.Equipment.Name(baseEquipInventory.AttackSkillLevel());
		expToGetLabel.text = Localization.Format("DIC_ADDITIONAL_FORMAT1", expToGet);
		expToNextLevelLabel.text = baseEquipInventory.GetExpToNextLevelIfAddExp(expToGet).ToString();
		goldToExpendLabel.text = Localization.Format("DIC_COMMA_FORMAT1", goldToExpend);
		SetupRarityStars(baseEquipInventory.Rarity);
		SetupSpendEquipCells(spendEquipInventories, equipThumbnailLoadHandler);
		// Invoke finds the method by its name string after 0.2 seconds, so renaming
		// StartExpBarAnimation stops the bar from animating without a compile error.
		Invoke("StartExpBarAnimation", 0.2f);
	}

	private void StartExpBarAnimation()
	{
		expBar.StartAnimation(expBarArgs);
	}

	/// <summary>
	/// Clones starBase once per rarity point under the table, so rarity 3 gives three stars and 0
	/// gives none. The template is hidden only after cloning, so the clones start active; the table
	/// lays them out on its next update.
	/// </summary>
	private void SetupRarityStars(ulong rarity)
	{
		for (var stari = 0UL; stari < rarity; stari++)
		{
			U.Instantiate(starBase, rarityStarTable.transform);
		}
		starBase.SetActive(false);
		rarityStarTable.repositionNow = true;
	}

	/// <summary>
	/// Uses the same template pattern: each clone is activated explicitly, filled with the item's
	/// data and level, and recorded in spendItems for the animation.
	/// </summary>
	private void SetupSpendEquipCells(List<EquipmentInventory> spendEquipInventories, Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler)
	{
		for (var itemi = 0; itemi < spendEquipInventories.Count; itemi++)
		{
			var spendEquipInventory = spendEquipInventories[itemi];
			var cell = U.Instantiate(spendItemBaseCell.gameObject, spendItemsTable.transform).GetComponent<UIEquipmentCell>();
			cell.gameObject.SetActive(true);
			cell.SetupNormalCell(spendEquipInventory, equipThumbnailLoadHandler);
			cell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", spendEquipInventory.Level()));
			spendItems.Add(cell.gameObject);
		}
		spendItemBaseCell.gameObject.SetActive(false);
		spendItemsTable.repositionNow = true;
	}

	/// <summary>
	/// Result phase: close replaces enter and cancel but stays disabled until
	/// _ShowSuccessOnFinishAnimation re-enables it.
	/// </summary>
	public void ShowEnhanceAnimation(bool isLevelUp)
	{
		enterButton.gameObject.SetActive(false);
		cancelButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(true);
		ActivateCloseButton(false);
		enhanceAnimationPlayer.PlayEnhanceAnimation(isLevelUp, spendItems.ToArray());
	}

	/// <summary>
	/// If no animation is playing, the coroutine's wait loop exits at once and the results appear
	/// immediately.
	/// </summary>
	public void ShowSuccessOnFinishAnimation(EquipmentInventory enhancedEquipInventory)
	{
		StartCoroutine(_ShowSuccessOnFinishAnimation(enhancedEquipInventory));
	}

	private void SetupSkills(EquipmentInventory enhancedEquipInventory)
	{
		SetupSkillCell(enhancedEquipInventory.Equipment.ActiveSkill1, enhancedEquipInventory.ActiveSkill1Level(), this.preEnhanceSkillLevel.activeSkill1Level, activeSkill1Root, activeSkill1Name, activeSkill1Level);
		SetupSkillCell(enhancedEquipInventory.Equipment.ActiveSkill2, enhancedEquipInventory.ActiveSkill2Level(), this.preEnhanceSkillLevel.activeSkill2Level, activeSkill2Root, activeSkill2Name, activeSkill2Level);
		SetupSkillCell(enhancedEquipInventory.Equipment.AttackSkill, enhancedEquipInventory.AttackSkillLevel(), this.preEnhanceSkillLevel.attackSkillLevel, attackSkillRoot, attackSkillName, attackSkillLevel);
		SetupSkillCell(enhancedEquipInventory.Equipment.PassiveSkill1, enhancedEquipInventory.PassiveSkill1Level(), this.preEnhanceSkillLevel.passiveSkill1Level, passiveSkill1Root, passiveSkill1Name, passiveSkill1Level);
		SetupSkillCell(enhancedEquipInventory.Equipment.PassiveSkill2, enhancedEquipInventory.PassiveSkill2Level(), this.preEnhanceSkillLevel.passiveSkill2Level, passiveSkill2Root, passiveSkill2Name, passiveSkill2Level);
		skillsTable.Reposition();
	}

	/// <summary>
	/// Hides the cell when the equipment has no such skill. A raised level uses the emphasized
	/// format: pre 2 and enhanced 3 is emphasized, while 3 and 3 uses the common format. Present
	/// skills are not re-activated here.
	/// </summary>
	private void SetupSkillCell(Skills skill, ulong enhancedSkillLevel, ulong preEnhanceSkillLevel, GameObject cellRoot, UILabel skillNameLabel, UILabel skillLevelLabel)
	{
		if (skill != null)
		{
			skillNameLabel.text = skill.Name();
			skillLevelLabel.text = enhancedSkillLevel > preEnhanceSkillLevel ? Localization.Format("DIC_LEVEL_EMPHASIZED_WITH_LV_FORMAT1", enhancedSkillLevel) : Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", enhancedSkillLevel);
		}
		else
		{
			cellRoot.SetActive(false);
		}
	}

	/// <summary>
	/// Stops the animation and restores the confirm layout so enter and cancel can be used again.
	/// </summary>
	public void CancelEnhanceAnimationOnError()
	{
		enhanceAnimationPlayer.StopEhanceAnimation();
		enterButton.gameObject.SetActive(true);
		cancelButton.gameObject.SetActive(true);
		closeButton.gameObject.SetActive(false);
	}

	public void OnEnterClick()
	{
		onEnterClick();
	}

	public void OnCancelClick()
	{
		onCancelClick();
	}

	public void OnCloseClick()
	{
		onCloseClick();
	}

	/// <summary>
	/// Toggles both the button component and its collider, so a disabled close button neither
	/// reacts nor receives taps. SetState applies the look immediately.
	/// </summary>
	private void ActivateCloseButton(bool isActive)
	{
		if (isActive)
		{
			closeButton.enabled = true;
			closeButton.collider.enabled = true;
			closeButton.SetState(UIButtonColor.State.Normal, true);
			closeButtonLabel.alpha = 1;
		}
		else
		{
			closeButton.enabled = false;
			closeButton.collider.enabled = false;
			closeButton.SetState(UIButtonColor.State.Disabled, true);
			closeButtonLabel.alpha = DISABLED_TEXT_ALPHA;
		}
	}

	/// <summary>
	/// Back acts as cancel only while the cancel button is shown, which is during the confirm
	/// phase; during or after the animation it does nothing.
	/// </summary>
	protected override void OnAndroidBackClick()
	{
		if (!cancelButton.gameObject.activeSelf)
		{
			return;
		}

		onCancelClick();
	}

	private IEnumerator _ShowSuccessOnFinishAnimation(EquipmentInventory enhancedEquipInventory)
	{
		// Polls once per frame until the animation player reports it has finished.
		while (enhanceAnimationPlayer.IsPlayingAnimation)
		{
			yield return null;
		}
		// Swaps the consumed-item list for the skills table in the same area before filling it.
		spendItemsParent.SetActive(false);
		skillsTable.gameObject.SetActive(true);
		SetupSkills(enhancedEquipInventory);
		ActivateCloseButton(true);
	}

	/// <summary>
	/// Snapshot of the five skill levels, filled in Setup.
	/// </summary>
	private struct PreEnhanceSkillLevel
	{
		public ulong attackSkillLevel;
		public ulong activeSkill1Level;
		public ulong activeSkill2Level;
		public ulong passiveSkill1Level;
		public ulong passiveSkill2Level;
	}
}
