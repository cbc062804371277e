/*
 * Drives the multi-play quest selection page, which shows one of three views: the normal multi
 * quest list, the event chapter list, or the quest list of one event chapter. OnActive checks that
 * multi quests may be shown, reads the optional PageEvent to pick the starting view and chapter,
 * then loads three UI prefabs and hands off to ChangeViewMode. ChangeViewMode records the view in
 * selectedViewMode and runs the matching Setup method. One quest-list prefab serves both normal
 * and event quests; only the data and header differ. Selecting a quest checks leader power and
 * equipment space before moving to the party-select or room-create page.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// マルチフォーメーションのクエスト一覧画面を操作するクラス
/// </summary>
public sealed class MultiQuestListCtrl : BasePageCtrl, IPageEventReceiver, IBackKeyEventReceiver
{
  /// <summary>
  /// Chooses which Setup method ChangeViewMode runs; the header's upper-right button switches only
  /// between the first two values.
  /// </summary>
  public enum ViewMode
  {
    ///<summary>通常クエスト一覧</summary>
    NormalQuestList,
    ///<summary>イベントクエスト章一覧</summary>
    EventChapterList,
    ///<summary>イベントクエスト一覧</summary>
    EventQuestList,
  }

  ///<summary>リソース管理のためのキー名（クエスト一覧UI用）</summary>
  private const string RES_KEY_UI_QUEST_LIST = "ui_multi_quest_list";
  ///<summary>リソース管理のためのキー名（イベントクエスト章一覧UI用）</summary>
  private const string RES_KEY_UI_EVENT_CHAPTER_LIET = "ui_multi_event_chapter_list";
  /// <summary>リソース パス（クエスト一覧UI用）</summary>
  private const string RES_PATH_UI_QUEST_LIST =
    "PageQuest/UIPageQuestListRoot";
  /// <summary>リソース パス（イベントクエスト章一覧UI用）</summary>
  private const string RES_PATH_UI_EVENT_CHAPTER_LIST =
    "PageQuest/UIPageEventChapterListRoot";

  ///<summary>通常クエストのタブスプライト名</summary>
  public const string NORMAL_TAB_SPRITE = "quest_btn_normal";
  ///<summary>イベントクエストのタブスプライト名</summary>
  public const string EVENT_TAB_SPRITE = "quest_btn_event";

  /// <summary>戻りキー ( BackKeyEvents パラメータ ) のフォーマット キー: イベント章一覧</summary>
  const string BACK_TO_EVENT_CHAPTER_LIST_KEY =
    "multi_quest_ctrl_back_to_event_chapter_list";

  ///<summary>リソース管理のためのキー名（スタンプ報酬UI用）</summary>
  const string RES_KEY_UI_STAMP_INCENTIVES = "ui_stamp_incentives";

  /// <summary>リソース パス（スタンプ報酬UI用）</summary>
  const string RES_PATH_UI_STAMP_INCENTIVES = "PageQuest/UIPageStampIncentivesRoot";

  ///<summary>ダウンロードする外部リソース</summary>
  private ResMng.Item[] items;

  ///<summary>UIのプレハブへの参照（クエスト一覧UI用）</summary>
  private UIPageQuestList uiQuestList = null;
  ///<summary>UIのプレハブへの参照（イベントクエスト章一覧UI用）</summary>
  private UIPageEventChapterList uiEventChapterList = null;
  /// <summary>プレハブへの参照（スタンプ報酬UI用）</summary>
  private UIPageStampIncentives uiStampIncentives = null;

  /// <summary>パラメータ指定の表示モード</summary>
  private ViewMode selectedViewMode;
  /// <summary>自動マルチ部屋作成モードである</summary>
  private bool isAutoJoinRoom;

  /// <summary>選択した章ID</summary>
  private ulong selectedChapterId;

  /// <summary>ページアニメ用のイベントを定義したクラス</summary>
  public class PageEvent : IPageEvent
  {
    /// <param name="chapterId">
    /// viewModeがEventQuestList以外の場合は指定できない。
    /// viewModeがEventQuestListの場合は省略可能。
    /// </param>
    public PageEvent(bool isAutoJoinRoom, ViewMode? viewMode = null, ulong? chapterId = null)
    {
      // A chapter id is accepted only with the event quest view; e.g. new PageEvent(false,
      // ViewMode.NormalQuestList, 5) throws, while new PageEvent(false, ViewMode.EventQuestList,
      // 5) passes.
      if (chapterId != null)
      {
        if (viewMode == null || viewMode != MultiQuestListCtrl.ViewMode.EventQuestList)
          throw new System.ArgumentException("chapterId を指定できるのは viewMode == EventQuestList の時だけ");
      }

      IsAutoJoinRoom = isAutoJoinRoom;
      ViewMode = viewMode;
      ChapterId = chapterId;
    }
    /// <summary>自動マルチ部屋作成モードか取得</summary>
    public bool IsAutoJoinRoom { get; private set; }
    /// <summary>表示モード</summary>
    public ViewMode? ViewMode { get; private set; }
    /// <summary>章Id</summary>
    public ulong? ChapterId { get; private set; }
  }

  ///<summary>Awake</summary>
  void Awake()
  {
    // リソース一覧を作成
    items = new[]
    {
      // クエスト一覧UI
      new ResMng.Item(RES_KEY_UI_QUEST_LIST, RES_PATH_UI_QUEST_LIST),
      // イベントクエスト章一覧UI
      new ResMng.Item(RES_KEY_UI_EVENT_CHAPTER_LIET, RES_PATH_UI_EVENT_CHAPTER_LIST),
      // スタンプ報酬UI
      new ResMng.Item(RES_KEY_UI_STAMP_INCENTIVES, RES_PATH_UI_STAMP_INCENTIVES),
    };
  }

  ///<summary>画面が表示された開始時</summary>
  public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
  {
    base.OnActive(oldCtrl, pageEvent);

    // 通常クエストレベルに達していたら一覧を表示する
    // ここにきている⇔マルチボタンの上部タブが解放済みという画面遷移制御上の不備がなければ、通常クエストレベルは超えているはず
    // ただ、チュートリアル等の誘導状態では「表示する」の判定を狭めている場合があるので、それによるミスリードのトラブルを予防する
    if (!Main.Model.Quest.CanDisplayMultiQuest())
    {
      // 「通常クエストレベルに達していたら一覧を表示する」は、他画面遷移から直接各場所へ来るための防御
      // つまり、途中で通常クエストレベルより低いデータに書き換わることはないはず
      // ただ、万が一そういった操作をした場合にエラーやクラッシュを起こさないよう、ここでは一応処理しておく
      Main.Pages.MultiRoomTypeSelectCtrl.ShowMultiQuestLockDialog();
      // Returns before Main.Res.Load, so no UI is created and this method does not call
      // Main.PageUnlock on this path.
      return;
    }

    // Without a PageEvent, this method leaves isAutoJoinRoom, selectedViewMode and
    // selectedChapterId unchanged; a null ViewMode likewise keeps the current mode.
    var args = pageEvent as PageEvent;
    if (args != null)
    {
      this.isAutoJoinRoom = args.IsAutoJoinRoom;

      if (args.ViewMode != null)
        this.selectedViewMode = args.ViewMode.Value;

      // The requested chapter is checked against the current event multi chapters; if it is
      // missing or still locked the page falls back to the chapter list instead of opening its
      // quests.
      if (args.ChapterId != null)
      {
        var chapterId = args.ChapterId.Value;
        var chapter = Main.Model.Quest.GetChapterInfos(Worlds.Type.EventMulti)
          .FirstOrDefault(c => c.ChapterId == chapterId);

        if (chapter == null)
        {
          this.selectedViewMode = ViewMode.EventChapterList;
        }
        else if (chapter.IsLocked)
        {
          this.selectedViewMode = ViewMode.EventChapterList;
        }
        else
        {
          // SetupEventQuestList later reads selectedChapterId for both the header title and the
          // quest data.
          this.selectedViewMode = ViewMode.EventQuestList;
          this.selectedChapterId = chapter.ChapterId;
        }
      }
    }

    // リソースからオブジェクトを作成
    Main.Res.Load(items, () =>
    {
      // These assignments must finish before ChangeViewMode, because the Setup methods dereference
      // uiQuestList and uiEventChapterList.
      uiQuestList = Main.Res.CreateUI(RES_KEY_UI_QUEST_LIST).GetComponent<UIPageQuestList>();
      uiEventChapterList = Main.Res.CreateUI(RES_KEY_UI_EVENT_CHAPTER_LIET).GetComponent<UIPageEventChapterList>();

      // スタンプ報酬UI
      uiStampIncentives = Main.Res.CreateUI(RES_KEY_UI_STAMP_INCENTIVES).GetComponent<UIPageStampIncentives>();
      // 初期状態は非表示
      uiStampIncentives.gameObject.SetActive(false);

      // Runs only after loading completes; the page is unlocked afterwards, so input stays blocked
      // until the first view is built.
      ChangeViewMode(selectedViewMode);

      Main.PageUnlock();
    });
  }

  ///<summary>画面が破棄される終了時</summary>
  public override void OnDeactive(Type newCtrl)
  {
    base.OnDeactive(newCtrl);

    // Clears the references and destroys the three UI instances created in OnActive, using the
    // same resource keys.
    uiQuestList = null;
    uiEventChapterList = null;
    uiStampIncentives = null;

    Main.Res.DestroyUI(RES_KEY_UI_QUEST_LIST);
    Main.Res.DestroyUI(RES_KEY_UI_EVENT_CHAPTER_LIET);
    Main.Res.DestroyUI(RES_KEY_UI_STAMP_INCENTIVES);
  }

  /// <summary>他画面から戻ってきたときに呼ばれます</summary>
  public bool OnReceivedEvents(IPageEvent pageEvent)
  {
    // Handles the back-button argument that SetupEventQuestList passes: an event carrying
    // BACK_TO_EVENT_CHAPTER_LIST_KEY switches to the chapter list and returns true as consumed;
    // any other event returns false.
    if (ArgsPageEventParser.Parse(pageEvent, BACK_TO_EVENT_CHAPTER_LIST_KEY))
    {
      this.ChangeViewMode(ViewMode.EventChapterList);

      return true;
    }

    return false;
  }

  private void ChangeViewMode(ViewMode viewMode)
  {
    // Stored before the setup call because the Setup methods call GetQuestTypeButtonSpriteName,
    // which reads selectedViewMode, and OnQuestTypeButtonClick reads it later.
    selectedViewMode = viewMode;

    switch (viewMode)
    {
      case ViewMode.NormalQuestList:
        SetupNormalQuestList();
        break;
      case ViewMode.EventChapterList:
        SetupEventChapterList();
        break;
      case ViewMode.EventQuestList:
        SetupEventQuestList();
        break;
    }
  }

  private void SetupNormalQuestList()
  {
    // Back goes to the room type select page; the upper-right button switches to event quests.
    Main.Pages.HomeCtrl.SetupHeaderFooter(
      true,
      true,
      true,
      UNUSE: false,
      titleOrNull: new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_MULTI_STAGE_SELECT")),
      backButtonToPage: "multi_room_type_select",
      upperRightArea: HomeCtrl.UpperRightAreaSetting.Button(null, OnQuestTypeButtonClick, GetQuestTypeButtonSpriteName()));
    // Both prefabs stay alive and only their visibility is toggled, so switching views does not
    // reload resources.
    uiQuestList.gameObject.SetActive(true);
    uiEventChapterList.gameObject.SetActive(false);

    var questInfos = Main.Model.Quest.GetNormalMultiQuestInfos();
    uiQuestList.Setup(questInfos, OnSelectQuest, OnStampButtonPress, OnQuestIncentiveButtonPress);
  }

  private void SetupEventChapterList()
  {
    Main.Pages.HomeCtrl.SetupHeaderFooter(
      true,
      true,
      true,
      UNUSE: false,
      titleOrNull: new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_MULTI_EVENT_CHAPTER")),
      backButtonToPage: "multi_room_type_select",
      upperRightArea: HomeCtrl.UpperRightAreaSetting.Button(null, OnQuestTypeButtonClick, GetQuestTypeButtonSpriteName()));
    uiQuestList.gameObject.SetActive(false);
    uiEventChapterList.gameObject.SetActive(true);

    // イベントクエストなので対象ワールドを指定して使ってよい
    var chapterInfos = Main.Model.Quest.GetChapterInfos(Worlds.Type.EventMulti);
    // Passes the user's inventory count for each of six key item types along with the chapter
    // infos and the static data URL.
    uiEventChapterList.Setup(
      Main.Model.StaticDataUrl,
      chapterInfos,
      OnSelectEventChapter,
      goldKeyCount: Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.Gold),
      silverKeyCount: Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.Silver),
      trainingKeyCount: Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.Training),
      goldGoldKeyCount: Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.GoldGold),
      silverGoldKeyCount: Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.SilverGold),
      trainingGoldKeyCount: Main.Model.User.GetItemInventoryCountByKeyItemType(Items.KeyItemType.TrainingGold));
  }

  private void SetupEventQuestList()
  {
    // Unlike the other views, there is no upper-right button, and the back button carries
    // BACK_TO_EVENT_CHAPTER_LIST_KEY as an argument, which OnReceivedEvents turns into a return to
    // the chapter list.
    Main.Pages.HomeCtrl.SetupHeaderFooter(
      true,
      true,
      true,
      UNUSE: false,
      titleOrNull: new HomeCtrl.TitleSetting(Main.Model.Quest.GetChapter(selectedChapterId).Name()),
      backButtonArgs: new[] { BACK_TO_EVENT_CHAPTER_LIST_KEY });
    uiQuestList.gameObject.SetActive(true);
    uiEventChapterList.gameObject.SetActive(false);

    var questInfos = Main.Model.Quest.GetQuestInfos(selectedChapterId);
    uiQuestList.Setup(questInfos, OnSelectQuest, OnStampButtonPress, OnQuestIncentiveButtonPress);
  }

  private string GetQuestTypeButtonSpriteName()
  {
    var spriteName = string.Empty;
    // The sprite names the view the button leads to: NormalQuestList shows the event tab and
    // EventChapterList shows the normal tab; no other mode chooses a name.
    switch (selectedViewMode)
    {
      case ViewMode.NormalQuestList:
        spriteName = EVENT_TAB_SPRITE;
        break;
      case ViewMode.EventChapterList:
        spriteName = NORMAL_TAB_SPRITE;
        break;
    }
    return spriteName;
  }

  ///<summary>リーダーが指定の戦力以上かどうか</summary>
  private bool LeaderHasRequiredTotalPower(Quests quest)
  {
    // Compares the quest's required total power with the total power of the user's leader unit;
    // e.g. required 5000 with leader power 5000 passes, and 4999 fails.
    var leader = Main.Model.User.GetLeaderUnit();
    var unit = Main.Model.User.GetUnitInfo(leader);
    var power = StatusUtility.GetTotalPower(unit);

    return quest.RequiredTotalPower() <= power;
  }

  private void OnSelectEventChapter(UIPageEventChapterCell chapterCell)
  {
    var chapter = chapterCell.info;

    // A locked chapter starts the unlock flow; an unlocked one records its id and switches to its
    // quest list.
    if (chapter.IsLocked)
    {
      TryUnlockChapter(chapter);
    }
    else
    {
      this.selectedChapterId = chapter.ChapterId;
      this.ChangeViewMode(ViewMode.EventQuestList);
    }
  }

  private void TryUnlockChapter(ChapterInfo chapter)
  {
    var model = Main.Model.Quest;
    Action<Stylish.Error> onError = error =>
    {
      Main.Error.ShowError(error, delegate { });
    };

    // The model drives the unlock: a progress dialog is shown and removed around the process, the
    // confirmation dialog gets the key item inventory and an OK callback, success rebuilds the
    // chapter list with fresh chapter infos and key counts, and errors go to the error dialog.
    model.TryUnlockChapter(chapter,
      startProcess: () => UIDialogProcess.Create(Main.Res),
      endProcess: () => UIDialogProcess.Delete(),
      confirm:
        (keyItemInventory, onOk) =>
          UIDialogReleaseChapterConfirmation.Create(Main.Res)
          .Setup(chapter, keyItemInventory, onOk, ItemThumbnailLoadHandler),
      onComplete: SetupEventChapterList,
      onFail: onError);
  }

  ///<summary>クエスト情報<c>uiQuestList</c>のOn選択コールバック</summary>
  /// <param name="questID">クエストId ulong</param>
  private void OnSelectQuest(ulong questID)
  {
    // The checks run in order, leader power first and then equipment inventory space; either
    // failure shows a dialog and stops without changing page.
    Quests quest = Main.Model.Quest.GetQuest(questID); // 直接各場所に来たら詳細バトルまで通しできてしまっていたので、クエスト条件が未充足の場合に遮断することにした

    if (!LeaderHasRequiredTotalPower(quest))
    {
      UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);

      dialog.Setup(
        quest.Name(),
        Localization.Get("DIC_QUEST_JOIN_CONDITION_ERROR_DIALOG_MESSAGE"),
        (type) => { });

      return;
    }

    if (Main.Model.User.IsEquipInventoryFull())
    {
      Main.Error.ShowEquipInventoryFullDialog();
      return;
    }

    // isAutoJoinRoom, taken from the PageEvent in OnActive, chooses between the automatic room
    // flow through party select and the manual room creation page.
    if (isAutoJoinRoom)
    {
      Main.ChangePage<MultiPartySelectCtrl>(
        new MultiPartySelectCtrl.AutoRoomPageEvent("multi_quest_list", quest));
    }
    else
    {
      Main.ChangePage<MultiRoomCreateCtrl>(new MultiRoomCreateCtrl.PageEvent(quest));
    }
  }

  /// <summary>スタンプ報酬情報ボタンが押されたさいの動作</summary>
  /// <param name="questID">クエストId</param>
  private void OnStampButtonPress(ulong questID)
  {
    // Shows the stamp reward panel that was hidden at load, with the quest's incentives and the
    // user's clear count for it.
    var incentives = Main.Model.StampIncentives.GetStampIncentiveInfos(questID);
    uiStampIncentives.Show(
      incentives,
      new PresentThumbnailTexturesLoader(
        CharaThumbnailLoadHandler,
        EquipThumbnailLoadHandler,
        ItemThumbnailLoadHandler,
        LoadChatStampPresentThumbnailImage),
      Main.Model.User.GetQuestClearCount(questID),
      false,
      Main.Model.Quest.GetQuest(questID).Name(),
      null,
      0);
  }

  /// <summary>クエストインセンティブ情報</summary>
  private void OnQuestIncentiveButtonPress(QuestInfo info)
  {
    UIDialogQuestIncentive dialog = UIDialogQuestIncentive.Create(Main.Res);
    dialog.Setup(info);
  }

  private void OnQuestTypeButtonClick()
  {
    // Only the two top-level views switch; in EventQuestList the click does nothing.
    switch (selectedViewMode)
    {
      case ViewMode.NormalQuestList:
        ChangeViewMode(ViewMode.EventChapterList);
        break;
      case ViewMode.EventChapterList:
        ChangeViewMode(ViewMode.NormalQuestList);
        break;
    }
  }

  /// <summary>戻るキーが押されたさい</summary>
  public bool OnBackKeyPressed()
  {
    // Returns false for every back key press.
    return false;
  }
}
