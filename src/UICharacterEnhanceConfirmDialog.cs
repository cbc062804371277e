/*
 * Drives the confirmation dialog shown before a character enhancement, and then the enhancement
 * animation and result inside the same dialog. Setup fills the labels, stars and spent-item cells
 * from the confirm info, places the passed character model, and stores the three button callbacks.
 * After the enhancement request, the owner calls ShowEnhanceAnimation, and then either
 * ShowSuccessOnFinishAnimation or CancelEnhanceAnimationOnError. During the animation the close
 * button is shown but disabled. A coroutine waits for the animation to stop, then hides the item
 * list, reveals any special-skill level gain and enables closing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Collections;

public class UICharacterEnhanceConfirmDialog : UIDialogBase
{
    /// <summary>
    /// Label alpha for the disabled close button; 1 is used when it is enabled.
    /// </summary>
    private const float DISABLED_TEXT_ALPHA = 0.6f;
    /// <summary>
    /// Uniform local scale for the character model once it is placed under sdCharaParent.
    /// </summary>
    private const float SD_CHARA_SCALE_FACTOR = 40f;

    [SerializeField] private Transform sdCharaParent;
    [SerializeField] private Transform statusUiParent;
    [SerializeField] private LabelTrimAligner levelAligner;
    [SerializeField] private UILabel currentLevel;
    [SerializeField] private UILabel enhancedLevel;
    [SerializeField] private UITweener enhancedLevelTween;
    [SerializeField] private UITweener levelMaxTween;
    [SerializeField] private UISprite element;
    [SerializeField] private UITable rarityStarTable;
    [SerializeField] private GameObject starBase;
    [SerializeField] private UILabel charaName;
    [SerializeField] private UIProgressBar expBar;
    [SerializeField] private UILabel expToGetLabel;
    [SerializeField] private UILabel expToNextLevelLabel;
    [SerializeField] private UILabel goldToExpendLabel;
    [SerializeField] private GameObject itemsParent;
    [SerializeField] private UIEnhanceSpendItemCell itemBaseCell;
    [SerializeField] private UIScrollView itemsScroll;
    [SerializeField] private UITable itemsTable;
    [SerializeField] private GameObject specialSkillRoot;
    [SerializeField] private UILabel specialSkillNameLabel;
    [SerializeField] private UILabel specialSkillLevelLabel;
    [SerializeField] private UIButton enterButton;
    [SerializeField] private UIButton cancelButton;
    [SerializeField] private UIButton closeButton;
    [SerializeField] private UILabel closeButtonLabel;
    [SerializeField] private EnhanceAnimationPlayer enhanceAnimationPlayer;

    private Action onEnterClick;
    private Action onCancelClick;
    private Action onCloseClick;
    /// <summary>
    /// Cell objects created by SetupItemCells; they are passed to the enhancement animation as its
    /// item visuals.
    /// </summary>
    private List<GameObject> spendItems = new List<GameObject>();
    /// <summary>
    /// Kept from Setup so the delayed StartExpBarAnimation call can use it without taking
    /// arguments.
    /// </summary>
    private ProgressBarArg[] expBarArgs;
    /// <summary>
    /// Special-skill level before enhancing, recorded in Setup and compared with the enhanced unit
    /// in SetupSpecialSkill.
    /// </summary>
    private ulong preEnhanceSpecialSkillLevel;

    // Properties
    public Transform StatusUiParent { get { return statusUiParent; } }

    public void Setup(CharacterEnhanceConfirmInfo info,
                      SpineUnit sdChara,
                      Action onEnterClick,
                      Action onCancelClick,
                      Action onCloseClick,
                      Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        this.onEnterClick = onEnterClick;
        this.onCancelClick = onCancelClick;
        this.onCloseClick = onCloseClick;
        expBarArgs = info.ExpBarArgs;

        // Resets the buttons to the confirm state, with enter and cancel shown and close hidden,
        // as a prior animation may have changed them.
        enterButton.gameObject.SetActive(true);
        cancelButton.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(false);
        specialSkillRoot.SetActive(false);

        currentLevel.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.CurrentLevel);
        enhancedLevel.text = info.EnhancedLevel.ToString();
        // After trimming and aligning the level labels, the callback moves the level-max marker
        // horizontally onto the enhanced-level label. The label's world position is converted into
        // the marker parent's local space, and only x is replaced, so the marker's y and z stay as
        // laid out.
        levelAligner.TrimAlign(UIWidget.Pivot.Left, () => {
            Vector3 convertPos = levelMaxTween.transform.parent.InverseTransformPoint(enhancedLevel.transform.position);
            levelMaxTween.transform.localPosition = new Vector3(convertPos.x,
                    levelMaxTween.transform.localPosition.y, levelMaxTween.transform.localPosition.z);
        });
        if (info.IsEnhancedLevelMax) {
            // Plays the tween forward and rewinds it, so the max-level effect runs from its first
            // frame each time the dialog is set up.
            enhancedLevelTween.Play(true);
            enhancedLevelTween.ResetToBeginning();
            levelMaxTween.gameObject.SetActive(true);
            levelMaxTween.Play(true);
            levelMaxTween.ResetToBeginning();
        } else {
            // Stops the tween and forces full opacity, so the label does not stay at whatever
            // alpha the tween last left it at.
            enhancedLevelTween.enabled = false;
            enhancedLevel.alpha = 1f;
            levelMaxTween.gameObject.SetActive(false);
        }
        preEnhanceSpecialSkillLevel = info.CurrentSpecialSkillLevel;
        element.SetSpriteIfExist(NameHelper.GetElementSpriteName(info.Element));
        charaName.text = info.CharaName;
        expToGetLabel.text = Localization.Format("DIC_ADDITIONAL_FORMAT1", info.ExpToGet);
        expToNextLevelLabel.text = info.ExpToNextLevel.ToString();
        goldToExpendLabel.text = Localization.Format("DIC_COMMA_FORMAT1", info.GoldToExpend);
        // Moves the character model into the dialog, puts it on the dialog's rendering layer, and
        // resets its placement to the parent's origin.
        sdChara.transform.parent = sdCharaParent;
        sdChara.gameObject.layer = LayerType.NGUIDialog.GetIndex();
        sdChara.transform.localScale = Vector3.one * SD_CHARA_SCALE_FACTOR;
        sdChara.transform.localPosition = Vector3.zero;
        SetupRarityStars(info.Rarity);
        SetupItemCells(info.SpendItemInfos, loadThumbnailTexture);

        // Invoke looks up the method by name, so renaming StartExpBarAnimation silently stops the
        // bar animation; it starts 0.2 seconds after Setup.
        Invoke("StartExpBarAnimation", 0.2f);
    }

    public void ShowEnhanceAnimation(bool isLevelUp)
    {
        // Swaps the confirm buttons for the close button, which stays disabled until
        // _ShowSuccessOnFinishAnimation enables it.
        enterButton.gameObject.SetActive(false);
        cancelButton.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
        ActivateCloseButton(false);
        enhanceAnimationPlayer.PlayEnhanceAnimation(isLevelUp, spendItems.ToArray());
    }

    public void ShowSuccessOnFinishAnimation(PlayerUnits enhancedPlayerUnit)
    {
        StartCoroutine(_ShowSuccessOnFinishAnimation(enhancedPlayerUnit));
    }

    /// <summary>
    /// Stops the animation and restores the confirm buttons, so the player can retry or cancel
    /// after a failed request.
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

    protected override void OnAndroidBackClick()
    {
        // Back is ignored while the cancel button is hidden, that is, during and after the
        // enhancement animation.
        if (cancelButton.gameObject.activeSelf == false) return;
        onCancelClick();
    }

    private void StartExpBarAnimation() {
        expBar.StartAnimation(expBarArgs);
    }

    private void SetupRarityStars(ulong rarity) {
        // Creates one star per rarity point under the table; a rarity of 0 creates none. For
        // example, rarity 4 creates four stars.
        for (ulong i = 0; i < rarity; i++) {
            U.Instantiate(starBase, rarityStarTable.transform);
        }
        // Hides the template after copying it, so only the created stars appear in the table.
        starBase.SetActive(false);
        rarityStarTable.repositionNow = true;
    }

    private void SetupItemCells(EnhanceSpendItemInfo[] spendIteminfos, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture) {
        for (int i = 0; i < spendIteminfos.Length; ++i) {
            // Items with nothing to spend get no cell, so the list and the animation only show
            // items actually consumed.
            if (spendIteminfos[i].requiredOrSpendCount <= 0) continue;

            var info = spendIteminfos[i];
            var cell = U.Instantiate(itemBaseCell.gameObject, itemsTable.transform).GetComponent<UIEnhanceSpendItemCell>();
            cell.Setup(info, false, loadThumbnailTexture);
            spendItems.Add(cell.gameObject);
        }
        // Hides the template so it does not appear as an extra row when the table repositions.
        itemBaseCell.gameObject.SetActive(false);
        itemsTable.repositionNow = true;
    }

    private void SetupSpecialSkill(PlayerUnits enhancedUnit)
    {
        // Shows the skill section only if the level rose. For example, 3 before and 4 after shows
        // "4"; 4 and 4 leaves it hidden, as Setup left it.
        if (preEnhanceSpecialSkillLevel >= enhancedUnit.SpecialSkillLevel()) return;

        specialSkillRoot.SetActive(true);
        specialSkillNameLabel.text = enhancedUnit.SpecialSkill.Name();
        specialSkillLevelLabel.text = Localization.Format("DIC_LEVEL_EMPHASIZED_WITH_LV_FORMAT1", enhancedUnit.SpecialSkillLevel());
    }

    private void ActivateCloseButton(bool isActive)
    {
        if (isActive) {
            // Enabling both the button component and its collider is what makes the button
            // clickable; the disabled branch turns both off.
            closeButton.enabled = true;
            closeButton.collider.enabled = true;
            closeButton.SetState(UIButtonColor.State.Normal, true);
            closeButtonLabel.alpha = 1f;
        } else {
            closeButton.enabled = false;
            closeButton.collider.enabled = false;
            closeButton.SetState(UIButtonColor.State.Disabled, true);
            closeButtonLabel.alpha = DISABLED_TEXT_ALPHA;
        }
    }

    /// <summary>
    /// Polls once per frame until the animation player reports it has stopped, then switches the
    /// dialog to its result state.
    /// </summary>
    private IEnumerator _ShowSuccessOnFinishAnimation(PlayerUnits enhancedUnit)
    {
        while (enhanceAnimationPlayer.IsPlayingAnimation) {
            yield return null;
        }
        itemsParent.SetActive(false);
        SetupSpecialSkill(enhancedUnit);
        ActivateCloseButton(true);
    }
}
