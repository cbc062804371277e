using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 汎用クラスを実装する.ページ特有のメソッドを増やさない.
/// </summary>
public sealed class MainCtrl : MonoBehaviour, IPageEventReceiver
{
    const float TRANSITION_TIME = 0.25f;
    const float MOMENTARY_PAGE_LOCK_TIME = 0.2f;
    
    //基本データ構造群
    PageEventDispatcher eventDispatcher;
    Dictionary<Type, BasePageCtrl> ctrlMap = new Dictionary<Type, BasePageCtrl>(); //表示してるページ(UIと背景などの自前戦闘シーンなどがすべて一対になる)
    Type activeCtrlType; //現在アクティブなページ(子は複数ある)

    /// <summary>
    /// ページ遷移の前に呼ばれ、遷移の実行を保留できるリスナ
    /// </summary>
    ChangePageAction handler;

    static MainCtrl inst;

    SettingInfo settingInfo;
    ScreenRaycaster screenRaycaster;

    /// <summary>
    /// 画面をふさぐコライダ付きのオブジェクトを1個切り出して登録しておいて下さー
    /// </summary>
    [SerializeField]
    GameObject lockObject;

    /// <summary>
    /// ロックしたとき trueになる
    /// </summary>
    [SerializeField]
    bool transitionLock;

    /// <summary>
    /// 通常シーンの背景担当その他を置いて登録しておいて下さー
    /// </summary>
    [SerializeField]
    BGRoot bgRoot;

    /// <summary>
    /// なんかよくわからないけど白帯がでてくる夢デバイス向けに2D→3D座標計算で必要
    /// </summary>
    [SerializeField]
    GameCamera cam;
    [SerializeField]
    GameModel model;

    [SerializeField]
    UnityEngine.Camera nguiCamera;
    
    [SerializeField]
    UnityEngine.Camera nguiDialogCamera;
    public UnityEngine.Camera NGUIDialogCamera
    {
        get
        {
            if (nguiDialogCamera == null)
            {
                nguiDialogCamera = GameObject.FindGameObjectWithTag("NguiDialogCamera").camera;
            }
            return nguiDialogCamera;
        }
    }

    /// <summary>
    /// UIとそのアタッチ先を遷移前後どちらでもいいので登録しておくと、遷移開始時に
    /// OutUIが、遷移終了時にInUIが呼ばれます. Init/Baseのないまま画面を付けると起きる病気を防ぐ
    /// ついでにシーンのリソース参照解除が動くので、オーバーレイ系の画面を作って対でSwitchPageしたり、
    /// 前に戻すだけの昔の画面に戻るとき切り替えているgameObjectを遷移前後で分けたりすると効果的.
    /// </summary>
    [SerializeField]
    ResMng res;

    ScreenRaycaster ScreenRaycaster
    {
        get
        {
            screenRaycaster = screenRaycaster ?? GetComponent<ScreenRaycaster>();
            return screenRaycaster;
        }
    }

    public GameModel Model
    {
        get
        {
            return model;
        }
    }

    /// <summary>
    /// キャラクター表示用のSpine制御
    /// </summary>
    public SpineHelper Unit { get; private set; }

    /// <summary>
    /// 実質シーンに1個置いておけばいい服装画像制御
    /// </summary>
    public ImageCtrl Image { get; private set; }

    /// <summary>
    /// 異常発生用
    /// </summary>
    public ErrorCtrl Error { get; private set; }

    public StampCtrl Stamp { get; private set; }

    public ScenarioCtrl Scenario { get; private set; }

    public TutorialCtrl Tutorial { get; private set; }
    
    public GameCamera Cam
    {
        get
        {
            return cam;
        }
    }

    public ResMng Res
    {
        get
        {
            return res;
        }
    }

    /// <summary>
    /// ページ遷移イベントのページ名からPageCtrl型に変換するテーブル
    /// </summary>
    static readonly Dictionary<string, Type> pageCtrlTypeForPageName =
        new Dictionary<string, Type>
        {
            {"download", typeof (DownloadCtrl)},
            {"home", typeof (HomeCtrl)},
            {"party", typeof (PartyCtrl)},
            {"party_character_list", typeof (PartyCharacterListCtrl)},
            {"equipment", typeof (EquipmentCtrl)},
            {"gacha", typeof (GachaCtrl)},
            {"menu", typeof (MenuCtrl)},
            {"help", typeof (HelpCtrl)},
            {"quest", typeof (QuestCtrl)},
            {"battle", typeof (BattleCtrl)},
            {"news_list", typeof (NewsListCtrl)},
            {"present_box_list", typeof (PresentBoxListCtrl)},
            {"mission", typeof (MissionCtrl)},
            {"multi_quest_list", typeof (MultiQuestListCtrl)},
            {"multi_room_type_select", typeof (MultiRoomTypeSelectCtrl)},
            {"multi_room_create", typeof (MultiRoomCreateCtrl)},
            {"multi_room_search", typeof (MultiRoomSearchCtrl)},
            {"multi_room_lobby", typeof (MultiRoomLobbyCtrl)},
            {"multi_party_select", typeof (MultiPartySelectCtrl)},
            {"solo_party_select", typeof (SoloPartySelectCtrl)},
            {"enhance_top", typeof (EnhanceTopCtrl)},
            {"character_enhance_list", typeof (CharacterEnhanceListCtrl)},
            {"character_enhance", typeof (CharacterEnhanceCtrl)},
            {"character_evolution_list", typeof (CharacterEvolutionListCtrl)},
            {"character_evolution", typeof (CharacterEvolutionCtrl)},
            {"equipment_enhance_list", typeof (EquipmentEnhanceListCtrl)},
            {"equipment_enhance", typeof (EquipmentEnhanceCtrl)},
            {"equipment_evolution_list", typeof (EquipmentEvolutionListCtrl)},
            {"equipment_evolution", typeof (EquipmentEvolutionCtrl)},
            {"optional_equipment", typeof (OptionalEquipmentCtrl)},
            {"item_evolution_list", typeof (ItemEvolutionListCtrl)},
            {"sell_equipments", typeof (SellEquipmentsCtrl)},
            {"menu_friend_top", typeof (FriendTopCtrl)},
            {"menu_friend", typeof (FriendCtrl)},
            {"ranking", typeof (RankingCtrl)},
            {"clan_lobby", typeof (ClanLobbyCtrl)},
            {"clan_members", typeof (ClanMembersCtrl)},
        };
    
    /// <summary>
    /// URLによるページ遷移時のページ名からPageCtrl型に変換用するテーブル
    /// </summary>
    static readonly Dictionary<string, Type> pageCtrlTypeForOuterUrlPageName =
        new Dictionary<string, Type>
        {
            {"help", typeof(HelpCtrl)},
            {"home", typeof(HomeCtrl)},
            {"party", typeof(PartyCtrl)},
            {"enhance", typeof(EnhanceTopCtrl)},
            {"multi", typeof(MultiRoomTypeSelectCtrl)},
            {"gacha", typeof(GachaCtrl)},
            {"menu", typeof(MenuCtrl)},
            {"multi_invite", typeof(MultiPartySelectCtrl)},
        };

    int PartyTrackID
    {
        get
        {
            int ret = 0;
            #if UNITY_EDITOR
            ret = 0;
            #else
            ret = 0;
            #endif
            return ret;
        }
    }

    string PartyTrackKey
    {
        get
        {
            string ret = string.Empty;
            #if UNITY_EDITOR
                ret = "YOUR_PARTYTRACK_DEV_APP_KEY";
            #else
                ret = "YOUR_PARTYTRACK_APP_KEY";
            #endif
            return ret;
        }
    }

    /// <summary>
    /// 背景の色
    /// </summary>
    public Color ClearColor
    {
        get
        {
            return bgRoot.Camera.backgroundColor;
        }
    }

    /// <summary>
    /// 通常背景として使われている物
    /// </summary>
    public Sprite CurrentBg
    {
        get
        {
            return bgRoot.BG.sprite;
        }
    }

    public SettingInfo Setting
    {
        get
        {
            return settingInfo;
        }
    }

    /// <summary>
    /// シーンにあるものを用いることができます
    /// </summary>
    public Camera NGUICamera
    {
        get
        {
            if (nguiCamera == null)
            {
                nguiCamera = GameObject.FindGameObjectWithTag("NguiCamera").camera;
            }
            return nguiCamera;
        }
    }

    /// <summary>
    /// だいたいの人が参照を書かなくてよくなるもの
    /// </summary>
    public PageCtrls Pages { get; private set; }

    
    /// <summary>
    /// 返るときはこれでね
    /// </summary>
    public Type ActiveCtrlType
    {
        get { return activeCtrlType; }
    }
    
    /// <summary>
    /// 現在アクティブなページ制御を取得します
    /// </summary>
    public BasePageCtrl ActiveCtrl
    {
        get { return ctrlMap[activeCtrlType]; }
    }
    
    void Awake()
    {
        //デバイス→インスタンス取得をやりやすくする. 怒られたらここを変える
        inst = this;

        lockObject.SetActive(false);

        // アプリケーションの実行中にInspector上のUnityLocalizationに関連する設定が変更された場合に反映をさせないためにAwake時に言語を設定する.
        Localization.language = "Japanese";

        eventDispatcher = new PageEventDispatcher(delegate(string errorMessage) { });
        eventDispatcher.Add(this);
        if (!bgRoot)
        {
            bgRoot = FindObjectOfType<BGRoot>();
        }

        //dに継ぎ足した物もこれの配下になる、つまりここで宣言を連続して書くと上に来たものが遠い深度で表示される
        UIRoot uiRoot = FindObjectOfType<UIRoot>();
        res = new ResMng(this, uiRoot);

        //async load
        res.Bundle.DefaultOnFailCallback = (key, error) => Error.ShowNetworkErrorDialog(string.Format("bundle file: {0} error: {1}", key, error));
        res.Bundle.DefaultOnException = e => Error.RestartAndShowError(Localization.Get("DIC_ERROR_DIALOG_TITLE_ERROR"), Localization.Get("DIC_ERROR_DIALOG_MESSAGE_COMMON"));

        // Audioのローダー設定
        AudioPlayer.GetInstance().voiceLoader = (characterId, loadVoiceHandler, errorHandler) =>
        {
            string voiceBundleKey = NameHelper.GetVoiceBundleName(characterId);
            res.Bundle.Load(
                voiceBundleKey,
                assetBundle =>
                {
                    // リストを配列で受け取る
                    List<AudioClip> voiceList = assetBundle.LoadAll().Cast<AudioClip>().ToList();
                    AudioClip[] voices = voiceList.ToArray();

                    // アンロード
                    res.Bundle.Unload(voiceBundleKey);

                    // 通知
                    loadVoiceHandler(voices);
                },
                errorHandler
            );
        };

        // BGMのローダー設定
        AudioPlayer.GetInstance().bgmLoader = (bgmId, loadBgmHandler) =>
        {
            string bgmName = NameHelper.GetBgmName(bgmId);
            res.Bundle.Load(
                bgmName,
                assetBundle =>
                {
                    AudioClip bgm = assetBundle.Load(bgmName) as AudioClip;

                    // アンロード
                    res.Bundle.Unload(bgmName);

                    // 通知
                    loadBgmHandler(bgm);
                },
                null
            );
        };

        //load
        model = new GameModel();
        model.OnMaintenance = () => Error.ShowMaintenanceDialog();
        model.OnUpdateApplication = () => Error.ShowUpdateApplicationDialog();
        model.OnUpdateMasterData = () => Error.ShowUpdateMasterDataDialog();
        model.OnErrorCheckVersion = () => Error.ShowErrorCheckVersionDialog();
        model.OnNetworkError = (reasonForDebug) => Error.ShowNetworkErrorDialog(reasonForDebug);
        model.OnAuthenticationError = () => Error.OnAuthenticationError();
        model.Init(res.Bundle, (error) => Error.HandleCommonApiError(error), (error) => Error.ShowCommonApiError(error));
        

        //デバイス→インスタンス取得をやりやすくする. 怒られたらここを変える
        cam = Camera.main.GetComponent<GameCamera>();
        if (!cam)
        {
            cam = Camera.main.gameObject.AddComponent<GameCamera>();
        }
        Unit = GetComponent<SpineHelper>();
        if (!Unit)
        {
            Unit = gameObject.AddComponent<SpineHelper>();
            Unit.Bundle = res.Bundle;
        
        }

        MainThreadTaskRunner.Setup();
        
        //DB生成
        DataBaseManager.Instance.GetConnection();
        DZCache.Init();

        Pages = new PageCtrls();

        //汎用タスク的なやつ
        Image = AddCtrl<ImageCtrl>();
        Stamp = AddCtrl<StampCtrl>();
        Scenario = AddCtrl<ScenarioCtrl>();
        Error = AddCtrl<ErrorCtrl>();
        
        AddCtrl<UnitCtrl>();
        AddCtrl<NewsListCtrl>();
        AddCtrl<PresentBoxListCtrl>();
        AddCtrl<MissionCtrl>();

        //ページごとの機構関連
        Pages.DownloadCtrl = AddCtrl<DownloadCtrl>();
        Pages.TitleCtrl = AddCtrl<TitleCtrl>();
        Pages.HomeCtrl = AddCtrl<HomeCtrl>();
        AddCtrl<PartyCtrl>();
        AddCtrl<PartyCharacterListCtrl>();
        AddCtrl<EquipmentCtrl>();
        AddCtrl<GachaCtrl>();
        AddCtrl<MenuCtrl>();
        AddCtrl<HelpCtrl>();
        Pages.QuestCtrl = AddCtrl<QuestCtrl>();
        AddCtrl<BattleCtrl>();
        AddCtrl<SignUpPlayerNameCtrl>();
        AddCtrl<MultiQuestListCtrl>();
        Pages.MultiRoomTypeSelectCtrl = AddCtrl<MultiRoomTypeSelectCtrl>();
        AddCtrl<MultiRoomCreateCtrl>();
        AddCtrl<MultiRoomSearchCtrl>();
        Pages.MultiRoomLobbyCtrl = AddCtrl<MultiRoomLobbyCtrl>();
        AddCtrl<MultiPartySelectCtrl>();
        AddCtrl<SoloPartySelectCtrl>();
        AddCtrl<EnhanceTopCtrl>();
        AddCtrl<CharacterEnhanceListCtrl>();
        AddCtrl<CharacterEnhanceCtrl>();
        AddCtrl<CharacterEvolutionListCtrl>();
        AddCtrl<CharacterEvolutionCtrl>();
        AddCtrl<EquipmentEnhanceListCtrl>();
        AddCtrl<EquipmentEnhanceCtrl>();
        AddCtrl<EquipmentEvolutionListCtrl>();
        AddCtrl<EquipmentEvolutionCtrl>();
        AddCtrl<OptionalEquipmentCtrl>();
        AddCtrl<ItemEvolutionListCtrl>();
        AddCtrl<SellEquipmentsCtrl>();
        Pages.CharaDescriptionDialog = AddCtrl<CharaDescriptionDialog>();
        Pages.EquipmentDescriptionCtrl = AddCtrl<EquipmentDescriptionCtrl>();
        Pages.BattleResultCtrl = AddCtrl<BattleResultCtrl>();
        Pages.ShopCtrl = AddCtrl<ShopCtrl>();
        AddCtrl<OfficialListCtrl>();
        AddCtrl<PolicyListCtrl>();
        AddCtrl<FriendCtrl>();
        AddCtrl<FriendTopCtrl>();
        AddCtrl<MenuBlockListCtrl>();
        AddCtrl<UpdatePlayerProfileCtrl>();
        Tutorial = AddCtrl<TutorialCtrl>();
        AddCtrl<HelpSubCtrl>();
        AddCtrl<RankingCtrl>();
        AddCtrl<PromotionPresentCtrl>();
        AddCtrl<ClanLobbyCtrl>();
        AddCtrl<ClanMembersCtrl>();
        AddCtrl<ClanTransferAuthorityCtrl>();
        AddCtrl<ClanRequestsCtrl>();
        AddCtrl<ItemListCtrl>();
        AddCtrl<DebugCtrl>();
    }

    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void CheckPageCtrlsForDebug()
    {
        foreach (KeyValuePair<string, Type> pair in pageCtrlTypeForPageName)
        {
            if (!ctrlMap.ContainsKey(pair.Value))
            {
            }
        }
        
        foreach (KeyValuePair<string, Type> pair in pageCtrlTypeForOuterUrlPageName)
        {
            if (!ctrlMap.ContainsKey(pair.Value))
            {
            }
        }

    }

    void Start()
    {
        // サウンドリソースをアンロード
        AudioPlayer.GetInstance().StopAll();
        AudioPlayer.GetInstance().UnloadAllBGM();

        //続けて使うオブジェクトを最初に生成しておくと、起動がぁー重いぃーってなりにくい
        UpdateSettings(Model.LoadSettingInfo());
        
        ChangePage<TitleCtrl>(null, false);

        // 外部URL検知クラスにコールバック関数を登録しておく
        OuterUrlReceiver.SetCallback(TriggerOpenURL);

        SocialHelper.Init();
    }

    void OnDestroy()
    {
        // 外部URL検知クラスからコールバック関数を削除
        OuterUrlReceiver.RemoveCallback(TriggerOpenURL);
        
        if (model != null)
        {
            model.Cleanup();
        }
    }

    public void SetChangePageListener(ChangePageAction callback)
    {
        handler = callback;
    }

    public void ChangePage<T>(IPageEvent pageEvent=null, bool needOutTransition=true) where T : BasePageCtrl
    {
        ChangePage(typeof(T), pageEvent, needOutTransition);
    }

    /// <summary>
    /// 表示してるページを消すかつロック、次のページを表示する
    /// </summary>
    /// <param name="nextPageType">次のページのBasePageCtrl型</param>
    /// <param name="pageEvent">イベント通知用のデータ</param>
    void ChangePage(Type nextPageType, IPageEvent pageEvent, bool needOutTransition=true)
    {
        // 既に選択されているオブジェクトを選択解除する.
        UICamera.selectedObject = null;
        
        
        // 自ページに自ページ遷移はポリシー的にできなくするが、
        // ゲスト→会員登録などといったURIで違うパラメータを取ってくる遷移であれば許容する
        if (nextPageType == activeCtrlType && !(pageEvent is UrlPageEvent))
        {
            return;
        }
        
        if (transitionLock)
        {
            return;
        }

        // 必要なら,許可を求める.
        Action permitChangeOutTransition = () =>
        {
            lockObject.SetActive(true);
            transitionLock = true;

            StartCoroutine(StartChangePage(nextPageType, pageEvent, needOutTransition));
        };

        if (handler != null && handler(permitChangeOutTransition))
        {
            // 必要な場合には,ハンドラの中でコールバックが呼び出されるのを待つ.
            return;
        }

        // 不要な場合には,コールバックを直ちに呼び出して,ページ遷移を実行する.
        permitChangeOutTransition();
    }

    IEnumerator StartChangePage(Type nextPageType, IPageEvent pageEvent, bool needOutTransition)
    {
        //不要なものを開放
        if (needOutTransition)
        {
            res.OutUI();
            yield return new WaitForSeconds(TRANSITION_TIME);
        }
        
        //最初の立ち上がりで掴んでしまうのを防ぐ
        if (activeCtrlType != null)
        {
            ctrlMap[activeCtrlType].OnDeactive(nextPageType);
        }
        foreach (BasePageCtrl ctrl in ctrlMap.Values)
        {
            ctrl.OnChange(activeCtrlType, nextPageType);
        }

        UnloadUnusedAssets(); //これ絶対大事

        //フレームレートを更新する。
        ChangeTargetFrameRate(VSyncType.OffVsync, TargetFrameRateType.DefaultPage);


        ctrlMap[nextPageType].OnActive(activeCtrlType, pageEvent);

        activeCtrlType = nextPageType;

    }

    /// <summary>
    /// ページ初期時に用いて下さい(BasePage.OnChangeに仕込めばやってくれます. UIを隠して置いて使って下さい位置だけ決めて)
    /// </summary>
    public void PageInit()
    {
        res.InitInUI();
    }

    /// <summary>
    /// ページロックを開始します. (本実装では時間管理をしていないので,都度アンロックしてください.)
    /// </summary>
    public void PageLock()
    {
        lockObject.SetActive( true );
        transitionLock = true;
    }

    /// <summary>
    /// ページがロックされていないかどうかチェックします.
    /// </summary>
    /// <returns>ロックされていないかどうか</returns>
    public bool IsNoLock()
    {
        return (!lockObject.activeSelf && !transitionLock);
    }

    /// <summary>
    /// ページインアニメーション終了後にモーダルを解除する.
    /// </summary>
    public void PageUnlock(bool withUiInAnim = true)
    {
        StartCoroutine(StartPageUnlock(withUiInAnim));
    }

    IEnumerator StartPageUnlock(bool withUiInAnim)
    {
        if (withUiInAnim)
        {
            res.InUI();
            yield return new WaitForSeconds(TRANSITION_TIME);
        }
        
        lockObject.SetActive(false);
        transitionLock = false;
    }

    /// <summary>
    /// MOMENTARY_PAGE_LOCK_TIMEの間だけ画面をロックします.
    /// </summary>
    public static void PageLockMomentarily()
    {
        inst.StartCoroutine(inst._PageLockMomentarily());
    }

    IEnumerator _PageLockMomentarily()
    {
        lockObject.SetActive(true);
        yield return new WaitForSeconds(MOMENTARY_PAGE_LOCK_TIME);
        lockObject.SetActive(false);
    }

    /// <summary>
    /// 全カメラのレイヤーに対するジェスチャを無視します.
    /// </summary>
    public static void LockFingerGestures()
    {
        inst._LockFingerGestures();
    }

    void _LockFingerGestures()
    {
        Camera[] cameras = ScreenRaycaster.Cameras;
        if (cameras == null)
        {
            return;
        }

        int layerMask = 0;
        for (int i= 0; i < cameras.Length; ++i)
        {
            layerMask |= cameras[i].cullingMask;
        }
        ScreenRaycaster.IgnoreLayerMask = layerMask;
    }

    /// <summary>
    /// MOMENTARY_PAGE_LOCK_TIME経過後にジェスチャの無視を解除します.
    /// </summary>
    public static void UnLockFingerGestures()
    {
        inst.StartCoroutine(inst._UnLockFingerGestures());
    }

    IEnumerator _UnLockFingerGestures()
    {
        yield return new WaitForSeconds(MOMENTARY_PAGE_LOCK_TIME);
        ScreenRaycaster.IgnoreLayerMask = 0;
    }

    /// <summary>
    /// 各ページへイベントを通知します
    /// </summary>
    /// <param name="pageEvent">通知したいイベント</param>
    public static void PostEvents(IPageEvent pageEvent)
    {
        inst.SendEventsToPages(pageEvent);
    }

    /// <summary>
    /// Present_boxでResolveした後にAPIイベントを正しい状態で飛ばせるように、次のフレームでイベントを通知
    /// </summary>
    /// <param name="pageEvent">イベントデータ</param>
    public static void PostEventsOnNextFrame(IPageEvent pageEvent)
    {
        inst.StartCoroutine(inst.SendEventsToPagesOnNextFrame(pageEvent));
    }

    IEnumerator SendEventsToPagesOnNextFrame(IPageEvent pageEvent)
    {
        yield return null;
        inst.SendEventsToPages(pageEvent);
    }

    /// <summary>
    /// プレイヤに関する設定を変更したらここを呼んで保存してもらってー
    /// </summary>
    /// <param name="info">新しい設定ー</param>
    public void UpdateSettings(SettingInfo info)
    {
        //端末側への保存はModelが
        Model.SaveSettingInfo(info);
        settingInfo = info;
        AudioPlayer.GetInstance().VolumeBGM = settingInfo.BgmVolume;
        AudioPlayer.GetInstance().VolumeSE = settingInfo.SeVolume;
        AudioPlayer.GetInstance().VolumeVoice = settingInfo.VoiceVolume;
    }

    public void SetClearColor(Color c)
    {
        bgRoot.Camera.backgroundColor = c;
    }
    
    public void SetBG(string key)
    {
        SwapBG(key);
    }
    
    public void SetBGTexture(Texture2D tex)
    {
        bgRoot.SwapBG(tex);
    }

    public void SetBgSprite(Sprite sprite)
    {
        bgRoot.SwapBG(sprite);
    }

    /// <summary>
    /// カメラを動かす系ならここに登録する
    /// (Init前に設定したい処理はpreInitSettingで渡して下さい。インスタンスが返ってきます)
    /// </summary>
    public T SetBGCameraAction<T>(Action<T> preInitSetting = null) where T : BaseCameraAction
    {
        BaseCameraAction old = bgRoot.Camera.GetComponent<BaseCameraAction>();
        if (old)
        {
            Destroy(old);
        }
        T next = bgRoot.Camera.gameObject.AddComponent<T>();

        if (preInitSetting != null)
        {
            preInitSetting(next);
        }
        next.Init();

        return next;
    }

    /// <summary>
    /// UnityのUnloadUnusedAssetsを使用し,未使用のリソースを解放する
    /// </summary>
    public void UnloadUnusedAssets()
    {
        StartCoroutine(StartUnloadUnusedAssets()); //これ絶対大事
    }


    /// <summary>
    /// ユーザー利用規約ダイアログを表示する
    /// </summary>
    /// <param name="callback"></param>
    public void ShowUserPolicyDialog(Action callback = null)
    {
        string textKey = "text_";
        if (Application.platform == RuntimePlatform.Android)
        {
            textKey += "googleplay_";
        }
        else
        {
            textKey += "appstore_";
        }

        textKey += "Japanese"; // ひとまず日本語固定
        string text = Localization.Get("DIC_HELP_MENU_ACCEPTABLE_USER_POLICY");
        UIDialogTextViewer.Create(res).Set(text, "PageAcceptableUsePolicy", textKey, callback);
    }

    /// <summary>
    /// プライバシーポリシーダイアログを表示する.
    /// </summary>
    /// <param name="callback">ダイアログが閉じた時に呼ばれるコールバック.(閉じるボタンが押されたとき,エリア外を押されたときも呼ばれる)</param>
    public void ShowPrivacyPolicyDialog(Action callback = null)
    {
        string textKey = "text_Japanese";
        string text = Localization.Get("DIC_HELP_MENU_PRIVACY_POLICY");
        UIDialogTextViewer.Create(res).Set(text, "PagePrivacyPolicy", textKey, callback);
    }

    /// <summary>
    /// 資金決済法に基づく表示ダイアログを表示する.
    /// </summary>
    /// <param name="callback">ダイアログが閉じた時に呼ばれるコールバック.(閉じるボタンが押されたとき,エリア外を押されたときも呼ばれる)</param>
    public void ShowActOnSettlementDialog(Action callback = null)
    {
        string textKey = "text_Japanese";
        string text = Localization.Get("DIC_HELP_MENU_ACT_ON_SETTLEMENT");
        UIDialogTextViewer.Create(res).Set(text, "PageActOnSettlement", textKey, callback);
    }

    /// <summary>
    /// 特定商取引に関する法律に基づく表記ダイアログを表示する.
    /// </summary>
    /// <param name="callback">ダイアログが閉じた時に呼ばれるコールバック.(閉じるボタンが押されたとき,エリア外を押されたときも呼ばれる)</param>
    public void ShowActOnSpecifiedCommercialTransactions(Action callback = null)
    {
        string textKey = "text_Japanese";
        string text = Localization.Get("DIC_HELP_MENU_ACT_ON_SPECIFIED_COMMERCIAL_TRANSACTIONS");
        UIDialogTextViewer.Create(res).Set(text, "PageActOnSpecifiedCommercialTransactions", textKey, callback);
    }
	
    /// <summary>
    /// チャットポリシーダイアログを表示する.
    /// </summary>
    /// <param name="callback">ダイアログが閉じた時に呼ばれるコールバック.(閉じるボタンが押されたとき,エリア外を押されたときも呼ばれる)</param>
    public void ShowChatPolicyDialog(Action callback = null)
    {
        string textKey = "text_Japanese";
        string text = Localization.Get("DIC_HELP_MENU_CHAT_POLICY");
        UIDialogTextViewer.Create(res).Set(text, "PageChatPolicy", textKey, callback);
    }

    /// <summary>
    /// Pushの許可をOSに対して申請.
    /// </summary>
    public void RequestPush()
    {
        #if UNITY_IPHONE
        if (ZezuraLauncher.RequestPushPermission() == false)
        {
            Error.Call(ErrorType.Error, "ZezuraLauncher.RequestPushPermission() error");
        }
        #endif
    }

    /// <summary>
    /// Tapjoyの初期化コルーチンを開始します.
    /// </summary>
    public void StartTapjoy()
    {
        StartCoroutine(TapjoyHelper.InitCoroutine());
    }
    
    /// <summary>
    /// PartyTrackの初期化を行います。
    /// </summary>
    public void StartPartyTrack()
    {
        Partytrack.start(PartyTrackID, PartyTrackKey);
    }

    void SwapBG(string key)
    {
        //前の背景を開放しつつ
        bgRoot.UnloadBG();

        if (string.IsNullOrEmpty(key)==true)
        {
            return;
        }

        //ちゃんとローダーさんが登録時にもらったアドレスに格納してくれているはずのリソースを得て
        UnityEngine.Object o = res.Get(key);
        if (o)
        {
            //かぶらないように複製して
            Texture2D tex = Instantiate(o) as Texture2D;

            //GOにセットと同時に.
            bgRoot.SwapBG(tex);
        }
    }

    T AddCtrl<T>() where T : BasePageCtrl
    {
        //unityではaddComponentのジェネリック指定結果が厳密なキャスト対象には化けない.
        BasePageCtrl ctrl = gameObject.AddComponent<T>() as BasePageCtrl;
        ctrl.LoadAsyncUnit(this);
        ctrlMap.Add(typeof(T), ctrl);
        if (ctrl is IPageEventReceiver)
        {
            eventDispatcher.Add((IPageEventReceiver)ctrl);
        }
        

        return ctrl as T;
    }

    IEnumerator StartUnloadUnusedAssets()
    {
        AsyncOperation ao = Resources.UnloadUnusedAssets();
        yield return ao;
    }

    public bool OnReceivedEvents(IPageEvent pageEvent)
    {
        // NOTE:ゲームのページ側の処理でpageEvent.Data.page_ctrlが取得できなさそうだったので, "change_page"で判別します.
        string page;
        if (ArgsPageEventParser.Parse(pageEvent, "change_page", out page))
        {
            EventChangePage(page);
            return true;
        }
        
        UrlPageEvent urlEvent = pageEvent as UrlPageEvent;
        if (urlEvent != null)
        {
            if (activeCtrlType == typeof(TitleCtrl))
            {
                Pages.TitleCtrl.StartForPageEvent(pageEvent);
                return true;
            }
            
            // NOTE:外部URLより遷移は以下の場合意図した動作にならないので実行しない.
            // * ロード中
            // * ホーム画面ではない.
            // * アイテム選択ダイアログ表示中.
            if (!IsNoLock() || !Pages.HomeCtrl.IsFooterTabActive() || Pages.HomeCtrl.IsShowingDialog())
            {
                return true;
            }
            
            // 渡ってきたJSONデバッグ用やobjectにして送るのもアリ.
            Type type = null;
            if (pageCtrlTypeForOuterUrlPageName.TryGetValue(urlEvent.Page, out type))
            {
                ChangePage(type, urlEvent);
                return true;
            }
            
            return true;
        }

        return false;
    }
    
    void SendEventsToPages(IPageEvent pageEvent)
    {
        eventDispatcher.SendEvent(pageEvent);
    }

    /// <summary>
    /// ページ名を受け取って遷移しますよ
    /// </summary>
    /// <param name="page">遷移先のページ名</param>
    void EventChangePage(string page)
    {
        Type pageCtrlType;

        if (pageCtrlTypeForPageName.TryGetValue(page, out pageCtrlType))
        {
            ChangePage(pageCtrlType, null);
            return;
        }

        //遷移先がない時どうするか?エラー。テストしてないcase不明なpageは気をつけてねってことで
        UIDialog dialog = UIDialog.Create(Res, UIDialog.DialogType.Select);
        dialog.Setup("ERROR", "不明なページが指定されました page : " + page, (buttonType) =>
        {
            Error.Call(ErrorType.Error);
        });
    }

    /// <summary>
    /// 外部URLを受信する.
    /// </summary>
    /// <param name="message">URLのフル文字列</param>
    public void TriggerOpenURL(string message)
    {
        UrlPageEvent urlEvent = null;

        try
        {
            Uri uri = new Uri(message);
            urlEvent = new UrlPageEvent(uri);
        }
        catch (UriFormatException)
        {
            // 不正なURLは無視する.
            return;
        }
        
        PostEvents(urlEvent);
    }
    
    /* Open URL
     * 
     * AndroidManifest.xml から <intent-filter> を追加.
     * 
    <intent-filter>
        <action android:name="android.intent.action.VIEW" />
        <info:app_scheme />
        <category android:name="android.intent.category.DEFAULT" />
        <category android:name="android.intent.category.BROWSABLE" />
        <data android:scheme="devzezura" android:host="open_url"/>
    </intent-filter>
     */

    /* 
     * VSyncType,TargetFrameRateType,プラットフォームを設定している設定ファイルの設定を元にフレームレートを更新する。
     * 
     *  
     */
    public void ChangeTargetFrameRate(VSyncType vSyncType,TargetFrameRateType targetFrameRateType)
    {

        int cutomFlameRateNum = settingInfo.CustomFrameRate;

        UnityEngine.QualitySettings.vSyncCount = (int)vSyncType;
        UnityEngine.Application.targetFrameRate = Math.Min((int)targetFrameRateType, cutomFlameRateNum);
    }

    public void RestartApplication()
    {
        AudioPlayer.DestoryInstance();
        Res.Bundle.UnloadAll();
        Application.LoadLevel(0);
    }

    public class PageCtrls
    {
        public BattleResultCtrl BattleResultCtrl { get; set; }
        public CharaDescriptionDialog CharaDescriptionDialog { get; set; }
        public DownloadCtrl DownloadCtrl { get; set; }
        public EquipmentDescriptionCtrl EquipmentDescriptionCtrl { get; set; }
        public HomeCtrl HomeCtrl { get; set; }
        public MultiRoomLobbyCtrl MultiRoomLobbyCtrl { get; set; }
        public MultiRoomTypeSelectCtrl MultiRoomTypeSelectCtrl { get; set; }
        public QuestCtrl QuestCtrl { get; set; }
        public ShopCtrl ShopCtrl { get; set; }
        public TitleCtrl TitleCtrl { get; set; }
    }
}
