/*
 * Wraps the Tapjoy Unity SDK. Setup registers the SDK callbacks once, and InitCoroutine then loads
 * an additive scene. After a successful connect, one placement per PlacementType value is created,
 * requested and stored in a static dictionary. Help placements are skipped once their PlayerPrefs
 * only-once flag exists, and ShowContentOnlyOnce sets that flag. Every public call returns
 * silently while the SDK is not connected. Tracked events are sent under the enum name, optionally
 * suffixed with an id or a name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TapjoyHelper
{
    /// <summary>
    /// Each member's ToString() is the event name sent to Tapjoy, so renaming a member changes the
    /// reported event.
    /// </summary>
    public enum TrackEventType
    {
        TapHomeCharacter = 0, // ホーム画面で、キャラクタークリック
        TapHomeBanner, // ホーム画面で、バナーをタップ
        TapMultiBanner, // マルチ画面で、バナーをタップ
        TapNewsListBanner, // おしらせ一覧で、バナーをタップ
        ShowAnnouncementDialog, // おしらせモータルを表示
        PlayGacha, // ガチャを回す
        PlayQuest, // クエストを始める
        PlayQuestFailed, //クエストで全滅
        PlayQuestClear, // クエストクリア
        AcceptedUserPolicy, // 利用規約同意
        TutorialOpeningMovie, // チュートリアルオープニング再生
        TutorialPrologue, // チュートリアルプロローグ再生
        TutorialScenario1, // チュートリアルシナリオ1再生
        TutorialBattleLoading, // チュートリアルのロード完了
        TutorialBattleWave1, // チュートリアルのバトルwave1
        TutorialBattleSkillInfo, // チュートリアルのスキル解説
        TutorialBattleWave2, // チュートリアルのバトルwave2
        TutorialBattleScenario1, // チュートリアルのバトル、シナリオ１
        TutorialBattleWave3, // チュートリアルのバトルwave3
        TutorialBattleScenario2, // チュートリアルのバトル、シナリオ２
        TutorialBattleSpecialSkillInfo, // チュートリアルのスペシャルスキル解説
        TutorialBattleBattleScenario3, // チュートリアルのバトル、シナリオ３
        TutorialBattleUltimateBreakInfo, // チュートリアルのアルティメットブレイク解説
        TutorialBattleUsedUltimateBreak, // チュートリアルのアルティメットブレイク使用
        TutorialBattleClear, // チュートリアルのバトルクリア
        TutorialScenario2, // チュートリアルシナリオ2再生
        TutorialPlayerName, // チュートリアル、プレイヤーネーム入力
        TutorialSetPlayerName, // チュートリアル、プレイヤーネームセット
        TutorialFinished, // チュートリアル完了
    }

    /// <summary>
    /// Member names are used as Tapjoy placement names and as PlayerPrefs key suffixes. Regular
    /// members take 0..16. Help members must stay at or after HelpPartyTop, because SetupPlacement
    /// detects them with a &gt;= comparison.
    /// </summary>
    public enum PlacementType
    {
        FreeStone = 0,
        Home,
        QuestSolo,
        EventQuestSolo,
        QuestMulti,
        QuestFailed,
        PartyTop,
        PartyChange,
        CharacterEnhance,
        CharacterEvolution,
        EquipmentChange,
        EquipmentEnhance,
        EquipmentEvolution,
        OptionalEquipment,
        CharacterGachaTop,
        EquipmentGachaTop,
        ShopTop,

        // 以下、ヘルプページのため、特定回数しか生成しない
        HelpPartyTop = PLACEMENT_HELP_START,
        HelpPartyChange,
        HelpCharacterEnhance,
        HelpCharacterEvolution,
        HelpEquipmentChange,
        HelpEquipmentEnhance,
        HelpEquipmentEvolution,
        HelpOptionalEquipment,
        HelpQuestMulti,
        HelpCharacterDetail,
        HelpSortAndFilter,
        HelpCharacterGachaTop,
        HelpEquipmentGachaTop,
        HelpMenu,
        HelpEventQuestSolo,
        HelpQuestPartySelect,
        HelpClanCreate,
        HelpClanSearch,
        HelpClanLobby,
    }

    // ヘルプページの広告の管理。
    const int PLACEMENT_HELP_START = 900; // ヘルプページ開始。

    /// <summary>
    /// Empty until a connect succeeds. Until then, ShowContent finds no entry and does nothing.
    /// </summary>
    static Dictionary<PlacementType, TapjoyUnity.TJPlacement> placements
    = new Dictionary<PlacementType, TapjoyUnity.TJPlacement>();

    static bool IsConnected() {
        return TapjoyUnity.Tapjoy.IsConnected;
    }

    static void SetupPlacement() {

        // Clearing first lets a repeated connect success rebuild the map instead of keeping stale
        // placements.
        placements.Clear();

        foreach (PlacementType t in Enum.GetValues(typeof(PlacementType)))
        {
            if (t >= PlacementType.HelpPartyTop) // ヘルプページは、just onceプレースメントか管理
            {
                string key = GetPlayerPrefsKeyForOnlyOnce(t);
                if (PlayerPrefs.HasKey(key)) // キーがあるときは初回以降と考える
                    continue;
            }
            AddPlacement(t);
        }
    }

    const string TAPJOY_OBJ_SCENE = "TapjoyAdditiveScene";

	/// <summary>
	/// Handlers are registered before the scene load is awaited. The caller must run this as a
	/// coroutine.
	/// </summary>
	public static IEnumerator InitCoroutine()
    {
        Setup();
        yield return Application.LoadLevelAdditiveAsync(TAPJOY_OBJ_SCENE);
    }

    /// <summary>
    /// Guards against a second Setup adding every handler again; a duplicate would, for example,
    /// run SetupPlacement twice per connect.
    /// </summary>
    static bool isSetuped = false;

	static void Setup()
    {
        if (isSetuped)
            return;

        isSetuped = true;

		// 登録するのは1つでいいので、Setup()で登録する
		TapjoyUnity.Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
		TapjoyUnity.Tapjoy.OnConnectFailure += HandleOnConnectFailure;
        TapjoyUnity.TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TapjoyUnity.TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
        TapjoyUnity.TJPlacement.OnContentReady += HandlePlacementContentReady;
        TapjoyUnity.TJPlacement.OnContentShow += HandlePlacementContentShow;
        TapjoyUnity.TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;

        return;
    }
    
	/// <summary>
	/// Shows content only when the SDK is connected, the placement exists and its content is ready.
	/// Otherwise it returns without retrying. A help placement skipped by SetupPlacement is never
	/// in the map, so showing it is a no-op.
	/// </summary>
	public static void ShowContent(PlacementType type)
	{
		if (!IsConnected())
			return;
	
		if (!placements.ContainsKey(type))
			return;

		TapjoyUnity.TJPlacement p = placements[type];
		if (p.IsContentReady())
		{
			p.ShowContent();
		}
		else
		{
		}
	}



    static string GetPlayerPrefsKeyForOnlyOnce(PlacementType type)
    {
        // Example: HelpMenu gives "tapjoy_onlyOnceHelpMenu".
        return "tapjoy_onlyOnce" + type.ToString();
    }

    public static void ShowContentOnlyOnce(PlacementType type)
    {
        string key = GetPlayerPrefsKeyForOnlyOnce(type);
        // True means the flag is absent, i.e. the content has not been shown yet.
        var showed = !PlayerPrefs.HasKey(key);
        if (showed)
        {
            // The flag is set before ShowContent, so the single chance is used up even if nothing
            // is shown because the SDK is disconnected or content is not ready. The flag is not
            // explicitly saved here.
            PlayerPrefs.SetInt(key, 1);
            ShowContent(type);
        }
    }

    /// <summary>
    /// Deletes the key for every enum value and saves. The placements map is untouched, so help
    /// placements reappear only at the next SetupPlacement.
    /// </summary>
    public static void ResetOnlyOnceContentForDebug()
    {
        foreach (PlacementType t in Enum.GetValues(typeof(PlacementType)))
        {
            PlayerPrefs.DeleteKey(GetPlayerPrefsKeyForOnlyOnce(t));
        }
        PlayerPrefs.Save();
    }

    // ヘルプを再生成しない
    static void AddPlacement(PlacementType type)
	{
		if (!IsConnected())
			return;

		// Prevents Dictionary.Add from throwing on a duplicate key.
		if (placements.ContainsKey(type)) // ヘルプを二度生成してはならいのでここ
			return;
		
		TapjoyUnity.TJPlacement p = TapjoyUnity.TJPlacement.CreatePlacement(type.ToString());
		// Starts loading content so that IsContentReady can later become true for ShowContent.
		p.RequestContent();
        placements.Add(type, p);
	}

	static void HandleOnConnectSuccess()
    {
        SetupPlacement();
    }

    static void HandleOnConnectFailure()
    {
    }
    
    static void HandlePlacementRequestSuccess(TapjoyUnity.TJPlacement placement)
    {
    }
    
    static void HandlePlacementRequestFailure(TapjoyUnity.TJPlacement placement, string error)
    {
    }
    
    static void HandlePlacementContentReady(TapjoyUnity.TJPlacement placement)
    {
    }
    
    static void HandlePlacementContentShow(TapjoyUnity.TJPlacement placement)
    {
    }
    
    static void HandlePlacementContentDismiss(TapjoyUnity.TJPlacement placement)
    {
        // Requests fresh content after a dismiss so the same placement can be shown again.
        placement.RequestContent();
    }

    // ユーザーID管理設定
	public static void SetUserID(string userId)
	{
		// While disconnected, the value is dropped, not queued; the same holds for the other
		// setters and trackers below.
		if (!IsConnected())
			return;
		
		TapjoyUnity.Tapjoy.SetUserID(userId);
	}

    // レベル管理設定
	public static void SetUserLevel(int userLevel)
	{
		if (!IsConnected())
			return;
		
		TapjoyUnity.Tapjoy.SetUserLevel(userLevel);
	}
    
    //購入管理設定
	public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId = null)
	{
		if (!IsConnected())
			return;
		
		TapjoyUnity.Tapjoy.TrackPurchase(productId, currencyCode, productPrice, campaignId);
	}
    
    
    // イベントの管理
	public static void TrackEvent (TrackEventType type, long value = 0)
	{
		if (!IsConnected())
			return;
        
		TapjoyUnity.Tapjoy.TrackEvent(type.ToString(), value);
	}

	public static void TrackEventWithCustomId(TrackEventType type, ulong customId, long value = 0)
	{
		if (!IsConnected())
			return;
        
        // Example: PlayQuest with customId 42 sends "PlayQuest_42".
        string eventName = string.Format("{0}_{1}", type, customId);
		TapjoyUnity.Tapjoy.TrackEvent(eventName, value);
	}

	public static void TrackEventWithCustomName(TrackEventType type, string name, long value = 0)
	{
		if (!IsConnected())
			return;
        
        // A null name formats as empty, giving for example "PlayGacha_".
        string eventName = string.Format("{0}_{1}", type, name);
		TapjoyUnity.Tapjoy.TrackEvent(eventName, value);
	}
}
