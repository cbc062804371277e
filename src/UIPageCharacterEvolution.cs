/*
 * Shows the evolution page. Setup stores the controller's callbacks, wires long press on the
 * character, and sizes the button backdrop. It then fills the level and skill labels, the
 * required-item cells and the evolve button state. During the animation the controller calls
 * StartEvolutionAnimation, and afterwards EndEvolutionAnimation or FailEndEvolutionAnimation. A
 * tap on the full-screen collider that is enabled only after the animation, or the failure path,
 * calls back into the controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPageCharacterEvolution : MonoBehaviour
{
    private const float DISABLED_TEXT_ALPHA = 0.6f;

    /// <summary>
    /// The serialized references are assigned in the prefab and used as they are.
    /// </summary>
    [SerializeField] private UITexture charaThumbnail;
    [SerializeField] private UISprite elementSprite;
    [SerializeField] private UISprite charaFrameSprite;
    [SerializeField] private LabelTrimAligner levelsAligner;
    [SerializeField] private UILabel levelTitle;
    [SerializeField] private UILabel currentLevel;
    [SerializeField] private UILabel evolvedMaxLevel;

    [SerializeField] private UILabel specialSkillName;
    [SerializeField] private UILabel specialSkillCurrentLevelLabel;
    [SerializeField] private UILabel specialSkillEvolvedMaxLevelLabel;
    [SerializeField] private LabelTrimAligner skillLevelAligner;

    [SerializeField] private UIScrollView itemsScroll;
    [SerializeField] private UITable itemsTable;
    [SerializeField] private UIEnhanceSpendItemCell itemBaseCell;
    [SerializeField] private UILabel goldToExpendLabel;
    [SerializeField] private UIButton evolutionButton;
    [SerializeField] private UILabel evolutionButtonLabel;
    [SerializeField] private UILabel errorMessage;
    [SerializeField] private UISprite buttonsBackSprite;

    [SerializeField] private GameObject activationRoot;
    [SerializeField] private BoxCollider charaCollider;
    [SerializeField] private BoxCollider screenCollider;

    [SerializeField] private GameObject activateRootForEvolutionAnim;

    [SerializeField] private Transform statusUiParent;

    private System.Action onEvolutionButtonClick;
    private System.Action onScreenClickAfterEvolution;
    public Transform StatusUiParent { get { return statusUiParent; } }

    public void Setup(
        PlayerUnits unit,
        ElementType element,
        List<EnhanceSpendItemInfo> evolutionItemInfos,
        bool playerHasEnoughGold,
        bool isEvolutionAvailable,
        int buttonsBackSpriteWidth,
        System.Action onEvolutionButtonClick,
        System.Action onCharaLongPress,
        System.Action onScreenClickAfterEvolution,
        System.Action<ulong, System.Action<ulong, Texture2D>> loadThumbnailTexture,
        System.Action<ulong, System.Action<ulong, Texture2D>> loadCharaThumbnailTexture)
    {
        this.onEvolutionButtonClick = onEvolutionButtonClick;
        this.onScreenClickAfterEvolution = onScreenClickAfterEvolution;

        charaCollider.gameObject.AddOrGetComponent<LongPress>().SetActionHoldPress(onCharaLongPress);
        charaThumbnail.gameObject.AddOrGetComponent<LongPress>().SetActionHoldPress(onCharaLongPress);

        // The full-screen tap collider stays off until the animation ends, so taps before then
        // cannot run the after-evolution callback.
        screenCollider.enabled = false;

        // Dividing by this object's x scale converts the passed width to local units. For example,
        // width 720 at scale 0.5 becomes 1440 locally and draws 720 wide.
        buttonsBackSprite.width = (int)(buttonsBackSpriteWidth / transform.localScale.x);

        SetupEvolvedStatus(unit, element, playerHasEnoughGold, loadCharaThumbnailTexture);
        SetupItemCells(unit, evolutionItemInfos, loadThumbnailTexture);
        SetupEvolutionButton(isEvolutionAvailable);
    }

    public void OnEvolutionButtonClick()
    {
        // Forwards to the callback stored by Setup, so Setup must have run before the button is
        // pressed.
        onEvolutionButtonClick();
    }

    public void StartEvolutionAnimation()
    {
        activateRootForEvolutionAnim.SetActive(true);
    }

    public void EndEvolutionAnimation()
    {
        // The collider is moved back to the origin and enabled, so a tap over the page now
        // continues.
        screenCollider.transform.localPosition = Vector3.zero;
        screenCollider.enabled = true;
    }

    public void FailEndEvolutionAnimation()
    {
        // A failed animation does not wait for a tap; the after-evolution callback runs at once.
        EndEvolutionAnimation();
        OnScreenClick();
    }

    public void OnScreenClick()
    {
        // Disabled before the callback so the after-evolution path runs once per enabling.
        screenCollider.enabled = false;
        onScreenClickAfterEvolution();
    }

    private void SetupEvolvedStatus(PlayerUnits unit, ElementType element, bool playerHasEnoughGold, System.Action<ulong, System.Action<ulong, Texture2D>> loadCharaThumbnailTexture)
    {
        gameObject.SetActive(true);
        activationRoot.SetActive(true);

        errorMessage.gameObject.SetActive(false);

        loadCharaThumbnailTexture(unit.CharacterId(), (ulong id, Texture2D charaTexture) =>
        {
            charaThumbnail.mainTexture = charaTexture;
        });

        elementSprite.SetSpriteIfExist(NameHelper.GetElementSpriteName(element));

        // Below max level, the level uses the red-numerator format to show it still needs raising;
        // at max, the plain number is shown.
        if (unit.Level() < unit.CharacterParameter.MaxLevel())
        {
            currentLevel.color = Color.white;
            currentLevel.text = Localization.Format("DIC_FRACTION_NUMERATOR_RED_SEPARATE_FORMAT1", unit.Level());
        }
        else
        {
            currentLevel.text = unit.Level().ToString();
        }

        levelTitle.text = Localization.Get("DIC_LEVEL");

        // A unit without a special skill shows an empty name.
        specialSkillName.text = unit.SpecialSkill != null ? unit.SpecialSkill.Name() : string.Empty;
        var specialSkillCurrentLevel = unit.SpecialSkillLevel();
        specialSkillCurrentLevelLabel.text = Localization.Format("DIC_LEVEL_FRACTION_FORMAT2", specialSkillCurrentLevel, string.Empty);

        ulong specialSkillMaxLevel;

        //進化可能回数がオーバーした状態
        if (unit.CharacterParameterAfterEvolution == null)
        {
            errorMessage.gameObject.SetActive(true);
            errorMessage.text = Localization.Get("DIC_EVOLUTION_ERROR_CANNOT_EVOLVE");
            // The template cell is hidden, and SetupItemCells returns early for this case, so no
            // item cells appear.
            itemBaseCell.gameObject.SetActive(false);
            evolvedMaxLevel.text = unit.CharacterParameter.MaxLevel().ToString();
            // With no evolution, the max level shown is the current one, in the same color as the
            // current level.
            evolvedMaxLevel.color = currentLevel.color;
            specialSkillMaxLevel = unit.CharacterParameter.SpecialSkillMaxLevel();
            charaFrameSprite.SetSpriteIfExist(NameHelper.GetCharacterThumbnailFrameSpriteName(unit.Rarity(), true));
            goldToExpendLabel.text = string.Empty;
        }
        else
        {
            evolvedMaxLevel.text = unit.CharacterParameterAfterEvolution.MaxLevel().ToString();
            specialSkillMaxLevel = unit.CharacterParameterAfterEvolution.SpecialSkillMaxLevel();
            charaFrameSprite.SetSpriteIfExist(NameHelper.GetCharacterThumbnailFrameSpriteName(unit.CharacterParameterAfterEvolution.Rarity(), true));
            // Without enough gold, the cost uses the red comma format; otherwise the plain comma
            // format.
            goldToExpendLabel.text = playerHasEnoughGold ? Localization.Format("DIC_COMMA_FORMAT1", unit.EvolutionGold) : Localization.Format("DIC_COMMA_RED_FORMAT1", unit.EvolutionGold);
        }

        // Realigns the level labels after their text changes, because their widths depend on it.
        levelsAligner.TrimAlign(UIWidget.Pivot.Center, null);

        // The emphasized format is used only when the skill can still rise. Current 3 with max 5
        // shows an emphasized 5; current 5 with max 5 shows a plain 5.
        specialSkillEvolvedMaxLevelLabel.text = specialSkillCurrentLevel < specialSkillMaxLevel ? Localization.Format("DIC_LEVEL_EMPHASIZED_FORMAT1", specialSkillMaxLevel) : specialSkillMaxLevel.ToString();
        skillLevelAligner.TrimAlign(UIWidget.Pivot.Right, null);
    }

    /// <summary>
    /// Disabling the button component, forcing the disabled state and dimming the label to 0.6
    /// together make the button look and act unavailable.
    /// </summary>
    private void SetupEvolutionButton(bool isEvolutionAvailable)
    {
        if (isEvolutionAvailable)
        {
            evolutionButton.enabled = true;
            evolutionButton.SetState(UIButtonColor.State.Normal, true);
            evolutionButtonLabel.alpha = 1f;
        }
        else
        {
            evolutionButton.enabled = false;
            evolutionButton.SetState(UIButtonColor.State.Disabled, true);
            evolutionButtonLabel.alpha = DISABLED_TEXT_ALPHA;
        }
    }

    private void SetupItemCells(
        PlayerUnits unit,
        List<EnhanceSpendItemInfo> evolutionItemInfos,
        System.Action<ulong, System.Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        // Units that cannot evolve get no item cells.
        if (unit.CharacterParameterAfterEvolution == null)
        {
            return;
        }

        // 進化に必要なアイテムのリストの生成
        itemBaseCell.gameObject.SetActive(false);

        for (int i = 0; i < evolutionItemInfos.Count; ++i)
        {
            // The hidden base cell serves as a template; each clone under the table is filled and
            // then shown.
            var instanceBuddyCell = U.Instantiate(itemBaseCell.gameObject, itemsTable.transform).GetComponent<UIEnhanceSpendItemCell>();
            instanceBuddyCell.Setup(evolutionItemInfos[i], true, loadThumbnailTexture);
            instanceBuddyCell.gameObject.SetActive(true);
        }

        // The table repositions on the next update, and its onReposition callback then resets the
        // scroll view to fit the new cells.
        itemsTable.repositionNow = true;
        itemsTable.onReposition = () =>
        {
            itemsScroll.ResetPosition();
        };
    }
}
