/*
 * Drives the item-evolution page. Activation loads the page UI and the background together; once
 * loading completes, it builds the list, sets up the header and footer, and unlocks the page.
 * Tapping a cell checks the user's inventory against every requirement of that source item. If all
 * are met, it opens a confirmation dialog that lists what will be spent. Confirming sends the
 * evolve request behind a process dialog: success shows a result dialog whose OK rebuilds the
 * list, and failure may show the common error dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemEvolutionListCtrl : BasePageCtrl
{
    private const string RES_KEY_UI = "ui_item_evolution_list";
    private const string RES_KEY_BG = "ui_item_evolution_list_bg";
    private const string RES_PATH_UI = "PageItemEvolutionList/UIPageItemEvolutionListRoot";
    private const string RES_PATH_BG = "Backgrounds/bg_blur";
    private const string RES_PATH_CONFIRM_DIALOG = "PageItemEvolutionList/UIItemEvolutionConfirmDialog";
    private const string RES_PATH_RESULT_DIALOG = "PageItemEvolutionList/UIItemEvolutionResultDialog";

    /// <summary>
    /// Set in the load callback and cleared in OnDeactive; Setup dereferences it, so Setup can only
    /// run after loading has completed.
    /// </summary>
    private UIPageItemEvolutionList itemEvolutionListUi;

    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);

        var uiResource = new ResMng.Item(RES_KEY_UI, RES_PATH_UI);
        var bgResource = new ResMng.Item(RES_KEY_BG, RES_PATH_BG);
        var resources = new ResMng.Item[] { uiResource, bgResource };

        // All UI work waits for this callback, and PageUnlock is called only after the UI has been
        // created and filled.
        Action onLoadComplete = () =>
        {
            itemEvolutionListUi = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageItemEvolutionList>();
            Setup();

            Main.SetBG(RES_KEY_BG);
            Main.PageUnlock();
        };

        Main.Res.Load(resources, onLoadComplete);
    }

    public override void OnDeactive(Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        // The reference is cleared alongside destroying the UI and unloading the background, so
        // nothing here still points at the destroyed component.
        itemEvolutionListUi = null;
        Main.Res.DestroyUI(RES_KEY_UI, true);
        Main.Res.Unload(RES_KEY_BG);
    }

    private void Setup()
    {
        // The back button leads to the page keyed "enhance_top"; no title and no upper-right
        // content are set.
        Main.Pages.HomeCtrl.SetupHeaderFooter(
            showHeader: true, 
            showFooter: true,
            showBack: true,
            UNUSE: false,
            titleOrNull: null, 
            backButtonToPage: "enhance_top",
            backButtonArgs: null,
            upperRightArea: null);

        itemEvolutionListUi.gameObject.SetActive(true);
        // Setup is also the OK handler of the result dialog, so running it again rebuilds every
        // cell from the current evolution info lists.
        itemEvolutionListUi.Setup(
            Main.Model.User.GetItemEvolutionInfoLists(),
            OnItemsCellClick,
            ItemThumbnailLoadHandler);
    }

    private void OnItemsCellClick(UInt64 sourceItemId)
    {
        // A tap on an item whose requirements are unmet does nothing: no dialog and no message.
        if (!IsEvolutionAvailable(sourceItemId))
        {
            return;
        }

        var itemData = Main.Model.Mst.GetItem(sourceItemId);
        var evolutionRequirements = itemData.EvolutionRequirementsOfSameSourceItem;

        var sourceItemIds = new List<ulong>();
        var sourceItemNames = new List<string>();
        var spendItemCounts = new List<ulong>();

        // Builds three parallel arrays with one entry per requirement, in requirement order; the
        // confirm dialog reads them with a shared index.
        foreach (var requiremensts in evolutionRequirements)
        {
            sourceItemIds.Add(requiremensts.SourceItemId());
            sourceItemNames.Add(Main.Model.Mst.GetItem(requiremensts.SourceItemId()).Name());
            spendItemCounts.Add(requiremensts.Count());
        }

        var confirmDialog = Main.Res.CreateDialog(Resources.Load(RES_PATH_CONFIRM_DIALOG)).
                                    GetComponent<UIItemEvolutionConfirmDialog>();
        confirmDialog.Setup(
            sourceItemIds.ToArray(), 
            sourceItemNames.ToArray(), 
            spendItemCounts.ToArray(), 
            itemData.EvolvedItem.Id(), 
            itemData.EvolvedItem.Name(),
            OnEvolutionClick, 
            ItemThumbnailLoadHandler);
    }

    private bool IsEvolutionAvailable(ulong sourceItemId)
    {
        var itemData = Main.Model.Mst.GetItem(sourceItemId);
        var evolutionRequirements = itemData.EvolutionRequirementsOfSameSourceItem;
        // A null requirement list means the item cannot evolve. An empty list skips the loop and
        // returns true.
        if (evolutionRequirements == null)
        {
            return false;
        }

        foreach (var requiremensts in evolutionRequirements)
        {
            var itemInventory = Main.Model.User.GetItemInventoryByItemId(requiremensts.SourceItemId());
            // Missing inventory counts as not enough. Example: a requirement of 5 fails with 3
            // owned and passes with 5; every requirement must pass.
            if (itemInventory == null || (itemInventory.Count() < requiremensts.Count()))
            {
                return false;
            }
        }
        return true;
    }

    private void OnEvolutionClick(UInt64 evolvedItemId)
    {
        // The process dialog stays up while the request runs, and both callbacks delete it before
        // doing anything else.
        UIDialogProcess.Create(Main.Res);

        Action onSucceeded = () =>
        {
            UIDialogProcess.Delete();
            var resultDialog = Main.Res.CreateDialog(Resources.Load(RES_PATH_RESULT_DIALOG)).
                                        GetComponent<UIItemEvolutionResultDialog>();
            resultDialog.Setup(
                evolvedItemId,
                Main.Model.Mst.GetItem(evolvedItemId).Name(),
                onOkClick: () => Setup(),
                loadThumbnailTexture: ItemThumbnailLoadHandler);
        };

        // When isAppHandleError is true, no dialog is shown here; otherwise the common error
        // dialog appears.
        Action<bool> onFailed = (isAppHandleError) =>
        {
            UIDialogProcess.Delete();
            if(!isAppHandleError) { Main.Error.ShowCommonErrorDialog(); }
        };

        Main.Model.User.EvolveItem(evolvedItemId, onSucceeded, onFailed);
    }
}
