/*
 * Drives the gacha page: it loads the top and result UIs, lists the playable gachas as pages, and
 * runs a draw from the cost check through the server request, the reveal animation and the result
 * display. State moves through three modes (Top, Play, Result) via ChangeMode, which also rebuilds
 * the header and footer through SetupNavigation. A reserved gacha id decides which page is shown
 * first when returning to Top; it is set by an incoming page event or by the last drawn package.
 * The isComplete flag blocks a second draw while one is being requested. Unit and result resources
 * load asynchronously, and unit callbacks check isActive so that units arriving after the page
 * closes are destroyed.
 */
using System;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;


public sealed class GachaCtrl : BasePageCtrl, IPageEventReceiver
{
    /// <summary>
    /// Page event that opens the gacha page on a given gacha; OnActive copies its GachaId into
    /// ReserveGachaPageId, so that page is placed first and shown.
    /// </summary>
    public class PageEvent : IPageEvent
    {
        public PageEvent(ulong gachaId)
        {
            GachaId = gachaId;
        }

        public ulong GachaId { get; private set; }
    }

    /// <summary>
    /// Event names matched by OnReceivedEvents; in Result mode BACK_TO_TOP is also handed to the
    /// header.
    /// </summary>
    public static class Events
    {
        public const string BACK_TO_TOP = "gacha_back_to_top";
        public const string TRANSITION_TO_SHOP = "shop";
    }

    private enum GachaMode
    {
        Top, Play, Result
    }

    /// <summary>
    /// Scale applied to every spine unit this controller parents, both in the result preview and in
    /// CreateGachaCharacterSpineUnit.
    /// </summary>
    private static readonly Vector3 SPINE_SCALE = Vector3.one * 50;

    private const string RES_KEY_TOP_UI = "ui_gacha_top";
    private const string RES_KEY_RESULT_UI = "ui_gacha_result";
    private const string RES_KEY_BG = "bg_gacha";

    /// <summary>
    /// Target point for the face in the single-draw cut-in, in screen pixels relative to the screen
    /// center with y pointing up; SetupResultSingleCharacter offsets the texture so the face lands
    /// here.
    /// </summary>
    private readonly Vector2 CHARA_TEXTURE_FACE_POSITION_FROM_SCREEN_CENTER = new Vector2(-96f, 320f);

    /// <summary>
    /// Pool picked from at random for the voice played during the reveal animation.
    /// </summary>
    private static readonly VoiceType[] specialSkillVoiceTypes = new VoiceType[]
    {
        VoiceType.SpecialSkill1,
        VoiceType.SpecialSkill2,
        VoiceType.SpecialSkill3,
        VoiceType.SpecialSkill4,
        VoiceType.SpecialSkill5,
    };

    /// <summary>
    /// Pool picked from at random when the voice button on a single character result is pressed.
    /// </summary>
    private static readonly VoiceType[] voiceTypes = new VoiceType[]
    {
        VoiceType.Conversation1,
        VoiceType.Conversation2,
        VoiceType.Conversation3,
        VoiceType.Conversation4,
        VoiceType.Service1,
        VoiceType.Service2,
        VoiceType.Service3,
        VoiceType.Service4,
    };

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to 4 over
    /// the five entries.
    /// </summary>
    VoiceType GetRandomSpecialSkillVoiceType()
    {
        return specialSkillVoiceTypes[UnityEngine.Random.Range(0, specialSkillVoiceTypes.Length)];
    }

    private ResMng.Item[] items;
    private UIPageGacha uiTop;
    private UIPageGachaResult uiResult;
    private SpineUnit spineUnit;

    private GachaPackage _lastDrawPackage;
    /// <summary>
    /// Setting this also reserves the package's gacha id as the page to return to, and setting null
    /// clears the reservation. After a draw, Top mode therefore reopens on the gacha just drawn.
    /// </summary>
    private GachaPackage LastDrawPackage
    {
        get { return _lastDrawPackage; }
        set
        {
            _lastDrawPackage = value;
            ReserveGachaPageId = value == null ? null : (ulong?)value.GachaId;
        }
    }

    private ulong? ReserveGachaPageId { get; set; }
    private ulong? CurrentGachaPageId { get; set; }
    /// <summary>
    /// Gacha list from the last BuildGachaPages call; ChangeMode and the expired-draw handler look
    /// ids up here, so it must be refreshed whenever pages are rebuilt.
    /// </summary>
    private List<GachaModel.Gacha> showedPlayableGacha = new List<GachaModel.Gacha>();

    private GachaMode CurrentGachaMode;
    /// <summary>
    /// False while a draw is being requested; StartGacha then returns early, so taps on draw or
    /// redraw cannot start a second request.
    /// </summary>
    private bool isComplete = true;

    /// <summary>
    /// Registers the texture loaders on the UI classes as static delegates, so they are shared by
    /// every instance of those classes rather than tied to this page.
    /// </summary>
    private void Awake()
    {
        items = new[]
        {
            new ResMng.Item(RES_KEY_TOP_UI, "PageGacha/UIPageGachaRoot"),
            new ResMng.Item(RES_KEY_RESULT_UI, "PageGacha/UIPageGachaResultRoot"),
            new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_enhance_default")
        };

        UIPageGacha.loadHeaderButtonTexture = (gachaId, textureHandler) =>
        {
            Main.Image.LoadGachaHeaderButtonImage(gachaId, textureHandler);
        };

        UIGacha.loadBannerTexture = (gachaId, textureHandler) =>
        {
            Main.Image.LoadGachaBannerImage(gachaId, textureHandler);
        };

        UIGachaFeature.loadFeatureTexture = (gachaId, featureId, textureHandler) =>
        {
            Main.Image.LoadGachaFeatureImage(gachaId, featureId, textureHandler);
        };
    }

    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);
        // The progress dialog stays up through resource loading and is removed by the Top mode
        // callback at the end of the load callback.
        UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_INITIALIZE"));

        AudioPlayer.GetInstance().PlayBGM(BgmType.BgmMyPage);

        // Any other event type keeps the existing reservation, which may still hold the last drawn
        // gacha.
        var gachaPageEvent = pageEvent as PageEvent;
        if (gachaPageEvent != null)
        {
            ReserveGachaPageId = gachaPageEvent.GachaId;
        }

        // The UI objects exist only after this callback, so code touching uiTop or uiResult relies
        // on the load having finished. Pages are built before ChangeMode because Top mode picks a
        // page from showedPlayableGacha.
        Main.Res.Load(items, () =>
        {
            uiTop = Main.Res.CreateUI(RES_KEY_TOP_UI, false).GetComponent<UIPageGacha>();
            SetupUIPageGacha(uiTop);
            uiResult = Main.Res.CreateUI(RES_KEY_RESULT_UI, false).GetComponent<UIPageGachaResult>();
            SetupUIResult(uiResult);
            Main.SetBG(RES_KEY_BG);
            Main.PageInit();

            BuildGachaPages();
            ChangeMode(GachaMode.Top, () => UIDialogProcess.Delete());
        });
    }

    void SetupUIPageGacha(UIPageGacha uiPageGacha)
    {
        // Runs when the top UI shows a gacha page. The page id is stored first so that
        // SetupNavigation titles the header with that gacha's name.
        uiPageGacha.didShowPage = delegate(UIGacha shownUiGacha)
        {
            CurrentGachaPageId = shownUiGacha.GachaId;
            SetupNavigation();
            var gacha = BaseGachasPeer.RetrieveByPK(shownUiGacha.GachaId, null);
            
            // Only gachas with a playable count get a remaining-draw figure on their draw button.
            if (gacha.PlayableCount() != null)
            {
                shownUiGacha.SetDrawButtonLimitCount(Main.Model.Gacha.GetDrawLimitCount(gacha.Id()));
            }
            // Character and equipment gachas each open their own help content placement once;
            // other types show none.
            switch (gacha.GachaType())
            {
                case Gachas.Types.GachaType.Character:
                    TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpCharacterGachaTop);
                    break;
                case Gachas.Types.GachaType.Equipment:
                    TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpEquipmentGachaTop);
                    break;
                default:
                    break;
            }
        };
        uiPageGacha.onClickDraw = (gachaPackage) => StartGacha(gachaPackage);
    }

    void SetupUIResult(UIPageGachaResult uiResult)
    {
        // A redraw from the result screen goes through the same guard and cost check as a draw
        // from the top page.
        uiResult.onClickRedraw = package => StartGacha(package);
    }

    void BuildGachaPages()
    {
        // Unity's Object-to-bool conversion makes this true when uiTop is null or destroyed.
        // Rebuilding is therefore skipped before OnActive has loaded the UI and after OnDeactive.
        if (uiTop == false)
        {
            return;
        }
        uiTop.RemoveAllGachaPages();

        var playableGachas = Main.Model.Gacha.GetPlayableGachas();
        GachaModel.Gacha firstShownGacha = null;
        if (ReserveGachaPageId.HasValue)
        {
            firstShownGacha = playableGachas.Find(g => g.Id == ReserveGachaPageId.Value);
        }

        // Falls back to the first playable gacha when nothing is reserved or the reserved gacha is
        // no longer playable. First() throws on an empty list, so at least one playable gacha is
        // expected.
        if (firstShownGacha == null)
        {
            firstShownGacha = playableGachas.First();
        }

        Func<ulong, ulong> getItemInventoryCountByItemId = Main.Model.User.GetItemInventoryCountByItemId;

        uiTop.AddGachaPage(firstShownGacha, getItemInventoryCountByItemId, ItemThumbnailLoadHandler);
        foreach (var playableGacha in playableGachas)
        {
            // Parsed as (a == b) == false, meaning the ids differ, so the first page is not added
            // twice. Example: ids [5, 7, 9] with 7 reserved give pages in the order 7, 5, 9.
            if (playableGacha.Id == firstShownGacha.Id == false)
            {
                uiTop.AddGachaPage(playableGacha, getItemInventoryCountByItemId, ItemThumbnailLoadHandler);
            }
        }

        // Stored so that later Top mode switches choose among exactly these pages.
        showedPlayableGacha = playableGachas;
    }

    /// <summary>
    /// Returns true when the event was handled here. BACK_TO_TOP rebuilds the pages first, so
    /// gachas that became unplayable drop out before Top mode selects one.
    /// </summary>
    public bool OnReceivedEvents(IPageEvent pageEvent)
    {
        if (ArgsPageEventParser.Parse(pageEvent, Events.BACK_TO_TOP))
        {
            BuildGachaPages();
            ChangeMode(GachaMode.Top, () => { });
            return true;
        }

        if (ArgsPageEventParser.Parse(pageEvent, Events.TRANSITION_TO_SHOP))
        {
            Main.ChangePage<ShopCtrl>(new ShopCtrl.PageEvent("gacha"), true);
            return true;
        }

        return false;
    }

    private void ChangeGachaPage(ulong gachaId)
    {
        uiTop.ShowPage(gachaId);
    }

    private void OnVoiceButtonClick(ulong charaID)
    {
        // The int overload excludes the max, so all eight entries can be picked.
        int randvalue = UnityEngine.Random.Range(0, voiceTypes.Length);

        AudioPlayer.GetInstance().PlayVoice(charaID, voiceTypes[randvalue]);
    }

    /// <summary>
    /// The title comes from the gacha on the shown page in Top mode and from the last drawn package
    /// in Result mode. Play mode, a missing id or a missing record gives null.
    /// </summary>
    private HomeCtrl.TitleSetting GetTitleSetting()
    {
        Gachas currentGacha = null;

        switch (CurrentGachaMode)
        {
            case GachaMode.Top:
                if (!CurrentGachaPageId.HasValue)
                {
                    return null;
                }
                currentGacha = BaseGachasPeer.RetrieveByPK(CurrentGachaPageId.Value, null);
                break;
            case GachaMode.Result:
                if (LastDrawPackage == null)
                {
                    return null;
                }
                currentGacha = BaseGachasPeer.RetrieveByPK(LastDrawPackage.GachaId, null);
                break;
        }

        if (currentGacha == null)
        {
            return null;
        }
        return new HomeCtrl.TitleSetting(currentGacha.Name());
    }

    private void SetupNavigation()
    {
        // The flags and other arguments are passed straight to the home controller. Result mode
        // also hands it BACK_TO_TOP, which comes back through OnReceivedEvents.
        switch (CurrentGachaMode)
        {
            case GachaMode.Top:
                Main.Pages.HomeCtrl.SetupHeaderFooter(
                    true, true, false, false, GetTitleSetting(), null, null, null);
                break;
            case GachaMode.Play:
                Main.Pages.HomeCtrl.SetupHeaderFooter(false, false, false, false, null, null, null, null);
                break;
            case GachaMode.Result:
                Main.Pages.HomeCtrl.SetupHeaderFooter(
                    true, true, true, false, GetTitleSetting(), null, new string[] { Events.BACK_TO_TOP }, null);
                break;
        }
    }

    /// <summary>
    /// The mode is stored before SetupNavigation because the header and title are chosen from
    /// CurrentGachaMode. finishCallback runs synchronously in each of the three modes.
    /// </summary>
    private void ChangeMode(GachaMode newMode, Action finishCallback)
    {
        CurrentGachaMode = newMode;
        SetupNavigation();

        switch (newMode)
        {
            case GachaMode.Top:
                uiTop.gameObject.SetActive(true);
                uiResult.gameObject.SetActive(false);

                // The reservation is consumed only when that gacha is still playable; if it is
                // not, the first page is shown and the reservation is kept. A playable gacha
                // missing from the shown list also falls back to the first page, but that path
                // does clear the reservation.
                if (ReserveGachaPageId.HasValue)
                {
                    if (Main.Model.Gacha.IsPlayable(ReserveGachaPageId.Value))
                    {
                        if (showedPlayableGacha.Any(g => g.Id == ReserveGachaPageId.Value))
                        {
                            ChangeGachaPage(ReserveGachaPageId.Value);
                        }
                        else
                        {
                            ChangeGachaPage(showedPlayableGacha.First().Id);
                        }
                        ReserveGachaPageId = null;
                    }
                    else
                    {
                        ChangeGachaPage(showedPlayableGacha.First().Id);
                    }
                }
                else
                {
                    ChangeGachaPage(showedPlayableGacha.First().Id);
                }
                // Top and Result unlock the page; Play does not call PageUnlock.
                Main.PageUnlock(true);
                finishCallback();
                break;

            case GachaMode.Play:
                uiTop.gameObject.SetActive(false);
                uiResult.gameObject.SetActive(false);
                finishCallback();
                break;

            case GachaMode.Result:
                uiTop.gameObject.SetActive(false);
                uiResult.gameObject.SetActive(true);
                Main.PageUnlock(true);
                finishCallback();
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Draw flow: check the guard, compare the balance for the package's cost type with its cost,
    /// then request the draw and hand the response to Direct.
    /// </summary>
    private void StartGacha(GachaPackage package)
    {
        if (isComplete == false)
        {
            return;
        }

        isComplete = false;

        ulong currentAmount = 0;
        string currentTypeName = string.Empty;
        // A cost type outside these three leaves currentAmount at 0 with an empty type name, so
        // any nonzero cost is reported as a shortage.
        switch (package.CostType)
        {
            case Gachas.Types.CostType.PurchasedCoin:
                currentAmount = Main.Model.User.Player.PurchasedCoin();
                currentTypeName = Localization.Get("DIC_COMMON_PURCHASE_COIN");
                break;
            case Gachas.Types.CostType.FreeGold:
                currentAmount = Main.Model.User.Player.Gold();
                currentTypeName = Localization.Get("DIC_COMMON_FREE_COIN");
                break;
            case Gachas.Types.CostType.Ticket:
                currentAmount = Main.Model.User.GetItemInventoryCountByItemId(package.TicketItemId);
                currentTypeName = package.TicketName;
                break;
        }

        // Example: with a cost of 300 and 250 purchased coins held, the dialog reports the coin
        // name, 300 and 250. The guard is then released so the player can try again.
        if (currentAmount < package.Cost)
        {
            UIDialog uiDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
            string title = string.Format(Localization.Get("DIC_GACHA_ERROR_SHORTAGE_TITLE_FORMAT1"), currentTypeName);
            string message = string.Format(Localization.Get("DIC_GACHA_ERROR_SHORTAGE_MESSAGE_FORMAT3"), currentTypeName, package.Cost,
                currentAmount);
			
            uiDialog.Setup(title, message, (buttonType) => { });

            isComplete = true;
            return;
        }

        UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_ACCESSING"));
        // Three callbacks follow. On success, Direct plays the animation. The second shows the
        // expired message and rebuilds the pages in Top mode once the dialog is closed. The third
        // handles errors and calls the global error handler only when the application has not
        // handled the error itself. Both failure paths reset the guard.
        Main.Model.Gacha.RequestDraw(package.GachaId, package.RequestCount, body =>
        {
            Direct(body, package);
            TapjoyHelper.TrackEventWithCustomName(TapjoyHelper.TrackEventType.PlayGacha, string.Format("{0}_{1}", package.GachaId, package.RequestCount), 0L);
            UIDialogProcess.Delete();
        }, () =>
        {
            isComplete = true;
            UIDialogProcess.Delete();
            var gacha = showedPlayableGacha.Find(g => g.Id == package.GachaId);
            var errorDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
            errorDialog.Setup(gacha.Name, Localization.Get("DIC_GACHA_ERROR_EXPIRED_MESSAGE"), _ =>
            {
                BuildGachaPages();
                ChangeMode(GachaMode.Top, () => { });
            });
        }, isAppHandleError =>
        {
            isComplete = true;
            UIDialogProcess.Delete();
            if (isAppHandleError == false)
            {
                Main.Error.Call(ErrorType.Error);
            }
        });
    }

    /// <summary>
    /// Plays the reveal for a successful draw and then fills the result screen. The steps run in
    /// this order: remember the package, tear down the previous result UI, raise the frame rate,
    /// enter Play mode, then start the animation whose finish callback leads on to Result mode.
    /// </summary>
    private void Direct(GachaBody.Body body, GachaPackage package)
    {
        LastDrawPackage = package;
        uiResult.DestoryUI();

        //ガチャエフェクト演算アップ
        Main.ChangeTargetFrameRate(VSyncType.OffVsync, TargetFrameRateType.EffectPage);
        // Play mode's callback runs immediately, so isComplete is true again as soon as the
        // animation phase begins.
        ChangeMode(GachaMode.Play, () =>
        {
            isComplete = true;
        });

        // 演算落とすのを戻す
        var finishCallback = new Action(() =>
        {
            // Runs when the animation finishes. The default frame rate is restored and Result mode
            // is entered; then the result view is filled, duplicate bonus dialogs run one after
            // another, and the item dialog comes last.
            Main.ChangeTargetFrameRate(VSyncType.OffVsync, TargetFrameRateType.DefaultPage);
            ChangeMode(GachaMode.Result, () =>
            {
                // Multi-result draws build their cells in a coroutine; single results use index 0
                // of the main list for the package's type.
                if (body.hasManyResult())
                {
                    StartCoroutine(SetupResultMulti(package, body));
                }
                else
                {
                    switch (package.GachaType)
                    {
                        case Gachas.Types.GachaType.Character:
                            SetupResultSingleCharacter(package, body);
                            break;
                        case Gachas.Types.GachaType.Equipment:
                            SetupResultSingleEquipment(package, body);
                            break;
                        default:
                            break;
                    }
                }

                ShowCharacterDuplicateDialogIfNeeded(body, () =>
                {
                    ShowGetItemDialogIfNeeded(body, ItemThumbnailLoadHandler);
                });
            });
        });

        // Only character and equipment gachas start an animation. For other types finishCallback
        // is never called, so Result mode is not entered.
        switch (package.GachaType)
        {
            case Gachas.Types.GachaType.Character:
                PlayGachaAnimation(body.result_main.characters, finishCallback);
                break;
            case Gachas.Types.GachaType.Equipment:
                PlayGachaAnimation(body.result_main.equipments, finishCallback);
                break;
            default:
                break;
        }
    }

    public override void OnDeactive(Type newCtrl)
    {
        // Clearing LastDrawPackage through its setter also clears ReserveGachaPageId, so a later
        // visit starts with no reservation unless a page event supplies one.
        base.OnDeactive(newCtrl);
        LastDrawPackage = null;
        CurrentGachaMode = GachaMode.Top;
        CurrentGachaPageId = null;

        // The fields are nulled before the UI is destroyed; BuildGachaPages checks uiTop and
        // returns while it is null.
        uiTop = null;
        uiResult = null;

        Main.Res.DestroyUI(RES_KEY_TOP_UI, true);
        Main.Res.DestroyUI(RES_KEY_RESULT_UI, true);
        Main.Res.Unload(RES_KEY_BG);
    }

    /// <summary>
    /// Builds a spine unit for a character using its own weapon's animation set and parents it
    /// under spineCharaParent. If the page has gone inactive by the time the unit arrives, the unit
    /// is destroyed instead.
    /// </summary>
    private void CreateGachaCharacterSpineUnit(Characters character, Transform spineCharaParent)
    {
        Equipments weaponEquipment = Main.Model.Mst.GetEquipment(character.WeaponId());
        Main.Unit.CreateSpineUnit(UnitCtrl.CreateMotionType(UnitCtrl.MotionPackType.Preview, weaponEquipment.GetAnimationType()), character.BustSize(),
            UnitCtrl.CreateAssetName(character.Id(), character.ArmorId(), character.WeaponId()), (spineUnit) =>
            {
                if (isActive == false)
                {
                    Destroy(spineUnit.gameObject);
                    return;
                }

                spineUnit.transform.parent = spineCharaParent;
                spineUnit.transform.localPosition = Vector3.zero;
                spineUnit.transform.localScale = SPINE_SCALE;
                spineUnit.gameObject.layer = LayerType.Chara.GetIndex();
                spineUnit.SetAnimation(MotionPreviewAnimationNames.breath.GetAnimationName(), true, null);
            });
    }

    private void ShowCharacterDuplicateDialogIfNeeded(GachaBody.Body body, Action finishCallback)
    {
        // Duplicates are collected from the main results followed by the additional results, and
        // the queue keeps that order. A character counts as a duplicate when it has at least one
        // bonus entry.
        var gachaCharacters = body.result_main.characters.Concat(body.result_additional.characters);
        var duplicateCharacters = gachaCharacters.Where(c => c.duplicate_bonuses.Length > 0);
        Queue<GachaBody.Result.Character> duplicateCharacterQueue = new Queue<GachaBody.Result.Character>(duplicateCharacters);

        ShowCharacterDuplicateDialogRecursive(duplicateCharacterQueue, finishCallback);
    }

    /// <summary>
    /// Shows one dialog per queued character; each dialog's close callback recurses on the same
    /// queue, so dialogs appear one at a time. Example: three duplicates give three dialogs in
    /// turn, and finishCallback runs once the queue is empty. With no duplicates it runs
    /// immediately.
    /// </summary>
    private void ShowCharacterDuplicateDialogRecursive(Queue<GachaBody.Result.Character> duplicateCharacterQueue, Action finishCallback)
    {
        if (duplicateCharacterQueue.Count == 0)
        {
            finishCallback();
            return;
        }

        var c = duplicateCharacterQueue.Dequeue();
        var character = BaseCharactersPeer.RetrieveByPK(c.character_id, null);
        // Each bonus entry becomes an item master record paired with its count for the dialog.
        var bonusItems = c.duplicate_bonuses.Select(e =>
        {
            var bonusItemMst = BaseItemsPeer.RetrieveByPK(e.item_id, null);
            return new UIPageGachaResultDuplicateCharacterDialog.BonusItem(bonusItemMst, e.count);
        }).ToArray();

        AudioPlayer.GetInstance().PlaySE(SeType.SeBattleSkill);
        var dialog = UIPageGachaResultDuplicateCharacterDialog.Create(Main.Res);
        dialog.Setup(character, bonusItems, ItemThumbnailLoadHandler, () =>
        {
            ShowCharacterDuplicateDialogRecursive(duplicateCharacterQueue, finishCallback);
        });
    }

    /// <summary>
    /// Shows a single dialog listing every item from the main and additional results; nothing
    /// happens when there are none.
    /// </summary>
    private void ShowGetItemDialogIfNeeded(GachaBody.Body body, System.Action<ulong, System.Action<ulong, Texture2D>> loadThumbnailTexture)
    {
        var allGachaItems = body.result_main.items.Concat(body.result_additional.items).ToArray();
        if (allGachaItems.Length > 0)
        {
            // The progress dialog created here is removed by the last Setup callback, while the
            // second callback destroys the item dialog itself.
            UIDialogProcess.Create(Main.Res);
            AudioPlayer.GetInstance().PlaySE(SeType.SeBattleSkill);
            var dialog = UIPageGachaResultGetItemDialog.Create(Main.Res);
            dialog.Setup(allGachaItems, () =>
            {
                Destroy(dialog.gameObject);
            }, loadThumbnailTexture, () =>
            {
                UIDialogProcess.Delete();
            });
        }
    }

    /// <summary>
    /// Single character result: finds the player unit the server modified, matching on
    /// player_unit_id, then lays out the cut-in so its face sits at the fixed screen point.
    /// </summary>
    private void SetupResultSingleCharacter(GachaPackage package, GachaBody.Body body)
    {
        uiResult.HideSpineParent();

        GachaBody.Result.Character character = body.result_main.characters[0];
        PlayerUnits unit =
            Array.Find(body.modified_player_units, (PlayerUnits _unit) => _unit.Id() == character.player_unit_id);
        UnitInfo unitInfo = Main.Model.User.GetUnitInfo(unit);

        Main.Image.LoadCharacterCutinImage(character.character_id,
            (cutinTexture, cutinFacePositionFromTopLeft) =>
            {
                // Face offset from the texture center, converted from top-left pixels (y down) to
                // center coordinates (y up). Example: a 512x1024 texture with the face at (300,
                // 200) gives a half size of (256, 512) and an offset of (44, 312). The draw
                // position is (-96, 320) - (44, 312) = (-140, 8), which places the face at (-96,
                // 320).
                var loadedTextureHalfSize = new Vector2(cutinTexture.width / 2f, cutinTexture.height / 2f);
                Vector2 cropXYFromTopLeft =
                    new Vector2(cutinFacePositionFromTopLeft.x - loadedTextureHalfSize.x,
                        loadedTextureHalfSize.y - cutinFacePositionFromTopLeft.y);

                Vector2 cutinTextureDrawPositionFromScreenCenter =
                    CHARA_TEXTURE_FACE_POSITION_FROM_SCREEN_CENTER - cropXYFromTopLeft;

                // The preview spine unit is not built here; uiResult receives a callback that
                // builds it under the spine parent that uiResult supplies.
                uiResult.SetupCharacter(package, Main.Model.Gacha.GetDrawLimitCount(package.GachaId), unitInfo, cutinTexture,
                    cutinTextureDrawPositionFromScreenCenter, spineParent => CreatePreviewUnit(unitInfo, spineParent),
                    OnVoiceButtonClick);
            });
    }

    private void SetupResultSingleEquipment(GachaPackage package, GachaBody.Body body)
    {
        uiResult.HideSpineParent();

        // Matches the result to the updated inventory record by equipment_inventory_id.
        var equipment = body.result_main.equipments[0];
        var equipmentInventory =
            Array.Find(body.modified_equipment_inventories,
                (EquipmentInventory i) => i.Id() == equipment.equipment_inventory_id);

        Main.Image.LoadEquipmentImage(equipment.equipment_id, equipmentImage =>
        {
            uiResult.SetupSingleEquipment(
                package, Main.Model.Gacha.GetDrawLimitCount(package.GachaId), equipmentInventory, equipmentImage);
        });
    }

    /// <summary>
    /// Builds result cells for every character and then every equipment item, first from the main
    /// result and then from the additional result. Each cell carries a tap action that opens its
    /// detail page, and the cells then fill the multi-result view.
    /// </summary>
    private IEnumerator SetupResultMulti(GachaPackage package, GachaBody.Body body)
    {
        // Spine画像を残さないように非表示にしてから処理を続行
        uiResult.HideSpineParent();

        // ガチャで得たキャラクターと装備の結果をまとめる
        var createResultItems = new Func<GachaBody.Result, List<Gacha.ResultItem>>(result =>
        {
            var resultItems = new List<Gacha.ResultItem>();
            foreach (var character in result.characters)
            {
                PlayerUnits unit = Array.Find(body.modified_player_units, _unit => _unit.Id() == character.player_unit_id);
                UnitInfo unitInfo = Main.Model.User.GetUnitInfo(unit);
                var item = new Gacha.ResultItem(unitInfo, () => ShowCharacterDetailPage(unitInfo));

                resultItems.Add(item);
            }

            foreach (var equipment in result.equipments)
            {
                var equipmentInventory =
                    Array.Find(body.modified_equipment_inventories, i => i.Id() == equipment.equipment_inventory_id);

                var item = new Gacha.ResultItem(equipmentInventory,
                    (UIEquipmentCell pressedCell) => ShowEquipmentDetailPage(pressedCell));
                resultItems.Add(item);
            }

            return resultItems;
        });

        List<Gacha.ResultItem> allResultItems = createResultItems(body.result_main);
        allResultItems.AddRange(createResultItems(body.result_additional));

        // Waits one frame after the cell data is built before calling SetupMulti.
        yield return null;

        uiResult.SetupMulti(package, Main.Model.Gacha.GetDrawLimitCount(package.GachaId), allResultItems.ToArray(), Main.Image);
    }

    /// <summary>
    /// Of the two callbacks, one hides the result UI and the other returns to Result mode, which
    /// reactivates uiResult and restores the header.
    /// </summary>
    private void ShowCharacterDetailPage(UnitInfo unitInfo)
    {
        Main.Pages.CharaDescriptionDialog.Show(unitInfo.unit, () =>
        {
            ChangeMode(GachaMode.Result, () => { });
        }, () =>
        {
            uiResult.gameObject.SetActive(false);
        }, false);
    }

    private void ShowEquipmentDetailPage(UIEquipmentCell pressedCell)
    {
        Main.Pages.EquipmentDescriptionCtrl.Show(pressedCell.EquipmentInventory,
            changedFavoriteStatus =>
            {
                // A favorite change is written back to the tapped cell by re-reading that
                // inventory record from the user model.
                if (changedFavoriteStatus)
                {
                    pressedCell.UpdateCell(Main.Model.User.GetEquipmentInventory(pressedCell.EquipmentInventory.Id()));
                }

                ChangeMode(GachaMode.Result, () => { });
            }, () => { uiResult.gameObject.SetActive(false); }, false, false);
    }

    /// <summary>
    /// Only one preview unit is kept: an existing one is destroyed and unused assets are unloaded
    /// before the new one is requested.
    /// </summary>
    private void CreatePreviewUnit(UnitInfo unitInfo, GameObject spineParent)
    {
        ulong characterId = unitInfo.unit.CharacterId();
        ulong equipmentId = unitInfo.mainWeaponInventory.EquipmentId();
        ulong armorId = unitInfo.unit.Character.ArmorId();
        var wearType = unitInfo.mainWeaponInventory.Equipment.GetAnimationType();

        if (spineUnit != null)
        {
            DestroyPreviewUnit();
        }

        Main.Unit.CreateSpineUnit(UnitCtrl.CreateMotionType(UnitCtrl.MotionPackType.Preview, wearType),
            unitInfo.unit.Character.BustSize(), UnitCtrl.CreateAssetName(characterId, armorId, equipmentId),
            newUnit =>
            {
                // Creation is asynchronous. If the page was deactivated in the meantime, the unit
                // is discarded and the field is left unchanged.
                if (isActive == false)
                {
                    Destroy(newUnit.gameObject);
                    return;
                }

                newUnit.SetAnimation(MotionPreviewAnimationNames.breath.GetAnimationName(), true, null);
                // The unit goes on the dialog layer at SPINE_SCALE under the parent, and the
                // parent is activated only once the unit is in place.
                newUnit.gameObject.layer = LayerType.NGUIDialog.GetIndex();
                spineUnit = newUnit;
                spineUnit.transform.parent = spineParent.transform.transform;
                spineUnit.transform.localPosition = Vector3.zero;
                spineUnit.transform.localScale = SPINE_SCALE;
                spineParent.SetActive(true);
            });
    }

    private void DestroyPreviewUnit()
    {
        if (spineUnit != null)
        {
            Destroy(spineUnit.gameObject);
            Main.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Loads cut-ins and voices for every hit character, then plays the character animation; the
    /// loading dialog covers the resource coroutine.
    /// </summary>
    private void PlayGachaAnimation(GachaBody.Result.Character[] hitCharacters, Action finishCallback)
    {
        UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_INITIALIZE"));
        StartCoroutine(LoadResourcesForCharacterGachaAnimation(gachaItems =>
        {
            PlayGachaAnimation(GachaAnimationPlayer.AnimationType.CHARACTER, gachaItems, finishCallback);
            UIDialogProcess.Delete();
        }, hitCharacters));
    }

    private void PlayGachaAnimation(GachaBody.Result.Equipment[] hitEquipments, Action finishCallback)
    {
        UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_INITIALIZE"));
        StartCoroutine(LoadResourcesForEquipmentGachaAnimation(gachaItems =>
        {
            PlayGachaAnimation(GachaAnimationPlayer.AnimationType.EQUIPMENTS, gachaItems, finishCallback);
            UIDialogProcess.Delete();
        }, hitEquipments));
    }


    /// <summary>
    /// Loads the items one after another. Each iteration waits a frame at a time for the cut-in and
    /// then the character's voice before reading the character's name, and the callback receives
    /// the items in result order.
    /// </summary>
    private IEnumerator LoadResourcesForCharacterGachaAnimation(Action<GachaAnimationPlayer.GachaItem[]> callback,
        params GachaBody.Result.Character[] characters)
    {
        var items = new List<GachaAnimationPlayer.GachaItem>();
        foreach (var resultCharacter in characters)
        {
            ulong characterId = resultCharacter.character_id;
            bool done = false;
            Texture2D texture = null;

            Main.Image.LoadCharacterCutinImage(characterId, (cutinTexture, _) =>
            {
                texture = cutinTexture;

                AudioPlayer.GetInstance().LoadVoice(characterId, () =>
                {
                    done = true;
                }, null);
            });

            // 非同期処理が終わるまで、読み込んでいるかをdoneでチェックして処理を止める
            while (done == false)
            {
                yield return null;
            }

            // Binds the current characterId into the voice action. The voice type is chosen at
            // random each time the action runs, not when the action is built.
            Action onPlayVoice = ((Func<ulong, Action>)((cId) =>
            {
                return () => { AudioPlayer.GetInstance().PlayVoice(cId, GetRandomSpecialSkillVoiceType()); };
            }))(characterId);

            Characters character = BaseCharactersPeer.RetrieveByPK(characterId, null);
            var item = new GachaAnimationPlayer.GachaItem((int)resultCharacter.rarity, character.Name(),
                resultCharacter.is_special_skill_level_up, texture, onPlayVoice);
            items.Add(item);
        }

        callback(items.ToArray());
    }

    /// <summary>
    /// Follows the same sequential pattern as the character loader but waits only for the equipment
    /// image; equipment items carry no special-skill flag and no voice action.
    /// </summary>
    private IEnumerator LoadResourcesForEquipmentGachaAnimation(Action<GachaAnimationPlayer.GachaItem[]> callback,
        params GachaBody.Result.Equipment[] equipments)
    {
        var items = new List<GachaAnimationPlayer.GachaItem>();
        foreach (var resultEquipment in equipments)
        {
            bool done = false;
            Texture2D texture = null;

            Main.Image.LoadEquipmentImage(resultEquipment.equipment_id, equipmentTexture =>
            {
                texture = equipmentTexture;
                done = true;
            });

            // 非同期処理が終わるまで、読み込んでいるかをdoneでチェックして処理を止める
            while (done == false)
            {
                yield return null;
            }

            Equipments equipment = BaseEquipmentsPeer.RetrieveByPK(resultEquipment.equipment_id, null);
            var item = new GachaAnimationPlayer.GachaItem((int)resultEquipment.rarity, equipment.Name(1), false,
                texture, null);
            items.Add(item);
        }

        callback(items.ToArray());
    }

    /// <summary>
    /// Loads the animation bundle, instantiates its object and unloads the bundle with false, then
    /// attaches a new GachaAnimationPlayer and hands it to the callback.
    /// </summary>
    private void LoadGachaAnimation(Action<GachaAnimationPlayer> callback)
    {
        Main.Res.Bundle.Load("gacha_animation", (assetBundle) =>
        {
            var obj = (GameObject)Instantiate(assetBundle.Load("gacha_animation_object"));
            Main.Res.Bundle.Unload("gacha_animation", false);
            var animationPlayer = obj.AddComponent<GachaAnimationPlayer>();
            callback(animationPlayer);
        }, null);
    }

    /// <summary>
    /// The player's finish callback destroys the animation object and then calls finishCallback,
    /// which may be null. More than one item plays the multi animation; otherwise First() is used,
    /// so items must not be empty.
    /// </summary>
    private void PlayGachaAnimation(GachaAnimationPlayer.AnimationType animationType,
        GachaAnimationPlayer.GachaItem[] items, Action finishCallback)
    {
        UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_INITIALIZE"));
        LoadGachaAnimation(animationPlayer =>
        {
            UIDialogProcess.Delete();
            animationPlayer.finishCallback = () =>
            {
                Destroy(animationPlayer.gameObject);
                if (finishCallback != null)
                {
                    finishCallback();
                }
            };

            if (items.Length > 1)
            {
                // 複数ガチャ演出
                animationPlayer.PlayMulti(animationType, items);
            }
            else
            {
                // 単発ガチャ演出
                animationPlayer.PlaySingle(animationType, items.First());
            }
        });
    }
}
