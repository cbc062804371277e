/*
 * Runs the clan member list page. On activation it loads the list UI and background, shows an
 * empty list with a process indicator, then fetches members from the clan model and rebuilds the
 * list. If the fetch fails, the error is shown and the page moves to ClanLobbyCtrl. The owner gets
 * buttons to break up the clan or transfer authority, and can tap another member to remove them;
 * other players get a leave button and see a member's description on tap. Remove, breakup and
 * leave each need a confirm dialog, and the indicator is deleted on both success and failure.
 */
using System;
using System.Linq;
using UnityEngine;
using Stylish;

using DialogType = UIDialog.DialogType;
using ButtonType = UIDialog.ButtonType;
using System.Collections.Generic;

public class ClanMembersCtrl : BasePageCtrl
{
  const string RES_KEY_UI = "ui_clan_members";
  const string RES_KEY_BG = "bg_clan_members";

  /// <summary>
  /// Both resources are loaded together in OnActive; the keys must match the ones OnDeactive
  /// destroys and unloads.
  /// </summary>
  ResMng.Item[] items;
  /// <summary>
  /// Null until the load callback in OnActive runs; SetupUi dereferences it, so it must be assigned
  /// before RefreshMembers.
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
    // Unity's bool conversion is false while ui is unset, so leaving the page before loading
    // finished skips the cleanup.
    if(ui)
    {
      Main.Res.DestroyUI(RES_KEY_UI);
      Main.Res.Unload(RES_KEY_BG);
    }
  }
  #endregion

  #region implementation

  /// <summary>
  /// SetupUi is called with no list first, so the buttons and header appear at once; the fetched
  /// list replaces it later. This is also reused to refetch after a member is removed.
  /// </summary>
  void RefreshMembers()
  {
    SetupUi();
    UIDialogProcess.Create(Main.Res);

    var model = Main.Model.Clan;
    // The indicator is deleted before the error is shown; only after the error is dismissed is the
    // page unlocked and left for the lobby.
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
      SetupUi( friends );
    }, failure);
  }

  /// <summary>
  /// Receives null from RefreshMembers before the data arrives. The server time is read once, so
  /// every cell's last-login text is measured against the same moment.
  /// </summary>
  void SetupUi(IEnumerable<FriendListInfo> friends = null)
  {
    var nowUnixTimestampMilliSec = Main.Model.Api.ServerUnixTimestampMilliSecNow;
    // Runs per cell; the owner icon shows only on the row whose playerId equals the clan's owner
    // id.
    Action<UIFriendCell, FriendListInfo> setup = (cell, friend) =>
    {
      var date = U.GetLastTimeString(friend.lastLoginUnixTimestampMilliSec, nowUnixTimestampMilliSec);
      cell.Setup(friend,
                 OnClickFriendCell,
                 ShowFriendDescription,
                 CharaThumbnailLoadHandler,
                 lastLogin: date,
                 showOwnerIcon: Main.Model.Clan.MyClan.OwnerPlayerId == friend.playerId);
    };

    UIPageFriendsList.Button[] buttons = null;
    // Owners get two buttons (breakup, and a jump to the transfer page); everyone else gets one
    // leave button.
    if (Main.Model.Clan.IsOwner){
      buttons = new []
      {
        new UIPageFriendsList.Button(Localization.Get("DIC_CLAN_MEMBERS_BREAKUP_BUTTON"), BreakupClan ),
        new UIPageFriendsList.Button(Localization.Get("DIC_CLAN_MEMBERS_TRANSFER_AUTHORITY_BUTTON"), () => { Main.ChangePage<ClanTransferAuthorityCtrl>(); })
      };
    } else {
      buttons = new []{ new UIPageFriendsList.Button(Localization.Get("DIC_CLAN_MEMBERS_LEAVE_BUTTON"), LeaveClan)};
    }
    // The marquee appears only for the owner; member count and capacity are cast to int for the
    // count label.
    ui.Setup(friends, setup,
             upperButtons: buttons, marquee: Main.Model.Clan.IsOwner ? Localization.Get("DIC_CLAN_MEMBERS_OWNER_MARQUEE") : null,
             countFractionLabel: new UIPageFriendsList.CountFractionLabel((int)Main.Model.Clan.MyClan.MemberCount, (int)Main.Model.Clan.MyClan.Capacity, true)
            );

    SetupHeaderAndFooter();
  }

  void OnClickFriendCell(FriendListInfo friend)
  {
    // An owner tapping another member starts removal; an owner tapping their own row, or any
    // non-owner tap, shows the description instead.
    if( Main.Model.Clan.IsOwner && friend.playerId != Main.Model.User.Player.Id() )
      RemoveMember(friend);
    else
      ShowFriendDescription( friend );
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
    // Sets the page title from localization and passes "clan_lobby" to the shared header/footer
    // setup.
    Main.Pages.HomeCtrl.SetupHeaderFooter(true,
                                          true,
                                          true,
                                          false,
                                          new HomeCtrl.TitleSetting(Localization.Get("DIC_CLAN_MEMBERS_TITLE")),
                                          "clan_lobby",
                                          null, null);
  }

  /// <summary>
  /// The request runs only after a Positive confirm. On success a finish dialog is shown and
  /// RefreshMembers refetches; on failure the error is shown and the list is left unchanged.
  /// </summary>
  void RemoveMember(FriendListInfo friend)
  {
    ShowConfirmRemoveMemberDialog(friend, () =>
    {
      UIDialogProcess.Create(Main.Res);

      var model = Main.Model.Clan;
      Action<Stylish.Error> failure = error =>
      {
        UIDialogProcess.Delete();
        Main.Error.ShowError(error, () => { });
      };
      model.Remove( friend.playerId, () =>
      {
        UIDialogProcess.Delete();
        ShowFinishRemoveMemberDialog(friend, () =>
        {
          RefreshMembers();
        });
      }, failure);
    });
  }

  /// <summary>
  /// After a confirmed breakup succeeds, the page moves to HomeCtrl; on failure it stays here after
  /// showing the error.
  /// </summary>
  void BreakupClan()
  {
    ShowConfirmBreakupDialog( () =>
    {
      UIDialogProcess.Create( Main.Res );
      var modelClan = Main.Model.Clan;
      Action<Stylish.Error> failure = error =>
      {
        UIDialogProcess.Delete();
        Main.Error.ShowError( error, () => {} );
      };
      modelClan.Breakup( () =>
      {
        UIDialogProcess.Delete();
        Main.ChangePage<HomeCtrl>();
      }, failure);
    } );
  }

  /// <summary>
  /// Same flow as BreakupClan but calls Leave; success moves to HomeCtrl.
  /// </summary>
  void LeaveClan()
  {
    ShowConfirmLeaveDialog( () =>
    {
      UIDialogProcess.Create( Main.Res );
      var modelClan = Main.Model.Clan;
      Action<Stylish.Error> failure = error =>
      {
        UIDialogProcess.Delete();
        Main.Error.ShowError( error, () => {} );
      };
      modelClan.Leave( () =>
      {
        UIDialogProcess.Delete();
        Main.ChangePage<HomeCtrl>();
      }, failure);
    } );
  }

  #endregion

  #region Dialog

  void ShowConfirmRemoveMemberDialog(FriendListInfo friend, Action onOk)
  {
    var dialog = UIDialog.Create( Main.Res, DialogType.Select );
    dialog.Setup(
      Localization.Get("DIC_CLAN_MEMBERS_CONFIRM_REMOVE_DIALOG_TITLE"),
      Localization.Format("DIC_CLAN_MEMBERS_CONFIRM_REMOVE_DIALOG_MESSAGE_FORMAT1", friend.name),
      button => {
        // Only Positive runs onOk; any other button closes the dialog with no request.
        if( button == ButtonType.Positive)
        {
          onOk();
        }
      });
    // The Positive label is replaced with the remove-specific text.
    dialog.SetButtonLabel(ButtonType.Positive, Localization.Get("DIC_CLAN_MEMBERS_CONFIRM_REMOVE_DIALOG_BUTTON"));
  }

  void ShowFinishRemoveMemberDialog(FriendListInfo friend, Action onOk)
  {
    // The dialog has a single button and ignores which button fired, so the refresh runs whenever
    // the dialog is dismissed.
    var dialog = UIDialog.Create( Main.Res, DialogType.Single );
    dialog.Setup(
      Localization.Get("DIC_CLAN_MEMBERS_FINISH_REMOVE_DIALOG_TITLE"),
      Localization.Format("DIC_CLAN_MEMBERS_FINISH_REMOVE_DIALOG_MESSAGE_FORMAT1", friend.name),
      buttonType => onOk() );
  }

  void ShowConfirmBreakupDialog(Action onOk)
  {
    var dialog = UIDialog.Create( Main.Res, DialogType.Select );
    dialog.Setup(
      Localization.Get("DIC_CLAN_MEMBERS_CONFIRM_BREAKUP_DIALOG_TITLE"),
      Localization.Get("DIC_CLAN_MEMBERS_CONFIRM_BREAKUP_DIALOG_MESSAGE"),
      button => {
        if( button == ButtonType.Positive)
        {
          onOk();
        }
      });
  }

  void ShowConfirmLeaveDialog(Action onOk)
  {
    var dialog = UIDialog.Create( Main.Res, DialogType.Select );
    dialog.Setup(
      Localization.Get("DIC_CLAN_MEMBERS_CONFIRM_LEAVE_DIALOG_TITLE"),
      Localization.Get("DIC_CLAN_MEMBERS_CONFIRM_LEAVE_DIALOG_MESSAGE"),
      button => {
        if( button == ButtonType.Positive)
        {
          onOk();
        }
      });
  }

  #endregion
}
