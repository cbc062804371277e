/*
 * Builds and runs the equipment evolution page for the inventory entry whose id is in
 * SelectedEquipmentInventoryId, which the list page sets before changing page. OnActive loads the
 * page prefab and background, then SetupUi fills the view and hands it the callbacks it will call
 * later. The evolve button opens a confirm dialog, and OK sends the evolve request under a process
 * dialog. On success a Spine animation is loaded from an asset bundle and played, and after a tap
 * (or a failed animation) the description page opens and closing it returns to EnhanceTopCtrl.
 * Most methods re-read the entry by id instead of caching it, so each sees the model as it is at
 * call time.
 */
using System;
using UnityEngine;

public class EquipmentEvolutionCtrl : BasePageCtrl
{
    /// <summary>
    /// Page prefab key: OnActive loads it, SetEquipmentEvolutionUi creates it and OnDeactive
    /// destroys it, so all three must use this same key.
    /// </summary>
    private const string RES_KEY_UI_EQUIPMENT_EVOLUTION = "ui_equipment_evolution";
    private const string RES_KEY_BG = "bg_equipment_evolution";
    private const string RES_PATH_UI_EQUIPMENT_EVOLUTION = "PageEquipmentEvolution/UIPageEquipmentEvolutionRoot";
    private const string RES_PATH_BG = "Backgrounds/bg_enhance_default";
    /// <summary>
    /// Bundle key that ShowEvolutionAnimation loads and then unloads right after instantiating the
    /// prefab named below from it.
    /// </summary>
    private const string EVOLUTION_ANIM_BUNDLE_KEY = "evolution_animation";
    private const string EVOLUTION_ANIM_BUNDLE_PREFAB_NAME = "evolution";

    /// <summary>
    /// Null until the resources load and again after OnDeactive; SetupUi creates the view itself if
    /// it is still null.
    /// </summary>
    private UIPageEquipmentEvolution equipmentEvolutionUi;
    /// <summary>
    /// Holds the animation player only between ShowEvolutionAnimation and
    /// OnScreenClickAfterEvolution, which cleans it up and clears it.
    /// </summary>
    private SpineEvolutionPlayer spinePlayer;
    /// <summary>
    /// Cached by SetupUi so SetupHeaderAndFooter can read it, including when the description page
    /// closes; several methods declare a local with the same name that hides this field.
    /// </summary>
    private EquipmentInventory baseEquipmentInventory;

    public ulong SelectedEquipmentInventoryId { get; set; }
    public bool IsEquipped { get; set; }
    public bool IsOptionalEquipped { get; set; }

    /// <summary>
    /// Both resources load as one batch, and the callback builds the view, sets the background,
    /// fills the page and only then unlocks page input.
    /// </summary>
    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);

        var item = new ResMng.Item(RES_KEY_UI_EQUIPMENT_EVOLUTION, RES_PATH_UI_EQUIPMENT_EVOLUTION);
        var item2 = new ResMng.Item(RES_KEY_BG, RES_PATH_BG);

        Main.Res.Load(new[] { item, item2 }, () =>
        {
            SetEquipmentEvolutionUi();
            Main.SetBG(RES_KEY_BG);
            SetupUi();
            Main.PageUnlock(true);
        });
    }

    /// <summary>
    /// Destroys the view created under the UI key, unloads the background and drops the view
    /// reference, so a later OnActive builds a fresh instance.
    /// </summary>
    public override void OnDeactive(Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        Main.Res.DestroyUI(RES_KEY_UI_EQUIPMENT_EVOLUTION, true);

        Main.Res.Unload(RES_KEY_BG);

        equipmentEvolutionUi = null;
    }

    /// <summary>
    /// True when current gold is at least the evolution cost, e.g. gold 5000 against cost 3000
    /// gives true. It only picks the colour of the cost label; whether the button works comes from
    /// IsEvolutionAvailable.
    /// </summary>
    private bool PlayerHasEnoughGold
    {
        get { return Main.Model.User.Player.Gold() >= Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId).EvolutionGold; }
    }

    /// <summary>
    /// The pre-evolution entry is read before the request so its requirement list can still be read
    /// in the success callback. Both callbacks remove the process dialog before doing anything
    /// else.
    /// </summary>
    private void DoEquipmentEvolution()
    {
        EquipmentInventory baseEquipmentInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);

        UIDialogProcess.Create(Main.Res);
        Main.Model.User.EvolveEquipment(baseEquipmentInventory, evolvedEquipmentInventory =>
        {
            UIDialogProcess.Delete();
            var evolutionItemIds = new System.Collections.Generic.List<ulong>();
            for (var i = 0; i < baseEquipmentInventory.EvolutionRequirements.Count; i++)
            {
                evolutionItemIds.Add(baseEquipmentInventory.EvolutionRequirements[i].ItemId());
            }

            // The animation gets the rarity of the evolved entry together with the ids of the
            // items spent, in requirement order.
            ShowEvolutionAnimation(evolvedEquipmentInventory.Rarity, evolutionItemIds.ToArray());
        }, isAppHandleError =>
        {
            UIDialogProcess.Delete();
            // The common error dialog appears only when the app has not already handled the error,
            // so the user never sees two dialogs.
            if (!isAppHandleError)
            {
                Main.Error.ShowCommonErrorDialog();
            }
        });
    }

    /// <summary>
    /// Hides header and footer, shows the view's animation root, then chains three loads: equipment
    /// image, then item textures, then the animation bundle. Each starts in the previous callback,
    /// so all three are ready when SetupAndPlay runs.
    /// </summary>
    private void ShowEvolutionAnimation(ulong evolvedRarity, ulong[] evolutionItemIds)
    {
        Main.Pages.HomeCtrl.SetupHeaderFooter(false, false, false);
        equipmentEvolutionUi.StartEvolutionAnimation();

        var baseEquipmentInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        Main.Image.LoadEquipmentImage(baseEquipmentInventory.EquipmentId(), equipImage =>
        {
            Main.Image.LoadEvolutionAnimationItems(evolutionItemIds, itemTextures =>
            {
                Main.Res.Bundle.Load(EVOLUTION_ANIM_BUNDLE_KEY, assetBundle => // アニメーションはエフェクトのオブジェクトであるため、ホーム画面を作成し直した際にAssetBundleのハンドルを持っていると、ホーム画面上のエフェクトに使われてしまい、エフェクトが消えるバグの原因となるため、Instantiateするタイミングで(すぐに)Unload(unloadAllLoadedObject=false)する
                {
                    GameObject evolutionPrefab = U.Instantiate(assetBundle.Load(EVOLUTION_ANIM_BUNDLE_PREFAB_NAME), null);
                    Main.Res.Bundle.Unload(EVOLUTION_ANIM_BUNDLE_KEY, false);

                    spinePlayer = evolutionPrefab.AddComponent<SpineEvolutionPlayer>();
                    // The frame rate target is raised for the effect here and set back to the
                    // default page target in the completion callback, whatever the outcome.
                    Main.ChangeTargetFrameRate(VSyncType.OffVsync, TargetFrameRateType.EffectPage);

                    // The rarity is cast from ulong to int for the player.
                    spinePlayer.SetupAndPlay(equipImage, (int) evolvedRarity, itemTextures, isSuccessful =>
                    {
                        Main.ChangeTargetFrameRate(VSyncType.OffVsync, TargetFrameRateType.DefaultPage);
                        // On success the view enables its full-screen collider and waits for a
                        // tap; on failure the view ends at once without waiting for one.
                        if (isSuccessful)
                        {
                            equipmentEvolutionUi.EndEvolutionAnimation();
                        }
                        else
                        {
                            equipmentEvolutionUi.FailEndEvolutionAnimation();
                        }
                    });
                });
            });
        });
    }

    /// <summary>
    /// Evolution needs all four conditions below. The item loop stops at the first requirement the
    /// user lacks or owns too few of, e.g. 2 owned against 3 required gives false; with no
    /// requirements the item check stays true.
    /// </summary>
    private bool IsEvolutionAvailable()
    {
        var equipmentInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        var playerGold = Main.Model.User.Player.Gold();
        var evolutionRequirements = equipmentInventory.EvolutionRequirements;
        var itemRequirements = true;

        for (var i = 0; i < evolutionRequirements.Count; i++)
        {
            var userItem = Main.Model.User.GetItemInventoryByItemId(evolutionRequirements[i].ItemId());
            if (userItem == null || userItem.Count() < evolutionRequirements[i].Value())
            {
                itemRequirements = false;
                break;
            }
        }

        return equipmentInventory.EvolutionEquipment != null // 進化先装備がある。
               && equipmentInventory.Level() >= equipmentInventory.EquipmentParameter.MaxLevel() // 基礎装備がレベル限界に達している。
               && playerGold >= equipmentInventory.EvolutionGold // プレイヤーのゴールドが足りている。
               && itemRequirements; // プレイヤーに必要なアイテムが足りている。
    }

    /// <summary>
    /// The cached entry must be set before SetupHeaderAndFooter, which reads it.
    /// </summary>
    private void SetupUi()
    {
        baseEquipmentInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        SetupHeaderAndFooter();
        
        if (equipmentEvolutionUi == null) SetEquipmentEvolutionUi();

        // The status text is empty when not equipped, the unit name when equipped and the model
        // finds that unit, and the optional-equipped label when IsOptionalEquipped is set, which
        // overrides the unit name if both flags are set.
        string equippedStatus = string.Empty;
        var playerUnitsCtrl = Main.Model.User.GetPlayerUnitEquippingThisInventory(SelectedEquipmentInventoryId);
        if (IsEquipped && playerUnitsCtrl != null) {
            equippedStatus = playerUnitsCtrl.Name;
        }

        if (IsOptionalEquipped) {
            equippedStatus = Localization.Get("DIC_EQUIPMENT_CURRENTLY_EQUIPPED_OPTIONAL");
        }
        // The view keeps these callbacks and calls them later on button press, long press and taps
        // after the animation.
        equipmentEvolutionUi.Setup(
            baseEquipmentInventory,
            GetEvolutionRequiredItemInfos(),
            PlayerHasEnoughGold,
            IsEvolutionAvailable(),
            Main.Pages.HomeCtrl.FooterWidth,
            OnEvolutionButtonClick,
            EquipThumbnailLoadHandler,
            OnScreenClickAfterEvolution,
            ItemThumbnailLoadHandler,
            OnBaseEquipSpriteLongPress,
            Main.Image.LoadEquipmentImage,
            IsEquipped,
            IsOptionalEquipped,
            equippedStatus);

        SetupStatusUi(equipmentEvolutionUi, baseEquipmentInventory);
    }

    /// <summary>
    /// The title shows the evolved equipment's rarity when there is an evolution target and the
    /// current rarity otherwise; the last flag is true only in the evolution case.
    /// </summary>
    private void SetupHeaderAndFooter()
    {
        HomeCtrl.TitleSetting titleSetting;
        if (baseEquipmentInventory.EvolutionEquipment == null)
        {
            titleSetting = new HomeCtrl.TitleSetting(baseEquipmentInventory.Name, baseEquipmentInventory.Equipment.Rarity(), baseEquipmentInventory.ElementType, false);
        }
        else
        {
            titleSetting = new HomeCtrl.TitleSetting(baseEquipmentInventory.Name, baseEquipmentInventory.EvolutionEquipment.Rarity(), baseEquipmentInventory.ElementType, true);
        }

        Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, titleSetting, "equipment_evolution_list");
    }

    /// <summary>
    /// Both statuses are taken at the base equipment's max level, also for the evolved equipment's
    /// parameters, so the two values compare like for like.
    /// </summary>
    private void SetupStatusUi(UIPageEquipmentEvolution equipmentEvolutionUi, EquipmentInventory baseEquipmentInventory)
    {
        var statusChangeUi = UIStatusChange.Create(equipmentEvolutionUi.StatusUiParent);

        var currentStatus = baseEquipmentInventory.EquipmentParameter.GetStatus(baseEquipmentInventory.EquipmentParameter.MaxLevel());
        if (baseEquipmentInventory.EvolutionEquipment == null)
        {
            statusChangeUi.SetupEquipment(currentStatus);
        }
        else
        {
            var evolvedStatus = baseEquipmentInventory.EvolutionEquipment.EquipmentParameter.GetStatus(baseEquipmentInventory.EquipmentParameter.MaxLevel());
            statusChangeUi.SetupEquipment(currentStatus, evolvedStatus);
        }
    }

    /// <summary>
    /// Opens a select dialog; only the positive button starts evolution, and cancel simply closes
    /// it.
    /// </summary>
    private void OnEvolutionButtonClick()
    {
        var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
        dialog.SetButtonLabelL(UIDialog.ButtonType.Positive, "DIC_COMMON_BUTTON_OK_EN");
        dialog.SetButtonLabelL(UIDialog.ButtonType.Negative, "DIC_COMMON_BUTTON_CANCEL");
        dialog.Setup(Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"), Localization.Get("DIC_EVOLUTION_DIALOG_MESSAGE_CONFIRM"), buttontype =>
        {
            switch (buttontype)
            {
                case UIDialog.ButtonType.Positive:
                    DoEquipmentEvolution();
                    break;
                case UIDialog.ButtonType.Negative:
                    break;
            }
        });
    }

    private void OnBaseEquipSpriteLongPress()
    {
        ShowEquipDescription();
    }

    /// <summary>
    /// Called by the view after the post-animation tap or a failed animation. The Spine player is
    /// cleaned up first, and closing the description then moves to EnhanceTopCtrl.
    /// </summary>
    private void OnScreenClickAfterEvolution()
    {
        spinePlayer.Cleanup();
        spinePlayer = null;

        ShowEquipDescription(
            () =>
            {
                Main.ChangePage<EnhanceTopCtrl>();
            }
        );
    }

    /// <summary>
    /// Builds one info per requirement in requirement order, using an owned count of 0 when the
    /// user has no inventory row for that item; names and item types come from the master data.
    /// </summary>
    private System.Collections.Generic.List<EnhanceSpendItemInfo> GetEvolutionRequiredItemInfos()
    {
        EquipmentInventory baseEquipmentInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        var evolutionRequiredItemInfos = new System.Collections.Generic.List<EnhanceSpendItemInfo>();
        
        for (var i = 0; i < baseEquipmentInventory.EvolutionRequirements.Count; i++)
        {
            EvolutionRequirements requirementInfo = baseEquipmentInventory.EvolutionRequirements[i];
            ItemInventory itemUserInfo = Main.Model.User.GetItemInventoryByItemId(requirementInfo.ItemId());
            Items itemMstInfo = Main.Model.Mst.GetItem(requirementInfo.ItemId());

            var itemInfo = new EnhanceSpendItemInfo(requirementInfo.ItemId(), itemUserInfo == null ? 0 : itemUserInfo.Count(), requirementInfo.Value(), itemMstInfo.Name(), itemMstInfo.ItemType());
            evolutionRequiredItemInfos.Add(itemInfo);
        }

        return evolutionRequiredItemInfos;
    }

    /// <summary>
    /// When the description closes, the page view is shown again, header and footer are rebuilt,
    /// and then the optional callback runs. The enhance callback hides the page view.
    /// </summary>
    private void ShowEquipDescription(Action onEquipDescriptionClose = null)
    {
        EquipmentInventory baseEquipmentInventory = Main.Model.User.GetEquipmentInventory(SelectedEquipmentInventoryId);
        Main.Pages.EquipmentDescriptionCtrl.Show(
            baseEquipmentInventory,
            changedFavoriteStatus =>
            {
                equipmentEvolutionUi.gameObject.SetActive(true);
                SetupHeaderAndFooter();

                if (onEquipDescriptionClose != null)
                {
                    onEquipDescriptionClose();
                }
            },
            () => // onClickedEnhance
            {
                equipmentEvolutionUi.gameObject.SetActive(false);
            },
            IsEquipped,
            IsOptionalEquipped);
    }

    /// <summary>
    /// Creates an instance of the prefab loaded under the UI key and keeps its page view component.
    /// </summary>
    private void SetEquipmentEvolutionUi()
    {
        var equipmentEvolutionUiObject = Main.Res.CreateUI(RES_KEY_UI_EQUIPMENT_EVOLUTION);
        equipmentEvolutionUi = equipmentEvolutionUiObject.GetComponent<UIPageEquipmentEvolution>();
    }
}
