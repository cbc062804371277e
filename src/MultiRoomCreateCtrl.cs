/*
 * Runs the room creation page for one quest. OnActive takes the quest from the PageEvent and shows
 * an error if none is valid; otherwise it loads the prefab and sets up the UI and header. The UI
 * reports the chosen target room type on create, which moves to party select. The room name is
 * kept in the quest model and edited through a dialog, and another button opens an invitation
 * share link.
 */
using System;
using UnityEngine;

/// <summary>
/// マルチフォーメーションのルーム作成画面を操作するクラス
/// </summary>
public class MultiRoomCreateCtrl : BasePageCtrl
{
  ///<summary>画面に渡された遷移するクエスト</summary>
  public class PageEvent : IPageEvent
  {
    /// <param name="quest">対象のクエスト</param>
    public PageEvent(Quests quest)
    {
      Quest = quest;
    }
    /// <summary>対象のクエスト</summary>
    public Quests Quest { get; private set; }
  }

  ///<summary>リソース管理のためのキー名（UI用）</summary>
  private const string RES_KEY_UI = "ui_multi_room_create";

  ///<summary>ダウンロードする外部リソース</summary>
  private ResMng.Item[] items;

  ///<summary>UIのプレハブへの参照</summary>
  private UIPageMultiRoomCreate ui = null;

  /// <summary>対象のクエスト</summary>
  private Quests quest;

  /// <summary>特定対象モード</summary>
  MultiRoomTargetRoomType targetRoom = MultiRoomTargetRoomType.Everyone;

  ///<summary>Awake</summary>
  void Awake()
  {
    // リソース一覧を作成
    items = new[]{ new ResMng.Item(RES_KEY_UI, "PageMultiRoomCreate/UIPageMultiRoomCreateRoot")};
  }

  ///<summary>画面が表示された開始時</summary>
  public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
  {
    base.OnActive(oldCtrl, pageEvent);

    // Event情報を受信
    var args = pageEvent as PageEvent;
    if (args != null)
    {
      quest = args.Quest;
      // A new PageEvent resets the target to Everyone; without one, this method leaves quest and
      // targetRoom unchanged.
      targetRoom = MultiRoomTargetRoomType.Everyone;
    }

    // クエストIDのチェック
    if (quest == null || quest.Id() == 0)
    {
      // A null quest or an id of 0 unlocks the page and shows an error without loading or building
      // the UI.
      Main.PageUnlock();
      Main.Error.ShowError();
    }
    else
    {
      // リソースからオブジェクトを作成
      Main.Res.Load(items, () =>
      {
        UiSetup();
        Main.PageUnlock();
      });
    }
  }

  ///<summary>画面が破棄される終了時</summary>
  public override void OnDeactive(Type newCtrl)
  {
    base.OnDeactive(newCtrl);

    ui = null;

    Main.Res.DestroyUI(RES_KEY_UI);
  }

  /// <summary>
  /// UIの生成、セットアップ
  /// </summary>
  void UiSetup()
  {
    ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageMultiRoomCreate>();
    // The room name is read from the quest model, so a name changed earlier is shown again.
    ui.Setup(Main.Model.Quest.MultiRoomName, quest.Name(), targetRoom, OnCreateRoomButtonClick, OnClickLine, OnRoomNameButtonClick);

    // ヘッダー・フッターの設定
    Main.Pages.HomeCtrl.SetupHeaderFooter(
      true,
      true,
      true,
      UNUSE: false,
      titleOrNull: new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_MULTI_CREATE_ROOM")),
      backButtonToPage: "multi_quest_list");
  }

  private void OnCreateRoomButtonClick(MultiRoomTargetRoomType selectedRoomTargetType)
  {
    // Keeps the selection so that UiSetup restores the same toggle if the page is set up again
    // without a new PageEvent.
    this.targetRoom = selectedRoomTargetType;
    Main.ChangePage<MultiPartySelectCtrl>(
      new MultiPartySelectCtrl.CreateRoomPageEvent("multi_room_create", quest, selectedRoomTargetType));
  }

  private void OnClickLine()
  {
    string formatEncode       = "http://line.me/R/msg/text/?{0}";
    string formatShortenURL   = "http://invite.example/o/?{0}";
    string formatDecode       = "{0}://page/multi_invite?qid={1}&key={2}";
    // Builds an app deep link from the URL scheme, the quest id and a fresh 32-hex-digit GUID key.
    // It escapes that link into the shortener format and places the result in the localized post
    // message. The message is then escaped into the share URL that the OS opens.
    string strDecodeURL       = string.Format(formatDecode, Main.Model.AppConfig.UrlScheme, quest.Id(), Guid.NewGuid().ToString("N"));
    string strShortenURL      = string.Format(formatShortenURL, WWW.EscapeURL(strDecodeURL));
    string strLinePostMessage = Localization.Format("DIC_MULTI_INVITATION_SNS_LINE_POST_MESSAGE_FORMAT2", quest.Name(), strShortenURL);
    string openURL            = string.Format(formatEncode, WWW.EscapeURL(strLinePostMessage));
    Application.OpenURL(openURL);
  }

  private void OnRoomNameButtonClick()
  {
    // ルーム名を変更できるダイアログを表示する
    UIDialogInputMultiRoomName dialog = UIDialogInputMultiRoomName.Create(Main.Res);
    dialog.Setup(Main.Model.Quest.MultiRoomName, (isChange, roomName) =>
    {
      // ルーム名をセットする
      if (isChange)
      {
        // Only a changed name is written to the model and the label; cancel or an unchanged OK
        // leave both as they are.
        Main.Model.Quest.MultiRoomName = roomName;
        ui.SetRoomName(roomName);
      }
    });
  }
}
