/*
 * Runs the character evolution page for the unit whose id is in SelectedPlayerUnitId. On
 * activation it loads the page UI and background, then fills the UI with the unit's stats,
 * required items, gold cost and whether it can evolve, and spawns a preview unit.
 * SelectedPlayerUnitId and BackCtrl must be set before the page change, because every lookup here
 * goes back through that id. The evolve button opens a confirm dialog, and OK sends the evolve
 * request. On success, nested loads of the cut-in image, item textures and the animation bundle
 * lead to the Spine evolution animation. A screen tap, or an immediate failure path, then shows
 * the character description and changes to the enhance top page.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class CharacterEvolutionCtrl : BasePageCtrl
{
    /// <summary>
    /// Each resource is loaded under a key so that OnDeactive can destroy and unload exactly what
    /// OnActive loaded.
    /// </summary>
    private const string RES_KEY_UI_CHARACTER_EVOLUTION = "ui_character_evolution";
    private const string RES_KEY_BG = "bg_character_evolution";

    private const string RES_PATH_UI_CHARACTER_EVOLUTION = "PageCharacterEvolution/UIPageCharacterEvolutionRoot";
    private const string RES_PATH_BG = "Backgrounds/bg_enhance_default";

    /// <summary>
    /// The evolution animation prefab is taken from this bundle, and the bundle is released right
    /// after the prefab is instantiated.
    /// </summary>
    private const string EVOLUTION_ANIM_BUNDLE_KEY = "evolution_animation";
    private const string EVOLUTION_ANIM_BUNDLE_PREFAB_NAME = "evolution"; // Bundleに含まれるprefab名

    /// <summary>
    /// Null until CreatePreviewUnit's async callback runs; it also guards against spawning a second
    /// preview.
    /// </summary>
    private SpineUnit spineUnit;
    private UIPageCharacterEvolution characterEvolutionUi;
    /// <summary>
    /// Set only while an evolution animation exists; OnScreenClickAfterEvolution cleans it up and
    /// clears it.
    /// </summary>
    private SpineEvolutionPlayer spinePlayer;
    /// <summary>
    /// Scale and local position applied to the preview unit once it is created.
    /// </summary>
    private readonly Vector3 SPINE_SCALE = Vector3.one * 0.4f;
    private readonly Vector3 SPINE_POSITION = new Vector3(0f, 0.52f, 0f);

    /// <summary>進化対象キャラのプレイヤーキャラID</summary>
    public ulong SelectedPlayerUnitId { get; set; }
    /// <summary>戻る際の前画面の指定</summary>
    public string BackCtrl { get; set; }

    /// <summary>
    /// Cached by SetupUi and read by SetupHeaderAndFooter, which runs again whenever the
    /// description dialog closes.
    /// </summary>
    private UnitInfo unitInfo;

    /// <summary>
    /// Builds the UI only in the load-completion callback. The UI is created inactive so it stays
    /// hidden until SetupUi has filled it, and the page lock is released only after setup.
    /// </summary>
    public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);
        Main.Cam.SetAction<PreviewCameraAction>();
        ResMng.Item[] items =
        {
            new ResMng.Item(RES_KEY_UI_CHARACTER_EVOLUTION, RES_PATH_UI_CHARACTER_EVOLUTION),
            new ResMng.Item(RES_KEY_BG, RES_PATH_BG),
        };
        Main.Res.Load(items, () =>
        {
            characterEvolutionUi = Main.Res.CreateUI(RES_KEY_UI_CHARACTER_EVOLUTION, false).GetComponent<UIPageCharacterEvolution>();
            characterEvolutionUi.gameObject.SetActive(false);

            Main.SetBG(RES_KEY_BG);

            SetupUi();

            Main.PageUnlock(true);
        });
    }

    /// <summary>
    /// Releases the UI and background loaded in OnActive, along with the preview unit. The UI
    /// reference is cleared so later callbacks do not touch the destroyed UI.
    /// </summary>
    public override void OnDeactive(System.Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        Main.Res.DestroyUI(RES_KEY_UI_CHARACTER_EVOLUTION, true);
        Main.Res.Unload(RES_KEY_BG);
        DestroyPreviewUnit();

        characterEvolutionUi = null;
    }

    /// <summary>
    /// The unit is looked up before the request, and its EvolutionRequirements are read in the
    /// success callback. The item ids passed to the animation therefore come from the pre-evolution
    /// unit, while only the rarity comes from evolvedUnit.
    /// </summary>
    public void DoCharacterEvolution()
    {
        var unit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);

        // A blocking process dialog covers the request and is removed in both the success and the
        // error callback.
        UIDialogProcess.Create(Main.Res);
        Main.Model.User.EvolvePlayerUnit(unit, evolvedUnit =>
        {
            UIDialogProcess.Delete();

            var useItemIds = new List<ulong>();
            for (var i = 0; i < unit.EvolutionRequirements.Count; i++)
            {
                useItemIds.Add(unit.EvolutionRequirements[i].ItemId());
            }
            ShowEvolutionAnimation(evolvedUnit.Rarity(), useItemIds.ToArray());
        },
        (bool isAppHandleError) =>
        {
            UIDialogProcess.Delete();

            // The common error dialog appears only when the app has not already handled the error
            // itself.
            if (!isAppHandleError)
            {
                Main.Error.ShowCommonErrorDialog(null, null);
            }
        });
    }

    /// <summary>
    /// Hides the header, footer and preview unit, and switches the UI into its animation state. It
    /// then nests three async loads (cut-in texture, item textures, animation bundle), so the
    /// player starts only when all its inputs exist.
    /// </summary>
    private void ShowEvolutionAnimation(ulong evolvedRarity, ulong[] evolutionItemIds)
    {
        Main.Pages.HomeCtrl.SetupHeaderFooter(false, false, false, false, null, null, null, null);
        spineUnit.gameObject.SetActive(false);
        characterEvolutionUi.StartEvolutionAnimation();

        var playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        Main.Image.LoadCharacterCutinImage(playerUnit.CharacterId(), (cutinTex, _) =>
        {
            Main.Image.LoadEvolutionAnimationItems(evolutionItemIds, itemTextures =>
            {
                Main.Res.Bundle.Load(EVOLUTION_ANIM_BUNDLE_KEY, assetBundle =>
                    {
                        // The prefab is instantiated with no parent before the bundle is released.
                        var animationResourceGameObject = U.Instantiate(assetBundle.Load(EVOLUTION_ANIM_BUNDLE_PREFAB_NAME), null);
                        Main.Res.Bundle.Unload(EVOLUTION_ANIM_BUNDLE_KEY, false);

                        spinePlayer = animationResourceGameObject.AddComponent<SpineEvolutionPlayer>();

                        // The effect frame rate applies only while the animation plays; the finish
                        // callback restores the page default for both outcomes.
                        Main.ChangeTargetFrameRate(VSyncType.OffVsync, TargetFrameRateType.EffectPage);
                        spinePlayer.SetupAndPlay(cutinTex, (int)evolvedRarity, itemTextures, isSuccessful =>
                        {
                            Main.ChangeTargetFrameRate(VSyncType.OffVsync, TargetFrameRateType.DefaultPage);

                            // On success the page waits for a screen tap through the UI's
                            // collider. On failure the UI runs the same after-evolution path at
                            // once.
                            if (isSuccessful)
                            {
                                characterEvolutionUi.EndEvolutionAnimation();
                            }
                            else
                            {
                                characterEvolutionUi.FailEndEvolutionAnimation();
                            }
                        });
                    }, null
                );
            });
        });
    }

    /// <summary>
    /// Equal amounts count as enough: 500 gold against a cost of 500 gives true.
    /// </summary>
    private bool PlayerHasEnoughGold
    {
        get
        {
            return Main.Model.User.Player.Gold() >= Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId).EvolutionGold;
        }
    }

    /// <summary>
    /// All four conditions must hold: an evolved form exists, the unit is at its current max level,
    /// gold suffices, and every required item is held in at least the required count. A missing
    /// inventory entry counts as a shortfall. An empty requirement list passes the item check.
    /// </summary>
    private bool IsEvolutionAvailable()
    {
        var character = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);

        var requiredItems = character.EvolutionRequirements;

        var useAllItems = true;
        for (int i = 0; i < requiredItems.Count; i++)
        {
            var requiredItem = requiredItems[i];
            var currentItem = Main.Model.User.GetItemInventoryByItemId(requiredItem.ItemId());
            // Stops at the first shortfall, since one missing item already makes evolution
            // unavailable.
            if (currentItem == null || currentItem.Count() < requiredItem.Value())
            {
                useAllItems = false;
                break;
            }
        }

        return character.CharacterParameterAfterEvolution != null
            && character.Level() >= character.CharacterParameter.MaxLevel()
            && PlayerHasEnoughGold && useAllItems;
    }

    /// <summary>
    /// Runs once per activation after resources load. The same gold and availability results feed
    /// both the labels and the evolve button state.
    /// </summary>
    private void SetupUi()
    {
        var playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        unitInfo = Main.Model.User.GetUnitInfo(playerUnit);

        SetupHeaderAndFooter();

        characterEvolutionUi.Setup(
            unitInfo.unit,
            unitInfo.elementType,
            GetEvolutionRequiredItemInfos(),
            PlayerHasEnoughGold,
            IsEvolutionAvailable(),
            Main.Pages.HomeCtrl.FooterWidth,
            OnEvolutionButtonClick,
            OnCharaLongPress,
            OnScreenClickAfterEvolution,
            ItemThumbnailLoadHandler,
            CharaThumbnailLoadHandler
        );
        SetupCharaStatus(unitInfo.unit);

        characterEvolutionUi.gameObject.SetActive(true);

        // Creating the preview is asynchronous and needs no follow-up here, hence the empty
        // callback.
        CreatePreviewUnit(() => { });
    }

    /// <summary>
    /// When an evolved form exists, the title shows its rarity with the last flag true. A unit that
    /// cannot evolve further shows its current rarity with false.
    /// </summary>
    private void SetupHeaderAndFooter()
    {
        HomeCtrl.TitleSetting titleSetting;
        if (unitInfo.unit.CharacterParameterAfterEvolution == null)
        {
            titleSetting = new HomeCtrl.TitleSetting(unitInfo.unit.Name, unitInfo.unit.Rarity(), unitInfo.elementType, false);
        }
        else
        {
            titleSetting = new HomeCtrl.TitleSetting(unitInfo.unit.Name, unitInfo.unit.CharacterParameterAfterEvolution.Rarity(), unitInfo.elementType, true);
        }
        Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, titleSetting, BackCtrl, null, null);
    }

    /// <summary>
    /// Both the before and after stats use the current parameter's max level and the same
    /// equipment, so only the parameter set differs between them. The local unitInfo shadows the
    /// field and is re-read for the given unit.
    /// </summary>
    private void SetupCharaStatus(PlayerUnits unit)
    {
        var unitInfo = Main.Model.User.GetUnitInfo(unit);
        var playerUnitEquipments = Main.Model.User.GetOptionalEquippedInventories();

        var statusChange = UIStatusChange.Create(characterEvolutionUi.StatusUiParent);
        var prevStatus = StatusUtility.GetStatusData(unit.CharacterEquipments, unit.CharacterParameter,
            unit.CharacterParameter.MaxLevel(), unitInfo.mainWeaponInventory, unitInfo.subWeaponInventory,
            unitInfo.accessoryInventories, unitInfo.armorInventory, unit.AdditionalStatus, playerUnitEquipments);
        // With no evolved form, an empty StatusData stands on the after side of the comparison.
        if (unit.CharacterParameterAfterEvolution == null)
        {
            statusChange.SetupCharacter(prevStatus, new StatusData());
            return;
        }

        var nextStatus = StatusUtility.GetStatusData(unit.CharacterEquipments, unit.CharacterParameterAfterEvolution,
            unit.CharacterParameter.MaxLevel(), unitInfo.mainWeaponInventory, unitInfo.subWeaponInventory,
            unitInfo.accessoryInventories, unitInfo.armorInventory, unit.AdditionalStatus, playerUnitEquipments);
        statusChange.SetupCharacter(prevStatus, nextStatus);
    }

    /// <summary>
    /// Returns at once if a preview already exists. If the page went inactive before the async
    /// creation finished, the new unit is destroyed rather than kept.
    /// </summary>
    private void CreatePreviewUnit(System.Action callback)
    {
        if (spineUnit != null)
        {
            return;
        }

        var playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        GetComponent<UnitCtrl>().CreatePreviewUnitFromUnit(playerUnit.Id(), newUnit =>
        {
            if (!isActive)
            {
                Destroy(newUnit.gameObject);
                return;
            }

            spineUnit = newUnit;
            spineUnit.gameObject.transform.localScale = SPINE_SCALE;
            spineUnit.gameObject.transform.localPosition = SPINE_POSITION;
            callback();
        });
    }

    private void DestroyPreviewUnit()
    {
        if (spineUnit != null)
        {
            Destroy(spineUnit.gameObject);
            // Unused assets are unloaded only when a preview was actually destroyed.
            Main.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Evolution starts only from the positive button; the negative button just closes the dialog.
    /// </summary>
    private void OnEvolutionButtonClick()
    {
        var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
        dialog.SetButtonLabelL(UIDialog.ButtonType.Positive, "DIC_COMMON_BUTTON_OK_EN");
        dialog.SetButtonLabelL(UIDialog.ButtonType.Negative, "DIC_COMMON_BUTTON_CANCEL");
        dialog.Setup(Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"), Localization.Get("DIC_EVOLUTION_DIALOG_MESSAGE_CONFIRM"), (buttontype) =>
        {
            switch (buttontype)
            {
                case UIDialog.ButtonType.Positive:
                    DoCharacterEvolution();
                    break;
                case UIDialog.ButtonType.Negative:
                    break;
            }
        });
    }

    private void OnCharaLongPress()
    {
        ShowCharaDescription();
    }

    /// <summary>
    /// Called by the UI once the animation has ended. It cleans up the player first, and it leaves
    /// for the enhance top page only after the description dialog has closed.
    /// </summary>
    private void OnScreenClickAfterEvolution()
    {
        spinePlayer.Cleanup();
        spinePlayer = null;
        ShowCharaDescription(() => Main.ChangePage<EnhanceTopCtrl>(null, true));
    }

    /// <summary>
    /// Combines the held count from the inventory with the name and type from the master table. For
    /// example, a requirement of 3 of an item with no inventory entry gives possession 0 and
    /// required 3.
    /// </summary>
    private List<EnhanceSpendItemInfo> GetEvolutionRequiredItemInfos()
    {
        var playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        List<EnhanceSpendItemInfo> infos = new List<EnhanceSpendItemInfo>();
        for (int i = 0; i < playerUnit.EvolutionRequirements.Count; i++)
        {
            //進化に必要なアイテム情報のうち、プレイヤー情報から取れる情報
            var itemInventory = Main.Model.User.GetItemInventoryByItemId(playerUnit.EvolutionRequirements[i].ItemId());
            //進化に必要なアイテム情報のうち、テーブルから取れる情報
            var item = Main.Model.Mst.GetItem(playerUnit.EvolutionRequirements[i].ItemId());

            // No inventory entry means the player holds none of this item.
            var possessionCountForThisItem = itemInventory == null ? 0 : itemInventory.Count();
            EnhanceSpendItemInfo info = new EnhanceSpendItemInfo(playerUnit.EvolutionRequirements[i].ItemId(),
                                                                 possessionCountForThisItem,
                                                                 playerUnit.EvolutionRequirements[i].Value(),
                                                                 item.Name(),
                                                                 item.ItemType());
            infos.Add(info);
        }
        return infos;
    }

    /// <summary>
    /// One callback hides the page UI while the dialog is up. The other shows it again, rebuilds
    /// the header and footer, and only then runs the optional callback.
    /// </summary>
    private void ShowCharaDescription(System.Action callback = null)
    {
        var playerUnit = Main.Model.User.GetPlayerUnit(SelectedPlayerUnitId);
        Main.Pages.CharaDescriptionDialog.Show(playerUnit, () =>
        {
            characterEvolutionUi.gameObject.SetActive(true);

            SetupHeaderAndFooter();
            callback?.Invoke();
        }, () => characterEvolutionUi.gameObject.SetActive(false), false);
    }
}
