/*
 * Runs the character enhancement page for one selected player unit. On activation it loads the
 * page UI and background, then SetupUi clears the spend counts, takes the unit's current level and
 * within-level experience as the preview baseline, and wires the UI callbacks. Each item-cell tap
 * recomputes the experience and gold the selection implies, moves the preview level and experience
 * forward, and pushes new cell and display data to the UI. Confirming builds before and after
 * status data and a dialog holding a copy of the preview spine unit, then sends the selected ids,
 * counts and gold to the user model. The derived properties re-read the unit and the UI's
 * ItemCells on every access.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class CharacterEnhanceCtrl : BasePageCtrl
{
    /// <summary>
    /// Carries the unit id into OnActive when navigating to this page.
    /// </summary>
    public class PageEvent : IPageEvent
    {
        public PageEvent(ulong selectedPlayerUnitId)
        {
            SelectedPlayerUnitId = selectedPlayerUnitId;
        }

        public ulong SelectedPlayerUnitId { get; private set; }
    }

    private ulong SelectedPlayerUnitId { get; set; }

    private const string RES_KEY_UI_CHARACTER_ENHANCE = "ui_character_enhance";
    private const string RES_KEY_BG = "bg_character_enhance";

    private const string RES_PATH_UI_CHARACTER_ENHANCE = "PageCharacterEnhance/UIPageCharacterEnhanceRoot";
    private const string RES_PATH_BG = "Backgrounds/bg_enhance_default";
    private const string RES_PATH_CONFIRM_DIALOG = "PageCharacterEnhance/UICharacterEnhanceConfirmDialog";

    private const float EXP_BAR_DURATION_SECOND = 1.0f;

    private const int CONSUME_GOLD = 350;

    private readonly Vector3 SPINE_SCALE = Vector3.one * 0.4f;
    private readonly Vector3 SPINE_POSITION = new Vector3(0.0f, 0.52f, 0.0f);

    private UIPageCharacterEnhance characterEnhanceUi = null;
    private UICharacterEnhanceConfirmDialog confirmDialog = null;
    private SpineUnit spineUnit = null;

    /// <summary>
    /// Sums item Value times SpendCount over cells whose inventory item is of type
    /// CharacterEnhance; other item types add nothing. The sum is capped by MaxExpToGet, so cells
    /// worth 600 experience on a unit that can take only 250 more give 250.
    /// </summary>
    private ulong ExpToGet
    {
        get
        {
            ulong getExpSum = 0;
            for (int i = 0; i < characterEnhanceUi.ItemCells.Count; i++)
            {
                ItemInventory itemInventory = Main.Model.User.GetItemInventoryByItemId(characterEnhanceUi.ItemCells[i].ItemId);
                if (itemInventory.ItemType == ItemType.CharacterEnhance)
                {
                    getExpSum += itemInventory.Value * characterEnhanceUi.ItemCells[i].SpendCount;
                }
            }
            return System.Math.Min(getExpSum, MaxExpToGet);
        }
    }

    /// <summary>
    /// Room left before MaxTotalExp. When the unit's experience already exceeds the maximum it
    /// returns 0 rather than letting the unsigned subtraction wrap around.
    /// </summary>
    private ulong MaxExpToGet
    {
        get
        {
            PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
            if (playerUnit.MaxTotalExp.CompareTo(playerUnit.Exp()) >= 0)
            {
                return playerUnit.MaxTotalExp - playerUnit.Exp();
            }

            return 0;
        }
    }

    /// <summary>
    /// Level and within-level experience the current selection would reach. They are the start
    /// point of the next exp-bar tween, the level checked by IsItemPlusAvailable, the after-level
    /// in the confirm dialog, and the level-up test in DoEnhanceCharacter.
    /// </summary>
    private ulong preUpdateEnhancedLevel;
    private ulong preUpdateEnhancedExp;

    /// <summary>
    /// Every selected item of any type costs the unit's current level times 350 gold. For example,
    /// level 12 with 3 items selected costs 12 × 350 × 3 = 12600.
    /// </summary>
    private ulong GoldToExpend
    {
        get
        {
            PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
            ulong goldSum = 0;
            for (int i = 0; i < characterEnhanceUi.ItemCells.Count; i++)
            {
                goldSum += playerUnit.Level() * CONSUME_GOLD * characterEnhanceUi.ItemCells[i].SpendCount;
            }
            return goldSum;
        }
    }

    private bool PlayerHasEnoughGold
    {
        get { return Main.Model.User.Player.Gold() >= GoldToExpend; }
    }

    private bool IsInEnhanceAvailableCondition
    {
        get { return PlayerHasEnoughGold && IsAnyItemSelected; }
    }

    /// <summary>
    /// True when at least one cell has a nonzero SpendCount.
    /// </summary>
    private bool IsAnyItemSelected
    {
        get
        {
            ulong selectedItemCount = 0;
            for (int i = 0; i < characterEnhanceUi.ItemCells.Count; i++)
            {
                selectedItemCount += characterEnhanceUi.ItemCells[i].SpendCount;
            }

            return selectedItemCount != 0;
        }
    }

    /// <summary>
    /// Counts selected items whose master item type is a special-skill level-up, with one skill
    /// level per item as used by IsEnhancedSpecialSkillLevelMax.
    /// </summary>
    private ulong SpecialSkillLevelUpItemSpendCount
    {
        get
        {
            ulong count = 0;
            for (int i = 0; i < characterEnhanceUi.ItemCells.Count; i++)
            {
                var mstItem = Main.Model.Mst.GetItem(characterEnhanceUi.ItemCells[i].ItemId);
                if (mstItem.GetItemType().IsSpecialSkillLevelUpItem())
                {
                    count += characterEnhanceUi.ItemCells[i].SpendCount;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// For example, skill level 3 plus 2 selected items against a maximum of 5 gives true, which
    /// disables plus on further skill items.
    /// </summary>
    private bool IsEnhancedSpecialSkillLevelMax
    {
        get
        {
            var playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
            return playerUnit.SpecialSkillLevel() + SpecialSkillLevelUpItemSpendCount >= playerUnit.CharacterParameter.SpecialSkillMaxLevel();
        }
    }

    public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);

        // The stored id is replaced only for an event of this type; any other event leaves the
        // previous id in place.
        var params_ = pageEvent as PageEvent;
        if (params_ != null)
        {
            SelectedPlayerUnitId = params_.SelectedPlayerUnitId;
        }

        Main.Cam.SetAction<PreviewCameraAction>();

        ResMng.Item[] loads = new ResMng.Item[]
        {
            new ResMng.Item(RES_KEY_UI_CHARACTER_ENHANCE, RES_PATH_UI_CHARACTER_ENHANCE),
            new ResMng.Item(RES_KEY_BG, RES_PATH_BG),
        };
        // The UI is created and set up only in the load callback, so characterEnhanceUi stays null
        // until both resources are loaded, and the page is unlocked only after SetupUi has run.
        Main.Res.Load(loads, delegate ()
        {
            characterEnhanceUi = Main.Res.CreateUI(RES_KEY_UI_CHARACTER_ENHANCE).GetComponent<UIPageCharacterEnhance>();
            Main.SetBG(RES_KEY_BG);
            SetupUi();
            Main.PageUnlock(true);
        });
    }

    public override void OnDeactive(System.Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        // Drops the UI reference, destroys the page UI, unloads the background and removes the
        // preview spine unit.
        characterEnhanceUi = null;
        Main.Res.DestroyUI(RES_KEY_UI_CHARACTER_ENHANCE);

        Main.Res.Unload(RES_KEY_BG);

        DestroyPreviewUnit();
    }

    /// <summary>
    /// Level-up is judged by comparing the previewed level with the unit's level before the
    /// request. Only cells with a positive SpendCount are sent, with ids and counts at matching
    /// indices, along with the gold for the current selection. On failure the dialog's animation is
    /// cancelled, and the common error dialog appears only when the flag says the error was not
    /// already handled.
    /// </summary>
    private void DoEnhanceCharacter()
    {
        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        bool isLevelUp = preUpdateEnhancedLevel > playerUnit.Level();
        confirmDialog.ShowEnhanceAnimation(isLevelUp);

        List<ulong> itemIds = new List<ulong>();
        List<ulong> spendCounts = new List<ulong>();
        for (int i = 0; i < characterEnhanceUi.ItemCells.Count; i++)
        {
            if (characterEnhanceUi.ItemCells[i].SpendCount <= 0)
            {
                continue;
            }

            itemIds.Add(characterEnhanceUi.ItemCells[i].ItemId);
            spendCounts.Add(characterEnhanceUi.ItemCells[i].SpendCount);
        }
        Main.Model.User.EnhancePlayerUnit(
            playerUnit.Id(), itemIds.ToArray(), spendCounts.ToArray(), GoldToExpend, delegate (PlayerUnits enhancedUnit)
            {
                confirmDialog.ShowSuccessOnFinishAnimation(enhancedUnit);
            }, delegate (bool isAppHandleError)
            {
                confirmDialog.CancelEnhanceAnimationOnError();

                if (!isAppHandleError)
                {
                    Main.Error.ShowCommonErrorDialog();
                }
            });
    }

    /// <summary>
    /// The UI has already changed the cell's count when this runs. ExpToGet reads the cells, so the
    /// target level and experience reflect the new selection.
    /// </summary>
    private void OnItemsCellClick(UICharacterEnhanceItemCell clickedCell, bool isPlus)
    {
        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);

        ulong toLevel = playerUnit.GetLevelIfAddExp(ExpToGet);
        ulong toExp = playerUnit.GetExpIfAddExpWithoutBeforeLevel(ExpToGet);

        // Counts the level boundaries crossed and splits the one-second bar duration over that
        // many segments plus one. For example, going from level 5 to 8 gives 3, so each segment
        // lasts 0.25 s.
        int tweenTimes = Mathf.Abs((int)toLevel - (int)preUpdateEnhancedLevel);
        List<ProgressBarArg> expBarArgs = U.GetExpBarArgs(playerUnit, preUpdateEnhancedLevel, preUpdateEnhancedExp, toLevel, toExp,
                                                      EXP_BAR_DURATION_SECOND / (tweenTimes + 1));

        // The baseline is updated only after the tween arguments are built, so the bar animates
        // from the previous preview point.
        preUpdateEnhancedLevel = toLevel;
        preUpdateEnhancedExp = toExp;

        // Cell infos are rebuilt so that plus and minus availability reflect the new preview level
        // and the caps.
        characterEnhanceUi.UpdateItemCells(GetEnhanceSpendItemInfosFromUI());
        characterEnhanceUi.UpdateDisplayValue(GetCharacterEnhanceInfo(playerUnit, expBarArgs.ToArray()));
    }

    private void OnEnterButtonClick()
    {
        ShowConfirmDialog();
    }

    /// <summary>
    /// Animates the bar from the preview point back to the unit's real level and experience. It
    /// resets the baseline to those values, zeroes the counts and rebuilds the cells from
    /// inventory.
    /// </summary>
    private void OnClearButtonClick()
    {
        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        int tweenTimes = Mathf.Abs((int)playerUnit.Level() - (int)preUpdateEnhancedLevel);
        List<ProgressBarArg> expBarArgs = U.GetExpBarArgs(playerUnit, preUpdateEnhancedLevel, preUpdateEnhancedExp,
                                                      playerUnit.Level(), playerUnit.ExpWithoutBeforeLevel,
                                                      EXP_BAR_DURATION_SECOND / (tweenTimes + 1));

        preUpdateEnhancedLevel = playerUnit.Level();
        preUpdateEnhancedExp = playerUnit.ExpWithoutBeforeLevel;

        characterEnhanceUi.ClearSpendCount();
        characterEnhanceUi.UpdateItemCells(GetInitialEnhanceSpendItemInfos());
        characterEnhanceUi.UpdateDisplayValue(GetCharacterEnhanceInfo(playerUnit, expBarArgs.ToArray()));
    }

    /// <summary>
    /// Opens the unit's description dialog. The second callback hides the page UI, and the first
    /// shows it again and rebuilds the header and footer.
    /// </summary>
    private void OnCharaLongPress()
    {
        Main.Pages.CharaDescriptionDialog.Show(Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId), delegate ()
        {
            characterEnhanceUi.gameObject.SetActive(true);
            SetupHeaderAndFooter();
        }, delegate ()
        {
            characterEnhanceUi.gameObject.SetActive(false);
        });
    }

    private void OnConfirmEnterClick()
    {
        DoEnhanceCharacter();
    }

    private void OnConfirmCancelClick()
    {
        DestroyConfirmDialog();
    }

    /// <summary>
    /// Unlike cancel, closing also runs SetupUi, so the counts, baseline and cells are rebuilt from
    /// the unit data as it now reads in the model.
    /// </summary>
    private void OnConfirmCloseClick()
    {
        DestroyConfirmDialog();
        SetupUi();
    }

    private void DestroyConfirmDialog()
    {
        Destroy(confirmDialog.gameObject);
        confirmDialog = null;
    }

    /// <summary>
    /// Returns early when a preview unit already exists, so repeated SetupUi calls reuse it. The
    /// unit is created asynchronously; if the page is no longer active when it arrives, it is
    /// destroyed instead of stored.
    /// </summary>
    private void CreatePreviewUnit()
    {
        if (spineUnit != null)
        {
            return;
        }

        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        GetComponent<UnitCtrl>().CreatePreviewUnitFromUnit(playerUnit.Id(), delegate (SpineUnit newUnit)
        {
            if (!isActive)
            {
                Destroy(newUnit.gameObject);
                return;
            }

            spineUnit = newUnit;
            spineUnit.gameObject.transform.localScale = SPINE_SCALE;
            spineUnit.gameObject.transform.localPosition = SPINE_POSITION;
        });
    }

    /// <summary>
    /// Destroys the preview spine object and asks for unused assets to be unloaded.
    /// </summary>
    private void DestroyPreviewUnit()
    {
        if (spineUnit != null)
        {
            Destroy(spineUnit.gameObject);
            Main.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Spend counts are cleared first so that the derived totals start at zero. The baseline must
    /// be set before Setup because GetInitialEnhanceSpendItemInfos uses preUpdateEnhancedLevel
    /// through IsItemPlusAvailable. The first bar tween fills from 0 to the current experience at
    /// the same level over one second.
    /// </summary>
    private void SetupUi()
    {
        characterEnhanceUi.ClearSpendCount();

        SetupHeaderAndFooter();

        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);

        preUpdateEnhancedLevel = playerUnit.Level();
        preUpdateEnhancedExp = playerUnit.ExpWithoutBeforeLevel;
        List<ProgressBarArg> expBarArgs = U.GetExpBarArgs(playerUnit, preUpdateEnhancedLevel, 0,
                                                      preUpdateEnhancedLevel, preUpdateEnhancedExp, 1.0f);
        characterEnhanceUi.Setup(GetCharacterEnhanceInfo(playerUnit, expBarArgs.ToArray()),
                                GetInitialEnhanceSpendItemInfos(),
                                Main.Pages.HomeCtrl.FooterWidth,
                                OnItemsCellClick,
                                OnEnterButtonClick,
                                OnClearButtonClick,
                                OnCharaLongPress,
                                ItemThumbnailLoadHandler);

        CreatePreviewUnit();
    }

    private void SetupHeaderAndFooter()
    {
        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        HomeCtrl.TitleSetting titleSetting = new HomeCtrl.TitleSetting
            (playerUnit.Name, playerUnit.Rarity(), Main.Model.User.GetUnitInfo(playerUnit).elementType, false);

        Main.Pages.HomeCtrl.SetupHeaderFooter(
            true,
            true,
            true,
            false,
            titleSetting,
            "character_enhance_list",
            null,
            null
        );
    }

    /// <summary>
    /// The before status uses the unit's current level and additional status. The after status uses
    /// the preview level, and its additional status includes the capped gains from the selected
    /// parameter-up items.
    /// </summary>
    private void ShowConfirmDialog()
    {
        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        UnitInfo unitInfo = Main.Model.User.GetUnitInfo(playerUnit);
        List<EquipmentInventory> optionalEquippedInventories = Main.Model.User.GetOptionalEquippedInventories();
        StatusData beforeEnhancedStatus = StatusUtility.GetStatusData(playerUnit.CharacterEquipments,
                                                                              playerUnit.CharacterParameter,
                                                                              playerUnit.Level(),
                                                                              unitInfo.mainWeaponInventory,
                                                                              unitInfo.subWeaponInventory,
                                                                              unitInfo.accessoryInventories,
                                                                              unitInfo.armorInventory, playerUnit.AdditionalStatus,
                                                                              optionalEquippedInventories);

        StatusData additionalParamsData = StatusData.ZERO;
        additionalParamsData.hp += GetTotalToAddAdditionalParameter(ItemType.AddHp);
        additionalParamsData.attack += GetTotalToAddAdditionalParameter(ItemType.AddAttack);
        additionalParamsData.defense += GetTotalToAddAdditionalParameter(ItemType.AddDefense);
        additionalParamsData.magicAttack += GetTotalToAddAdditionalParameter(ItemType.AddMagicAttack);
        additionalParamsData.magicDefense += GetTotalToAddAdditionalParameter(ItemType.AddMagicDefense);

        StatusData afterEnhancedStatus = StatusUtility.GetStatusData(playerUnit.CharacterEquipments,
                                                                             playerUnit.CharacterParameter,
                                                                             preUpdateEnhancedLevel,
                                                                             unitInfo.mainWeaponInventory,
                                                                             unitInfo.subWeaponInventory,
                                                                             unitInfo.accessoryInventories,
                                                                             unitInfo.armorInventory,
                                                                             playerUnit.AdditionalStatus + additionalParamsData,
                                                                             optionalEquippedInventories);

        confirmDialog = Main.Res.CreateDialog(Resources.Load(RES_PATH_CONFIRM_DIALOG)).GetComponent<UICharacterEnhanceConfirmDialog>();
        UIStatusChange uiStatusChange = UIStatusChange.Create(confirmDialog.StatusUiParent);
        uiStatusChange.SetupCharacter(beforeEnhancedStatus, afterEnhancedStatus);

        // Clones the page's preview spine unit so the dialog has its own copy. The preview unit
        // must have finished loading by this point.
        SpineUnit spineUnit = (Instantiate(this.spineUnit.gameObject) as GameObject).GetComponent<SpineUnit>();
        spineUnit.SetAnimation("breath", true);
        int tweenTimes = Mathf.Abs((int)playerUnit.Level() - (int)preUpdateEnhancedLevel);
        // In the dialog the bar fills from 0 at the current level up to the preview level and
        // experience.
        List<ProgressBarArg> expBarArgs = U.GetExpBarArgs(playerUnit, playerUnit.Level(), 0,
                                                      preUpdateEnhancedLevel, preUpdateEnhancedExp,
                                                      EXP_BAR_DURATION_SECOND / (tweenTimes + 1));

        CharacterEnhanceConfirmInfo info = new CharacterEnhanceConfirmInfo(playerUnit, ExpToGet, unitInfo.elementType,
                                                                           expBarArgs.ToArray(),
                                                                           GetEnhanceSpendItemInfosFromUI().ToArray(),
                                                                           GoldToExpend);
        confirmDialog.Setup(info, spineUnit, OnConfirmEnterClick, OnConfirmCancelClick, OnConfirmCloseClick, ItemThumbnailLoadHandler);
    }

    /// <summary>
    /// Bundles the current totals and flags read from ItemCells with the given bar arguments.
    /// </summary>
    private CharacterEnhanceInfo GetCharacterEnhanceInfo(PlayerUnits unit, ProgressBarArg[] expBarArgs)
    {
        CharacterEnhanceInfo info = new CharacterEnhanceInfo(unit, ExpToGet, GoldToExpend, PlayerHasEnoughGold,
                                                     IsAnyItemSelected, IsInEnhanceAvailableCondition,
                                                     IsEnhancedSpecialSkillLevelMax,
                                                     expBarArgs);
        return info;
    }

    /// <summary>
    /// Builds one info per UI cell in UI order. Minus is available whenever the cell's count is
    /// nonzero.
    /// </summary>
    private List<CharacterEnhanceSpendItemInfo> GetEnhanceSpendItemInfosFromUI()
    {
        List<CharacterEnhanceSpendItemInfo> itemInfos = new List<CharacterEnhanceSpendItemInfo>();
        for (int i = 0; i < characterEnhanceUi.ItemCells.Count; i++)
        {
            ItemInventory itemInventory = Main.Model.User.GetItemInventoryByItemId(characterEnhanceUi.ItemCells[i].ItemId);
            bool isPlusAvailable = IsItemPlusAvailable(itemInventory, characterEnhanceUi.ItemCells[i].SpendCount);
            bool isMinusAvailable = characterEnhanceUi.ItemCells[i].SpendCount != 0;
            CharacterEnhanceSpendItemInfo spendItemInfo = GetEnhanceSpendItemInfo(itemInventory,
                                                                                    characterEnhanceUi.ItemCells[i].SpendCount,
                                                                                    isPlusAvailable,
                                                                                    isMinusAvailable,
                                                                                    itemInventory.Item.ItemType());
            itemInfos.Add(spendItemInfo);
        }

        return itemInfos;
    }

    /// <summary>
    /// Builds one info per inventory item the model lists for this unit, each with a zero count and
    /// minus disabled, then sorts them by item type and then by id.
    /// </summary>
    private List<CharacterEnhanceSpendItemInfo> GetInitialEnhanceSpendItemInfos()
    {
        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        List<ItemInventory> itemInventories = Main.Model.User.GetItemInventoriesForCharacterEnhance(playerUnit);
        List<CharacterEnhanceSpendItemInfo> itemInfos = new List<CharacterEnhanceSpendItemInfo>();
        for (int i = 0; i < itemInventories.Count; i++)
        {
            bool isPlusAvailable = IsItemPlusAvailable(itemInventories[i], 0);
            CharacterEnhanceSpendItemInfo spendItemInfo = GetEnhanceSpendItemInfo(itemInventories[i], 0,
                                                                                    isPlusAvailable, false, itemInventories[i].Item.ItemType());
            itemInfos.Add(spendItemInfo);
        }
        return itemInfos.OrderBy(a => a.itemType).ThenBy(a => a.id).ToList();
    }

    private CharacterEnhanceSpendItemInfo GetEnhanceSpendItemInfo(ItemInventory itemInventory,
                                                    ulong spendCount, bool isPlusAvailable, bool isMinusAvailable, ulong itemType)
    {
        return new CharacterEnhanceSpendItemInfo(itemInventory.ItemId(), itemInventory.Count(), spendCount,
                                        itemInventory.Name, itemType, itemInventory.Item.Description(),
                                        isPlusAvailable, isMinusAvailable);
    }

    /// <summary>
    /// Plus requires owning more than the currently selected count. The item's kind must also still
    /// have room: enhance items while the preview level is below the unit's max level, parameter
    /// items while that parameter is below its cap, and skill items while the skill is below its
    /// cap. With 4 owned and 4 selected the result is false for any type.
    /// </summary>
    private bool IsItemPlusAvailable(ItemInventory itemInventory, ulong currentCount)
    {
        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);

        return itemInventory.Count() > currentCount
                && ((itemInventory.ItemType == ItemType.CharacterEnhance && preUpdateEnhancedLevel < playerUnit.CharacterParameter.MaxLevel())
                    || (itemInventory.ItemType.IsParameterUpItem() && !IsEnhancedAdditionalParameterMax(itemInventory.ItemType))
                    || (itemInventory.ItemType.IsSpecialSkillLevelUpItem() && !IsEnhancedSpecialSkillLevelMax));
    }

    /// <summary>
    /// Sums Value times SpendCount for cells of exactly this item type, capped to the room left
    /// below the maximum. For example, current 40, max 50 and 3 items of value 5 give min(15, 10) =
    /// 10.
    /// </summary>
    private ulong GetTotalToAddAdditionalParameter(ItemType itemType)
    {
        if (!itemType.IsParameterUpItem())
        {
            return 0;
        }

        ulong getExpSum = 0;
        for (int i = 0; i < characterEnhanceUi.ItemCells.Count; i++)
        {
            ItemInventory itemInventory = Main.Model.User.GetItemInventoryByItemId(characterEnhanceUi.ItemCells[i].ItemId);
            if (itemInventory.ItemType == itemType)
            {
                getExpSum += itemInventory.Value * characterEnhanceUi.ItemCells[i].SpendCount;
            }
        }

        ulong preAdditionalParameter = GetPreAdditionalParameter(itemType);
        ulong maxAdditionalParameter = GetMaxAdditionalParameter(itemType);
        return System.Math.Min(getExpSum, maxAdditionalParameter - preAdditionalParameter);
    }

    /// <summary>
    /// Maps each parameter-up type to the unit's cap for that parameter; other types give 0.
    /// </summary>
    private ulong GetMaxAdditionalParameter(ItemType itemType)
    {
        if (!itemType.IsParameterUpItem())
        {
            return 0;
        }

        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        switch (itemType)
        {
            case ItemType.AddHp:
                return playerUnit.CharacterParameter.MaxAdditionalHp();
            case ItemType.AddAttack:
                return playerUnit.CharacterParameter.MaxAdditionalAttack();
            case ItemType.AddDefense:
                return playerUnit.CharacterParameter.MaxAdditionalDefense();
            case ItemType.AddMagicAttack:
                return playerUnit.CharacterParameter.MaxAdditionalMagicAttack();
            case ItemType.AddMagicDefense:
                return playerUnit.CharacterParameter.MaxAdditionalMagicDefense();
            default:
                return 0;
        }
    }

    /// <summary>
    /// Maps each parameter-up type to the unit's current bonus for that parameter; other types give
    /// 0.
    /// </summary>
    private ulong GetPreAdditionalParameter(ItemType itemType)
    {
        if (!itemType.IsParameterUpItem())
        {
            return 0;
        }

        PlayerUnits playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        switch (itemType)
        {
            case ItemType.AddHp:
                return playerUnit.AdditionalHp();
            case ItemType.AddAttack:
                return playerUnit.AdditionalAttack();
            case ItemType.AddDefense:
                return playerUnit.AdditionalDefense();
            case ItemType.AddMagicAttack:
                return playerUnit.AdditionalMagicAttack();
            case ItemType.AddMagicDefense:
                return playerUnit.AdditionalMagicDefense();
            default:
                return 0;
        }
    }

    /// <summary>
    /// Because the added total is capped at max minus current, the sum reaches the maximum exactly
    /// when the selection fills the remaining room.
    /// </summary>
    private bool IsEnhancedAdditionalParameterMax(ItemType itemType)
    {
        if (!itemType.IsParameterUpItem())
        {
            return false;
        }

        ulong preAdditionalParameter = GetPreAdditionalParameter(itemType);
        ulong totalToAddAdditionalParameter = GetTotalToAddAdditionalParameter(itemType);
        ulong maxAdditionalParameter = GetMaxAdditionalParameter(itemType);

        return preAdditionalParameter + totalToAddAdditionalParameter >= maxAdditionalParameter;
    }
}
