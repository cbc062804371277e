/*
 * Runs an equipment detail page. Each of the four Show overloads goes through Init, which stores
 * the back callback, turns off the main camera, sets a header with no title, and either reuses the
 * loaded detail prefab or loads it first. Once the prefab is ready, a SetupUi overload fills the
 * header title, detail UI and status panel from one of three sources: an owned inventory item, a
 * master-data id with level and element, or a friend's equipment entry. A back press comes in as a
 * page event and closes the page. It turns the camera back on and passes the UI's favorite-changed
 * flag to the stored callback; a page change closes without that callback.
 */
using System;

public sealed class EquipmentDescriptionCtrl : BasePageCtrl, IPageEventReceiver
{
    #region UI_RESOURCE
    /// <summary>
    /// Resource key and prefab path pair that Init loads once and then reuses while the resource
    /// manager still holds it.
    /// </summary>
    private const string RES_KEY_UI_EQUIPMENT_DESCRIPTION = "ui_equipment_description";
    private const string RES_PATH_UI_EQUIPMENT_DESCRIPTION = "PageEquipmentDescription/UIEquipmentDescription";
    #endregion

    /// <summary>
    /// Sent as the header back button's argument; OnReceivedEvents matches it to route back presses
    /// here.
    /// </summary>
    private const string BACK_BUTTON_KEY = "equipment_description_back";

    /// <summary>
    /// Created only in Init's load callback; later calls to Show just reactivate it.
    /// </summary>
    private UIEquipmentDescription equipmentDescriptionUi;

    /// <summary>
    /// Status panel created under the detail UI's StatusUiParent in the same load callback.
    /// </summary>
    private UIStatus statusUi;

    /// <summary>
    /// どこから遷移で来たかで、イベント側が違うので、持っとく
    /// </summary>
    private Action<bool> onBack;
    /// <summary>
    /// Set only by the inventory-based Show overloads after SetupUi. The id-based and friend
    /// overloads leave any earlier value in place. SwitchFavoriteStatus does nothing while it is
    /// null.
    /// </summary>
    private EquipmentInventory equipmentInventory;

    /// <summary>
    /// Last title given to SetupNavigation, so the parameterless overload can apply the same header
    /// again.
    /// </summary>
    private HomeCtrl.TitleSetting titleSetting = null;

    /// <summary>
    /// A page change closes with isBack false, so onBack is not called.
    /// </summary>
    public override void OnChange(Type oldCtrl, Type newCtrl)
    {
        base.OnChange(oldCtrl, newCtrl);
        Close(false);
    }

    #region IPageEventReceiver
    public bool OnReceivedEvents(IPageEvent pageEvent)
    {
        // Only the back key is handled and reported as true; every other event returns false.
        if (ArgsPageEventParser.Parse(pageEvent, BACK_BUTTON_KEY)) {
            OnBackButtonClick();
            return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// 装備詳細を表示するパターン 1
    /// </summary>
    public void Show(EquipmentInventory equipInventory, Action<bool> onBack, Action onSetupFinished = null, bool isEquipped = false, bool isOptionalEquipped = false)
    {
        // SetupUi runs inside the init callback because the UI may not exist until the resource
        // load finishes.
        Init(onBack, () => {
            // ここでエレメント情報含め、取得
            SetupUi(equipInventory, isEquipped, isOptionalEquipped);
            this.equipmentInventory = equipInventory;
            if (onSetupFinished != null) {
                onSetupFinished();
            }
        });
    }

    /// <summary>
    /// 装備詳細を表示するパターン 2
    /// </summary>
    public void Show(EquipmentInventory equipInventory, string currentEquipString, Action<bool> onBack, Action onSetupFinished = null, bool isEquipped = false, bool isOptionalEquipped = false)
    {
        // Same as pattern 1, except that a non-empty currentEquipString replaces the equipped-by
        // text SetupUi would otherwise derive.
        Init(onBack, () => {
            // ここでエレメント情報含め、取得
            SetupUi(equipInventory, isEquipped, isOptionalEquipped, currentEquipString);
            this.equipmentInventory = equipInventory;
            if (onSetupFinished != null) {
                onSetupFinished();
            }
        });
    }

    /// <summary>
    /// 装備詳細を表示するパターン 3
    /// </summary>
    public void Show(ulong equipmentId, ulong level, ulong element, Action<bool> onBack, Action onSetupFinished = null)
    {
        // Built from master data with no inventory, so the UI is set up without the favorite
        // handler and with the equipped and protected flags false.
        Init(onBack, () => {
            SetupUi(equipmentId, level, element);
            if (onSetupFinished != null) {
                onSetupFinished();
            }
        });
    }

    /// <summary>
    /// 装備詳細を表示するパターン 4 フレンド用
    /// </summary>
    public void Show(FriendBody.Equipment friendEquipment, Action<bool> onBack, Action onSetupFinished = null)
    {
        Init(onBack, () => {
            SetupUi(friendEquipment);
            if (onSetupFinished != null) {
                onSetupFinished();
            }
        });
    }

    /// <summary>
    /// The back target page is null; instead, the back button sends BACK_BUTTON_KEY as a page
    /// event.
    /// </summary>
    private void SetupNavigation()
    {
        HomeCtrl.TitleSetting setting = titleSetting;
        Main.Pages.HomeCtrl.SetupHeaderFooter(
            true,
            true,
            showBack: true,
            UNUSE: false,
            titleOrNull: setting,
            backButtonToPage: null,
            backButtonArgs: new string[] { BACK_BUTTON_KEY });
    }

    private void SetupNavigation(HomeCtrl.TitleSetting titleSetting)
    {
        this.titleSetting = titleSetting;
        SetupNavigation();
    }

    /// <summary>
    /// Order matters: the callback is stored and the camera disabled, then an untitled header is
    /// set, then the UI is prepared. onInitEnd runs at once when the prefab is already loaded, and
    /// otherwise after the asynchronous load. So callers must put all UI work inside onInitEnd.
    /// </summary>
    private void Init(Action<bool> onBack, Action onInitEnd)
    {
        this.onBack = onBack;
        Main.Cam.camera.enabled = false;

        // 受け渡しイベントのみ
        SetupNavigation(null);

        var resTable = new ResMng.Item[] {
			new ResMng.Item(RES_KEY_UI_EQUIPMENT_DESCRIPTION, RES_PATH_UI_EQUIPMENT_DESCRIPTION)
        };

        // Loaded resources mean an earlier Init already created equipmentDescriptionUi and
        // statusUi, so they are only reactivated.
        if (Main.Res.ContainsKey(resTable)) {
            equipmentDescriptionUi.gameObject.SetActive(true);
            onInitEnd();
            return;
        }

        Main.Res.Load(resTable, delegate() {
            equipmentDescriptionUi = Main.Res.CreateUI(RES_KEY_UI_EQUIPMENT_DESCRIPTION, false).GetComponent<UIEquipmentDescription>();
            equipmentDescriptionUi.gameObject.SetActive(true);

            statusUi = UIStatus.Create(equipmentDescriptionUi.StatusUiParent);

            onInitEnd();
        });
    }

    /// <summary>
    /// A null inventory leaves the untitled header from Init and the previous UI contents.
    /// </summary>
    private void SetupUi(EquipmentInventory equipInventory, bool isEquipped, bool isOptionalEquipped, string currentEquipString = "")
    {
        if (equipInventory == null) {
            return;
        }

        // 受け渡しイベントのみ
        SetupNavigation(new HomeCtrl.TitleSetting(
            equipInventory.Equipment.Name(equipInventory.AttackSkillLevel()),
            equipInventory.Equipment.Rarity(),
            equipInventory.ElementType,
            false));

        // Last match wins: first the unit name when isEquipped and a unit holds the item, then the
        // optional-equipped label, then a non-empty currentEquipString. For example, with
        // isEquipped and isOptionalEquipped both true and an empty string, the optional label is
        // shown.
        string currentEquipParameterText = string.Empty;
        var equippedPlayerUnit = Main.Model.User.GetPlayerUnitEquippingThisInventory(equipInventory.Id());
        if (isEquipped && equippedPlayerUnit != null) {
            currentEquipParameterText = equippedPlayerUnit.Name;
        }
        if (isOptionalEquipped) {
            currentEquipParameterText = Localization.Get("DIC_EQUIPMENT_CURRENTLY_EQUIPPED_OPTIONAL");
        }
        if (!string.IsNullOrEmpty(currentEquipString)) {
            currentEquipParameterText = currentEquipString;
        }

        // The true argument goes with SwitchFavoriteStatus as the favorite toggle handler; the
        // other overloads pass false and null.
        equipmentDescriptionUi.SetUp(new EquipDescriptionInfo(equipInventory), true, Main.Image.LoadEquipmentImage, SwitchFavoriteStatus, isEquipped, isOptionalEquipped, equipInventory.IsProtected(), currentEquipParameterText);

        SetupStatusUi(equipInventory);
    }

    private void SetupUi(ulong equipmentId, ulong level, ulong element)
    {
        // The title uses the name at level 1, and the raw element value is cast straight to
        // ElementType.
        var equipMstData = Main.Model.Mst.GetEquipment(equipmentId);

        // 受け渡しイベントのみ
        SetupNavigation(new HomeCtrl.TitleSetting(
            equipMstData.Name(1),
            equipMstData.Rarity(),
            (ElementType)element,
            false));

        equipmentDescriptionUi.gameObject.SetActive(true);
        equipmentDescriptionUi.SetUp(new EquipDescriptionInfo(equipmentId, level, equipMstData), false, Main.Image.LoadEquipmentImage, null, false, false, false, string.Empty);
        SetupStatusUi(level, equipMstData);
    }

    private void SetupUi(FriendBody.Equipment friendEquipment)
    {
        // The element comes from master data by the friend's level, not from a stored element.
        var equipMstData = Main.Model.Mst.GetEquipment(friendEquipment.equipment_id);

        // 受け渡しイベントのみ
        SetupNavigation(new HomeCtrl.TitleSetting(
            equipMstData.Name(friendEquipment.attack_skill_level),
            equipMstData.Rarity(),
            equipMstData.GetElementType(friendEquipment.level),
            false)
        );

        equipmentDescriptionUi.gameObject.SetActive(true);
        equipmentDescriptionUi.SetUp(new EquipDescriptionInfo(friendEquipment), false, Main.Image.LoadEquipmentImage, null, false, false, false, string.Empty);

        SetupStatusUi(friendEquipment.level, equipMstData);
    }

    private void SetupStatusUi(EquipmentInventory equipmentInventory)
    {
        // Status is taken at the inventory's current level; default(StatusData) is passed as the
        // third argument, as in the master-data overload.
        StatusData statusData = equipmentInventory.EquipmentParameter.GetStatus(equipmentInventory.Level());
        statusUi.SetupEquipment(statusData, equipmentInventory.EquipmentType, default(StatusData));
    }

    private void SetupStatusUi(ulong level, Equipments equipMstData)
    {
        StatusData statusData = equipMstData.EquipmentParameter.GetStatus(level);
        statusUi.SetupEquipment(statusData, equipMstData.GetEquipmentType(), default(StatusData));
    }

    /// <summary>
    /// A process dialog stays up until the protect or unprotect request calls back. On failure, the
    /// common error dialog is shown only when the callback reports isAppHandleError as false.
    /// </summary>
    private void SwitchFavoriteStatus(bool becameFavorited)
    {
        if (equipmentInventory == null) {
            return;
        }
        UIDialogProcess.Create(Main.Res);
        if (becameFavorited) {
            Main.Model.User.ProtectEquipment(equipmentInventory, () => {
                UIDialogProcess.Delete();
            }, (isAppHandleError) => {
                UIDialogProcess.Delete();
                if (!isAppHandleError) {
                    Main.Error.ShowCommonErrorDialog(null, null);
                }
            });
        } else {
            Main.Model.User.UnprotectEquipment(equipmentInventory, () => {
                UIDialogProcess.Delete();
            }, (isAppHandleError) => {
                UIDialogProcess.Delete();
                if (!isAppHandleError) {
                    Main.Error.ShowCommonErrorDialog(null, null);
                }
            });
        }
    }

    private void OnBackButtonClick()
    {
        Close(true);
    }

    /// <summary>
    /// The camera is always turned back on. The UI is reset and hidden only if it exists and is
    /// active.
    /// </summary>
    private void Close(bool isBack)
    {
        Main.Cam.camera.enabled = true;

        if (equipmentDescriptionUi && equipmentDescriptionUi.gameObject.activeSelf) {
            equipmentDescriptionUi.Reset();
            equipmentDescriptionUi.gameObject.SetActive(false);
        }

        // Hands the UI's favorite-changed flag back to the page that opened this one.
        if (isBack && onBack != null) {
            onBack(equipmentDescriptionUi.ChangedFavoriteStatus);
        }
    }
}
