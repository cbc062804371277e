/*
 * Assigning Socket moves the six event handlers from the old socket to the new one and clears the
 * cached member details. As a result, no handler runs for a socket the page has let go. Socket
 * events refresh the room header and member list. The owner changes the quest or room name through
 * the server and announces it with BPChangedRoomInfo, while other members toggle ready with
 * BPCompleted. On BPStartedBattle the socket is handed to BattleCtrl, and leaving for any other
 * page closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// マルチルームロビーを操作するクラス.
/// 部屋のソケット(Socket)を受け取って表示する. 部屋主はクエストと部屋名を変えて出発でき, ほかのメンバーは準備を切り替える.
/// 戦闘開始(BPStartedBattle)を受けたら, ソケットをバトルに渡して遷移する.
/// </summary>
public class MultiRoomLobbyCtrl : BasePageCtrl, IBackKeyEventReceiver
{
  ///<summary>リソース管理のためのキー名（UI用）</summary>
  private const string RES_KEY_UI = "ui_multi_room_lobby";

  ///<summary>ダウンロードする外部リソース</summary>
  private ResMng.Item[] items;

  ///<summary>UIのプレハブへの参照</summary>
  private UIPageMultiRoomLobby ui = null;

  private RoomSocket socket;

  /// <summary>取得済みのメンバー情報 (プレイヤーID → 情報)</summary>
  private Dictionary<ulong, MultiRoomLobbyInfo> members = new Dictionary<ulong, MultiRoomLobbyInfo>();

  /// <summary>自分の準備状態 (部屋主以外)</summary>
  private bool isReady;

  /// <summary>
  /// 部屋のソケット. 遷移する前にセットする. ロビーにいる間の通知はここで受ける.
  /// </summary>
  public RoomSocket Socket
  {
    get { return socket; }
    set
    {
      if (socket != null)
      {
        socket.OnJoinedRoom -= OnJoinedRoom;
        socket.OnLeftRoom -= OnLeftRoom;
        socket.OnRoomStatus -= OnRoomStatus;
        socket.OnChangedRoomInfo -= OnChangedRoomInfo;
        socket.OnProtocol -= OnProtocol;
        socket.OnClosed -= OnClosed;
      }
      socket = value;
      // Clearing here means member details fetched for a previous room are never shown for the
      // next one.
      members.Clear();
      if (socket != null)
      {
        socket.OnJoinedRoom += OnJoinedRoom;
        socket.OnLeftRoom += OnLeftRoom;
        socket.OnRoomStatus += OnRoomStatus;
        socket.OnChangedRoomInfo += OnChangedRoomInfo;
        socket.OnProtocol += OnProtocol;
        socket.OnClosed += OnClosed;
      }
    }
  }

  private bool IsOwner
  {
    get { return socket.OwnerId == socket.PlayerID; }
  }

  void Awake()
  {
    items = new[]{ new ResMng.Item(RES_KEY_UI, "PageMultiRoomLobby/UIPageMultiRoomLobbyRoot")};
  }

  public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
  {
    base.OnActive(oldCtrl, pageEvent);

    // 部屋がない(閉じている)ならマルチのトップに戻す
    if (socket == null || !socket.IsOpen)
    {
      Main.PageUnlock();
      Main.Error.ShowError(null, Localization.Get("DIC_MULTI_ERROR_DIALOG_MESSAGE_JOINING_ROOM"), null, () => Main.ChangePage<MultiRoomTypeSelectCtrl>());
      return;
    }

    // The flag is re-read on each activation from the status the socket holds for this player, so
    // the toggle starts out matching what the socket reports.
    isReady = socket.CompletedStatusAtPlayerId(socket.PlayerID) == BPCompletedStatus.RoomLobbyAllReady;

    Main.Res.Load(items, () =>
    {
      ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageMultiRoomLobby>();
      ui.Setup(
        Main.Model.Quest.GetNormalMultiQuestInfos().Select(q => new KeyValuePair<ulong, string>(q.id, q.title)),
        OnReadyClick, OnStartClick, OnRoomTitleClick, OnQuestChange);

      Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false,
        new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_MULTI_LOBBY")), "multi_room_type_select");

      RefreshRoom();
      RefreshMembers();
      Main.PageUnlock();
    });
  }

  public override void OnDeactive(Type newCtrl)
  {
    base.OnDeactive(newCtrl);

    ui = null;
    Main.Res.DestroyUI(RES_KEY_UI);

    // バトル以外に行くなら部屋から抜ける
    if (newCtrl != typeof(BattleCtrl) && socket != null)
    {
      // The handlers are removed through the setter before Close, so OnClosed cannot run for this
      // close and show the room-closed error.
      var leaving = socket;
      Socket = null;
      leaving.Close();
    }
  }

  public bool OnBackKeyPressed()
  {
    Main.ChangePage<MultiRoomTypeSelectCtrl>();
    return true;
  }

  /// <summary>部屋名, クエスト名, ボタンの出し分け</summary>
  private void RefreshRoom()
  {
    if (ui == null)
    {
      return;
    }
    Quests quest = Main.Model.Quest.GetQuest(socket.QuestId);
    ui.SetRoom(socket.Title, quest != null ? quest.Name() : string.Empty, IsOwner);
    ui.SetReady(isReady);
  }

  /// <summary>
  /// メンバー一覧を更新する. まだ情報のないメンバーはプレイヤー詳細を取得してから出す.
  /// </summary>
  private void RefreshMembers()
  {
    ulong[] memberIds = socket.MemberIds;
    // Members who left are dropped first. ToArray copies the keys, since removing entries while
    // enumerating the dictionary itself would throw.
    foreach (ulong id in members.Keys.Where(id => !memberIds.Contains(id)).ToArray())
    {
      members.Remove(id);
    }
    // Each member without cached details starts its own request. Entries are filled only when a
    // reply arrives, so a member still pending is requested again by the next refresh.
    foreach (ulong id in memberIds.Where(id => !members.ContainsKey(id)))
    {
      ulong playerId = id;
      // Copies are captured so each reply is checked against the socket that made the request.
      RoomSocket requestedFor = socket;
      Main.Model.Friend.RequestPlayersDescription(playerId, body =>
      {
        // 取得中に部屋を抜けていたら捨てる
        if (socket != requestedFor || !socket.MemberIds.Contains(playerId))
        {
          return;
        }
        // isOwner is set when the id equals OwnerId, the mutual-follow flag comes from UserModel,
        // and the last flag marks this player's own entry.
        members[playerId] = new MultiRoomLobbyInfo(body, playerId == socket.OwnerId, Main.Model.User.IsMutualFollowing(playerId), playerId == socket.PlayerID);
        ShowMembers();
      }, isAppHandleError => { });
    }
    // Members already known are shown right away, and newly fetched ones appear as each reply
    // arrives.
    ShowMembers();
  }

  private void ShowMembers()
  {
    if (ui == null)
    {
      return;
    }
    // Order follows socket.MemberIds, skipping members whose details have not arrived.
    var infos = socket.MemberIds.Where(id => members.ContainsKey(id)).Select(id => members[id]);
    // For yourself as a non-owner the local isReady is shown, so a toggle appears at once.
    // Everyone else, the owner included, shows the status the socket holds.
    ui.SetMembers(infos, id => id == socket.PlayerID && !IsOwner ? isReady : socket.CompletedStatusAtPlayerId(id) == BPCompletedStatus.RoomLobbyAllReady);
  }

  private void OnJoinedRoom(BPJoinedRoom protocol)
  {
    // 自分の入室が届いたら準備状態を取り直す (入室したメンバーは準備済みになる)
    if (protocol.player_id == socket.PlayerID)
    {
      isReady = socket.CompletedStatusAtPlayerId(socket.PlayerID) == BPCompletedStatus.RoomLobbyAllReady;
      RefreshRoom();
    }
    RefreshMembers();
  }

  private void OnLeftRoom(BPLeftRoom protocol)
  {
    RefreshMembers();
  }

  private void OnRoomStatus(BPRoomStatus protocol)
  {
    RefreshMembers();
  }

  /// <summary>部屋主が部屋の情報を変えたので取り直す</summary>
  private void OnChangedRoomInfo()
  {
    RoomSocket requestedFor = socket;
    // The check drops replies that arrive after the page has switched to another socket or to
    // none.
    Main.Model.Quest.RequestRooms(socket.Id, body =>
    {
      if (socket != requestedFor)
      {
        return;
      }
      socket.UpdateInfo(body);
      RefreshRoom();
    }, isAppHandleError => { });
  }

  private void OnProtocol(BPProtocol protocol)
  {
    if (protocol is BPCompleted)
    {
      ShowMembers();
    }
    else if (protocol is BPStartedBattle)
    {
      // 戦闘開始: ソケットをバトルに渡し, 開始通知をバトル側の受信に渡し直してから遷移する
      var battleSocket = socket;
      // Detaching first removes this page's handler, so invoking the socket's OnProtocol with the
      // start notice does not handle it here a second time.
      Socket = null;
      // BattleCtrl is looked up on this same GameObject.
      GetComponent<BattleCtrl>().Socket = battleSocket;
      battleSocket.OnProtocol(protocol);
      // 出発を押した部屋主はロック中なので外してから遷移する
      Main.PageUnlock(false);
      Main.ChangePage<BattleCtrl>(null, true);
    }
  }

  private void OnClosed()
  {
    // The socket is detached even when the page is inactive, so a later OnActive finds none and
    // sends the player back to room selection.
    Socket = null;
    if (!isActive)
    {
      return;
    }
    Main.Error.ShowError(null, Localization.Get("DIC_MULTI_ERROR_DIALOG_MESSAGE_ROOM_CLOSED"), null, () => Main.ChangePage<MultiRoomTypeSelectCtrl>());
  }

  /// <summary>準備の切り替え (部屋主以外)</summary>
  private void OnReadyClick()
  {
    isReady = !isReady;
    // The new state is sent and shown locally without waiting for a reply.
    socket.Send(new BPCompleted(socket.PlayerID, 0, isReady ? BPCompletedStatus.RoomLobbyAllReady : BPCompletedStatus.RoomLobbyNotReady));
    RefreshRoom();
    ShowMembers();
  }

  /// <summary>出発 (部屋主): 全員の準備ができていれば戦闘開始を送る</summary>
  private void OnStartClick()
  {
    if (!socket.IsAllPlayersReady)
    {
      Main.Error.ShowWarning(null, Localization.Get("DIC_MULTI_LOBBY_NOT_ALL_READY"));
      return;
    }
    // The owner's page stays locked after sending until BPStartedBattle arrives and OnProtocol
    // unlocks it.
    Main.PageLock();
    socket.Send(new BPStartBattle());
  }

  /// <summary>部屋名の変更 (部屋主)</summary>
  private void OnRoomTitleClick()
  {
    UIDialogInputMultiRoomName.Create(Main.Res).Setup(socket.Title, (isChange, roomName) =>
    {
      if (isChange)
      {
        UpdateRoom(roomName, null);
      }
    });
  }

  /// <summary>クエストの変更 (部屋主)</summary>
  private void OnQuestChange(ulong questId)
  {
    // Picking the current quest again sends no request.
    if (questId != socket.QuestId)
    {
      UpdateRoom(socket.Title, questId);
    }
  }

  /// <summary>
  /// Title changes pass null for questId, while quest changes pass the current title along with the
  /// new id.
  /// </summary>
  private void UpdateRoom(string title, ulong? questId)
  {
    UIDialogProcess.Create(Main.Res);
    Main.Model.Quest.RequestRoomsUpdate(socket.Id, title, questId, body =>
    {
      UIDialogProcess.Delete();
      // The socket is updated and the notice sent only after the server accepts the change, and
      // other members then reload through OnChangedRoomInfo.
      socket.UpdateInfo(body);
      RefreshRoom();
      // ほかのメンバーに部屋の情報が変わったことを知らせる
      socket.Send(new BPChangedRoomInfo());
    }, (isAppHandleError, errorCode) =>
    {
      UIDialogProcess.Delete();
      // 元の表示に戻す
      RefreshRoom();
      if (isAppHandleError)
      {
        return;
      }
      // A name rejected for a banned word gets its own warning, and every other error the app did
      // not handle gets the common dialog.
      if (errorCode == ErrorCode.IncludeNGWord)
      {
        Main.Error.ShowWarning(Localization.Get("DIC_PROFILE_UPDATE_DIALOG_TITLE"), Localization.Get("DIC_NAME_NG_DIALOG_MESSAGE"));
      }
      else
      {
        Main.Error.ShowCommonErrorDialog();
      }
    });
  }
}
