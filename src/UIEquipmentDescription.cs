/*
 * Fills an equipment detail panel from an EquipDescriptionInfo: level, experience, skill pages,
 * category icon, equipped-by label, favorite toggle and an asynchronously loaded thumbnail. Awake
 * gathers the three skill page roots into one list that every DescriptionPagesSwitcher call
 * receives, so Awake has to run before SetUp, the arrow handlers or Reset. SetUp writes all
 * labels, then SetupPages picks the active pages by equipment type and has the switcher recount
 * and reparent them. The favorite state lives in isFavorited and changedFavoriteStatus; each SetUp
 * resets both, and the favorite button handler flips them.
 */
using System;

using System.Collections.Generic;

using UnityEngine;

public class UIEquipmentDescription : MonoBehaviour {
    /// <summary>
    /// Width and height in pixels given to the thumbnail before each image load.
    /// </summary>
    const int EQUIPMENT_IMAGE_SIZE = 160;
    const string FAVORITED_SPRITE_NAME = "common_btn_favorite_select";
    const string NOT_FAVORITED_SPRITE_NAME = "common_btn_favorite_default";

    [SerializeField] UITexture equipmntThumbnail = null;
    [SerializeField] GameObject expRoot = null;
    [SerializeField] UILabel expToNextLevel = null;
    [SerializeField] UISlider expSlider = null;
    [SerializeField] UILabel levelTitleLabel = null;
    [SerializeField] UILabel levelLabel = null;
    [SerializeField] UITweener levelTween = null;
    [SerializeField] LabelTrimAligner levelAligner = null;
    [SerializeField] UIButton favoriteButton = null;
    [SerializeField] UILabel activeSkill1Name = null;
    [SerializeField] UILabel activeSkill1Description = null;
    [SerializeField] UILabel activeSkill1Level = null;
    [SerializeField] UISprite activeSkill1Icon = null;

    [SerializeField] UILabel activeSkill2Name = null;
    [SerializeField] UILabel activeSkill2Description = null;
    [SerializeField] UILabel activeSkill2Level = null;
    [SerializeField] UISprite activeSkill2Icon = null;

    [SerializeField] UILabel attackSkillName = null;
    [SerializeField] UILabel attackSkillDescription = null;
    [SerializeField] UILabel attackSkillLevel = null;
    [SerializeField] UILabel weaponPassiveSkillName = null;
    [SerializeField] UILabel weaponPassiveSkillDescription = null;
    [SerializeField] UILabel weaponPassiveSkillLevel = null;

    [SerializeField] UILabel passiveSkill1Name = null;
    [SerializeField] UILabel passiveSkill1Description = null;
    [SerializeField] UILabel passiveSkill1Level = null;

    [SerializeField] UILabel passiveSkill2Name = null;
    [SerializeField] UILabel passiveSkill2Description = null;
    [SerializeField] UILabel passiveSkill2Level = null;
    [SerializeField] GameObject activeSkillsRoot = null;
    [SerializeField] GameObject attackAndPassiveSkillRoot = null;
    [SerializeField] GameObject passiveSkillsRoot = null;
    [SerializeField] GameObject arrowsParent = null;

    [SerializeField] Transform statusUiParent = null;
    [SerializeField] UISprite typeIconSprite = null;
    [SerializeField] UISprite typeFrame = null;
    [SerializeField] UISprite equippedCharacterFrame = null;
    [SerializeField] UILabel equippedCharacterLabel = null;
    [SerializeField] GameObject pagesScrollViewObj = null;
    [SerializeField] GameObject notActiveObjParent = null;
    Action onEnhanceButtonClick = null;
    Action onEvolutionButtonClick = null;
    Action<bool> onFavoriteButtonClick = null;
    /// <summary>
    /// Current favorite state shown by the button; it starts from SetUp's argument and flips on
    /// each click.
    /// </summary>
    bool isFavorited;
    /// <summary>
    /// Becomes true on the first click after SetUp and stays true even if a second click restores
    /// the original state.
    /// </summary>
    bool changedFavoriteStatus;

    /// <summary>
    /// Replaced in Awake. Until then it is empty, so switcher calls made earlier see no pages.
    /// </summary>
    List<GameObject> descriptionPages = new List<GameObject>();

    DescriptionPagesSwitcher descriptionPagesSwitcher = new DescriptionPagesSwitcher();

    public Transform StatusUiParent {
        get {
            return statusUiParent;
        }
    }

    public bool IsFavorited {
        get {
            return isFavorited;
        }
    }

	public bool ChangedFavoriteStatus {
		get {
			return changedFavoriteStatus;
		}
	}
    void Awake() {
        descriptionPagesSwitcher.SetupGetComponents(pagesScrollViewObj);
        // Page order here is active skills, attack and passive, then passive skills. The same list
        // is handed to every switcher call.
        descriptionPages = new List<GameObject>() {
            activeSkillsRoot,
            attackAndPassiveSkillRoot,
            passiveSkillsRoot
        };
        // Counts pages using the active states set on the objects at load time. SetupPages counts
        // again once the equipment type is known.
        descriptionPagesSwitcher.CountActivePages(descriptionPages);
    }
    public void SetUp(EquipDescriptionInfo info, bool isPlayerBelongings, Action<ulong, Action<Texture2D>> loadEquipmentImage,
        Action<bool> onFavoriteButtonClick = null, bool isEquipped = false, bool isOptionalEquipped = false,
        bool isFavorited = false, string equippedStatus = "") {
        descriptionPagesSwitcher.SetupCenterOnChild(descriptionPages);
        // Replaces any earlier callback. A null argument means later favorite clicks only change
        // local state.
        this.onFavoriteButtonClick = onFavoriteButtonClick;
        this.isFavorited = isFavorited;
        changedFavoriteStatus = false;
        

        
        // Experience and the favorite button appear only for items the player owns. For other
        // items their values are left untouched.
        expRoot.SetActive(isPlayerBelongings);
        favoriteButton.gameObject.SetActive(isPlayerBelongings);
        favoriteButton.normalSprite = this.isFavorited ? FAVORITED_SPRITE_NAME : NOT_FAVORITED_SPRITE_NAME;
        
        if(isPlayerBelongings) {
            expToNextLevel.text = info.expToNextLevel.ToString();
            expSlider.value = info.expSliderValue;
        }

        // Below the cap, such as level 7 of 10, the label shows the plain number. At or above the
        // cap it uses the emphasized format and runs the tween. The alpha is set back to 1 so the
        // label does not keep the value the tween last gave it.
        if(info.currentLevel < info.maxLevel) {
            levelLabel.text = info.currentLevel.ToString();
            levelTween.enabled = false;
            levelLabel.alpha = 1;
        } else {
            levelLabel.text = Localization.Format("DIC_LEVEL_EMPHASIZED_FORMAT1", info.currentLevel);
            levelTween.enabled = true;
        }

        levelTitleLabel.text = Localization.Get("DIC_LEVEL");
        // Runs after both level texts are set, so the alignment uses the final strings.
        levelAligner.TrimAlign();

        activeSkill1Name.text = info.activeSkill1Name;
        // A level of 0 or less leaves the level text empty. For example, level 3 is formatted,
        // while 0 shows nothing. The same rule applies to every skill below.
        activeSkill1Level.text = info.activeSkill1Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.activeSkill1Level) : string.Empty;
        activeSkill1Description.text = info.activeSkill1Description;
        activeSkill1Icon.SetSpriteIfExist(NameHelper.GetSkillIconSpriteName(info.activeSkill1Icon));


        activeSkill2Name.text = info.activeSkill2Name;
        activeSkill2Level.text = info.activeSkill2Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.activeSkill2Level) : string.Empty;
        activeSkill2Description.text = info.activeSkill2Description;
        activeSkill2Icon.SetSpriteIfExist(NameHelper.GetSkillIconSpriteName(info.activeSkill2Icon));


        attackSkillName.text = info.attackSkillName;
        attackSkillLevel.text = info.attackSkillLevel > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.attackSkillLevel) : string.Empty;
        attackSkillDescription.text = info.attackSkillDescription;
        // The weapon passive labels read the passiveSkill1 fields, the same data that the passive
        // skills page shows further down.
        weaponPassiveSkillName.text = info.passiveSkill1Name;
        weaponPassiveSkillLevel.text = info.passiveSkill1Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.passiveSkill1Level) : string.Empty;
        weaponPassiveSkillDescription.text = info.passiveSkill1Description;


        passiveSkill1Name.text = info.passiveSkill1Name;
        passiveSkill1Level.text = info.passiveSkill1Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.passiveSkill1Level) : string.Empty;
        passiveSkill1Description.text = info.passiveSkill1Description;

        passiveSkill2Name.text = info.passiveSkill2Name;
        passiveSkill2Level.text = info.passiveSkill2Level > 0 ? Localization.Format("DIC_COMMON_STATUS_LEVEL_FORMAT1", info.passiveSkill2Level) : string.Empty;
        passiveSkill2Description.text = info.passiveSkill2Description;

        // Accessories hide the type frame, and every other category shows it. The icon is set for
        // all categories.
        typeFrame.gameObject.SetActive(!(info.categoryType == EquipmentCategoryType.Accessory));
        typeIconSprite.SetSpriteIfExist(NameHelper.GetEquipmentCategorySpriteName((ulong)info.categoryType));

        // With the default empty equippedStatus, the frame is hidden and the label is cleared.
        equippedCharacterFrame.gameObject.SetActive(!string.IsNullOrEmpty(equippedStatus));
        equippedCharacterLabel.text = equippedStatus;

        SetupPages(info.equipmentType);
        // Clears the old image first so the previous item's texture does not show while the new
        // one loads.
        equipmntThumbnail.mainTexture = null;
        equipmntThumbnail.width = EQUIPMENT_IMAGE_SIZE;
        equipmntThumbnail.height = EQUIPMENT_IMAGE_SIZE;
        // The loader decides when the callback runs. The thumbnail keeps a null texture until the
        // callback is called.
        loadEquipmentImage(info.equipmentId, (texture) => {
            equipmntThumbnail.mainTexture = texture;
        });
    }

    public void OnLeftArrowClick() {
        descriptionPagesSwitcher.ChangePage(false, descriptionPages);
    }

    public void OnRightArrowClick() {
        descriptionPagesSwitcher.ChangePage(true, descriptionPages);
    }

    /// <summary>
    /// Updates local state and the sprite before calling the callback, so IsFavorited already holds
    /// the new value during that call.
    /// </summary>
    public void OnFavoriteButtonClick() {
        changedFavoriteStatus = true;
        isFavorited = !isFavorited;
        favoriteButton.normalSprite = isFavorited ? FAVORITED_SPRITE_NAME : NOT_FAVORITED_SPRITE_NAME;
        if(onFavoriteButtonClick != null) {
            onFavoriteButtonClick(isFavorited);
        }
    }

    /// <summary>
    /// Weapons show the active skills and attack pages with navigation arrows. Armor and
    /// accessories show only the passive page, without arrows. Any other type keeps whatever active
    /// states the pages already had.
    /// </summary>
    void SetupPages(Equipments.EquipmentType equipmentType) {
        switch(equipmentType) {
            case Equipments.EquipmentType.Weapon:
                arrowsParent.SetActive(true);

                
                activeSkillsRoot.SetActive(true);
                attackAndPassiveSkillRoot.SetActive(true);
                passiveSkillsRoot.SetActive(false);

                break;
            case Equipments.EquipmentType.Armor:
            case Equipments.EquipmentType.Accessory:
                arrowsParent.SetActive(false);

                
                activeSkillsRoot.SetActive(false);
                attackAndPassiveSkillRoot.SetActive(false);
                passiveSkillsRoot.SetActive(true);
                break;
            default:
                break;
        }
        // The recount has to come after the SetActive calls above so the switcher sees this item's
        // pages. The scroll view then goes back to its local origin.
        descriptionPagesSwitcher.CountActivePages(descriptionPages);
        descriptionPagesSwitcher.SetParent(descriptionPages, notActiveObjParent);
        pagesScrollViewObj.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Turns all three pages back on and reparents them, but does not recount them. The next
    /// SetupPages call updates the count.
    /// </summary>
    public void Reset() {
        foreach(GameObject obj in descriptionPages) {
            obj.SetActive(true);
        }
        descriptionPagesSwitcher.SetParent(descriptionPages, notActiveObjParent);
        pagesScrollViewObj.transform.localPosition = Vector3.zero;
    }
}
