/*
 * Drives the promotion-present page. On activation it shows a progress dialog, fetches the ids of
 * characters already in the present box, loads the page's UI and background, and then builds one
 * sub page per displayable promotion inside UIPagePromotionPresent. Tapping a present opens
 * UIPresentGetDetailsDialog; its OK claims the present and then offers a move to the present box
 * list. Tapping a character or equipment cell opens its description page, and this page stays
 * hidden until back is pressed. The uiTop field is the shared state: SetupUiTop sets it, every
 * later step reads it, and OnDeactive clears it while destroying the loaded resources.
 */
using System;
using System.Linq;
using Stylish;
using UnityEngine;

public sealed class PromotionPresentCtrl : BasePageCtrl
{
    const string RES_KEY_TOP_UI = "ui_promotion_present_top";
    const string RES_KEY_BG = "bg_promotion_present";

    /// <summary>
    /// Resources loaded as one batch in OnActive; their keys match the ones OnDeactive destroys and
    /// unloads.
    /// </summary>
    ResMng.Item[] items;

    UIPagePromotionPresent uiTop;

    void Awake()
    {
        items = new[] {
            new ResMng.Item(RES_KEY_TOP_UI, "PagePromotionPresent/UIPagePromotionPresentRoot"),
            new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_enhance_default"),
        };
    }

    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);

        // This progress dialog stays up through both the fetch and the resource load. It is
        // removed at the end of the load callback, or by apiErrorHandler if the fetch fails.
        UIDialogProcess
            .Create(Main.Res)
            .SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_INITIALIZE"));

        AudioPlayer.GetInstance().PlayBGM(BgmType.BgmMyPage);

        var model = Main.Model.Present;
        // Handles failure of the present-box fetch only; the Res.Load call below is given no error
        // callback.
        Action<Stylish.Error>
            apiErrorHandler = (Stylish.Error error) => {
                UIDialogProcess.Delete();
                Main.Error.ShowError(error);
            };

        // The fetch runs first and the load second, because BuildPromotionPages needs the
        // character ids, so the resource load is started from inside the fetch's success callback.
        model.GetCharacterIdsInPresentBox
            (
                (characterIdsInPresentBox) =>
                    Main.Res.Load(
                        items,
                        () => {
                            // SetupUiTop must run before BuildPromotionPages, which returns
                            // without building anything while uiTop is not set.
                            SetupUiTop();
                            Main.SetBG(RES_KEY_BG);
                            Main.PageInit();
                            BuildPromotionPages(characterIdsInPresentBox.ToArray());
                            SetupHeaderAndFooter();

                            uiTop.gameObject.SetActive(true);

                            Main.PageUnlock(true);
                            UIDialogProcess.Delete();
                        }
                    ),
                apiErrorHandler
            );
    }

    void SetupUiTop()
    {
        uiTop = Main.Res
            .CreateUI(RES_KEY_TOP_UI)
            .GetComponent<UIPagePromotionPresent>();
        uiTop.loadHeaderButtonTextureForPromotionId = ((promotionId, textureHandler) =>
            Main.Image.LoadPromotionPresentHeaderButtonImage(promotionId, textureHandler));
        uiTop.didShowSubPage = (subPage) =>
            SetupHeaderAndFooter();
    }

    private void BuildPromotionPages(ulong[] characterIdsInPresentBox)
    {
        if (!uiTop) {
            return;
        }

        uiTop.RemoveAllSubPages();

        var promotions = Main.Model.User.GetDisplayablePromotions();

        #region create PresentThumbnailTexturesLoader
        // One loader is shared by every sub page built in this pass.
        var loader = new PresentThumbnailTexturesLoader(
            characterThumbnailTextureLoader: CharaThumbnailLoadHandler,
            equipmentThumbnailTextureLoader: EquipThumbnailLoadHandler,
            itemThumbnailTextureLoader: ItemThumbnailLoadHandler,
            chatStampThumbnailTextureLoader: LoadChatStampPresentThumbnailImage
        );
        #endregion

        foreach (var promotion in promotions) {
            // Each promotion's presents are resolved using the ids already in the present box.
            var presents = Main.Model.User.GetPromotionPresentsForPromotion(promotion, characterIdsInPresentBox);

            uiTop.AddSubPage(promotion,
            subPage => {
                subPage.loadBannerTexture = (promotionId, textureHandler) =>
                    Main.Image.LoadPromotionPresentBannerImage(promotionId, textureHandler);
                subPage.Setup(promotion, presents,
                    present =>
                        ShowConfirmDialog(present),
                    cell => {
                        // Only character and equipment presents open a description page; a tap on
                        // a cell of any other present type does nothing.
                        var charaInfo = cell.PresentInfo as CharacterPresentInfo;
                        var equipInfo = cell.PresentInfo as EquipmentPresentInfo;
                        if (charaInfo != null) {
                            Main.Pages.CharaDescriptionDialog.ShowForCharacterOnly(
                                charaInfo.Character.Id(),
                                onBack: () => {
                                    uiTop.gameObject.SetActive(true);
                                    SetupHeaderAndFooter();
                                },
                                onSetupFinished: () => {
                                    // This page is hidden only once the description page has
                                    // finished setting up. onBack shows it again and reapplies
                                    // this page's header and footer.
                                    uiTop.gameObject.SetActive(false);
                                },
                                isRestricted: false
                            );
                        } else if (equipInfo != null) {
                            Main.Pages.EquipmentDescriptionCtrl.Show(
                                equipInfo.Equipment.Id(),
                                1,
                                (ulong) equipInfo.Equipment.GetElementType(),
                                onBack: (_) => {
                                    uiTop.gameObject.SetActive(true);
                                    SetupHeaderAndFooter();
                                },
                                onSetupFinished: () => {
                                    uiTop.gameObject.SetActive(false);
                                }
                            );
                        }
                    },
                    loader);
            });
        }

        // Opens the first promotion's sub page, which fires didShowSubPage and so refreshes the
        // header and footer. First throws InvalidOperationException if GetDisplayablePromotions
        // returned nothing.
        uiTop.ShowSubPage(promotions.First().Id);
    }

    public override void OnDeactive(Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        // Cleared before the root UI is destroyed; BuildPromotionPages treats an unset uiTop as
        // nothing to build.
        uiTop = null;

        Main.Res.DestroyUI(RES_KEY_TOP_UI, true);
        Main.Res.Unload(RES_KEY_BG);
    }

    void ShowConfirmDialog(UserModel.PromotionPresent promotionPresent)
    {
        var title = Localization.Get("DIC_PROMOTION_PRESENT_TITLE");
        var description = Localization.Get("DIC_PROMOTION_PRESENT_CONFIRM_DIALOG_MESSAGE");
        var presentDetails = PresentInfo.Create(promotionPresent.Present, title, description);

        var dialog = UIPresentGetDetailsDialog.Create(Main.Res);
        // The empty cancel action is not null, so the dialog shows its two-button frame and its
        // Android back handler can close it.
        dialog.Setup(presentDetails,
            new PresentThumbnailTexturesLoader(
                characterThumbnailTextureLoader: CharaThumbnailLoadHandler,
                equipmentThumbnailTextureLoader: EquipThumbnailLoadHandler,
                itemThumbnailTextureLoader: ItemThumbnailLoadHandler,
                chatStampThumbnailTextureLoader: LoadChatStampPresentThumbnailImage),
            () => Receive(promotionPresent),
            () => { });
    }

    /// <summary>
    /// Claims the present, then shows a single-button confirmation whose button, whatever its type,
    /// moves to PresentBoxListCtrl.
    /// </summary>
    void Receive(UserModel.PromotionPresent present)
    {
        Receive(present, () => {
            var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
            dialog.SetButtonLabel(UIDialog.ButtonType.Positive, Localization.Get("DIC_COMMON_BUTTON_OK"));
            dialog.Setup(
                Localization.Get("DIC_PROMOTION_PRESENT_TITLE"),
                Localization.Get("DIC_PROMOTION_PRESENT_RECEIVED_DIALOG_MESSAGE"),
                (buttonType) => {
                    Main.ChangePage<PresentBoxListCtrl>();
                }
            );
        });
    }

    /// <summary>
    /// The claim request is wrapped in a progress dialog that is removed on both success and
    /// failure. A generic error is shown only when the failure callback reports that the app did
    /// not handle the error itself.
    /// </summary>
    void Receive(UserModel.PromotionPresent present, Action onSuccess)
    {
        UIDialogProcess.Create(Main.Res)
            .SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_ACCESSING"));

        Main.Model.User.ReceivePromotionPresent(present,
            () => {
                UIDialogProcess.Delete();
                onSuccess();
            },
            isAppHandleError => {
                UIDialogProcess.Delete();
                if (!isAppHandleError) {
                    Main.Error.ShowError((string)null, null, null, null);
                }
            }
        );
    }

    /// <summary>
    /// Called after the first build, after each sub page is shown and after returning from a
    /// description page, so the bar keeps the promotion-present title.
    /// </summary>
    void SetupHeaderAndFooter()
    {
        Main.Pages.HomeCtrl.SetupHeaderFooter(
            true,
            true,
            false, false,
            new HomeCtrl.TitleSetting(Localization.Get("DIC_PROMOTION_PRESENT_TITLE")),
            null, null, null
        );
    }
}
