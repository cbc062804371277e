/*
 * Runs the single-player quest page. When the page becomes active it loads its UI prefabs and the
 * world-map background. It then moves between the normal or event chapter list, a chapter's quest
 * list and partner selection, and finally hands off to the party-select page. Every screen change
 * goes through ChangeMode, which reads the shared SelectedWorldType and selectedChapterID to pick
 * the normal or event variant and the chapter whose background, music and quests are shown. The
 * starting mode comes from a page event parsed in OnReceivedEvents or, failing that, from the
 * previous controller's type. The chosen quest and partner are exposed as properties, and every
 * created UI is destroyed again in OnDeactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シングル - クエスト一覧ページのコントローラ.

/// </summary>
public sealed class QuestCtrl : BasePageCtrl, IPageEventReceiver, IBackKeyEventReceiver
{
	// UI
	private const string RES_KEY_UI_CHAPTER_LIST = "ui_quest_chapter_list";
	private const string RES_KEY_UI_QUEST_LIST = "ui_quest_list";
	private const string RES_KEY_UI_PARTNER = "ui_quest_partner";

	// BG Animation
	private const string RES_KEY_BG = "bg_quest";
	/// <summary>
	/// Unlike the page UIs, the chapter title is loaded only when ShowChapterTitle runs, and it is
	/// destroyed again after the fade or when the title is tapped.
	/// </summary>
	private const string RES_KEY_CHAPTER_TITLE = "chapter_title";
	private const string RES_PATH_CHAPTER_TITLE = "PageQuest/UIPageChapterTitleRoot";

	// UI Event
	private const string RES_KEY_UI_EVENT_CHAPTER_LIST = "ui_event_chapter_list";

	// UI Stamp Incentives
	private const string RES_KEY_UI_STAMP_INCENTIVES = "ui_stamp_incentives";
	/// <summary>
	/// This UI is created in OnActive but is left out of SetUIVisible, so only its own Show call
	/// makes it visible.
	/// </summary>
	private const string RES_PATH_UI_STAMP_INCENTIVES = "PageQuest/UIPageStampIncentivesRoot";

	// Res Path
	private const string RES_PATH_EVENT_CHAPTER_LIST = "PageQuest/UIPageEventChapterListRoot";

	/// <summary>
	/// 章一覧に戻るときのパラメータキー.
	/// </summary>
	public const string BACK_TO_CHAPTER_LIST_KEY = "quest_ctrl_back_chapter_list";

	/// <summary>
	/// クエスト一覧に戻るときのパラメータキー.
	/// </summary>
	public const string BACK_TO_QUEST_LIST_KEY = "quest_ctrl_back_quest_list";

	/// <summary>
	/// イベント章一覧に戻るときのパラメータキー.
	/// </summary>
	public const string BACK_TO_EVENT_CHAPTER_LIST_KEY = "quest_ctrl_back_event_chapter_list";

	/// <summary>
	/// 章一覧表示をマスクするときのパラメーターキー.
	/// </summary>
	public const string TUTORIAL_MASK_CHAPTER_LIST_KEY = "quest_ctrl_tutorial_mask_chapter_list";

	/// <summary>
	/// These components are assigned in OnActive's load callback and set back to null in
	/// OnDeactive. They are null before loading finishes, and the asynchronous chapter-background
	/// callback checks for that.
	/// </summary>
	private UIPageQuest uiChapterList = null;
	private UIPageQuestList uiQuestList = null;
	private UIPageQuestPartner uiPartner = null;
	private UIPageChapterTitle uiChapterTitle = null;

	private UIPageEventChapterList uiEventChapterList = null;

	private UIPageStampIncentives uiStampIncentives = null;

	/// <summary>
	/// This field is shared by the quest list, event quest list and partner modes to pick the
	/// background, music, title and quests. OnActive does not reset it, so returning from another
	/// page reuses the chapter chosen earlier.
	/// </summary>
	private ulong selectedChapterID = 0;
	// パフォーマンス向上のため、フレンド情報の取得済みのプレイヤーを保存しておく
	private Dictionary<ulong, FriendBody.Body> partnerDataCache = new Dictionary<ulong, FriendBody.Body>();

	/// <summary>
	/// The value is in seconds, because FadeInQuestList adds Time.deltaTime until it reaches it.
	/// Both fade curves span 0 to 2.0 seconds.
	/// </summary>
	private const float QUEST_LIST_FADE_IN_DURATION = 2.0f; //クエスト一覧フェードインの再生時間

	private const string NORMAL_TAB_SPRITE = "quest_btn_normal"; //通常を選択しているとき
	private const string EVENT_TAB_SPRITE = "quest_btn_event"; //イベントを選択しているとき
	/// <summary>
	/// ChangeModeToChapterList picks this sprite or EVENT_TAB_SPRITE depending on whether the
	/// DisplayedEventQuest tutorial is cleared.
	/// </summary>
	private const string TUTORIAL_LOCKED_EVENT_TAB_SPRITE = "quest_btn_event_lock"; //チュートリアル終了後にイベントタップが解放されていない時

	/// <summary>
	/// 章の方向制御をPlayerPrefsに保存するときのキーフォーマット.
	/// </summary>
	private const string CHAPTER_PLAYER_PREFS_KEY = "chapter_direction_{0}";

	/// <summary>
	/// クエストの画面モード.
	/// </summary>
	public enum ViewMode
	{
		/// <summary>
		/// 無し.
		/// </summary>
		Non,

		/// <summary>
		/// 章一覧.
		/// </summary>
		ChapterList,

		/// <summary>
		/// クエスト一覧.
		/// </summary>
		QuestList,

		/// <summary>
		/// パートナー選択.
		/// </summary>
		Partner
	}

	/// <summary>
	/// 選択中のワールドタイプ.
	/// </summary>
	public Worlds.Type SelectedWorldType { get; set; }

	/// <summary>
	/// 選択したクエストのID.
	/// </summary>
	public ulong SelectedQuestID { get; private set; }

	/// <summary>
	/// 選択したクエストのタイトル名.
	/// </summary>
	public string SelectedQuestTitle { get; private set; }

	/// <summary>
	/// 選択したパートナーの情報.
	/// </summary>
	public QuestPartnerInfo SelectedPartnerInfo { get; private set; }

	/// <summary>
	/// クエストの画面モード.
	/// </summary>
	public ViewMode QuestViewMode { get; set; }

	/// <summary>
	/// 章タイトルを表示しているかどうかのフラグ.
	/// </summary>
	public bool IsShowChapterTitle { get; private set; }

	/// <summary>
	/// ページがActiveになったときの通知.
	/// </summary>
	/// <param name="oldCtrl">前のページのControllerのType.</param>
	/// <param name="pageEvent">ページイベント</param>
	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);

		// パートナーキャッシュを空にする
		partnerDataCache.Clear();

		// このページで使うリソースを読み込む
		ResMng.Item[] items = new ResMng.Item[] {
			new ResMng.Item( RES_KEY_UI_CHAPTER_LIST, "PageQuest/UIPageQuestRoot" ),
			new ResMng.Item( RES_KEY_UI_QUEST_LIST, "PageQuest/UIPageQuestListRoot" ),
			new ResMng.Item( RES_KEY_UI_EVENT_CHAPTER_LIST, RES_PATH_EVENT_CHAPTER_LIST ),
			new ResMng.Item( RES_KEY_UI_PARTNER, "PageQuest/UIPageQuestPartnerRoot" ),
			new ResMng.Item( RES_KEY_UI_STAMP_INCENTIVES, RES_PATH_UI_STAMP_INCENTIVES ),
			new ResMng.Item( RES_KEY_BG, "Backgrounds/bg_worldmap" ),
		};
		// Loading is asynchronous, so every UI field stays null until this callback runs. A mode
		// must not be chosen before then.
		Main.Res.Load(items, () =>
		{
			this.uiChapterList = Main.Res.CreateUI(RES_KEY_UI_CHAPTER_LIST).GetComponent<UIPageQuest>();
			this.uiPartner = Main.Res.CreateUI(RES_KEY_UI_PARTNER).GetComponent<UIPageQuestPartner>();
			this.uiQuestList = Main.Res.CreateUI(RES_KEY_UI_QUEST_LIST).GetComponent<UIPageQuestList>();
			uiEventChapterList = Main.Res.CreateUI(RES_KEY_UI_EVENT_CHAPTER_LIST).GetComponent<UIPageEventChapterList>();
			this.uiStampIncentives = Main.Res.CreateUI(RES_KEY_UI_STAMP_INCENTIVES).GetComponent<UIPageStampIncentives>();
			// SetUIVisible does not cover the stamp incentives UI, so it is hidden here directly.
			uiStampIncentives.gameObject.SetActive(false);

			// All four main UIs start hidden, and the mode chosen next turns the right one on.
			SetUIVisible(false, false, false, false);

			// A recognised page event takes priority. The previous-controller fallback runs only
			// when OnReceivedEvents reports that no transition happened.
			if (!OnReceivedEvents(pageEvent))
			{
				ChangeModeOnActive(oldCtrl);
			}

			Main.PageUnlock(false);

			Main.Scenario.Init();

			TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.QuestSolo);
		});
	}

	/// <summary>
	/// ページがDeactiveになったときの通知.
	/// </summary>
	/// <param name="newCtrl">新しいページのControllerのType.</param>
	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);

		// The fields are cleared before the UIs are destroyed, so a pending bundle callback in
		// ChangeModeToChapterList sees a null uiChapterList and unloads its bundles instead of
		// touching destroyed UI.
		this.uiChapterList = null;
		this.uiQuestList = null;
		this.uiPartner = null;
		this.uiChapterTitle = null;
		this.uiEventChapterList = null;
		this.uiStampIncentives = null;

		Main.Res.DestroyUI(RES_KEY_UI_CHAPTER_LIST, true);
		Main.Res.DestroyUI(RES_KEY_UI_QUEST_LIST, true);
		Main.Res.DestroyUI(RES_KEY_UI_PARTNER, true);
		Main.Res.DestroyUI(RES_KEY_UI_EVENT_CHAPTER_LIST, true);
		Main.Res.DestroyUI(RES_KEY_UI_STAMP_INCENTIVES, true);
		Main.Res.Unload(RES_KEY_BG);

		Main.SetBGCameraAction<BGBasicCameraAction>(null);
		Main.Tutorial.UnMaskPage();
	}

	/// <summary>
	/// ページイベントを受け取ったときの処理.
	/// </summary>
	/// <param name="pageEvent">受け取ったページイベント.</param>
	/// <returns>画面の遷移が発生したかどうか.</returns>
	public bool OnReceivedEvents(IPageEvent pageEvent)
	{
		// A null event counts as "no transition", which makes OnActive fall back to
		// ChangeModeOnActive.
		if (pageEvent == null)
		{
			return false;
		}

		// チュートリアル用章一覧表示用の呼び出し
		if (ArgsPageEventParser.Parse(pageEvent, TUTORIAL_MASK_CHAPTER_LIST_KEY))
		{
			// The tutorial entry forces the normal world and masks the header's right-area button,
			// which is the world switch that calls OnSwitchClick.
			SelectedWorldType = Worlds.Type.NormalSolo;
			ChangeMode(ViewMode.ChapterList);
			Main.Pages.HomeCtrl.MaskHeaderRightAreaButton();
			return true;
		}

		// クエストを諦めるなどして章一覧に戻る
		if (ArgsPageEventParser.Parse(pageEvent, BACK_TO_CHAPTER_LIST_KEY))
		{
			SelectedWorldType = Worlds.Type.NormalSolo;
			ChangeMode(ViewMode.ChapterList);
			return true;
		}

		// クエスト完了後にクエスト一覧に戻る
		if (ArgsPageEventParser.Parse(pageEvent, BACK_TO_QUEST_LIST_KEY))
		{
			// This keeps the current SelectedWorldType and selectedChapterID, so it reopens
			// whichever normal or event quest list was shown before.
			ChangeMode(ViewMode.QuestList);
			return true;
		}

		// クエストを諦めるなどしてイベント章一覧に戻る
		if (ArgsPageEventParser.Parse(pageEvent, BACK_TO_EVENT_CHAPTER_LIST_KEY))
		{
			// SelectedWorldType is not set here, so the event chapter list appears only if it is
			// still EventSolo. Otherwise ChangeMode shows the normal chapter list.
			ChangeMode(ViewMode.ChapterList);
			return true;
		}

		return false;
	}

	/// <summary>
	/// ページがActiveになった時のモードの切り替え処理.
	/// </summary>
	/// <param name="oldCtrl">前のページのコントローラーのType.</param>
	private void ChangeModeOnActive(Type oldCtrl)
	{
		// Coming back from party select reopens partner selection. The old controller type is
		// passed on so a failed partner search can return to party select.
		if (oldCtrl == typeof(SoloPartySelectCtrl))
		{
			ChangeMode(ViewMode.Partner, oldCtrl);
		}
		else if (oldCtrl == typeof(BattleResultCtrl))
		{
			// After a battle, the mode stored in QuestViewMode before the battle is restored, for
			// example QuestList.
			ChangeMode(QuestViewMode);
		}
		else if (SelectedWorldType == Worlds.Type.EventSolo)
		{
			// The event world keeps its last mode. Any other previous page resets to the normal
			// chapter list below.
			ChangeMode(QuestViewMode);
		}
		else
		{
			// 画面モードがSingleCharacterSelectModeⅡより前の画面からの場合
			SelectedWorldType = Worlds.Type.NormalSolo;
			ChangeMode(ViewMode.ChapterList);
		}
	}

	/// <summary>
	/// 画面モードを変更する.
	/// ページがActiveになってから呼ぶこと.
	/// </summary>
	/// <param name="newMode">切り替え後のモード.</param>
	/// <param name="myCtrl">切り替え前のページのコントローラー.</param>
	private void ChangeMode(ViewMode newMode, Type myCtrl = null)
	{
		// This guard overrides the requested mode. For example, switching to EventSolo before the
		// DisplayedEventQuest tutorial is cleared shows the lock dialog, puts SelectedWorldType
		// back to NormalSolo and opens the normal chapter list.
		if (!Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedEventQuest) && SelectedWorldType == Worlds.Type.EventSolo)
		{
			// チュートリアル完了前はイベントクエストが開始できない
			UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
			dialog.Setup(Localization.Get("DIC_TUTORIAL_LOCK_DIALOG_EVENT_QUEST_TITLE"), Localization.Get("DIC_TUTORIAL_LOCK_DIALOG_EVENT_QUEST_MESSAGE"));

			Main.Tutorial.UnMaskPage();

			SelectedWorldType = Worlds.Type.NormalSolo;
			newMode = ViewMode.ChapterList;
		}

		// The mode is stored before the switch so ChangeModeOnActive can restore it after a
		// battle.
		this.QuestViewMode = newMode;

		switch (newMode)
		{
			case ViewMode.Non:
				{
					SetUIVisible(false, false, false, false);
				}
				break;

			case ViewMode.ChapterList:
				{
					if (SelectedWorldType == Worlds.Type.NormalSolo)
					{
						ChangeModeToChapterList();
					}
					else
					{
						ChangeModeToEventChapterList();
					}
				}
				break;

			case ViewMode.QuestList:
				{
					if (SelectedWorldType == Worlds.Type.NormalSolo)
					{
						ChangeModeToQuestList();
					}
					else
					{
						ChangeModeToEventQuestList();
					}
				}
				break;

			case ViewMode.Partner:
				{
					// Partner mode ignores the world type and only needs the previous controller
					// for its failure path.
					ChangeModeToPartner(myCtrl);
				}
				break;
		}
	}

	/// <summary>
	/// 章選択モードへ切り替え.
	/// </summary>
	private void ChangeModeToChapterList()
	{
		AudioPlayer.GetInstance().PlayBGM(BgmType.BgmQuest);

		// Old cells are removed right away, because the new ones are only set up after the
		// asynchronous bundle load.
		uiChapterList.CleanupCells();
		SetUIVisible(true, false, false, false);

		// The normal chapter list always reads NormalSolo chapters, whatever the current world
		// type.
		ChapterInfo[] chapters = Main.Model.Quest.GetChapterInfos(Worlds.Type.NormalSolo);

		//クエスト選択画面章選択背景は全部縦長なので、一括で読み込む
		List<string> bundleKeys = new List<string>();
		for (int i = 0; i < chapters.Length; i++)
		{
			string bundleKey = NameHelper.GetChapterListBgBundleKey(chapters[i].ChapterId);
			bundleKeys.Add(bundleKey);
		}

		// All list backgrounds load in one batch. bundleKeys[i] belongs to chapters[i] because the
		// keys were added in chapter order, and the loop below relies on that pairing.
		Main.Res.Bundle.LoadItemsDictionary(bundleKeys, delegate(Dictionary<string, AssetBundle> assetBundles)
		{
			// If the page was deactivated before loading finished, the bundles are unloaded and
			// setup is skipped.
			if (uiChapterList == null)
			{
				Main.Res.Bundle.Unload(bundleKeys, true);
				return;
			}

			for (int i = 0; i < bundleKeys.Count; i++)
			{
				string bundleKey = bundleKeys[i];
				// Each texture is loaded from its bundle under the bundle's own key and stored on
				// the matching ChapterInfo before the bundle is released.
				Texture2D bg = assetBundles[bundleKey].Load(bundleKey) as Texture2D;
				chapters[i].ListBgTexture = bg;
				// 取得した背景はすぐに開放
				Main.Res.Bundle.Unload(bundleKey, false);
			}

			uiChapterList.Setup(chapters, OnSelectChapter);
		});

		// This right-area button toggles the world via OnSwitchClick. While the tutorial is not
		// cleared it shows the locked sprite, but a tap still reaches OnSwitchClick and then
		// ChangeMode's lock dialog.
		var uppuerRightAreaSetting = HomeCtrl.UpperRightAreaSetting.Button(
				null,
				OnSwitchClick,
				Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedEventQuest) ? EVENT_TAB_SPRITE : TUTORIAL_LOCKED_EVENT_TAB_SPRITE
			);
		Main.Pages.HomeCtrl.SetupHeaderFooter(
				true,
				true,
				false,
				false,
				new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_WORLD_MAP")),
				null,
				null,
				uppuerRightAreaSetting
			);

		Main.SetBG(RES_KEY_BG);
		// Only the normal chapter list sets this camera action. The event chapter list keeps the
		// background without it.
		Main.SetBGCameraAction<BGBasicCameraAction>();

		// InUI runs before the chapter cells exist, because the cells are filled later in the
		// bundle callback.
		Main.Res.InUI();
	}

	/// <summary>
	/// イベントの章選択モードへ切り替え.
	/// </summary>
	private void ChangeModeToEventChapterList()
	{
		AudioPlayer.GetInstance().PlayBGM(BgmType.BgmQuest);

		SetUIVisible(false, false, false, true);

		ChapterInfo[] chapters = Main.Model.Quest.GetChapterInfos(Worlds.Type.EventSolo);
		// The counts of six key item types are read once here. After a successful unlock,
		// TryUnlockChapter's onComplete calls this method again, which refreshes them.
		uiEventChapterList.Setup(Main.Model.StaticDataUrl, chapters, OnSelectEventChapter,
			Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.Gold),
			Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.Silver),
			Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.Training),
			Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.GoldGold),
			Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.SilverGold),
			Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.TrainingGold));

		var uppuerRightAreaSetting = HomeCtrl.UpperRightAreaSetting.Button(
				null,
				OnSwitchClick,
				NORMAL_TAB_SPRITE
			);
		Main.Pages.HomeCtrl.SetupHeaderFooter(
				true,
				true,
				false,
				false,
				new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_QUEST_EVENT_LIST")),
				null,
				null,
				uppuerRightAreaSetting
			);

		Main.SetBG(RES_KEY_BG);

		Main.Res.InUI();

		// The first content placement is shown only once, while the second is requested on every
		// entry to the event chapter list.
		TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpEventQuestSolo); // 未表示なら依頼書モーダルを出す
		TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.EventQuestSolo);
	}


	/// <summary>
	/// クエスト選択モードへ切り替え.
	/// </summary>
	private void ChangeModeToQuestList()
	{
		// The UI and header are hidden straight away so nothing stale shows while the chapter
		// background loads. SetupQuestList brings them back.
		SetUIVisible(false, false, false, false);
		Main.Pages.HomeCtrl.SetupHeaderFooter(
				false,
				false,
				false,
				false,
				null,
				null,
				null,
				null
			);

		// The chapter background must be applied before the music and quest list are set up, and
		// this callback runs only after the image has loaded.
		SetChapterBg(selectedChapterID, () =>
		{
			SetChapterBgm();
			InitQuestList();
		});
	}

	/// <summary>
	/// イベントのクエスト選択モードへ切り替え.
	/// </summary>
	private void ChangeModeToEventQuestList()
	{
		// The event variant skips the first-visit camera motion and title. Its header back key
		// returns to the event chapter list instead of the normal one.
		SetChapterBg(selectedChapterID, () =>
		{
			SetChapterBgm();

			SetUIVisible(false, false, true, false);

			Chapters currentChapter = Main.Model.Quest.GetChapter(selectedChapterID);
			Main.Pages.HomeCtrl.SetupHeaderFooter(
					true,
					true,
					true,
					false,
					new HomeCtrl.TitleSetting(currentChapter.Name()),
					null,
					new string[1] { BACK_TO_EVENT_CHAPTER_LIST_KEY },
					null
				);
			uiQuestList.Setup(Main.Model.Quest.GetQuestInfos(selectedChapterID), OnSelectQuest, OnStampButtonPress, OnQuestIncentiveButtonPress);

			Main.Res.InUI();
		});
	}

	/// <summary>
	/// パートナー選択モードへ切り替え.
	/// </summary>
	/// <param name="oldCtrl">元画面のController</param>
	private void ChangeModeToPartner(Type oldCtrl)
	{
		// The chapter background is reloaded because partner mode can be entered straight from
		// another page, such as when returning from party select.
		SetChapterBg(selectedChapterID, () =>
		{
			SetChapterBgm();
			ChangeModeToPartner2(oldCtrl);
		});
	}

	private void ChangeModeToPartner2(Type oldCtrl)
	{
		// The partner UI is shown empty, with null arguments, while the search request is in
		// flight. It is filled again in the success callback.
		SetUIVisible(false, true, false, false);
		uiPartner.Setup(null, null, null, null);

		// 画面モードがシングル周回であることをRTに伝える為、HederとFooterのセットアップを呼ぶ
		this.SetupPartnerModeHeaderAndFooter();

		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_ACCESSING"));
		// The search uses the player's currently selected party. The accessing dialog is deleted
		// in both the success and failure callbacks.
		Main.Model.Quest.RequestPartnersSearch(
				partyId: Main.Model.User.GetSelectedParty().Id(),
				onCompleteCallback: (partners) =>
				{
					UIDialogProcess.Delete();
					var partnerInfos = new List<QuestPartnerInfo>();
					foreach (var partner in partners)
					{
						// Each partner's leader name comes from master data by character ID. The
						// following and follower flags come from the user model using the
						// partner's player ID.
						Characters character = Main.Model.Mst.GetCharacter(partner.leader_unit.character_id);
						var partnerInfo = new QuestPartnerInfo(partner, character.Name(), Main.Model.User.IsFollowingTarget(partner.player_id), Main.Model.User.IsFollower(partner.player_id));
						partnerInfos.Add(partnerInfo);
					}

					uiPartner.Setup(partnerInfos, OnSelectPartner, OnPartnerThumbnailPress, CharaThumbnailLoadHandler);
					Main.Res.InUI();
				},
				onFailCallback: (isAppHandleError) =>
				{
					UIDialogProcess.Delete();
					if (isAppHandleError == false)
					{
						// The app only acts when the error was not already handled elsewhere.
						// After the common dialog it goes back to party select if that is where
						// the player came from, and otherwise to the quest list.
						Main.Error.ShowCommonErrorDialog(string.Empty, () =>
						{
							if (oldCtrl == typeof(SoloPartySelectCtrl))
							{
								Main.ChangePage<SoloPartySelectCtrl>();
							}
							else
							{
								ChangeMode(ViewMode.QuestList);
							}
						});
					}
				});
	}

	/// <summary>
	/// クエスト一覧のセットアップ.
	/// </summary>
	private void InitQuestList()
	{
		// 初回読み込み時のみ遠近演出をする
		string playerPrefsKey = string.Format(CHAPTER_PLAYER_PREFS_KEY, selectedChapterID);
		// A missing key marks the first visit to this chapter, for example "chapter_direction_12"
		// for chapter 12. The key is written immediately, so the camera motion and title play only
		// once per chapter on this device.
		bool needAnimation = !PlayerPrefs.HasKey(playerPrefsKey);
		if (needAnimation)
		{
			PlayerPrefs.SetInt(playerPrefsKey, 1);

			BGAnimationCameraAction action = Main.SetBGCameraAction<BGAnimationCameraAction>();
			// When the camera motion ends, the list is built and faded in while the chapter title
			// fades out.
			action.onCameraMotionEnd += () =>
			{
				SetupQuestList();
				StartCoroutine(FadeInQuestList());
			};

			// 章タイトル表示
			ShowChapterTitle(action);
		}
		else
		{
			// Later visits skip the motion and title and show the list immediately.
			SetupQuestList();
			Main.Res.InUI();
		}
	}

	/// <summary>
	/// 章タイトルを表示する.
	/// </summary>
	/// <param name="cameraAction">遠近演出.</param>
	private void ShowChapterTitle(BGAnimationCameraAction cameraAction)
	{
		// The flag is set before the asynchronous load, so the back key is swallowed from here
		// until SetupQuestList clears it.
		IsShowChapterTitle = true;

		ResMng.Item[] items = new ResMng.Item[] {
			new ResMng.Item( RES_KEY_CHAPTER_TITLE, RES_PATH_CHAPTER_TITLE )
		};
		Main.Res.Load(items, () =>
		{
			uiChapterTitle = Main.Res.CreateUI(RES_KEY_CHAPTER_TITLE, true).GetComponent<UIPageChapterTitle>();
			// Tapping the title cancels the camera motion, destroys the title and shows the list
			// at once, without the fade.
			uiChapterTitle.Setup(
				Localization.Format("DIC_QUEST_CHAPTER_NUMBER_FORMAT1", Main.Model.Quest.GetChapterNumber(selectedChapterID)),
				Main.Model.Quest.GetChapter(selectedChapterID).Name(),
				() =>
				{
					// 章タイトルを押して、遠近を中断する
					cameraAction.CancelMotion();
					Main.Res.DestroyUI(RES_KEY_CHAPTER_TITLE, true);
					SetupQuestList();
					Main.Res.InUI();
				});
		});
	}

	private void SetupQuestList()
	{
		// Both the camera-end path and the title-tap path land here, and this is where
		// IsShowChapterTitle is cleared.
		SetUIVisible(false, false, true, false);
		uiQuestList.Setup(Main.Model.Quest.GetQuestInfos(selectedChapterID), OnSelectQuest, OnStampButtonPress, OnQuestIncentiveButtonPress);

		string title = Main.Model.Quest.GetChapter(selectedChapterID).Name();
		// The header is given BACK_TO_CHAPTER_LIST_KEY, the same key OnReceivedEvents handles to
		// return to the normal chapter list.
		Main.Pages.HomeCtrl.SetupHeaderFooter(
				true,
				true,
				true,
				false,
				new HomeCtrl.TitleSetting(title),
				null,
				new string[1] { BACK_TO_CHAPTER_LIST_KEY },
				null
			);
		IsShowChapterTitle = false;
	}

	/// <summary>
	/// 章タイトルを消し、クエスト一覧をフェードインする.
	/// </summary>
	private IEnumerator FadeInQuestList()
	{
		var tranco = uiQuestList.GetComponentInChildren<UITransitionContainer>();
		// The transition container is reset to its origin so the list fades in at its resting
		// position.
		tranco.transform.localPosition = Vector3.zero;

		var questListPanel = uiQuestList.GetComponent<UIPanel>();
		var chapterTitlePanel = uiChapterTitle.GetComponent<UIPanel>();

		// The two ease-in-out curves mirror each other over 2.0 seconds. At 1.0 seconds both are
		// at 0.5, so the list and the title cross-fade evenly.
		var inCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, QUEST_LIST_FADE_IN_DURATION, 1.0f);
		var outCurve = AnimationCurve.EaseInOut(0.0f, 1.0f, QUEST_LIST_FADE_IN_DURATION, 0.0f);

		float time = 0.0f;
		// The last evaluated frame can stop short of 1, so full alpha is set after the loop. The
		// title is destroyed instead of being faded to exactly 0.
		while (time < QUEST_LIST_FADE_IN_DURATION)
		{
			float inAlpha = inCurve.Evaluate(time);
			questListPanel.alpha = inAlpha;
			Main.Pages.HomeCtrl.HeaderAndFooterPanel.alpha = inAlpha;
			chapterTitlePanel.alpha = outCurve.Evaluate(time);

			// Time advances after evaluation, so the first frame draws the list at alpha 0.
			time += Time.deltaTime;
			yield return null;
		}

		questListPanel.alpha = 1.0f;
		Main.Pages.HomeCtrl.HeaderAndFooterPanel.alpha = 1.0f;

		Main.Res.DestroyUI(RES_KEY_CHAPTER_TITLE, true);
	}

	/// <summary>
	/// クエストの章を選択したときの処理.
	/// </summary>
	/// <param name="chapterID">選択した章のID.</param>
	private void OnSelectChapter(ulong chapterID)
	{
		// The chapter must be stored before ChangeMode, because the quest list, background and
		// music all read selectedChapterID.
		this.selectedChapterID = chapterID;
		ChangeMode(QuestCtrl.ViewMode.QuestList);
	}

	/// <summary>
	/// イベントの章を選択したときの処理.
	/// </summary>
	/// <param name="chapterCell">選択した章のデータ.</param>
	private void OnSelectEventChapter(UIPageEventChapterCell chapterCell)
	{
		ChapterInfo chapter = chapterCell.info;
		// A locked chapter starts the unlock flow instead of opening, and the list is rebuilt once
		// the unlock completes.
		if (chapter.IsLocked)
		{
			// 章がロックされている場合
			TryUnlockChapter(chapter);
		}
		else
		{
			// 章をプレイする場合
			this.selectedChapterID = chapter.ChapterId;
			ChangeMode(QuestCtrl.ViewMode.QuestList);
		}
	}

	/// <summary>
	/// 章を解放を試みる.
	/// </summary>
	/// <param name="chapter">解放するべき章.</param>
	private void TryUnlockChapter(ChapterInfo chapter)
	{
		// The model drives the unlock steps. The process dialog wraps the request, confirm shows
		// the key-item cost with the onOk continuation, success rebuilds the event chapter list,
		// and failure shows the error with no follow-up.
		Main.Model.Quest.TryUnlockChapter(
				chapter: chapter,
				startProcess: () =>
				{
					UIDialogProcess.Create(Main.Res);
				},
				endProcess: () =>
				{
					UIDialogProcess.Delete();
				},
				confirm: (keyItemInventory, onOk) =>
				{
					UIDialogReleaseChapterConfirmation.Create(Main.Res).Setup(
							chapter: chapter,
							keyItemInventory: keyItemInventory,
							onOk: onOk,
							loadItemThumbnailHandler: ItemThumbnailLoadHandler
						);
				},
				onComplete: () =>
				{
					ChangeModeToEventChapterList();
				},
				onFail: (error) =>
				{
					Main.Error.ShowError(error, () => { });
				}
			);
	}

	/// <summary>
	/// クエストを選択したときの処理.
	/// </summary>
	/// <param name="questID">選択したクエストのID.</param>
	private void OnSelectQuest(ulong questID)
	{
		Quests quest = Main.Model.Quest.GetQuest(questID);

		// Scenario-only quests play in place. All other quests must pass the power and inventory
		// checks before partner selection.
		if (quest.GetQuestType() == Quests.QuestType.ScenarioOnly)
		{
			// Switching to Non hides all four UIs while the scenario plays and also records Non as
			// QuestViewMode.
			ChangeMode(QuestCtrl.ViewMode.Non);

			TapjoyHelper.TrackEventWithCustomId(TapjoyHelper.TrackEventType.PlayQuest, questID, 0);

			Main.Scenario.StartScenario(
				scenarioId: questID,
				onScenarioEnd: (isNormallyEnd, errorDetail) =>
				{
					if (isNormallyEnd)
					{
						// After a normal end, the entered quest is saved and the clear request is
						// sent. The order of outcomes is: tutorial clear dialog, then the chapter
						// list after the last quest of a chapter that is not the last one,
						// otherwise the quest list.
						Main.Model.Quest.SaveEnteredQuest(questID);

						UIDialogProcess.Create(Main.Res);
						// シナリオクエストクリア通知
						Main.Model.Quest.RequestScenarioQuestClear(
							questId: questID,
							onCompleteCallback: () =>
							{
								UIDialogProcess.Delete();
								if (Main.Tutorial.IsNeedDisplayTutorialClearDialog(questID) && Main.Tutorial.DisplayTutorialClearDialogIfNeeded())
								{
									// チュートリアルクリアダイアログを表示してたらここで終了
									// 遷移はダイアログの完了時に行う
								}
								else if (Main.Model.Quest.IsLastQuestOfNotLastChapter(questID))
								{
									//クエストの終わりが章の終わりかつ、ラスト章ではなかったら、章選択に戻す
									ChangeMode(QuestCtrl.ViewMode.ChapterList);
								}
								else
								{
									ChangeMode(QuestCtrl.ViewMode.QuestList);
								}
							},
							onFailCallback: (isAppHandleError) =>
							{
								UIDialogProcess.Delete();

								// On failure, the quest list is restored before any error dialog
								// is shown.
								ChangeMode(QuestCtrl.ViewMode.QuestList);
								if (!isAppHandleError)
								{
									Main.Error.ShowCommonErrorDialog();
								}
							});
					}
					else
					{
						// If the scenario did not end normally, its error detail is shown and the
						// quest list returns without a clear request.
						Main.Error.ShowCommonErrorDialog(errorDetail);
						ChangeMode(QuestCtrl.ViewMode.QuestList);
					}
				});
		}
		else
		{
			// シナリオのみでない場合
			if (this.LeaderHasRequiredTotalPower(quest) == false)
			{
				// 総合力を満たしてない場合
				UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
				dialog.Setup(quest.Name(), Localization.Get("DIC_QUEST_JOIN_CONDITION_ERROR_DIALOG_MESSAGE"), (type) =>
				{
					// 何もしていない!
				});
			}
			else if (Main.Model.User.IsEquipInventoryFull())
			{
				// 装備インベントリがいっぱい
				Main.Error.ShowEquipInventoryFullDialog();
			}
			else
			{
				// The quest ID and title are recorded only when both checks pass, just before
				// partner selection opens.
				this.SelectedQuestID = questID;
				this.SelectedQuestTitle = quest.Name();
				ChangeMode(QuestCtrl.ViewMode.Partner);
			}
		}
	}

	/// <summary>
	/// パートナーを選択したときの処理.
	/// </summary>
	/// <param name="partnerInfo">選択したパートナーの情報.</param>
	private void OnSelectPartner(QuestPartnerInfo partnerInfo)
	{
		// The partner is stored first, so it can be read through SelectedPartnerInfo once the
		// party-select page opens.
		this.SelectedPartnerInfo = partnerInfo;
		Main.ChangePage<SoloPartySelectCtrl>(null, true);
	}

	/// <summary>
	/// パートナーのサムネイルを押したときの処理.
	/// </summary>
	/// <param name="playerId">プレイヤーのID.</param>
	/// <param name="pressedCell">押されたセル.</param>
	private void OnPartnerThumbnailPress(ulong playerId, UICharacterCell pressedCell)
	{
		// The cache lives for one activation, because OnActive clears it. A second tap on the same
		// player is served from the cache without a request.
		if (partnerDataCache.ContainsKey(playerId))
		{
			//　フレンド情報の取得済みの場合
			ShowCharaDescription(partnerDataCache[playerId]);
			return;
		}

		UIDialogProcess.Create(Main.Res);

		Main.Model.Friend.RequestPlayersDescription(
				playerId: playerId,
				onCompleteCallback: (friendData) =>
				{
					UIDialogProcess.Delete();
					// Add throws on a key that is already present. It runs only after a request,
					// which is made only when the key was missing at tap time.
					partnerDataCache.Add(playerId, friendData);
					ShowCharaDescription(friendData);
				},
				onFailCallback: (isAppHandleEerror) =>
				{
					UIDialogProcess.Delete();
					if (!isAppHandleEerror)
					{
						Main.Error.ShowCommonErrorDialog();
					}
				});
	}

	/// <summary>
	/// スタンプボタンを押したときの処理.
	/// </summary>
	/// <param name="questID">クエストID.</param>
	private void OnStampButtonPress(ulong questID)
	{
		// The panel gets the stamp incentives, loaders for every thumbnail kind, and the player's
		// clear count for this quest.
		uiStampIncentives.Show(
			stampIncentives: Main.Model.StampIncentives.GetStampIncentiveInfos(questID),
			thumbnailLoader: new PresentThumbnailTexturesLoader(
				characterThumbnailTextureLoader: CharaThumbnailLoadHandler,
				equipmentThumbnailTextureLoader: EquipThumbnailLoadHandler,
				itemThumbnailTextureLoader: ItemThumbnailLoadHandler,
				chatStampThumbnailTextureLoader: LoadChatStampPresentThumbnailImage
			),
			incentiveCount: Main.Model.User.GetQuestClearCount(questID),
			isActionable: false, // UP画面では配布状態は見ない
			questTitle: Main.Model.Quest.GetQuest(questID).Name()
		);
	}


	/// <summary>
	/// クエストインセンティブボタンを押したときの処理.
	/// </summary>
	/// <param name="info">クエストのインセンティブ情報.</param>
	private void OnQuestIncentiveButtonPress(QuestInfo info)
	{
		UIDialogQuestIncentive dialogQuestIncentive = UIDialogQuestIncentive.Create(Main.Res);
		dialogQuestIncentive.Setup(info);
	}

	private void OnSwitchClick()
	{
		// The switch toggles between the two solo worlds. Any other world type leaves everything
		// unchanged.
		if (SelectedWorldType == Worlds.Type.EventSolo)
		{
			SelectedWorldType = Worlds.Type.NormalSolo;
			ChangeMode(ViewMode.ChapterList);
		}
		else if (SelectedWorldType == Worlds.Type.NormalSolo)
		{
			// The tutorial mask is removed before going to the event world. ChangeMode may still
			// bounce back if the event tutorial is not cleared.
			Main.Tutorial.UnMaskPage();
			SelectedWorldType = Worlds.Type.EventSolo;
			ChangeMode(ViewMode.ChapterList);
		}
	}

	/// <summary>
	/// UIの表示切替.
	/// </summary>
	/// <param name="chapterList">章一覧.</param>
	/// <param name="partner">パートナー選択.</param>
	/// <param name="questList">クエスト一覧.</param>
	/// <param name="eventChapterList">イベント章一覧.</param>
	private void SetUIVisible(bool chapterList, bool partner, bool questList, bool eventChapterList)
	{
		// Only these four UIs are switched here. The stamp incentives UI and the chapter title are
		// handled separately.
		Main.Res.SetActiveUI(RES_KEY_UI_CHAPTER_LIST, chapterList);
		Main.Res.SetActiveUI(RES_KEY_UI_PARTNER, partner);
		Main.Res.SetActiveUI(RES_KEY_UI_QUEST_LIST, questList);
		Main.Res.SetActiveUI(RES_KEY_UI_EVENT_CHAPTER_LIST, eventChapterList);
	}

	/// <summary>
	/// リーダーが総合力を満たしているかを返します.
	/// </summary>
	/// <param name="quest">チェックをするクエスト</param>
	/// <returns>リーダが条件を満たしていたらtrue</returns>
	private bool LeaderHasRequiredTotalPower(Quests quest)
	{
		PlayerUnits leader = Main.Model.User.GetLeaderUnit();
		UInt64 leaderTotalPower = StatusUtility.GetTotalPower(Main.Model.User.GetUnitInfo(leader));
		// Only a strictly higher requirement fails. For example, a required 5000 against a leader
		// with 5000 passes.
		if (quest.RequiredTotalPower() > leaderTotalPower)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	///  画面モードがシングル周回である場合のHederとFooterのセットアップ
	/// </summary>
	private void SetupPartnerModeHeaderAndFooter()
	{
		// The back key BACK_TO_QUEST_LIST_KEY leads OnReceivedEvents to return to the current
		// quest list.
		Main.Pages.HomeCtrl.SetupHeaderFooter(
				true,
				true,
				true,
				false,
				new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_QUEST_PARTNER_SELECT")),
				null,
				new string[1] { BACK_TO_QUEST_LIST_KEY },
				null
			);
	}

	private void ShowCharaDescription(FriendBody.Body friendData)
	{
		// The partner UI is hidden once the description has finished setting up. On back it is
		// shown again and the partner-mode header is set up again.
		Main.Pages.CharaDescriptionDialog.ShowForFirend(
				friendBody: friendData,
				onBack: () =>
				{
					uiPartner.gameObject.SetActive(true);
					this.SetupPartnerModeHeaderAndFooter();
				},
				onSetupFinished: () =>
				{
					uiPartner.gameObject.SetActive(false);
				},
				isRestricted: false);
	}

	/// <summary>
	/// 章BGMのセット.
	/// </summary>
	private void SetChapterBgm()
	{
		Chapters chapter = Main.Model.Quest.GetChapter(selectedChapterID);
		// The chapter's master data supplies the BGM ID.
		ulong bgm = chapter.Bgm();
		AudioPlayer.GetInstance().PlayBGM(bgm);
	}

	/// <summary>
	/// 章BGの設定.
	/// </summary>
	private void SetChapterBg(ulong chapterId, Action callback)
	{
		// The texture loads asynchronously, so the callback runs only after the new background is
		// in place.
		Main.Image.LoadChapterBgImageWithChapterId(chapterId, delegate(Texture2D bg)
		{
			Main.SetBGTexture(bg);
			callback();
		});
	}

	/// <summary>
	/// 戻るキーのキーイベントを受け取ったときの処理.
	/// </summary>
	/// <returns>全ての戻るキーのイベントの受け取りを終了させるならtrue.</returns>
	public bool OnBackKeyPressed()
	{
		// While the chapter title is showing, true swallows every back-key event. Otherwise false
		// lets other receivers handle it.
		if (IsShowChapterTitle)
		{
			return true;
		}

		return false;
	}
}
