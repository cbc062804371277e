/*
 * Shows the item list page. It loads the list UI and background, then fills the list with each
 * item from BaseItemsPeer.RetrieveAll that passes IsVisibleItem, paired with the user's count for
 * that id. The header gets a localized title and a back button to the "menu" page. Items are shown
 * if their type is Material or later, or if they are Evolution items with ids from 10000 upward.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ItemListCtrl : BasePageCtrl
{
    private const string RES_KEY_UI = "ui_menu_item_list";
    private const string RES_KEY_BG = "bg_menu_item_list";
    private const string RES_PATH_UI = "PageCommon/UIPageItemsList";
    private const string RES_PATH_BG = "Backgrounds/bg_blur";
    private UIPageItemsList ui;

    public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);

        var ui_res = new ResMng.Item(RES_KEY_UI, RES_PATH_UI);
        var bg_res = new ResMng.Item(RES_KEY_BG, RES_PATH_BG);

        ResMng.Item[] res = new ResMng.Item[]
        {
			ui_res, bg_res
        };

        System.Action onLoadComplete = () => {
            ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageItemsList>();
            SetupUI();

            Main.SetBG(RES_KEY_BG);
            Main.PageUnlock();
        };


        Main.Res.Load(res, onLoadComplete);
    }

    public override void OnDeactive(System.Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        // Unity's bool check on the component is false until the load callback has created the UI,
        // so cleanup runs only after a completed load.
        if (ui) {
            Main.Res.DestroyUI(RES_KEY_UI, true);
            Main.Res.Unload(RES_KEY_BG);
        }
    }

    void SetupUI()
    {
        Main.Pages.HomeCtrl.SetupHeaderFooter(
            showHeader: true,
            showFooter: true,
            showBack: true,
            UNUSE: false,
            titleOrNull: GetTitleSetting(),
            backButtonToPage: "menu",
            backButtonArgs: null, upperRightArea: null);

        ui.Setup(GetItemInventories(), ItemThumbnailLoadHandler);
    }

    private HomeCtrl.TitleSetting GetTitleSetting()
    {
        return HomeCtrl.TitleSetting.Localize("DIC_HEADER_TITLE_ITEM_LIST");
    }

    private List<ViewModel.ItemInventory> GetItemInventories()
    {
        // Sorted by ascending id, so the list order does not depend on retrieval order.
        var items = BaseItemsPeer
            .RetrieveAll()
            .Where(item => IsVisibleItem(item))
            .OrderBy(item => item.Id());

        return items.Select(item =>
            new ViewModel.ItemInventory(item, Main.Model.User.GetItemInventoryCountByItemId(item.Id())))
            .ToList();
    }

    private bool IsVisibleItem(Items item)
    {
        // Depends on the enum's declaration order: every ItemType at or after Material passes.
        if (item.GetItemType() >= ItemType.Material)
        {
            return true;
        }

        // Evolution items need an id of at least 10000; for example, id 9999 is hidden and 10000
        // is shown.
        if (item.GetItemType() == ItemType.Evolution && item.Id() >= 10000)
        {
            return true;
        }

        return false;
    }
}
