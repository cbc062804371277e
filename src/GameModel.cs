/*
 * Owns the app's sub-models, the API manager and the stored user settings. Init must run first. It
 * creates each sub-model with a reference back to this object and gives the asset bundle manager
 * its key from the lazily loaded app config. It then creates the API manager and routes its events
 * to the public callback fields here. Cleanup asks each registered model to clean up and empties
 * the registry. Settings load and save through PlayerPrefs, and IsDuringPeriod reads the API's
 * server time, so it also needs Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Stylish;

public class GameModel
{
    private const string PP_SETTING_BGM = "PP_SETTING_BGM";
    private const string PP_SETTING_SE = "PP_SETTING_SE";
    private const string PP_SETTING_VOICE = "PP_SETTING_VOICE";
    private const string PP_SETTING_QUALITY = "PP_SETTING_QUALITY";

    private const int PP_TRUE = 1;
    private const int PP_FALSE = 0;

    /// <summary>
    /// Holds every model Init creates, in creation order, so Cleanup reaches each one in that same
    /// order.
    /// </summary>
    private List<BaseModel> modelList = new List<BaseModel>();

    public GameModel()
    {
    }


    private AppConfig appConfig;
    public AppConfig AppConfig
    {
        get
        {
            if (appConfig == null)
            {
                // Loaded on first access and cached; Init reads it, so it is loaded there at the
                // latest.
                appConfig = global::AppConfig.Load();
            }
            return appConfig;
        }
    }

    private UserModel user;
    public UserModel User
    {
        get
        {
            // Null until Init runs; the same holds for every model property below and for Api.
            return user;
        }
    }

    private FriendModel friend;
    public FriendModel Friend
    {
        get
        {
            return friend;
        }
    }

    private BattleModel battle;
    public BattleModel Battle
    {
        get
        {
            return battle;
        }
    }

    private BlockListModel blockList;
    public BlockListModel BlockList
    {
        get
        {
            return blockList;
        }
    }

    private ApiManager api;
    public ApiManager Api
    {
        get
        {
            return api;
        }
    }

    private PresentModel present;
    public PresentModel Present
    {
        get
        {
            return present;
        }
    }

    private RankingModel ranking;
    public RankingModel Ranking
    {
        get
        {
            return ranking;
        }
    }

    private MissionModel mission;
    public MissionModel Mission
    {
        get
        {
            return mission;
        }
    }

    private GachaModel gacha;
    public GachaModel Gacha
    {
        get
        {
            return gacha;
        }
    }

    private ShopModel shop;
    public ShopModel Shop
    {
        get
        {
            return shop;
        }
    }

    private QuestModel quest;
    public QuestModel Quest
    {
        get
        {
            return quest;
        }
    }

    private MstModel mst;
    public MstModel Mst
    {
        get
        {
            return mst;
        }
    }

    private MissionCompleteModel missionComplete;
    public MissionCompleteModel MissionComplete
    {
        get
        {
            return missionComplete;
        }
    }

    private PlayerStatusModel playerStatus;
    public PlayerStatusModel PlayerStatus
    {
        get
        {
            return playerStatus;
        }
    }

    private AnnouncementsModel announcements;
    public AnnouncementsModel Announcements
    {
        get
        {
            return announcements;
        }
    }

    private StampIncentiveModel stampIncentive;
    public StampIncentiveModel StampIncentives
    {
        get
        {
            return stampIncentive;
        }
    }

    private ClanModel clan;
    public ClanModel Clan
    {
        get
        {
            return clan;
        }
    }

    /// <summary>
    /// The API manager invokes these through the forwarding lambdas set in Init, so each one must
    /// be assigned before the API raises that event.
    /// </summary>
    public Action OnMaintenance;
    public Action OnUpdateApplication;
    public Action OnUpdateMasterData;
    public Action OnErrorCheckVersion;
    public Action<string> OnNetworkError;
    public Action OnAuthenticationError;

    public string StaticDataUrl
    {
        get
        {
            return AppConfig.StaticDataUrl;
        }
    }

    public void Init(BundleMng bundleMng, Func<ApiManager.ErrorCodeError, Error> handleCommonApiError, Func<Error, bool> showCommonApiError)
    {
        modelList.Add(user = new UserModel(this));
        modelList.Add(friend = new FriendModel(this));
        modelList.Add(battle = new BattleModel(this));
        modelList.Add(blockList = new BlockListModel(this));
        modelList.Add(present = new PresentModel(this));
        modelList.Add(ranking = new RankingModel(this));
        modelList.Add(mission = new MissionModel(this));
        modelList.Add(gacha = new GachaModel(this));
        modelList.Add(shop = new ShopModel(this));
        modelList.Add(quest = new QuestModel(this));
        modelList.Add(mst = new MstModel(this));
        modelList.Add(missionComplete = new MissionCompleteModel(this));
        modelList.Add(playerStatus = new PlayerStatusModel(this));
        modelList.Add(announcements = new AnnouncementsModel(this));
        modelList.Add(stampIncentive = new StampIncentiveModel(this));

        // Chat is created before clan because the clan model takes it as a constructor argument;
        // chat has no property of its own here.
        var chat = new ChatModel(this);
        modelList.Add(chat);
        modelList.Add(clan = new ClanModel(this, chat));

        bundleMng.SetEncryptedAssetBundleSecretKey(AppConfig.EncryptedAssetBundleSecretKey);

        api = new ApiManager(bundleMng);
        api.Init(AppConfig, handleCommonApiError, showCommonApiError);
        // The lambdas read the callback fields when an event fires, not now, so OnMaintenance and
        // the others can be assigned after Init. Token refresh on an authentication error is
        // handed to the user model.
        api.RefreshTokenOnAuthenticationError = (onSuccess, onFailCallback) => user.RefreshTokenOnAuthenticationError(onSuccess, onFailCallback);
        api.OnAuthenticationError = () => OnAuthenticationError();
        api.OnNetworkError = reasonForDebug => OnNetworkError(reasonForDebug);
        api.OnMaintenance = () => OnMaintenance();
        api.OnUpdateApplication = () => OnUpdateApplication();
        api.OnUpdateMasterData = () => OnUpdateMasterData();
        api.OnErrorCheckVersion = () => OnErrorCheckVersion();
    }

    public void Cleanup()
    {
        // Afterwards the list is empty, so a second Cleanup does nothing. The model properties
        // still return the old instances.
        foreach (var model in modelList)
        {
            model.Cleanup();
        }
        modelList.Clear();
    }

    /// <summary>
    /// 保存しているユーザー設定を取得
    /// </summary>
    public SettingInfo LoadSettingInfo()
    {
        // Quality is stored as the enum's int value, with 0 as the default when nothing is saved.
        var qualitySetting = (SettingInfo.QualitySetting)PlayerPrefs.GetInt(PP_SETTING_QUALITY, 0);

        // Defaults when unsaved: BGM 0.7, sound effects 1.0, voice 1.0.
        var info = new SettingInfo(
            PlayerPrefs.GetFloat(PP_SETTING_BGM, 0.7f),
            PlayerPrefs.GetFloat(PP_SETTING_SE, 1.0f),
            PlayerPrefs.GetFloat(PP_SETTING_VOICE, 1.0f),
            qualitySetting
        );

        return info;
    }

    /// <summary>
    /// ユーザー設定を保存
    /// </summary>
    public void SaveSettingInfo(SettingInfo info)
    {
        PlayerPrefs.SetFloat(PP_SETTING_BGM, info.BgmVolume);
        PlayerPrefs.SetFloat(PP_SETTING_SE, info.SeVolume);
        PlayerPrefs.SetFloat(PP_SETTING_VOICE, info.VoiceVolume);
        PlayerPrefs.SetInt(PP_SETTING_QUALITY, (int)info.Quality);
        // PlayerPrefs.Save writes the values to disk immediately rather than when the app exits.
        PlayerPrefs.Save();
    }

    public bool IsDuringPeriod(DateTime? startUtcTime, DateTime? endUtcTime)
    {
        // Uses server time from the API, so the result follows the server clock rather than the
        // device's.
        var now = api.ServerTime.Now;
        var ret = true;
        // A null bound leaves that side open. The start is inclusive and the end exclusive: with
        // start 10:00 and end 12:00, 10:00 is inside and 12:00 is outside.
        if (startUtcTime != null)
        {
            ret &= (startUtcTime != null && startUtcTime.Value <= now);
        }
        if (endUtcTime != null)
        {
            ret &= (endUtcTime != null && now < endUtcTime.Value);
        }

        return ret;
    }

}
