/*
 * NGUI view for the evolution page: it holds serialized widget references and fills them only from
 * what the controller passes to Setup, apart from localized text. Setup shows levels, thumbnail,
 * element, skills and cost, makes one cell per required item, sets the button state and loads the
 * base equipment image. User input is passed on through the stored callbacks. During the animation
 * StartEvolutionAnimation shows its root, EndEvolutionAnimation enables a full-screen collider,
 * and OnScreenClick disables it again and calls the controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPageEquipmentEvolution : MonoBehaviour
{
    private const float DISABLED_TEXT_ALPHA = 0.6f;// Disabled時のtextのalpha値
    
    [SerializeField] private UITexture baseEquipTexture;
    [SerializeField] private UITexture evolvedEquipThumbnail;
    [SerializeField] private UISprite elementSprite;
    [SerializeField] private UISprite evolvedEquipThumbnailBg;
    [SerializeField] private UISprite evolvedEquipThumbnailFrame;

    [SerializeField] private LabelTrimAligner levelsAligner;
    [SerializeField] private UILabel levelTitle;
    [SerializeField] private UILabel currentLevel;
    [SerializeField] private UILabel evolvedMaxLevel;

    [SerializeField] private UITable skillsTable;
    [SerializeField] private GameObject activeSkill1Root;
    [SerializeField] private UILabel activeSkill1Name;
    [SerializeField] private UILabel activeSkill1CurrentLevel;
    [SerializeField] private UILabel activeSkill1EvolvedMaxLevel;
    [SerializeField] private LabelTrimAligner activeSkill1LevelAligner;
    [SerializeField] private GameObject activeSkill2Root;
    [SerializeField] private UILabel activeSkill2Name;
    [SerializeField] private UILabel activeSkill2CurrentLevel;
    [SerializeField] private UILabel activeSkill2EvolvedMaxLevel;
    [SerializeField] private LabelTrimAligner activeSkill2LevelAligner;
    [SerializeField] private GameObject attackSkillRoot;
    [SerializeField] private UILabel attackSkillName;
    [SerializeField] private UILabel attackSkillCurrentLevel;
    [SerializeField] private UILabel attackSkillEvolvedMaxLevel;
    [SerializeField] private LabelTrimAligner attackSkillLevelAligner;
    [SerializeField] private GameObject passiveSkill1Root;
    [SerializeField] private UILabel passiveSkill1Name;
    [SerializeField] private UILabel passiveSkill1CurrentLevel;
    [SerializeField] private UILabel passiveSkill1EvolvedMaxLevel;
    [SerializeField] private LabelTrimAligner passiveSkill1LevelAligner;
    [SerializeField] private GameObject passiveSkill2Root;
    [SerializeField] private UILabel passiveSkill2Name;
    [SerializeField] private UILabel passiveSkill2CurrentLevel;
    [SerializeField] private UILabel passiveSkill2EvolvedMaxLevel;
    [SerializeField] private LabelTrimAligner passiveSkill2LevelAligner;

    [SerializeField] private UIScrollView itemsScroll;
    [SerializeField] private UITable itemsTable;
    [SerializeField] private UIEnhanceSpendItemCell itemBaseCell;

    [SerializeField] private UILabel goldToExpendLabel;
    [SerializeField] private UIButton evolutionButton;
    [SerializeField] private UILabel evolutionButtonLabel;
    [SerializeField] private UILabel errorMessage;

    [SerializeField] private UISprite buttonsBackSprite;

    [SerializeField] private GameObject activationRoot;
    [SerializeField] private BoxCollider screenCollider;

    [SerializeField] private GameObject activateRootForEvolutionAnim;

    [SerializeField] private Transform statusUiParent;
    [SerializeField] private UISprite equippedCharacterFrame;
    [SerializeField] private UILabel  equippedCharacterLabel;

    /// <summary>
    /// Both are set in Setup and called by OnEvolutionButtonClick and OnScreenClick; they are null
    /// before Setup.
    /// </summary>
    private Action onEvolutionButtonClick;
    private Action onScreenClickAfterEvolution;

    public Transform StatusUiParent { get { return statusUiParent; } }
    
    public void Setup(EquipmentInventory baseEquipmentInventory, List<EnhanceSpendItemInfo> evolutionItemInfos, bool playerHasEnoughGold, bool isEvolutionAvailable, int buttonsBackSpriteWidth, Action onEvolutionButtonClick, Action<ulong, Action<ulong, Texture2D>> loadEquipThumbnailTexture, Action onScreenClickAfterEvolution, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture, Action onBaseEquipSpriteLongPress, Action<ulong, Action<Texture2D>> loadEquipmentImage, bool isEquipped = false, bool isOptionalEquipped = false, string equippedStatus = "")
    {
        this.onEvolutionButtonClick = onEvolutionButtonClick;
        this.onScreenClickAfterEvolution = onScreenClickAfterEvolution;
        // The screen collider stays off so taps are ignored until the evolution animation has
        // ended.
        screenCollider.enabled = false;

        // Converts the footer width into this object's local units, e.g. 720 at a local scale of
        // 0.5 gives 1440.
        buttonsBackSprite.width = (int)(buttonsBackSpriteWidth / transform.localScale.x);

        SetupEvolvedStatus(baseEquipmentInventory, playerHasEnoughGold, loadEquipThumbnailTexture);
        SetupItemCells(baseEquipmentInventory, evolutionItemInfos, loadThumbnailTexture);
        SetupEvolutionButton(isEvolutionAvailable);

        equippedCharacterFrame.gameObject.SetActive(isEquipped || isOptionalEquipped);
        equippedCharacterLabel.text = equippedStatus;

        loadEquipmentImage(baseEquipmentInventory.EquipmentId(), texture =>
        {
            // Unity's destroyed-object check: the image can arrive after the page view is
            // destroyed, and then nothing is changed.
            if (!this) return;
            baseEquipTexture.mainTexture = texture;
            baseEquipTexture.MakePixelPerfect();
            // The long press is attached once the texture is in place; AddOrGetComponent keeps it
            // to one component.
            baseEquipTexture.gameObject.AddOrGetComponent<LongPress>().SetActionHoldPress(onBaseEquipSpriteLongPress);
        });
    }

    /// <summary>
    /// Public so it can be bound as a UI event; it forwards to the controller's handler.
    /// </summary>
    public void OnEvolutionButtonClick()
    {
        onEvolutionButtonClick();
    }

    public void StartEvolutionAnimation()
    {
        activateRootForEvolutionAnim.SetActive(true);
    }

    public void EndEvolutionAnimation()
    {
        // Moves the collider to the local origin before enabling it for the tap.
        screenCollider.transform.localPosition = Vector3.zero;
        screenCollider.enabled = true;
    }

    /// <summary>
    /// Failure path: enables the collider, then treats it as tapped at once, so it ends disabled
    /// and the controller goes on without a tap.
    /// </summary>
    public void FailEndEvolutionAnimation()
    {
        EndEvolutionAnimation();
        OnScreenClick();
    }

    public void OnScreenClick()
    {
        screenCollider.enabled = false;
        onScreenClickAfterEvolution();
    }
    
    /// <summary>
    /// Shows levels, cost and evolved-equipment details. With no evolution target it shows an
    /// error, hides the item template, leaves the cost empty, repeats the current max level and
    /// uses the current rarity and skills.
    /// </summary>
    private void SetupEvolvedStatus(EquipmentInventory baseEquipmentInventory, bool playerHasEnoughGold, Action<ulong, Action<ulong, Texture2D>> loadEquipThumbnailTexture)
    {
        errorMessage.gameObject.SetActive(false);
        activationRoot.SetActive(true);

        // Below max level the level uses the red fraction format and white label colour; at max it
        // is plain text and the colour is left unchanged.
        if (baseEquipmentInventory.Level() < baseEquipmentInventory.EquipmentParameter.MaxLevel())
        {
            currentLevel.color = Color.white;
            currentLevel.text = Localization.Format("DIC_FRACTION_NUMERATOR_RED_SEPARATE_FORMAT1", baseEquipmentInventory.Level());
        }
        else
        {
            currentLevel.text = baseEquipmentInventory.Level().ToString();
        }

        levelTitle.text = Localization.Get("DIC_LEVEL");

        ulong equipId = baseEquipmentInventory.EquipmentId();
        if (baseEquipmentInventory.EvolutionEquipment == null)
        {
            errorMessage.gameObject.SetActive(true);

            itemBaseCell.gameObject.SetActive(false);
            errorMessage.text = Localization.Get("DIC_EVOLUTION_ERROR_CANNOT_EVOLVE");
            goldToExpendLabel.text = string.Empty;
            evolvedMaxLevel.text = baseEquipmentInventory.EquipmentParameter.MaxLevel().ToString();
            evolvedMaxLevel.color = currentLevel.color;

            evolvedEquipThumbnailBg.SetSpriteIfExist(NameHelper.GetEquipmentThumbnailBackgroundSpriteName(baseEquipmentInventory.Equipment.Rarity()));
            evolvedEquipThumbnailFrame.SetSpriteIfExist(NameHelper.GetEquipmentThumbnailFrameSpriteName(baseEquipmentInventory.Equipment.Rarity()));

            SetupSkills(baseEquipmentInventory, false);
        }
        else
        {
            equipId = baseEquipmentInventory.EvolutionEquipment.Id();
            evolvedMaxLevel.text = baseEquipmentInventory.EvolutionEquipment.EquipmentParameter.MaxLevel().ToString();
            evolvedEquipThumbnailBg.SetSpriteIfExist(NameHelper.GetEquipmentThumbnailBackgroundSpriteName(baseEquipmentInventory.EvolutionEquipment.Rarity()));
            evolvedEquipThumbnailFrame.SetSpriteIfExist(NameHelper.GetEquipmentThumbnailFrameSpriteName(baseEquipmentInventory.EvolutionEquipment.Rarity()));

            SetupSkills(baseEquipmentInventory);

            // Cost text is red when the player cannot pay it.
            goldToExpendLabel.text = playerHasEnoughGold
                    ? Localization.Format("DIC_COMMA_FORMAT1", baseEquipmentInventory.EvolutionGold)
                    : Localization.Format("DIC_COMMA_RED_FORMAT1", baseEquipmentInventory.EvolutionGold);
        }

        // Loads the evolved equipment's thumbnail, or the current one when there is no evolution
        // target.
        loadEquipThumbnailTexture(equipId, (equipId_, texture) =>
        {
            evolvedEquipThumbnail.mainTexture = texture;
        });

        ElementType elementType = baseEquipmentInventory.EvolutionOrCurrentElementType;
        elementSprite.SetSpriteIfExist(NameHelper.GetElementSpriteName(elementType));

        levelsAligner.TrimAlign();
    }

    /// <summary>
    /// Current levels and current max levels always come from the base equipment; the compared max
    /// levels come from the evolved equipment, or from the base one when isEvolution is false, so
    /// that case never emphasizes a level.
    /// </summary>
    private void SetupSkills(EquipmentInventory baseEquipmentInventory, bool isEvolution = true)
    {
        var equip = isEvolution
                ? baseEquipmentInventory.EvolutionEquipment
                : baseEquipmentInventory.Equipment;

        SetupSkillCell(equip.ActiveSkill1, baseEquipmentInventory.ActiveSkill1Level(), baseEquipmentInventory.Equipment.ActiveSkill1MaxLevel(), equip.ActiveSkill1MaxLevel(), activeSkill1Root, activeSkill1Name, activeSkill1CurrentLevel, activeSkill1EvolvedMaxLevel, activeSkill1LevelAligner);
        SetupSkillCell(equip.ActiveSkill2, baseEquipmentInventory.ActiveSkill2Level(), baseEquipmentInventory.Equipment.ActiveSkill2MaxLevel(), equip.ActiveSkill2MaxLevel(), activeSkill2Root, activeSkill2Name, activeSkill2CurrentLevel, activeSkill2EvolvedMaxLevel, activeSkill2LevelAligner);
        SetupSkillCell(equip.AttackSkill, baseEquipmentInventory.AttackSkillLevel(), baseEquipmentInventory.Equipment.AttackSkillMaxLevel(), equip.AttackSkillMaxLevel(), attackSkillRoot, attackSkillName, attackSkillCurrentLevel, attackSkillEvolvedMaxLevel, attackSkillLevelAligner);
        SetupSkillCell(equip.PassiveSkill1, baseEquipmentInventory.PassiveSkill1Level(), baseEquipmentInventory.Equipment.PassiveSkill1MaxLevel(), equip.PassiveSkill1MaxLevel(), passiveSkill1Root, passiveSkill1Name, passiveSkill1CurrentLevel, passiveSkill1EvolvedMaxLevel, passiveSkill1LevelAligner);
        SetupSkillCell(equip.PassiveSkill2, baseEquipmentInventory.PassiveSkill2Level(), baseEquipmentInventory.Equipment.PassiveSkill2MaxLevel(), equip.PassiveSkill2MaxLevel(), passiveSkill2Root, passiveSkill2Name, passiveSkill2CurrentLevel, passiveSkill2EvolvedMaxLevel, passiveSkill2LevelAligner);

        // Hidden skill cells change the layout, so the table is repositioned.
        skillsTable.repositionNow = true;
    }

    private void SetupSkillCell(Skills skill, ulong currentLevel, ulong? currentMaxLevel, ulong? evolvedMaxLevel, GameObject cellRoot, UILabel skillNameLabel, UILabel currentLevelLabel, UILabel evolvedMaxLevelLabel, LabelTrimAligner aligner)
    {
        if (skill != null)
        {
            cellRoot.SetActive(true);
            skillNameLabel.text = skill.Name();
            currentLevelLabel.text = Localization.Format("DIC_LEVEL_FRACTION_FORMAT2", currentLevel, string.Empty);
            // Emphasized only when both max levels are known and the evolved one is higher, e.g. 5
            // to 10; a null evolved max gives an empty string.
            evolvedMaxLevelLabel.text = currentMaxLevel.HasValue && evolvedMaxLevel.HasValue && currentMaxLevel.Value < evolvedMaxLevel.Value
                    ? Localization.Format("DIC_LEVEL_EMPHASIZED_FORMAT1", evolvedMaxLevel)
                    : evolvedMaxLevel.ToString();
            aligner.TrimAlign(UIWidget.Pivot.Right);
        }
        else
        {
            cellRoot.SetActive(false);
        }
    }

    /// <summary>
    /// A disabled button ignores clicks, shows its disabled state and dims the label to the
    /// constant alpha.
    /// </summary>
    private void SetupEvolutionButton(bool isEvolutionAvailable)
    {
        if (isEvolutionAvailable)
        {
            evolutionButton.enabled = true;
            evolutionButton.SetState(UIButtonColor.State.Normal, true);
            evolutionButtonLabel.alpha = 1;
        }
        else
        {
            evolutionButton.enabled = false;
            evolutionButton.SetState(UIButtonColor.State.Disabled, true);
            evolutionButtonLabel.alpha = DISABLED_TEXT_ALPHA;
        }
    }

    /// <summary>
    /// Does nothing without an evolution target, where the template cell is already hidden.
    /// Otherwise clones the template once per info under the table, hides the template, and resets
    /// the scroll position after the table repositions.
    /// </summary>
    private void SetupItemCells(EquipmentInventory baseEquipmentInventory, List<EnhanceSpendItemInfo> evolutionItemInfos, Action<ulong, Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        if (baseEquipmentInventory.EvolutionEquipment == null)
        {
            return;
        }

        for (int i = 0; i < evolutionItemInfos.Count; i++)
        {
            var itemCell = U.Instantiate(itemBaseCell.gameObject, itemsTable.transform).GetComponent<UIEnhanceSpendItemCell>();
            itemCell.Setup(evolutionItemInfos[i], true, loadThumbnailTexture);
            itemCell.gameObject.SetActive(true);
        }
        itemBaseCell.gameObject.SetActive(false);

        itemsTable.repositionNow = true;
        itemsTable.onReposition = () => { itemsScroll.ResetPosition(); };
    }
}
