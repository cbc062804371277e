/*
 * Runs the enhance top page. On activation it sets up the shared header and footer and starts the
 * page BGM, then loads a UI prefab and a blurred background asynchronously. When the load
 * completes, it builds the UI, hands the UI OnMenuClick as its callback, sets the background and
 * calls Main.PageUnlock. Each menu choice switches to its own list or sell page controller.
 * Deactivation drops the UI reference and releases both resources under the same keys used to load
 * them.
 */
using UnityEngine;

public class EnhanceTopCtrl : BasePageCtrl
{
    //========================================
    // 定数
    //========================================
    private const string RES_KEY_UI = "ui_enhance_top";
    private const string RES_KEY_BG = "bg_enhance_top";

    //========================================
    // 列挙型
    //========================================
    public enum EnhanceMenu
    {
        CharacterEnhance,
        CharacterEvolution,
        EquipmentEnhance,
        EquipmentEvolution,
        SellEquipments,
        ItemEvolutionList,
    }

    //========================================
    // メンバ変数
    //========================================
    private ResMng.Item[] items;

    //The UI display parent object.
    private UIPageEnhanceTop ui;

    //========================================
    // メソッド
    //========================================
    private void Awake()
    {
        // These keys must match the ones later passed to CreateUI, SetBG, DestroyUI and Unload.
        // The array is built in Awake so it exists before OnActive starts the load.
        items = new ResMng.Item[] {
            new ResMng.Item(RES_KEY_UI, "PageEnhanceTop/UIPageEnhanceTopRoot"),
			new ResMng.Item (RES_KEY_BG, "Backgrounds/bg_blur")
        };
    }

    public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);
        HomeCtrl homeCtrl = Main.Pages.HomeCtrl;
        HomeCtrl.TitleSetting title_setting = HomeCtrl.TitleSetting.Localize("DIC_TITLE_ENHANCE");
        homeCtrl.SetupHeaderFooter(
            true, true,
            false, false,
            title_setting,
            null, null, null
        );

        AudioPlayer audioPlayer = AudioPlayer.GetInstance();
        audioPlayer.PlayBGM(BgmType.BgmMyPage);

        // UI creation, background and unlock all run inside the load callback, so nothing touches
        // the UI before its resources are ready.
        Main.Res.Load(items, () => {
            ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPageEnhanceTop>();
            this.UiSetup();
            Main.SetBG(RES_KEY_BG);
            MainPageUnlock(oldCtrl);
        });
    }

    public override void OnDeactive(System.Type newCtrl)
    {
        base.OnDeactive(newCtrl);
        // The reference is cleared before the UI object is destroyed, so this controller holds no
        // link to a destroyed component.
        this.ui = null;

        Main.Res.DestroyUI(RES_KEY_UI, true);
        Main.Res.Unload(RES_KEY_BG);
    }

    private void UiSetup()
    {
        // The created root is activated before the callback is wired into it.
        ui.gameObject.SetActive(true);
        ui.Setup(this.OnMenuClick);
    }

    private void OnMenuClick(EnhanceTopCtrl.EnhanceMenu clickedMenu)
    {
        // Any value not listed falls through and leaves the current page unchanged.
        switch (clickedMenu)
        {
            case EnhanceMenu.CharacterEnhance:
                Main.ChangePage<CharacterEnhanceListCtrl>(null, true);
                break;
            case EnhanceMenu.CharacterEvolution:
                Main.ChangePage<CharacterEvolutionListCtrl>(null, true);
                break;
            case EnhanceMenu.EquipmentEnhance:
                Main.ChangePage<EquipmentEnhanceListCtrl>(null, true);
                break;
            case EnhanceMenu.EquipmentEvolution:
                Main.ChangePage<EquipmentEvolutionListCtrl>(null, true);
                break;
            case EnhanceMenu.SellEquipments:
                Main.ChangePage<SellEquipmentsCtrl>(null, true);
                break;
            case EnhanceMenu.ItemEvolutionList:
                Main.ChangePage<ItemEvolutionListCtrl>(null, true);
                break;
        }
    }

    private void MainPageUnlock(System.Type oldCtrl)
    {
        // The unlock happens the same way whatever oldCtrl is.
        Main.PageUnlock(true);
    }
}
