/*
 * Drives the shop page. On activation it plays the page music and makes sure a birthday is
 * registered. It then checks that parental consent is stored or not needed. Only after that does
 * it fetch the purchasable products, load the UI and background resources, and build the list.
 * Init must run first so the shop model holds this controller's purchase callbacks. A cell click
 * shows a progress dialog, sets showDialog and starts a purchase. The model's callback then closes
 * that dialog, rebuilds the list from the new product set and shows a result dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;


public class ShopCtrl : BasePageCtrl, IPageEventReceiver
{
    private const string RES_KEY_UI = "ui_shop";
    private const string RES_KEY_BG = "bg_shop";

    /// <summary>
    /// Resources loaded together in Setup before the UI is built. They are filled in Awake so they
    /// exist before OnActive runs.
    /// </summary>
    ResMng.Item[] items;
    /// <summary>
    /// Current page UI. It stays null until the first product list arrives, and UpdateUi,
    /// OnPurchaseComplete and OnDeactive check it.
    /// </summary>
    UIPageShop ui;

    /// <summary>
    /// True from the moment a cell click opens the progress dialog until a purchase callback closes
    /// it. The callbacks delete that dialog only when this page opened it.
    /// </summary>
    bool showDialog;


    void Awake()
    {
        items = new ResMng.Item[]
        {
            new ResMng.Item (RES_KEY_UI, "PageShop/UIPageShopRoot"),
            new ResMng.Item (RES_KEY_BG, "Backgrounds/bg_blur"),
        };
    }


    public void Init()
    {
        Main.Model.Shop.Init(
            OnPurchaseComplete,
            OnPurchaseFailed
        );
    }

    void UpdateUi(IEnumerable<ShopProduct> products)

    {
        // An existing UI is destroyed first, so a refreshed product list after a purchase replaces
        // the old cells instead of adding a second page.
        if (ui)
        {
            ui = null;
            Main.Res.DestroyUI(RES_KEY_UI);
        }
        
        ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageShop>();

        ui.SetUp(products.ToArray(), OnCellClick, OnActOnSettlementClick, OnActOnSpecifiedClick);
    }
    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);

        AudioPlayer.GetInstance().PlayBGM(BgmType.BgmMyPage);

        // Setup runs only after the birthday and consent checks pass. If the guardian declines, it
        // never runs and the page returns home.
        ShowParentConsentDialogsIfNeed(() => Setup(oldCtrl, pageEvent));
    }

    private void Setup(Type oldCtrl, IPageEvent pageEvent)
    {
        // Falls back to home when the page was opened without this controller's PageEvent, for
        // example with another event type or null.
        string backPage = "home";
        
        var backEvent = pageEvent as PageEvent;
        if (null != backEvent)
        {
            backPage = backEvent.BackPage;
        }

        // This progress dialog covers both the product request and the resource load, and each
        // outcome path deletes it.
        UIDialogProcess.Create(Main.Res);

        Main.Model.Shop.GetPurchasableProducts(
            products =>
            {

                // Resources load only after the products arrive, so the UI is built from a ready
                // list. The page is unlocked as the last step.
                Main.Res.Load(items, () =>
                    {


                    UIDialogProcess.Delete();

                    SetupHomeElement(backPage);
                    UpdateUi(products);

                    Main.SetBG(RES_KEY_BG);
                        Main.PageUnlock(true);
                    });
            },
            isAppHandleError =>
            {
                UIDialogProcess.Delete();

                // If the app has already handled the error, nothing more is shown; otherwise the
                // app restarts and shows an error.
                if (!isAppHandleError)
                {
                    Main.Error.RestartAndShowError();
                }
            }
        );
        TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.ShopTop);
    }

    public override void OnDeactive(Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        // Both the UI and the background are released only when the UI was built.
        if (ui)
        {
            Main.Res.DestroyUI(RES_KEY_UI);
            Main.Res.Unload(RES_KEY_BG);
        }
    }

    private void SetupHomeElement(string backPage)
    {
        Main.Pages.HomeCtrl.SetupHeaderFooter(
            true,
            true,
            true,
            false,
            new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_SHOP")),
            backPage
        );
    }

	void OnPurchaseComplete(ShopProduct product, IEnumerable<ShopProduct> newPurchasableProducts)
    {
        // The progress dialog is closed only if a cell click opened it.
        if (showDialog)
        {
            UIDialogProcess.Delete();
            showDialog = false;
        }

        // A null product set, or a page with no UI, skips the rebuild.
        if (null != newPurchasableProducts && ui)
        {
            UpdateUi(newPurchasableProducts);
        }

        // Purchase tracking is sent only when the model reports which product was bought.
        if (null != product)
        {
			TapjoyHelper.TrackPurchase(product.ProductId, product.CurrencyCode, (double)product.Price);
			Partytrack.sendPayment(product.ProductId, 1, product.CurrencyCode, (double)product.Price);
        }

        string text = Localization.Get("DIC_SHOP_SUCCESS_PURCHASE");
        var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        // The title falls back to a generic text when product is null, while the message is always
        // the success text.
        dialog.Setup( null != product ? product.Title : Localization.Get("DIC_SHOP_PURCHASED_DEFAULT_TITLE"), text, null );
    }

    void OnPurchaseFailed(ShopModel.PurchaseError error)
    {
        if(showDialog)
        {
            UIDialogProcess.Delete();
            showDialog = false;
        }

        string text = null;
        switch (error)
        {
            // App-handled errors return before any dialog is shown; each other listed error picks
            // its own message text.
            case ShopModel.PurchaseError.AppHandleError:
                return;
            case ShopModel.PurchaseError.NotPurchasable:
                text = Localization.Get("DIC_SHOP_ERROR_NOT_PURCHASABLE");
                break;
            case ShopModel.PurchaseError.Canceled:
                text = Localization.Get("DIC_SHOP_CANCELED_PURCHASE");
                break;
            case ShopModel.PurchaseError.Error:
                text = Localization.Get("DIC_SHOP_ERROR_PURCHASE");
                break;
            case ShopModel.PurchaseError.NotInited:
                text = Localization.Get("DIC_GACHA_SHOP_ERROR_NOT_INIT");
                break;
        }
        // An error value not listed above leaves text null, so no dialog appears.
        if (null != text)
        {
            var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
            dialog.Setup( Localization.Get("DIC_GACHA_SHOP_ERROR_TITLE"), text, null );
        }
    }

	protected void OnCellClick(ShopProduct product)
	{
        // This progress dialog stays open until OnPurchaseComplete or OnPurchaseFailed deletes it.
        UIDialogProcess.Create (Main.Res).SetMessage (Localization.Get ("DIC_COMMON_DIALOG_MESSAGE_ACCESSING"));
        showDialog = true;

        Main.Model.Shop.Purchase(product);
    }

    private bool IsAdult()
    {
        // The age check uses the server-time year and month, not the device clock.
        return Main.Model.User.IsAdult(Main.Model.Api.ServerTime.YearInJst, Main.Model.Api.ServerTime.MonthInJst);
    }

    private bool IsParentConsented()
    {
        return ShopPlayerPrefs.IsFinishConsent();
    }

    private void SaveParentConsent()
    {
        ShopPlayerPrefs.FinishConsent();
    }

    private void ShowParentConsentDialogsIfNeed(System.Action consented)
    {
        RegisterBirthdayIfNeed(() =>
        {
            // Consent already stored, or an adult player, skips the consent dialog.
            if (IsParentConsented() || IsAdult())
            {
                consented();
                return;
            }

            // Consent is saved only when accepted, so after a decline the dialog appears again on
            // the next visit. Declining shows an error whose button unlocks the page and returns
            // to HomeCtrl.
            UIDialogParentConsent.Show(Main.Res, isConsented =>
            {
                if (isConsented)
                {
                    SaveParentConsent();
                    consented();
                }
                else
                {
                    Main.Error.ShowError(
                        Localization.Get("DIC_PARENT_CONSENT_ERROR_DIALOG_TITLE"),
                        Localization.Get("DIC_PARENT_CONSENT_ERROR_DIALOG_MESSAGE"),
                        Localization.Get("DIC_PARENT_CONSENT_ERROR_DIALOG_BUTTON"),
                        () =>
                        {
                            Main.PageUnlock(false);
                            Main.ChangePage<HomeCtrl>(null);
                        });
                }
            });
        });
    }

    private void RegisterBirthdayIfNeed(Action registered)
    {
        // A stored birthday continues straight away. Otherwise the picker opens, and its OK goes
        // through the confirmation dialog, whose answer decides whether the picker finishes.
        if (!Main.Model.User.IsNullBirthday())
        {
            registered();
            return;
        }

        UIDialogRegisterBirthday.Show(Main.Res, Main.Model.Api.ServerTime.YearInJst, Main.Model.Api.ServerTime.MonthInJst,
            Main.NGUIDialogCamera, (year, month, age, confirmed) =>
            {
                UIDialogConfirmBirthday.Show(Main.Res, year, month, age, confirmed);
            }, (year, month) =>
            {
                UIDialogProcess.Create(Main.Res);
                // On success the progress dialog closes and the chain moves on to the consent
                // check. On failure registered is never called, so the shop setup does not run.
                Main.Model.User.RegisterPlayerBirthday(year, month, () =>
                {
                    UIDialogProcess.Delete();
                    registered();
                }, isAppHandleError =>
                {
                    UIDialogProcess.Delete();
                    if (!isAppHandleError)
                    {
                        Main.Error.ShowError();
                    }
                });
            });
    }

    private void OnActOnSettlementClick()
    {
        Main.ShowActOnSettlementDialog(() => { });
    }

    private void OnActOnSpecifiedClick()
    {
        Main.ShowActOnSpecifiedCommercialTransactions(() => { });
    }

    public bool OnReceivedEvents(IPageEvent pageEvent)
    {
        // Handles only the free-stone click. Returning false leaves every other event unhandled
        // here.
        if (ArgsPageEventParser.Parse(pageEvent, "ShopFreeStoneClick"))
        {
            TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.FreeStone);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Passed when opening the shop to name the page the header back button returns to.
    /// </summary>
    public class PageEvent : IPageEvent
    {
        public PageEvent(string backPage)
        {
            BackPage = backPage;
        }

        public string BackPage { get; private set; }
    }
}
