/*
 * Draws a developer debug screen with Unity IMGUI and runs developer actions against local storage
 * and the game server. A static DebugMode field selects which panel OnGUI draws. Buttons and async
 * callbacks switch it through ChangeMode, and each dialog sets it to None until the dialog is
 * dismissed. Activating the page stops the BGM, blacks out the background, opens the SRDebugger
 * panel and enters SRDebug mode; closing that panel restarts the app. Bulk grants send one request
 * per ID from a queue, in sequence, and update processingText for the Processing panel until a
 * finish callback returns to the Game panel.
 */
using System;
using System.Collections;
using System.IO;
using Stylish;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Do not use GUI.skin.font. It's not easy to showing japanese font.
public class DebugCtrl : BasePageCtrl
{
    /// <summary>
    /// Selects the panel OnGUI draws; None and SRDebug have no case in OnGUI, so nothing is drawn
    /// in those two modes.
    /// </summary>
    public enum DebugMode
    {
        None,
        TitleButton,
        Menu,
        Application,
        Game,
        Quality,
        CrashReport,
        Processing,
        SRDebug,
    }

    /// <summary>
    /// Pixel gap inserted between stacked rows on every panel.
    /// </summary>
    const int GUI_ROW_SPACE = 8;

    /// <summary>
    /// Static, so the mode is shared by all instances and can be set from other classes through the
    /// static ChangeMode; Awake resets it to TitleButton.
    /// </summary>
    static DebugMode debugMode;
    /// <summary>
    /// Layout options reused by most buttons and labels: 90% of screen width by 10% of camera pixel
    /// height, built once in Awake.
    /// </summary>
    GUILayoutOption[] o;
    /// <summary>
    /// Clear color captured in OnActive and put back in OnDeactive.
    /// </summary>
    Color defaultClearColor;

    /// <summary>
    /// Kept across OnGUI calls so a scroll view holds its offset; the Application and Game panels
    /// share this one value.
    /// </summary>
    public Vector2 scrollPosition = Vector2.zero;
    /// <summary>
    /// Text shown by the Processing panel; progress callbacks overwrite it while a long sequence
    /// runs.
    /// </summary>
    string processingText = "processing...";

    /// <summary>
    /// Starting IDs shown in the individual-grant text fields; they change only when the field text
    /// parses as a ulong.
    /// </summary>
    public ulong individualEquipmentId = 1000uL;
    public ulong individualCharacterId = 1000uL;

    float cameraHeight;

    void Awake()
    {
        // Needs a MainCtrl component on the same GameObject; its camera's pixel height sizes the
        // button rows.
        cameraHeight = GetComponent<MainCtrl>().Cam.camera.pixelHeight;
        o = new GUILayoutOption[] {
            GUILayout.Width(Screen.width * 0.9f),
            GUILayout.Height(cameraHeight * 0.1f)
        };

        // Starts in TitleButton so the entry button is drawn over the title before this page has
        // been activated.
        debugMode = DebugMode.TitleButton;

        SRDebug.Init();
        // Removed again in OnDestroy, so the debug service does not keep calling into a destroyed
        // component.
        SRDebug.Instance.PanelVisibilityChanged += ChangedVisibilitySRDebugPanel;
    }

    void OnDestroy()
    {
        // The instance is checked for null before unsubscribing.
        SRDebugger.Services.IDebugService debugService = SRDebug.Instance;
        if (debugService != null) {
            debugService.PanelVisibilityChanged -= ChangedVisibilitySRDebugPanel;
        }
    }

    /// <summary>
    /// Opening the panel while this page is inactive switches to this page, whose OnActive reopens
    /// the panel and enters SRDebug mode. Closing it while active and in SRDebug mode restarts the
    /// app. Every other combination does nothing.
    /// </summary>
    void ChangedVisibilitySRDebugPanel(bool visible)
    {
        if (!isActive && visible) {
            // Open PageCtrl ならそっちに切り替える
            Main.ChangePage<DebugCtrl>();
            return;
        }

        if (isActive && !visible && debugMode == DebugMode.SRDebug) {
            // Close されたよ Restart
            Main.RestartApplication();
            return;
        }
    }

    /// <summary>
    /// Unity can call OnGUI several times per frame, once per GUI event, so each panel is rebuilt
    /// on every call. Modes without a case draw nothing, which is how dialogs hide the panels.
    /// </summary>
    void OnGUI()
    {
        switch (debugMode) {
            case DebugMode.TitleButton:    OnTitleButtonGUI();    break;
            case DebugMode.Menu:           OnMenuGUI();           break;
            case DebugMode.Application:    OnApplicaitonGUI();    break;
            case DebugMode.Game:           OnGameGUI();           break;
            case DebugMode.Quality:        OnQualityGUI();        break;
            case DebugMode.CrashReport:    OnCrashReportGUI();    break;
            case DebugMode.Processing:     OnProcessingGUI();     break;
        }
    }

    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        // The clear color is read before it is set to black, so OnDeactive can restore the page's
        // previous background color.
        base.OnActive(oldCtrl, pageEvent);

        // BGM 止める
        AudioPlayer.GetInstance().StopBGM();

        // 背景を消しておく
        defaultClearColor = Main.ClearColor;
        // Black applies only while this page is active; the value captured just above is restored
        // in OnDeactive.
        Main.SetClearColor(Color.black);
        // BG を消しておく
        Main.SetBG(null);

        Main.PageUnlock();

        // Ends in SRDebug mode, so the IMGUI panels stay hidden while the SRDebugger panel is in
        // use.
        SRDebug.Instance.ShowDebugPanel();
        ChangeMode(DebugMode.SRDebug);
    }

    public override void OnChange(Type oldCtrl, Type newCtrl)
    {
        base.OnChange(oldCtrl, newCtrl);

        // When another page takes over, only a switch to TitleCtrl brings back the entry button;
        // any other destination turns IMGUI drawing off.
        ChangeMode((newCtrl == typeof(TitleCtrl) ? DebugMode.TitleButton : DebugMode.None));
    }

    public override void OnDeactive(Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        // Restores the value saved by OnActive; if OnActive never ran, this is the default Color
        // (all components zero).
        Main.SetClearColor(defaultClearColor);        
    }

    /// <summary>
    /// Fixed rect at the top-left, 40% of screen width wide and 20% of width tall, so its shape
    /// does not depend on screen height. For example, a 1080 px wide screen gives a 432 by 216
    /// button.
    /// </summary>
    void OnTitleButtonGUI()
    {
        // debug モードに入るボタン

        Rect buttonRect = new Rect(0, 0, Screen.width * 0.4f, Screen.width * 0.2f);
        if (GUI.Button(buttonRect, "デバッグへ")) {
            Main.ChangePage<DebugCtrl>();
        }
    }

    /// <summary>
    /// Top menu; four buttons only change mode, and the last unlocks paging and returns to the
    /// title page.
    /// </summary>
    void OnMenuGUI()
    {
        if (GUILayout.Button("アプリ設定", o)) {
            ChangeMode(DebugMode.Application);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("ゲーム内設定", o)) {
            ChangeMode(DebugMode.Game);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("画質設定", o)) {
            ChangeMode(DebugMode.Quality);
        }
        GUILayout.Space(GUI_ROW_SPACE);
        
        if (GUILayout.Button("クラッシュレポート", o)) {
            ChangeMode(DebugMode.CrashReport);
        }
        GUILayout.Space(GUI_ROW_SPACE);
        
        if (GUILayout.Button("ゲームへ戻る", o)) {
            Main.PageUnlock();
            Main.ChangePage<TitleCtrl>();
        }
    }
    
    /// <summary>
    /// Waits for the bundle cache clear coroutine to complete before invoking onFinish, which must
    /// not be null.
    /// </summary>
    IEnumerator ClearCacheDataDirectory(Action onFinish)
    {
        yield return StartCoroutine(Main.Res.Bundle.ClearCache());
        onFinish();
    }

    /// <summary>
    /// Every drawing path must reach the EndScrollView at the end, because StartScrollView opened
    /// the view.
    /// </summary>
    void OnApplicaitonGUI()
    {
        StartScrollView();

        // Shows the API host name as a plain label.
        GUILayout.Label(Main.Model.Api.HostName, o);
        GUILayout.Space(GUI_ROW_SPACE);

        // Full wipe: Unity's cache, all prefs, the audio singleton and DZCache, then the temporary
        // cache directory, then the bundle cache. The app restarts one second after the bundle
        // clear completes.
        if (GUILayout.Button("データ全削除", o)) {
            Caching.CleanCache();
            PlayerPrefs.DeleteAll();
            AudioPlayer.DestoryInstance();
            DZCache.FlushAll();

            var di = new DirectoryInfo(Application.temporaryCachePath);
            foreach (var dir in di.GetDirectories()) {
                // The Snapshots subfolder is kept; every other subfolder is deleted recursively,
                // then the files directly in the root are deleted.
                if (dir.Name == "Snapshots") {
                    continue;
                }
                dir.Delete(true);
            }
            foreach (FileInfo file in di.GetFiles()) {
                file.Delete();
            }
            // The restart is deferred to the coroutine's callback so it runs only after the bundle
            // cache has been cleared.
            StartCoroutine(
                ClearCacheDataDirectory(
                    () => {
                        RestartApplicationAfterSecond(1f);
                    }
                )
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);
        
        // Unibiller 関連の PlayerPrefs データを消す
        if (GUILayout.Button("課金データ削除 (一度スタートが必要)", o)) {
            // Clears the billing library's stored transactions and the receipt key; Save flushes
            // prefs before the delayed restart.
            Unibiller.clearTransactions();
            PlayerPrefs.DeleteKey("PP_RECEIPT");
            PlayerPrefs.Save();
            RestartApplicationAfterSecond(1f);
        }
        GUILayout.Space(GUI_ROW_SPACE);
        
        // クエストの遷移ムービー決意の表示記号を消す
        if (GUILayout.Button("クエスト遷移履歴削除", o)) {
            // Deletes one key per quest in master data, built as "quest_" plus the ID; for
            // example, quest 12 maps to "quest_12". Save runs after each key.
            var quests = BaseQuestsPeer.RetrieveAll();
            foreach(var quest in quests) {
                PlayerPrefs.DeleteKey("quest_" + quest.Id());
                PlayerPrefs.Save();
            }
            ShowSuccessDialog();
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // 章の始まりムービー決意の表示記号を消す
        if (GUILayout.Button("章タイトル演出遷移履歴削除", o)) {
            // Same pattern for chapters, with keys "chapter_direction_" plus the chapter ID.
            var chapters = BaseChaptersPeer.RetrieveAll();
            foreach (var chapter in chapters) {
                PlayerPrefs.DeleteKey("chapter_direction_" + chapter.Id());
                PlayerPrefs.Save();
            }
            ShowSuccessDialog();
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // プロローグ、バトルシナリオを見れた履歴を消す
        if (GUILayout.Button("チュートリアル突破履歴削除", o)) {
            // Removes exactly these two tutorial keys and leaves all other prefs as they are.
            PlayerPrefs.DeleteKey(TutorialPlayerPrefs.PLAYER_PREFS_KEY_TUTORIAL_PROLOGE);
            PlayerPrefs.DeleteKey(TutorialPlayerPrefs.PLAYER_PREFS_KEY_BATTLE_RESULT_SCENARIO);
            PlayerPrefs.Save();
            ShowSuccessDialog();
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // アカウントを新規登録し、チュートリアルバトルを(サーバーに記録を残さず) BattleWin まで持っていく
        if (GUILayout.Button("チュートリアルバトル済みの新しいアカウントになる", o)) {
            // Processing mode shows the progress text. Both outcomes return to the Application
            // panel first, so a dialog restores Application when closed. On success the restart
            // fires one second later whether or not the dialog is closed.
            ChangeMode(DebugMode.Processing);
            CreateNewAccountAndSkipTutorialBattle(
                Main,
                (progress) => {
                    processingText = progress;
                },
                (error) => {
                    ChangeMode(DebugMode.Application);
                    ShowErrorDialog(error);
                },
                () => {
                    ChangeMode(DebugMode.Application);
                    ShowSuccessDialog();
                    RestartApplicationAfterSecond(1f);
                }
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // 初回チュートリアルお知らせ見た履歴を消す
        if (GUILayout.Button("お知らせ見た履歴削除", o)) {
            // Stores 0 as the last news-viewed time.
            AnnouncementsModel.SaveLastNewsViewedTime(0);
            ShowSuccessDialog();
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // 親族同意履歴削除
        if (GUILayout.Button("親族者同意履歴削除", o)) {
            PlayerPrefs.DeleteKey("ShopParentAgreement");
            PlayerPrefs.Save();
            ShowSuccessDialog();
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // Clears every pref but leaves caches and files in place, unlike the full wipe above, then
        // restarts.
        if (GUILayout.Button("Clean PlayerPrefs", o)) {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            RestartApplicationAfterSecond(1f);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("Tapjoy の「1度だけ表示」の記録を消す", o)) {
            // Resets the helper's record of content shown only once, then restarts so it is read
            // fresh.
            TapjoyHelper.ResetOnlyOnceContentForDebug();
            RestartApplicationAfterSecond(1f);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // マスターデータキャッシュ削除
        if (GUILayout.Button("マスタデータキャッシュ削除", o)) {
            // Resets the database manager before deleting its editable SQLite file, clears the
            // stored master data version, then restarts one second later.
            DataBaseManager.Reset();
            File.Delete(SQLiteConf.EditableFilePath);
            StylishVersion.MasterDataVersion = null;
            RestartApplicationAfterSecond(1f);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("メニューへ", o)) {
            ChangeMode(DebugMode.Menu);
        }

        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Bulk grants pass through Processing mode. Single requests leave the panel visible and report
    /// with a dialog when the response arrives.
    /// </summary>
    void OnGameGUI()
    {
        StartScrollView();

        if (GUILayout.Button("アイテム付与(全種類 * 100)", o)) {
            // itemIds is a deferred query. The Queue copies its IDs now, and Count() in the
            // callback enumerates the query again.
            var itemIds = BaseItemsPeer.RetrieveAll().Select((item) => item.Id());
            ChangeMode(DebugMode.Processing);
            // Each item ID is granted 100 times in a single request, and the IDs are requested one
            // after another.
            RequestGetItems(
                new Queue<ulong>(itemIds),
                100,
                (bool succeeded) => {
                    ChangeMode(DebugMode.Game);
                    if (succeeded) {
                        ShowSuccessDialog(string.Format("{0} items Added!", itemIds.Count()));
                    } else {
                        ShowErrorDialog();
                    }
                }
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);
               
        if (GUILayout.Button("装備付与(100個)", o)) {
            // Skips the bare-hand equipment, takes the first 100 in retrieval order and builds an
            // array, so the later count matches the queue.
            ulong[] equipmentIds = BaseEquipmentsPeer
                .RetrieveAll()
                .Where((e) => e.Id() != Equipments.BARE_HAND_ID)
                .Take(100).Select((e) => e.Id()).ToArray();
            ChangeMode(DebugMode.Processing);

            RequestGetEquipments(
                new Queue<ulong>(equipmentIds),
                (bool succeeded) => {
                    ChangeMode(DebugMode.Game);
                    if (succeeded) {
                        ShowSuccessDialog(string.Format("{0} equipments Added!", equipmentIds.Count()));
                    } else {
                        ShowErrorDialog();
                    }
                }
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);
        
        ulong parsedEquipmentId;
        // The field redraws the stored ID each call, and only text that parses updates it. Typing
        // "1000a" fails to parse, so the field shows "1000" again on the next call.
        if (ulong.TryParse(GUILayout.TextField(individualEquipmentId.ToString(), GUILayout.Width(Screen.width * 0.9f)), out parsedEquipmentId)) {
            individualEquipmentId = parsedEquipmentId;
        }
        // Serves as a caption: its return value is ignored, so edits to it never persist.
        GUILayout.TextField(string.Format("上にIDを打ち込んでください 装備ID:{0}",individualEquipmentId), GUILayout.Width(Screen.width * 0.9f));
        GUILayout.Space(GUI_ROW_SPACE);
        
        if (GUILayout.Button("装備個別付与", o)) {
            // Sends a single request with the ID current at the click.
            Main.Model.Api.Request(
                new DebugEquipmentsCond(individualEquipmentId),
                (isSucceeded, isAppHandleError, response) => {
                    if (isSucceeded) {
                        ShowSuccessDialog(string.Format("equipmentID:{0} Added!",individualEquipmentId));
                    } else {
                        ShowErrorDialog();
                    }
                }
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);
        
        if (GUILayout.Button("最大まで装備枠を拡張", o)) {
            // The maximum limit has to be loaded from master data first; without it, an error
            // dialog is shown and nothing is requested.
            if (Players.maxEquipmentInventoryLimit.HasValue == false) {
                ShowErrorDialog("Prior to synchronization is necessary master data!");
                return;
            }
            // Syncs the player first so the current limit is fresh, then requests the difference.
            // With a maximum of 500 and a current limit of 350, count is 150; at 500 an error
            // dialog is shown and no request is sent.
            Main.Model.User.StartPlayersSelfSync(
                () => {
                    var count = Players.maxEquipmentInventoryLimit.Value - Main.Model.User.Player.EquipmentInventoryLimit;
                    if (count <= 0) {
                        ShowErrorDialog("Already extended up to a maximum!");
                        return;
                    }
                    Main.Model.Api.Request(
                        new Stylish.Request.DebugEquipmentInventory(count),
                        (isSucceeded, isAppHandleError, reponse) => {
                            ChangeMode(DebugMode.Game);
                            if (isSucceeded == false) {
                                ShowErrorDialog();
                                return;
                            }
                            ShowSuccessDialog(string.Format("Add {0} equipitem inventory!", count));
                        }
                    );
                },
                onEndService: null, onFailCallback: (isAppHandleError, e) => {
                    ShowErrorDialog("Error at players sync!");
                }
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("キャラクター付与(全キャラ)", o)) {
            // These five IDs are removed from the full character list before granting; Except also
            // collapses any repeated IDs into one.
            var duplicates = new List<ulong> { 1003uL, 5012uL, 6000uL, 6001uL, 6012uL };
            ulong[] characterIds = BaseCharactersPeer.RetrieveAll().Select((c) => c.Id()).Except(duplicates).ToArray();
            ChangeMode(DebugMode.Processing);
            RequestGetCharacters(
                new Queue<ulong>(characterIds),
                (bool succeeded) => {
                    ChangeMode(DebugMode.Game);
                    if (succeeded) {
                        ShowSuccessDialog(string.Format("{0} characters Added!", characterIds.Count()));
                    } else {
                        ShowErrorDialog();
                    }
                }
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);

        ulong parsedCharacterId;
        // Same parse-or-keep behavior as the equipment ID field above.
        if (ulong.TryParse(GUILayout.TextField(individualCharacterId.ToString(), GUILayout.Width(Screen.width * 0.9f)), out parsedCharacterId)) {
            individualCharacterId = parsedCharacterId;
        }
        GUILayout.TextField(string.Format("上にIDを打ち込んでください キャラクターID:{0}",individualCharacterId), GUILayout.Width(Screen.width * 0.9f));
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("キャラクター個別付与", o)) {
            Main.Model.Api.Request(
                new DebugCharactersCond(individualCharacterId),
                (succeeded, isAppHandleError, reponse) => {
                    if (succeeded) {
                        ShowSuccessDialog(string.Format("characterID:{0} Added!",individualCharacterId));
                    } else {
                        ShowErrorDialog();
                    }
                }
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("お金付与", o)) {
            // Fixed amount per press, sent as one request.
            var goldToAdd = 999999999;
            Main.Model.Api.Request(
                new DebugGoldCond(goldToAdd),
                (isSucceeded, isAppHandleError, response) => {
                    if (isSucceeded == false) {
                        ShowErrorDialog();
                        return;
                    }
                    ShowSuccessDialog(string.Format("{0} gold Added!", goldToAdd));
                }
            );                       
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // One server request marks every quest cleared.
        if (GUILayout.Button("クエスト全クリア", o)) {
            Main.Model.Api.Request(
                new DebugAllQuestClearCond(),
                (isSucceeded, isAppHandleError, response) => {
                    if (isSucceeded == false) {
                        ShowErrorDialog();
                        return;
                    }
                    ShowSuccessDialog("All Quest Cleared!!");
                }
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // After a sync, searches partners for the selected party and follows those not already
        // followed in one FollowTargets call. If every partner is already followed, an error
        // dialog is shown instead.
        if (GUILayout.Button("フレンド追加", o)) {
            Main.Model.User.StartPlayersSelfSync(
                onCompleteCallback: () => {
                    Main.Model.Quest.RequestPartnersSearch(
                        Main.Model.User.GetSelectedParty().Id(),
                        onCompleteCallback: (partners) => { 
                            var followCandidates = new List<ulong>();
                            foreach (var partner in partners) {
                                if (Main.Model.User.IsFollowingTarget(partner.player_id) == false) {
                                    followCandidates.Add(partner.player_id);
                                }
                            }
                            if (followCandidates.Count > 0) {
                                Main.Model.User.FollowTargets(
                                    followCandidates.ToArray(),
                                    onCompleteCallback:() => {
                                        ShowSuccessDialog(string.Format("{0} friends added!", followCandidates.Count));
                                    },
                                    onFailCallback:(isAppHandleError) => {
                                        ShowErrorDialog("Error at follow api!");
                                    }
                                );
                            } else {
                                ShowErrorDialog("u already have friends!");
                            }
                        },
                        onFailCallback:(isAppHandleError) => {
                            ShowErrorDialog("Error at partners search!");
                        }
                    );
                },
                onEndService: null, onFailCallback: (isAppHandleError, e) => {
                    ShowErrorDialog("Error at players sync!");
                }
            );
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("全フレンド(フォロー)削除", o)) {
            // After a sync, sends one unfollow request per followed target without waiting for the
            // previous one. Each success compares the shared counter with Count - 1, then
            // increments it. With 3 follows the counter is 0, 1, then 2, so the dialog appears on
            // the third success. Each failure shows its own error dialog.
            Main.Model.User.StartPlayersSelfSync(
                onCompleteCallback: () => {                    
                    var followings = Main.Model.User.GetFollowingTargets();
                    if (followings == null || followings.Count == 0) {
                        ShowErrorDialog("No Following Targets!");
                        return;
                    }
                    var count = 0;
                    foreach (var follow in followings) {
                        Main.Model.Api.Request(
                            new UnFollowCond(follow.Id()),
                            (isSucceeded, isAppHandleError, response) => {
                                if (isSucceeded) {
                                    if (count == followings.Count - 1) {
                                        ShowSuccessDialog();
                                    }
                                    count++;
                                } else {
                                    ShowErrorDialog("Error at unfollow api!");
                                }
                            }
                        );
                    }
                },
                onEndService: null, onFailCallback: (isAppHandleError, e) => {
                    ShowErrorDialog("Error at players sync!");
                }
            );              
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // Delegates to the static TutorialFinish, which marks the tutorial finished on the server.
        if (GUILayout.Button("チュートリアル中の機能制限を解除", o)) {
            Action onError = () => { ShowErrorDialog(); };
            TutorialFinish(Main,
                onSuccess:      () => { ShowSuccessDialog("Done: チュートリアル中の機能制限を解除"); },
                onError:        onError );
        }
        // Wider gap than GUI_ROW_SPACE before the menu button.
        GUILayout.Space(24f);

        if (GUILayout.Button("メニューへ", o)) {
            ChangeMode(DebugMode.Menu);
        }

        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Sets Unity's quality level by index into the project's quality list; indices 1 and 4 are not
    /// offered here.
    /// </summary>
    void OnQualityGUI()
    {
        if (GUILayout.Button("Fastest", o)) {
            QualitySettings.SetQualityLevel(0);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("Simple", o)) {
            QualitySettings.SetQualityLevel(2);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("Good", o)) {
            QualitySettings.SetQualityLevel(3);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("Fantastic", o)) {
            QualitySettings.SetQualityLevel(5);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        if (GUILayout.Button("メニューへ", o)) {
            ChangeMode(DebugMode.Menu);
        }
    }

    // 参考
    // http://docs.unity3d.com/ScriptReference/CrashReport.html
    void OnCrashReportGUI()
    {
        if (GUILayout.Button("メニューへ", o)) {
            ChangeMode(DebugMode.Menu);
        }
        GUILayout.Space(GUI_ROW_SPACE);

        // Read on every OnGUI call, so a report removed with its button drops out of the list on
        // the next pass.
        CrashReport[] reports = CrashReport.reports;
        GUILayout.Label("Crash reports:");

        foreach (CrashReport report in reports) {
            GUILayout.BeginHorizontal();
            GUILayout.Label("Crash: " + report.time);
            if (GUILayout.Button("Log")) {
            }
            if (GUILayout.Button("Remove")) {
                // Remove a Crash.
                report.Remove();
            }
            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Has no buttons, so only the callbacks of the running sequence can leave this mode.
    /// </summary>
    void OnProcessingGUI()
    {
        GUILayout.TextField(processingText, o);
    }
    #region: private methods
    
    /// <summary>
    /// Loads the scene named "Main" through the legacy Application.LoadLevel.
    /// </summary>
    void RestartApplication()
    {
        Application.LoadLevel("Main");
    }

    void RestartApplicationAfterSecond(float time)
    {
        // Invoke looks the method up by name string, so renaming RestartApplication would stop the
        // delayed restart without any compile error.
        this.Invoke("RestartApplication", time);
    }

    /// <summary>
    /// Static so other classes can switch the panel without a reference to this instance.
    /// </summary>
    public static void ChangeMode(DebugMode newMode)
    {
        debugMode = newMode;
    }

    /// <summary>
    /// Hides the panels by setting None while the dialog is open. When any dialog button closes it,
    /// the mode captured at call time is restored, overwriting any mode set in the meantime. A null
    /// message becomes "Error!".
    /// </summary>
    void ShowErrorDialog(string message = null)
    {
        var debugModeBackup = debugMode;
        debugMode = DebugMode.None;
        message = message ?? "Error!";
        UIDialog d = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        d.Setup("Error!", message, (buttonType) => {
            debugMode = debugModeBackup;
        });
    }

    /// <summary>
    /// Same flow as ShowErrorDialog; a null message becomes "Success!".
    /// </summary>
    void ShowSuccessDialog(string message = null)
    {
        var debugModeBackup = debugMode;
        debugMode = DebugMode.None;
        message = message ?? "Success!";
        UIDialog d = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        d.Setup("Success!", message, (buttonType) => {
            debugMode = debugModeBackup;
        });
    }

    /// <summary>
    /// Dequeues one ID, sends its request, and on success updates the progress text and calls
    /// itself with the same queue. An empty queue reports true. The first failure reports false and
    /// leaves the remaining IDs unsent. For 3 IDs, three requests run in sequence and then true is
    /// reported.
    /// </summary>
    void RequestGetItems(Queue<ulong> itemIdQueue, int count, Action<bool> finishCallback)
    {
        if (itemIdQueue.Count() == 0) {
            if (finishCallback != null) {
                finishCallback(true);
            }
            return;
        }

        var itemId = itemIdQueue.Dequeue();

        Main.Model.Api.Request(
            new DebugItemsCond(itemId, count),
            (succeeded, isAppHandleError, response) => {
                if (!succeeded) {
                    if (finishCallback != null) {
                        finishCallback(false);
                    }
                    return;
                }
                // Shows the ID just granted and how many are still queued.
                processingText = "Get Item id = " + itemId + "  残り " + itemIdQueue.Count() + " 個";
                RequestGetItems(itemIdQueue, count, finishCallback);
            }
        );
    }
    
    /// <summary>
    /// Same sequential queue pattern as RequestGetItems, but without a per-request count.
    /// </summary>
    void RequestGetEquipments(Queue<ulong> equipmentIdQueue, Action<bool> finishCallback)
    {
        if (equipmentIdQueue.Count() == 0) {
            if (finishCallback != null) {
                finishCallback(true);
            }
            return;
        }
        
        var equipmentId = equipmentIdQueue.Dequeue();
        
        Main.Model.Api.Request(
            new DebugEquipmentsCond(equipmentId),
            (succeeded, isAppHandleError, reponse) => {
                if (!succeeded) {
                    if (finishCallback != null) {
                        finishCallback(false);
                    }
                    return;
                }
                processingText = "Get Equipment id = " + equipmentId + "  残り " + equipmentIdQueue.Count() + " 個";
                RequestGetEquipments(equipmentIdQueue, finishCallback);
            }
        );
    }
    
    /// <summary>
    /// Same sequential queue pattern as RequestGetEquipments, for characters.
    /// </summary>
    void RequestGetCharacters(Queue<ulong> characterIdQueue, Action<bool> finishCallback)
    {
        if (characterIdQueue.Count() == 0) {
            if (finishCallback != null) {
                finishCallback(true);
            }
            return;
        }
        
        var characterId = characterIdQueue.Dequeue();
        
        Main.Model.Api.Request(
            new DebugCharactersCond(characterId),
            (succeeded, isAppHandleError, response) => {
                if (!succeeded) {
                    if (finishCallback != null) {
                        finishCallback(false);
                    }
                    return;
                }
                processingText = "Get Character id = " + characterId + "  残り " + characterIdQueue.Count() + "個";
                RequestGetCharacters(characterIdQueue, finishCallback);
            }
        );
    }

    /// <summary>
    /// Opens a full-screen scroll view that the caller must close. It also sets the shared skin's
    /// vertical scrollbar and thumb widths to 5% of screen width, which affects later GUI drawing
    /// that uses this skin.
    /// </summary>
    void StartScrollView()
    {
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(Screen.width), GUILayout.Height(Screen.height));
        GUI.skin.verticalScrollbar.fixedWidth = Screen.width * 0.05f;
        GUI.skin.verticalScrollbarThumb.fixedWidth = Screen.width * 0.05f;
    }

    #endregion
    #region: path static mehods
    
    /// <summary>
    /// Static so it can be called with any MainCtrl. Both callbacks are invoked without a null
    /// check, so neither may be null.
    /// </summary>
    public static void TutorialFinish(MainCtrl Main,  Action onSuccess, Action onError)
    {
        Main.Model.Api.Request(
            new PlayersUpdateTutorialCond(TutorialClearType.Finished),
            (isSucceeded, isAppHandleError, response) => {
                if(isSucceeded == false) {
                    onError();
                    return;
                }
                onSuccess();
            }
        );
    }
    
    /// <summary>
    /// Deletes all prefs, then chains register, token refresh and name update, reporting progress
    /// before each step. Any failure reports which step failed and ends the chain; onSuccess runs
    /// only after the name update completes.
    /// </summary>
    public static void CreateNewAccountAndSkipTutorialBattle(MainCtrl Main, Action<string> onProgress, Action<string> onError, Action onSuccess)
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        
        // アカウントを新規登録しなおす
        onProgress("register account...");
        Main.Model.User.RegisterAccount(
            onCompleteCallback: () => {
                // Token を Save, LocalPlayerPrefs に対して書き込みを行う
                onProgress("refresh token...");
                // RefreshToken takes one success callback and three failure callbacks, and all
                // three report the same error.
                Main.Model.User.RefreshToken(
                    (token) => {
                        // 名前を登録しなおす
                        var now = System.DateTime.Now;
                        // The name is built from local time; at 14:05 the format yields
                        // "14時05分のアルス".
                        var playerName = now.ToString("HH時mm分のアルス");
                        onProgress("register name...");
                        Main.Model.User.UpdatePlayers(
                            onCompleteCallback: () => {
                                onSuccess();
                            },
                            onFailCallback: (isAppHandleError, statusCode) => {
                                onError("UpdatePlayers でエラーでた。");
                            },
                            name: playerName
                        );
                    },
                    () => {
                        onError("RefreshToken でエラーでた。");
                    },
                    () => {
                        onError("RefreshToken でエラーでた。");
                    },
                    (isAppHandleError) => {
                        onError("RefreshToken でエラーでた。");
                    }
                );
            },
            onFailCallback: (isAppHandleError) => {
                onError("RegisterAccount でエラーでた。");
            }
        );
    }

    #endregion
}
