/*
 * Runs the clan join-request list page. It loads the shared list UI and background, then fetches
 * pending requests from the clan model and lists them. A failed fetch shows the error and moves to
 * ClanLobbyCtrl. Tapping a requester opens a three-way accept/reject/cancel dialog, and a
 * reject-all button confirms before calling the model. Each accept, reject or reject-all refetches
 * the list through RefreshRequests after success, and again after an error is dismissed.
 */
using System;
using System.Linq;
using UnityEngine;

using DialogType = UIDialog.DialogType;
using ButtonType = UIDialog.ButtonType;
using System.Collections.Generic;

public class ClanRequestsCtrl : BasePageCtrl
{
  const string RES_KEY_UI = "ui_clan_requests";
  const string RES_KEY_BG = "bg_clan_requests";

  ResMng.Item[] items;
  /// <summary>
  /// Assigned in the load callback; OnDeactive checks it so a page left mid-load skips the cleanup.
  /// </summary>
  UIPageFriendsList ui;

  #region initialization

  void Awake()
  {
    items = new ResMng.Item[] {
      new ResMng.Item(RES_KEY_UI, "PageCommon/UIPageFriendsList"),
      new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_clan")
    };
  }

  public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
  {
    base.OnActive(oldCtrl, pageEvent);
    Main.Res.Load(items, () =>
    {
      ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPageFriendsList>();
      RefreshRequests();
      Main.SetBG(RES_KEY_BG);
      Main.PageUnlock(true);
    });
  }
  #endregion

  #region finalization

  public override void OnDeactive(Type newCtrl)
  {
    base.OnDeactive(newCtrl);
    // Unity's bool conversion is false while ui is unset, so leaving before loading finished skips
    // the cleanup.
    if(ui)
    {
      Main.Res.DestroyUI(RES_KEY_UI);
      Main.Res.Unload(RES_KEY_BG);
    }
  }
  #endregion

  #region implementation

  /// <summary>
  /// Called on activation and after every accept or reject. The empty first SetupUi shows the
  /// header and buttons while the indicator covers the fetch.
  /// </summary>
  void RefreshRequests()
  {
    SetupUi();
    UIDialogProcess.Create(Main.Res);

    var model = Main.Model.Clan;
    Action<Stylish.Error> failure = error =>
    {
      UIDialogProcess.Delete();
      Main.Error.ShowError(error, () =>
      {
        Main.PageUnlock( false );
        Main.ChangePage<ClanLobbyCtrl>();
      });
    };
    model.GetRequests( friends =>
    {
      UIDialogProcess.Delete();
      SetupUi( friends );
    }, failure);
  }

  /// <summary>
  /// friends is null until the fetch returns. The reject-all button is set on every call, including
  /// that first empty one.
  /// </summary>
  void SetupUi(IEnumerable<FriendListInfo> friends = null)
  {
    var nowUnixTimestampMilliSec = Main.Model.Api.ServerUnixTimestampMilliSecNow;
    Action<UIFriendCell, FriendListInfo> setup = (cell, friend) =>
    {
      // The server time captured once above is the reference for every row's last-login text.
      var date = U.GetLastTimeString(friend.lastLoginUnixTimestampMilliSec, nowUnixTimestampMilliSec);
      cell.Setup(friend,
                 OnClickFriendCell,
                 ShowFriendDescription,
                 CharaThumbnailLoadHandler,
                 lastLogin: date);
    };

    // The empty message is shown when the list is empty.
    ui.Setup(friends, setup,
             messageIfEmptyFriends: Localization.Get("DIC_CLAN_REQUESTS_EMPTY_MESSAGE"),
             lowerButton: new UIPageFriendsList.Button(Localization.Get("DIC_CLAN_REQUESTS_REJECT_ALL_BUTTON"), RejectAllRequests));

    SetupHeaderAndFooter();
  }

  /// <summary>
  /// The indicator is created here. One dialog callback deletes it and hides the list; the other
  /// restores the header and footer and shows the list again.
  /// </summary>
  void ShowFriendDescription( FriendListInfo friend )
  {
    UIDialogProcess.Create(Main.Res);
    var modelFriend = Main.Model.Friend;
    Action<bool> failure = Main.Error.CommonErrorHandler;
    modelFriend.RequestPlayersDescription( friend.playerId, friendBody =>
    {
      Main.Pages.CharaDescriptionDialog.ShowForFirend(
        friendBody,
        ()=>
        {
          SetupHeaderAndFooter();
          ui.gameObject.SetActive(true);
        },
        ()=>
        {
          UIDialogProcess.Delete();
          ui.gameObject.SetActive(false);
        }
        , false);
    }, failure );
  }

  void SetupHeaderAndFooter()
  {
    // Passes "clan_lobby", the same value the member page uses, to the shared header/footer setup.
    Main.Pages.HomeCtrl.SetupHeaderFooter(true,
                                          true,
                                          true,
                                          false,
                                          new HomeCtrl.TitleSetting(Localization.Get("DIC_CLAN_REQUESTS_TITLE")),
                                          "clan_lobby",
                                          null, null);
  }

  #endregion

  #region Cell click

  /// <summary>
  /// The accept and reject branches differ only in the model call. Both refetch after success, and
  /// after the error is dismissed, so the list is rebuilt from the server whichever way the request
  /// ends.
  /// </summary>
  void OnClickFriendCell(FriendListInfo friend)
  {
    ShowConfirmAcceptDialog(friend, () =>
    {
      // Accept branch; it runs only on the Positive button.
      UIDialogProcess.Create(Main.Res);

      var model = Main.Model.Clan;
      Action<Stylish.Error> failure = error =>
      {
        UIDialogProcess.Delete();
        Main.Error.ShowError(error, () =>
        {
          RefreshRequests();
        });
      };
      model.AcceptRequest( friend.playerId, () =>
      {
        UIDialogProcess.Delete();
        RefreshRequests();
      }, failure);
    }, () =>
    {
      // Reject branch; it runs only on the Etc button.
      UIDialogProcess.Create(Main.Res);

      var model = Main.Model.Clan;
      Action<Stylish.Error> failure = error =>
      {
        UIDialogProcess.Delete();
        Main.Error.ShowError(error, () =>
        {
          RefreshRequests();
        });
      };
      model.RejectRequest( friend.playerId, () =>
      {
        UIDialogProcess.Delete();
        RefreshRequests();
      }, failure);
    });
  }

  #endregion

  #region Dialog

  void ShowConfirmAcceptDialog(FriendListInfo friend, Action onAccept, Action onReject)
  {
    // The Three dialog maps Positive to accept, Etc to reject, and Negative or anything else to
    // nothing.
    var dialog = UIDialog.Create( Main.Res, DialogType.Three );
    dialog.Setup(
      Localization.Get("DIC_CLAN_REQUEST_ACCEPT_CONFIRM_DIALOG_TITLE"),
      Localization.Format("DIC_CLAN_REQUEST_ACCEPT_CONFIRM_DIALOG_MESSAGE_FORMAT1", friend.name),
      button => {
        switch( button )
        {
        case ButtonType.Positive: onAccept(); break;
        case ButtonType.Etc:      onReject(); break;
        case ButtonType.Negative: default: break;
        }
      });
    // These labels are set from localization keys passed straight to SetButtonLabelL, unlike the
    // Localization.Get text used for the title and message.
    dialog.SetButtonLabelL(ButtonType.Negative, "DIC_CLAN_REQUEST_ACCEPT_CONFIRM_DIALOG_CANCEL_BUTTON");
    dialog.SetButtonLabelL(ButtonType.Etc, "DIC_CLAN_REQUEST_ACCEPT_CONFIRM_DIALOG_REJECT_BUTTON");
    dialog.SetButtonLabelL(ButtonType.Positive, "DIC_CLAN_REQUEST_ACCEPT_CONFIRM_DIALOG_ACCEPT_BUTTON");
  }

  /// <summary>
  /// A confirmed reject-all refetches after both success and error, so the list ends up empty or
  /// reflects whatever is left.
  /// </summary>
  void RejectAllRequests()
  {
    ShowConfirmRejectAllRequestsDialog(() =>
    {
      UIDialogProcess.Create(Main.Res);

      var model = Main.Model.Clan;
      Action<Stylish.Error> failure = error =>
      {
        UIDialogProcess.Delete();
        Main.Error.ShowError(error, () =>
        {
          RefreshRequests();
        });
      };
      model.RejectAllRequests( () =>
      {
        UIDialogProcess.Delete();
        RefreshRequests();
      }, failure);
    });
  }

  void ShowConfirmRejectAllRequestsDialog(Action onOk)
  {
    var dialog = UIDialog.Create( Main.Res, DialogType.Select );
    dialog.Setup(
      Localization.Get("DIC_CLAN_REQUESTS_REJECT_ALL_CONFIRM_DIALOG_TITLE"),
      Localization.Get("DIC_CLAN_REQUESTS_REJECT_ALL_CONFIRM_DIALOG_MESSAGE"),
      button => {
        // Only Positive triggers the reject-all request.
        if( button == ButtonType.Positive)
        {
          onOk();
        }
      });
  }

  #endregion
}
