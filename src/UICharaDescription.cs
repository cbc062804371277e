/*
 * Fills a character detail screen from a CharaDescriptionInfo and tears it down again so one
 * instance can show many characters. Awake prepares the page switcher and hides the category-icon
 * template. SetUp then fills the level, experience, skill and voice texts, builds or reuses
 * equipment cells, and appends one category icon per equippable weapon type. The character image
 * is sized by whether activationRoot is active: OnZoomChangeAction flips that root, and
 * SetCharacterImage stores the offset used in the smaller view. Cleanup should run between SetUp
 * calls, because SetUp only adds icons and reuses existing cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UICharaDescription : MonoBehaviour
{
    // MEMO: 全身像は正方形
    private const int FULL_SIZE = 1024;
    /// <summary>
    /// The shrink factor between the views is DETAIL_SIZE / FULL_SIZE = 900 / 1024 ≈ 0.879, applied
    /// to the face offset in SetCharacterImage.
    /// </summary>
    private const int DETAIL_SIZE = 900;

    [SerializeField]
    private UILabel expToNextLevel;

    [SerializeField]
    private UILabel expToNextLevelTitle;

    [SerializeField]
    private UISlider expSlider;

    [SerializeField]
    private UILabel levelTitleLabel;

    [SerializeField]
    private UILabel levelLabel;

    [SerializeField]
    private UITweener levelTween;

    [SerializeField]
    private LabelTrimAligner levelAligner;

    [SerializeField]
    private UILabel specialSkillNameLabel;

    [SerializeField]
    private UILabel specialSkillLevelLabel;

    [SerializeField]
    private UILabel specialSkillDescriptionLabel;

    [SerializeField]
    private UILabel characterVoiceLabel;

    [SerializeField]
    private UILabel charactrDescriptionLabel;

    [SerializeField]
    private UITable equippablesTable;

    [SerializeField]
    private UISprite equippableSpriteBase;

    [SerializeField]
    private List<GameObject> descriptionPages = new List<GameObject>();

    [SerializeField]
    private GameObject pagesScrollViewObj;

    [SerializeField]
    private GameObject spineRoot;

    [SerializeField]
    private GameObject activationRoot;

    [SerializeField]
    private Transform statusUiParent;

    [SerializeField]
    private UITexture characterTexture;

    [SerializeField]
    private UISprite characterStand;

    [SerializeField]
    private UIEquipmentCell baseEquipCell;

    [SerializeField]
    private Transform mainWeaponPlaceholder;

    [SerializeField]
    private Transform subWeaponPlaceholder;

    [SerializeField]
    private Transform armorPlaceholder;

    [SerializeField]
    private List<Transform> accePlaceholders;

    /// <summary>
    /// Where the face should land, measured from the screen centre in full-size texture pixels,
    /// with y pointing up (left by 96, up by 320).
    /// </summary>
    private readonly Vector2 CHARA_TEXTURE_FACE_POSITION_FROM_SCREEN_CENTER = new Vector2(-96f, 320f);
    /// <summary>
    /// Holds the category icons cloned in SetUp so that Cleanup can destroy them.
    /// </summary>
    private List<GameObject> sprites = new List<GameObject>();
    private DescriptionPagesSwitcher descriptionPagesSwitcher = new DescriptionPagesSwitcher();
    /// <summary>
    /// Computed by SetCharacterImage and read by UpdateCharacterTextureZoomType; it stays zero
    /// until the first image arrives.
    /// </summary>
    private Vector2 charaTextureDetailSizePosition;

    /// <summary>
    /// Both callbacks are stored by SetUp and invoked without a check, so SetUp must run before the
    /// zoom or voice buttons fire.
    /// </summary>
    private Action<bool> onZoomChangeAction;
    private Action onVoiceButtonClick;

    private static readonly Vector3 SPINE_SCALE = Vector3.one * 50f;

    public Transform StatusUiParent
    {
        get { return statusUiParent; }
    }

    void Awake()
    {
        // The switcher must grab its scroll view components here, before SetUp calls
        // SetupCenterOnChild.
        descriptionPagesSwitcher.SetupGetComponents(pagesScrollViewObj);
        descriptionPagesSwitcher.CountActivePages(descriptionPages);
        ((Component)equippableSpriteBase).gameObject.SetActive(false);
    }

    public void SetUp(
        CharaDescriptionInfo info,
        Characters characters,
        Action<bool> onZoomChangeAction,
        Action onVoiceButtonClick,
        Action<UIEquipmentCell> onEquipCellClick,
        Action<UIEquipmentCell> onEquipCellLongPress,
        Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler,
        bool isPlayerBelongings,
        ulong rarity)
    {
        this.onZoomChangeAction = onZoomChangeAction;
        this.onVoiceButtonClick = onVoiceButtonClick;

        // Re-centres the page scroll view on every SetUp.
        descriptionPagesSwitcher.SetupCenterOnChild(descriptionPages);

        // Each SetUp starts in the detail (non-zoomed) state, but the texture is resized only when
        // SetCharacterImage or a zoom toggle runs.
        activationRoot.SetActive(true);

        ((Component)expToNextLevel).gameObject.SetActive(isPlayerBelongings);
        ((Component)expToNextLevelTitle).gameObject.SetActive(isPlayerBelongings);

        // Drops the previous character's image so it is not shown while the new texture loads.
        characterTexture.mainTexture = null;
        characterStand.SetSpriteIfExist(NameHelper.GetCharacterStandSpriteName(rarity));

        SetupEquipCells(info, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler);

        expToNextLevel.text = info.expToNextLevel.ToString();
        expSlider.value = (float)info.expBarValue;

        // Below the cap, the tween is disabled and the alpha is reset to 1, because a tween left
        // running from a max-level character may have faded the label.
        if (info.currentLevel < info.maxLevel)
        {
            levelLabel.text = info.currentLevel.ToString();
            ((Behaviour)levelTween).enabled = false;
            levelLabel.alpha = 1f;
        }
        else
        {
            levelLabel.text = Localization.Format("DIC_LEVEL_EMPHASIZED_FORMAT1", new object[]{info.currentLevel});
            ((Behaviour)levelTween).enabled = true;
        }
        levelTitleLabel.text = Localization.Get("DIC_LEVEL");
        // Runs after both level strings are assigned, so alignment uses the final text.
        levelAligner.TrimAlign(UIWidget.Pivot.Left, null);

        specialSkillNameLabel.text = info.specialSkillName;
        specialSkillLevelLabel.text = Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", new object[]
        {
            info.specialSkillLevel
        });
        specialSkillDescriptionLabel.text = info.specialSkillDescription;
        // Forces the label to rebuild its layout right away from the new description.
        specialSkillDescriptionLabel.ProcessText();

        characterVoiceLabel.text = Localization.Format("DIC_DOWNLOAD_TIPS_CV_FORMAT1", characters.CharacterVoice());
        charactrDescriptionLabel.text = info.characterDescription;

        // Clones are parented under the table but not laid out here; RepositionTable does that.
        for (int i = 0; i < info.equippableWeaponCategorys.Length; i++)
        {
            UISprite button = U.Instantiate(((Component)equippableSpriteBase).gameObject, ((Component)equippablesTable).gameObject.transform).GetComponent<UISprite>();
            button.SetSpriteIfExist(NameHelper.GetEquipmentCategorySpriteName(info.equippableWeaponCategorys[i]));
            ((Component)button).gameObject.SetActive(true);
            sprites.Add(((Component)button).gameObject);
        }
    }

    /// <summary>
    /// Reparents the unit under spineRoot, centres it and applies the fixed scale of 50 on every
    /// axis.
    /// </summary>
    public void SetSpineUnit(SpineUnit spineUnit)
    {
        ((Component)spineUnit).transform.parent = spineRoot.transform;
        ((Component)spineUnit).transform.localPosition = Vector3.zero;
        ((Component)spineUnit).transform.localScale = SPINE_SCALE;
    }

    public void OnZoomChangeAction()
    {
        // The collider and the callback both follow the new state. When the root goes from active
        // to hidden, the collider is enabled, the callback gets true, and the texture switches to
        // 1024 at the origin.
        activationRoot.SetActive(!activationRoot.activeSelf);
        ((Component)characterTexture).gameObject.collider.enabled = !activationRoot.activeSelf;
        onZoomChangeAction(!activationRoot.activeSelf);

        UpdateCharacterTextureZoomType();
    }

    public void OnVoiceButtonClick()
    {
        onVoiceButtonClick();
    }

    public void OnLeftArrowClick()
    {
        descriptionPagesSwitcher.ChangePage(false, descriptionPages);
    }

    public void OnRightArrowClick()
    {
        descriptionPagesSwitcher.ChangePage(true, descriptionPages);
    }

    public void RepositionTable()
    {
        equippablesTable.Reposition();
    }

    /// <summary>
    /// Worked case: a 1024×1024 texture with the face at (400, 300) from top-left gives
    /// offsetFromTextureCenter (-112, 212), with y flipped to point up. The diff is (-96, 320) -
    /// (-112, 212) = (16, 108), which scales by 0.879 to about (14.1, 94.9).
    /// </summary>
    public void SetCharacterImage(Texture2D charaTexture, Vector2 cutinFacePositionFromTopLeft)
    {
        characterTexture.mainTexture = charaTexture;

        Vector2 offsetFromTextureCenter = new Vector2(cutinFacePositionFromTopLeft.x - charaTexture.width / 2f, charaTexture.height / 2f - cutinFacePositionFromTopLeft.y);
        Vector2 diff = CHARA_TEXTURE_FACE_POSITION_FROM_SCREEN_CENTER - offsetFromTextureCenter;
        // The float cast matters, because integer 900 / 1024 would be 0 and pin the detail
        // position to the origin.
        charaTextureDetailSizePosition = diff * ((float)DETAIL_SIZE / FULL_SIZE);
        UpdateCharacterTextureZoomType();
    }

    /// <summary>
    /// While activationRoot is active, the texture is drawn at 900 and shifted so the face sits at
    /// the target spot. Otherwise it is drawn at 1024 and centred.
    /// </summary>
    private void UpdateCharacterTextureZoomType()
    {
        if (activationRoot.activeSelf)
        {
            characterTexture.height = DETAIL_SIZE;
            characterTexture.width = DETAIL_SIZE;
            ((Component)characterTexture).transform.localPosition = charaTextureDetailSizePosition;
        }
        else
        {
            characterTexture.height = FULL_SIZE;
            characterTexture.width = FULL_SIZE;
            ((Component)characterTexture).transform.localPosition = Vector3.zero;
        }
    }

    public void Cleanup()
    {
        // Hides the icon template again, so that it is never shown alongside its clones.
        characterTexture.mainTexture = null;
        ((Component)equippableSpriteBase).gameObject.SetActive(false);

        for (int i = 0; i < sprites.Count; i++)
        {
            // Destroy takes effect only at the end of the frame, so detaching first drops the icon
            // from the table at once, and a Reposition in the same frame will not count it.
            sprites[i].transform.parent = null;
            Destroy(sprites[i]);
        }

        sprites.Clear();

        // Deactivating before the deferred Destroy hides the cell from GetComponentInChildren,
        // which skips inactive objects by default. A SetUp in the same frame therefore clones a
        // fresh cell instead of reusing a dying one.
        foreach (Transform child in ((Component)mainWeaponPlaceholder).transform)
        {
            ((Component)child).gameObject.SetActive(false);
            Destroy(((Component)child).gameObject);
        }

        foreach (Transform child in ((Component)armorPlaceholder).transform)
        {
            ((Component)child).gameObject.SetActive(false);
            Destroy(((Component)child).gameObject);
        }

        foreach (Transform child in ((Component)subWeaponPlaceholder).transform)
        {
            ((Component)child).gameObject.SetActive(false);
            Destroy(((Component)child).gameObject);
        }

        // Each accessory placeholder is cleared the same way as the weapon and armor slots.
        for (int i = 0; i < accePlaceholders.Count; i++)
        {
            foreach (Transform child in ((Component)accePlaceholders[i]).transform)
            {
                ((Component)child).gameObject.SetActive(false);
                Destroy(((Component)child).gameObject);
            }
        }
    }

    private void SetupEquipCells(
        CharaDescriptionInfo info,
        Action<UIEquipmentCell> onEquipCellClick,
        Action<UIEquipmentCell> onEquipCellLongPress,
        Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler)
    {
        // Slots are filled in a fixed order: main weapon (1), sub weapon (2), armor (1), then one
        // accessory per placeholder.
        SetupEquipCell(info, Equipments.EquipmentType.Weapon, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler, 1);
        SetupEquipCell(info, Equipments.EquipmentType.Weapon, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler, 2);
        SetupEquipCell(info, Equipments.EquipmentType.Armor, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler, 1);
        for (int i = 0; i < accePlaceholders.Count; i++)
        {
            // Accessory numbers are 1-based, so placeholder index i maps to number i + 1.
            SetupEquipCell(info, Equipments.EquipmentType.Accessory, onEquipCellClick, onEquipCellLongPress, equipThumbnailLoadHandler, (ulong)(i + 1));
        }
    }

    private void SetupEquipCell(
        CharaDescriptionInfo info,
        Equipments.EquipmentType equipType,
        Action<UIEquipmentCell> onEquipCellClick,
        Action<UIEquipmentCell> onEquipCellLongPress,
        Action<ulong, Action<ulong, Texture2D>> equipThumbnailLoadHandler,
        ulong number)
    {
        // These defaults are what an empty slot keeps, and they lead to the blank-cell branch
        // below.
        Transform placeholder = null;
        EquipmentInventory equipInventory = null;
        ulong equipId = 0;
        ulong rarity = 0;
        ElementType element = ElementType.Unknown;
        ulong level = 0;

        switch (equipType)
        {
            case Equipments.EquipmentType.Weapon:
                if (number == 1)
                {
                    placeholder = mainWeaponPlaceholder;
                    equipInventory = info.mainWeaponInventory;
                    equipId = info.mainWeaponEquipmentId;
                    rarity = info.mainWeaponRarity;
                    element = info.mainWeaponElement;
                    level = info.mainWeaponLevel;
                }
                else if (number == 2)
                {
                    placeholder = subWeaponPlaceholder;
                    equipInventory = info.subWeaponInventory;
                    equipId = info.subWeaponEquipmentId;
                    rarity = info.subWeaponRarity;
                    element = info.subWeaponElement;
                    level = info.subWeaponLevel;
                }
                break;
            case Equipments.EquipmentType.Armor:
                placeholder = armorPlaceholder;
                equipInventory = info.armorInventory;
                equipId = info.armorEquipmentId;
                rarity = info.armorRarity;
                element = info.armorElement;
                level = info.armorLevel;
                break;
            case Equipments.EquipmentType.Accessory:
                placeholder = accePlaceholders[(int)(number - 1)];
                // The accessory arrays may be shorter than the placeholder list, and missing
                // entries become null, 0 or Unknown. For example, with three placeholders and two
                // ids, slot 3 turns into a blank cell.
                equipInventory = info.accessoryInventories.Length > (int)(number - 1) ? info.accessoryInventories[number - 1] : null;
                equipId = info.accessoryEquipmentIds.Length > (int)(number - 1) ? info.accessoryEquipmentIds[number - 1] : 0;
                rarity = info.accessoryRarities.Length > (int)(number - 1) ? info.accessoryRarities[number - 1] : 0;
                element = info.accessoryElements.Length > (int)(number - 1) ? info.accessoryElements[number - 1] : ElementType.Unknown;
                level = info.accessoryLevels.Length > (int)(number - 1) ? info.accessoryLevels[number - 1] : 0;
                break;
        }

        // An existing cell under the placeholder is reused, and a clone of baseEquipCell is made
        // only when none is found.
        UIEquipmentCell equipCell = ((Component)placeholder).GetComponentInChildren<UIEquipmentCell>();
        if (equipCell == null)
        {
            equipCell = U.Instantiate(((Component)baseEquipCell).gameObject, placeholder).GetComponent<UIEquipmentCell>();
            ((Component)equipCell).gameObject.SetActive(true);
        }

        // An owned inventory entry takes priority, with its level read from the entry. Next comes
        // a bare equipment id, using the level from info. The bare-hand id counts as empty in both
        // branches.
        if (equipInventory != null && equipInventory.EquipmentId() != Equipments.BARE_HAND_ID)
        {
            equipCell.SetupNormalCell(equipInventory, equipThumbnailLoadHandler);
            equipCell.onClick = onEquipCellClick;
            equipCell.onLongPress = onEquipCellLongPress;
            equipCell.EquipType = equipType;
            equipCell.EquipNumber = number;
            equipCell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", equipInventory.Level()));
        }
        else if (equipId > 0 && equipId != Equipments.BARE_HAND_ID)
        {
            // The final false is passed only on this id-only path.
            equipCell.SetupNormalCell(equipId, rarity, element, equipThumbnailLoadHandler, false);
            equipCell.onClick = onEquipCellClick;
            equipCell.onLongPress = onEquipCellLongPress;
            equipCell.EquipType = equipType;
            equipCell.EquipNumber = number;
            equipCell.ShowLabel(Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", level));
        }
        else
        {
            // 空き枠
            equipCell.SetupBlankCell(equipType);
            // Blank cells still get a number and a click handler, so tapping an empty slot reaches
            // onEquipCellClick. They get no long-press handler.
            equipCell.EquipNumber = number;
            equipCell.onClick = onEquipCellClick;
        }
    }
}
