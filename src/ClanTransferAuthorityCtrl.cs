/*
 * Runs the page where a clan owner picks a new owner. It loads the shared list UI and background,
 * fetches clan members, and lists every member except the current player. Tapping a row asks for
 * confirmation, then calls TransferAuthority; success moves to ClanLobbyCtrl, and failure shows
 * the error and stays on the list. A failed member fetch also leads back to the lobby.
 */
using System;
using System.Linq;
using UnityEngine;
using Stylish;

using DialogType = UIDialog.DialogType;
using ButtonType = UIDialog.ButtonType;
using System.Collections.Generic;

public class ClanTransferAuthorityCtrl : BasePageCtrl
{
  const string RES_KEY_UI = "ui_clan_transfer_authority";
  const string RES_KEY_BG = "bg_clan_transfer_authority";

  ResMng.Item[] items;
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
      RefreshMembers();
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
  /// An empty list is shown first under the indicator; the filtered members replace it once the
  /// fetch returns.
  /// </summary>
  void RefreshMembers()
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
    model.GetMembers( friends =>
    {
      UIDialogProcess.Delete();
      // Removes the current player so they cannot pick themselves. Where is lazy, so the filter
      // runs when the list UI enumerates the sequence.
      SetupUi( friends.Where( x => x.playerId != Main.Model.User.Player.Id()) );
    }, failure);
  }

  void SetupUi(IEnumerable<FriendListInfo> friends = null)
  {
    var nowUnixTimestampMilliSec = Main.Model.Api.ServerUnixTimestampMilliSecNow;
    Action<UIFriendCell, FriendListInfo> setup = (cell, friend) =>
    {
      var date = U.GetLastTimeString(friend.lastLoginUnixTimestampMilliSec, nowUnixTimestampMilliSec);
      cell.Setup(friend,
                 OnClickFriendCell,
                 ShowFriendDescription,
                 CharaThumbnailLoadHandler,
                 lastLogin: date);
    };

    // Only the list is passed: no buttons, marquee, count label or empty message on this page.
    ui.Setup(friends, setup);

    SetupHeaderAndFooter();
  }

  /// <summary>
  /// One dialog callback deletes the indicator and hides the list; the other restores the header
  /// and footer and shows the list.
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
    // Passes "clan_members" where the other clan pages pass "clan_lobby".
    Main.Pages.HomeCtrl.SetupHeaderFooter(true,
                                          true,
                                          true,
                                          false,
                                          new HomeCtrl.TitleSetting(Localization.Get("DIC_CLAN_TRANSFER_AUTHORITY_TITLE")),
                                          "clan_members",
                                          null, null);
  }

  #endregion

  #region Cell click

  void OnClickFriendCell(FriendListInfo friend)
  {
    ShowConfirmDialog(friend, () =>
    {
      UIDialogProcess.Create(Main.Res);

      var model = Main.Model.Clan;
      Action<Stylish.Error> failure = error =>
      {
        UIDialogProcess.Delete();
        Main.Error.ShowError(error, () => { });
      };
      // Leaves the page only on success; after a failure the error closes with no action and the
      // list stays as it was.
      model.TransferAuthority( friend.playerId, () =>
      {
        UIDialogProcess.Delete();
        Main.ChangePage<ClanLobbyCtrl>();
      }, failure);
    });
  }

  #endregion

  #region Dialog

  void ShowConfirmDialog(FriendListInfo friend, Action onOk)
  {
    var dialog = UIDialog.Create( Main.Res, DialogType.Select );
    dialog.Setup(
      Localization.Get("DIC_CLAN_TRANSFER_AUTHORITY_CONFIRM_DIALOG_TITLE"),
      Localization.Format("DIC_CLAN_TRANSFER_AUTHORITY_CONFIRM_DIALOG_MESSAGE_FORMAT1", friend.name),
      button => {
        // Only Positive starts the transfer.
        if( button == ButtonType.Positive)
        {
          onOk();
        }
      });
  }

  #endregion
}
