/*
 * Shows the enhancement page for a base equipment. It displays current and projected level, exp
 * and gold figures, skill levels, and the enter, clear, sort and skill-filter buttons. Setup
 * stores the equipment and callbacks, then calls UpdateDisplayValue, which callers can call again
 * as the selection changes; it needs the equipment Setup stored. The skill filter's on or off
 * state is held only in which sprite name the filter button currently uses. Awake records the two
 * names, SetupSkillFilterButton swaps them and IsSkillFilterOn reads them back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPageEquipmentEnhance : MonoBehaviour
{
	[SerializeField]
	private UITexture equipmentTexture;
	[SerializeField]
	private UILabel levelTitleLabel;
	[SerializeField]
	private LabelTrimAligner levelsAligner;
	[SerializeField]
	private UILabel currentLevelLabel;
	[SerializeField]
	private UITweener currentLevelTween;
	[SerializeField]
	private UILabel enhancedLevelLabel;
	[SerializeField]
	private UITweener enhancedLevelTween;
	[SerializeField]
	private UITweener levelMaxTween;
	[SerializeField]
	private UISprite levelArrow;
	[SerializeField]
	private UIProgressBar expBar;
	[SerializeField]
	private UILabel expToNextLevel;
	[SerializeField]
	private UILabel expToGetLabel;
	[SerializeField]
	private UILabel goldToExpendLabel;
	[SerializeField]
	private UIButton enterButton;
	[SerializeField]
	private UILabel enterButtonLabel;
	[SerializeField]
	private UIButton clearSelectionButton;
	[SerializeField]
	private UILabel clearSelectionLabel;
	[SerializeField]
	private UILabel sortButtonLabel;
	[SerializeField]
	private UISprite buttonsBackSprite;
	[SerializeField]
	private UITable skillsTable;
	[SerializeField]
	private GameObject activeSkill1Root;
	[SerializeField]
	private UILabel activeSkill1Name;
	[SerializeField]
	private UILabel activeSkill1Level;
	[SerializeField]
	private GameObject activeSkill2Root;
	[SerializeField]
	private UILabel activeSkill2Name;
	[SerializeField]
	private UILabel activeSkill2Level;
	[SerializeField]
	private GameObject attackSkillRoot;
	[SerializeField]
	private UILabel attackSkillName;
	[SerializeField]
	private UILabel attackSkillLevel;
	[SerializeField]
	private GameObject passiveSkill1Root;
	[SerializeField]
	private UILabel passiveSkill1Name;
	[SerializeField]
	private UILabel passiveSkill1Level;
	[SerializeField]
	private GameObject passiveSkill2Root;
	[SerializeField]
	private UILabel passiveSkill2Name;
	[SerializeField]
	private UILabel passiveSkill2Level;
	[SerializeField]
	private UIButton skillFilterButton;
	[SerializeField]
	private UISprite equippedCharacterFrame;
	[SerializeField]
	private UILabel equippedCharacterLabel;

	/// <summary>
	/// Set in Setup; UpdateDisplayValue and SetupSkills read it, so both rely on Setup having run.
	/// </summary>
	private EquipmentInventory baseEquipmentInventory;
	/// <summary>
	/// Sprite names captured in Awake; the first means filter on, the second filter off.
	/// </summary>
	private string filterButtonNormalSprite;
	private string filterButtonDisabledSprite;
	private Action onEnterButtonClick;
	private Action onClearButtonClick;
	private Action onSortButtonClick;
	private Action<bool> onSkillFilterButtonClick;

	private const float DISABLED_TEXT_ALPHA = 0.6f;

	/// <summary>
	/// True when the normal sprite equals the captured "on" name. If both sprites are set to the
	/// same name in the inspector, this is always true.
	/// </summary>
	public bool IsSkillFilterOn
	{
		get
		{
			return skillFilterButton.normalSprite == filterButtonNormalSprite;
		}
	}

	/// <summary>
	/// The sprite names must be read before SetupSkillFilterButton overwrites normalSprite, or the
	/// "on" name would be lost. The page starts with the filter off.
	/// </summary>
	void Awake()
	{
		filterButtonNormalSprite = skillFilterButton.normalSprite;
		filterButtonDisabledSprite = skillFilterButton.disabledSprite;
		SetupSkillFilterButton(false);
	}

	public void Setup(EquipmentInventory baseEquipmentInventory, ulong expToGet, ulong goldToExpend, bool playerHasEnoughGold, bool isAnyItemSelected, bool isInEnhanceAvailableCondition, int buttonsBackSpriteWidth, List<ProgressBarArg> expBarArgs, SortType sortType, Action onEnterButtonClick, Action onClearButtonClick, Action onSortButtonClick, Action<bool> onSkillFilterButtonClick, Action onBaseEquipThumbnailLongPress, Action<ulong, Action<Texture2D>> loadEquipmentImage, bool isEquipped = false, bool isOptionalEquipped = false, bool isSkillFilterOn = false, string equippedStatus = "")
	{
		this.baseEquipmentInventory = baseEquipmentInventory;
		this.onEnterButtonClick = onEnterButtonClick;
		this.onClearButtonClick = onClearButtonClick;
		this.onSortButtonClick = onSortButtonClick;
		this.onSkillFilterButtonClick = onSkillFilterButtonClick;

		UpdateDisplayValue(expToGet, goldToExpend, playerHasEnoughGold, isAnyItemSelected, isInEnhanceAvailableCondition, expBarArgs, sortType);

		// Divides by the page's x scale so the sprite ends up at the requested width on screen:
		// 800 at scale 2 gives 400 local units, with the fraction truncated by the cast.
		buttonsBackSprite.width = (int)(buttonsBackSpriteWidth / this.transform.localScale.x);

		SetupSkills();

		SetupSkillFilterButton(isSkillFilterOn);

		equippedCharacterFrame.gameObject.SetActive(isEquipped || isOptionalEquipped);
		equippedCharacterLabel.text = equippedStatus;

		var equipmentId = baseEquipmentInventory.EquipmentId();
		// The image may arrive after the page is destroyed; Unity's overloaded bool check on this
		// returns early instead of touching destroyed widgets. AddOrGetComponent reuses an
		// existing LongPress, so repeated Setup calls don't stack components.
		loadEquipmentImage(equipmentId, (texture) => {
			if (!this)
			{
				return;
			}
			equipmentTexture.mainTexture = texture;
			equipmentTexture.MakePixelPerfect();
			equipmentTexture.gameObject.AddOrGetComponent<LongPress>().SetActionHoldPress(onBaseEquipThumbnailLongPress);
		});
	}

	public void OnEnterButtonClick()
	{
		onEnterButtonClick();
	}

	public void OnClearButtonClick()
	{
		onClearButtonClick();
	}

	public void OnSortButtonClick()
	{
		onSortButtonClick();
	}

	/// <summary>
	/// Reads the current state, flips the button's sprites first, then reports the new state, so
	/// IsSkillFilterOn already matches inside the callback.
	/// </summary>
	public void OnSkillFilterButtonClick()
	{
		var isSkillFilterOn = IsSkillFilterOn;
		SetupSkillFilterButton(!isSkillFilterOn);
		onSkillFilterButtonClick(!isSkillFilterOn);
	}

	/// <summary>
	/// With no item selected, the projected level, arrow and exp-to-get are blanked and the clear
	/// button is disabled. With a selection, the projected level is computed from expToGet.
	/// </summary>
	public void UpdateDisplayValue(ulong expToGet, ulong goldToExpend, bool playerHasEnoughGold, bool isAnyItemSelected, bool isInEnhanceAvailableCondition, List<ProgressBarArg> expBarArgs, SortType sortType)
	{
		if (isAnyItemSelected)
		{
			levelArrow.gameObject.SetActive(true);
			expToGetLabel.text = Localization.Format("DIC_ADDITIONAL_FORMAT1", expToGet);
			var enhancedLevel = baseEquipmentInventory.GetLevelIfAddExp(expToGet);
			enhancedLevelLabel.text = enhancedLevel.ToString();
			// Reaching or passing max level restarts the tweens; otherwise the tween is disabled
			// and alpha reset so the label is fully opaque.
			if (enhancedLevel >= baseEquipmentInventory.EquipmentParameter.MaxLevel())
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
			clearSelectionButton.enabled = true;
			clearSelectionButton.SetState(UIButtonColor.State.Normal, true);
			clearSelectionLabel.alpha = 1;
		}
		else
		{
			enhancedLevelLabel.text = string.Empty;
			levelArrow.gameObject.SetActive(false);
			expToGetLabel.text = string.Empty;
			levelMaxTween.gameObject.SetActive(false);
			clearSelectionButton.enabled = false;
			clearSelectionButton.SetState(UIButtonColor.State.Disabled, true);
			clearSelectionLabel.alpha = DISABLED_TEXT_ALPHA;
		}

		// If the equipment is already at max level, its current level gets the emphasized format
		// and a restarted tween; otherwise plain text with the tween off.
		if (baseEquipmentInventory.Level() >= baseEquipmentInventory.EquipmentParameter.MaxLevel())
		{
			currentLevelLabel.text = Localization.Format("DIC_LEVEL_EMPHASIZED_FORMAT1", baseEquipmentInventory.Level());
			currentLevelTween.enabled = true;
			currentLevelTween.Play(true);
			currentLevelTween.ResetToBeginning();
		}
		else
		{
			currentLevelLabel.text = baseEquipmentInventory.Level().ToString();
			currentLevelTween.enabled = false;
			currentLevelLabel.alpha = 1;
		}

		levelTitleLabel.text = Localization.Get("DIC_LEVEL");

		// Moves only the MAX marker's x under the enhanced level label, converted into the marker
		// parent's local space, after the aligner has placed the labels.
		levelsAligner.TrimAlign(UIWidget.Pivot.Left, () => {
			Vector3 enhancedLevelLabePosition = levelMaxTween.transform.parent.InverseTransformPoint(enhancedLevelLabel.transform.position);
			this.levelMaxTween.transform.localPosition = new Vector3(enhancedLevelLabePosition.x, this.levelMaxTween.transform.localPosition.y, this.levelMaxTween.transform.localPosition.z);
		});

		// The gold cost switches to the red format when the player cannot afford it.
		goldToExpendLabel.text = playerHasEnoughGold ? Localization.Format("DIC_COMMA_FORMAT1", goldToExpend) : Localization.Format("DIC_COMMA_RED_FORMAT1", goldToExpend);
		expToNextLevel.text = baseEquipmentInventory.GetExpToNextLevelIfAddExp(expToGet).ToString();

		// The exp bar animation restarts on every update with the new arguments.
		expBar.StartAnimation(expBarArgs.ToArray());
		SetupEnterButton(isInEnhanceAvailableCondition);
		SetSortButtonLabel(sortType);
	}

	private void SetSortButtonLabel(SortType sortType)
	{
		sortButtonLabel.text = NameHelper.GetSortLabel(sortType);
	}

	/// <summary>
	/// Disabling the component and setting the Disabled state greys the button; the label is faded
	/// to DISABLED_TEXT_ALPHA to match.
	/// </summary>
	private void SetupEnterButton(bool isInEnhanceAvailableCondition)
	{
		if (isInEnhanceAvailableCondition)
		{
			enterButton.enabled = true;
			enterButton.SetState(UIButtonColor.State.Normal, true);
			enterButtonLabel.alpha = 1;
		}
		else
		{
			enterButton.enabled = false;
			enterButton.SetState(UIButtonColor.State.Disabled, true);
			enterButtonLabel.alpha = DISABLED_TEXT_ALPHA;
		}
	}

	/// <summary>
	/// All three sprites get the same name, so the button looks identical in normal, hover and
	/// pressed states. The "off" look is the button's disabled sprite used as its normal one.
	/// </summary>
	private void SetupSkillFilterButton(bool isOn)
	{
		skillFilterButton.normalSprite = isOn ? filterButtonNormalSprite : filterButtonDisabledSprite;
		skillFilterButton.hoverSprite = isOn ? filterButtonNormalSprite : filterButtonDisabledSprite;
		skillFilterButton.pressedSprite = isOn ? filterButtonNormalSprite : filterButtonDisabledSprite;
	}

	/// <summary>
	/// Shows the base equipment's current skill levels; repositionNow lets the table lay out the
	/// visible cells on its next update.
	/// </summary>
	private void SetupSkills()
	{
		SetupSkillCell(baseEquipmentInventory.Equipment.ActiveSkill1, baseEquipmentInventory.ActiveSkill1Level(), activeSkill1Root, activeSkill1Name, activeSkill1Level);
		SetupSkillCell(baseEquipmentInventory.Equipment.ActiveSkill2, baseEquipmentInventory.ActiveSkill2Level(), activeSkill2Root, activeSkill2Name, activeSkill2Level);
		SetupSkillCell(baseEquipmentInventory.Equipment.AttackSkill, baseEquipmentInventory.AttackSkillLevel(), attackSkillRoot, attackSkillName, attackSkillLevel);
		SetupSkillCell(baseEquipmentInventory.Equipment.PassiveSkill1, baseEquipmentInventory.PassiveSkill1Level(), passiveSkill1Root, passiveSkill1Name, passiveSkill1Level);
		SetupSkillCell(baseEquipmentInventory.Equipment.PassiveSkill2, baseEquipmentInventory.PassiveSkill2Level(), passiveSkill2Root, passiveSkill2Name, passiveSkill2Level);
		skillsTable.repositionNow = true;
	}

	/// <summary>
	/// Present skills are re-activated explicitly because Setup may run again for equipment that
	/// has a skill the previous one lacked.
	/// </summary>
	private void SetupSkillCell(Skills skill, ulong level, GameObject cellRoot, UILabel skillNameLabel, UILabel levelLabel)
	{
		if (skill != null)
		{
			cellRoot.SetActive(true);
			skillNameLabel.text = skill.Name();
			levelLabel.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", level);
		}
		else
		{
			cellRoot.SetActive(false);
		}
	}
}
