/*
 * Drives the menu page: on activation it sets the header, starts the menu BGM, loads its UI and
 * background, and unlocks the page only once they exist. On deactivation it releases both and
 * clears the change-page listener. Menu taps arrive as page events in OnReceivedEvents, which
 * either switches page or opens a dialog flow. The settings, account transfer, social linking,
 * full download and cache-clear flows share one pattern: a UIDialogProcess is shown before an
 * asynchronous call and deleted in each completion callback before the result dialog appears.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// メニューページ
/// </summary>
public sealed class MenuCtrl : BasePageCtrl, IPageEventReceiver
{
  /// <summary>
  /// Key under which the menu UI is loaded in Awake's list, created in OnActive and destroyed in
  /// OnDeactive; all three uses must share this key.
  /// </summary>
  private const string RES_KEY_UI = "ui_menu";

  private const string RES_KEY_BG = "bg_menu";

  private ResMng.Item[] items;

  private void Awake()
  {
    items = new ResMng.Item[]
    {
      new ResMng.Item(RES_KEY_UI, "PageMenu/UIPageMenuRoot"),
      new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_blur"),
    };
  }

  public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
  {
    base.OnActive(oldCtrl, pageEvent);

    // ヘッダ・フッタを設定
    Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, false, false, HomeCtrl.TitleSetting.Localize("DIC_TITLE_MENU"));

    AudioPlayer.GetInstance().PlayBGM(BgmType.BgmMyPage);

    // Everything that needs the loaded resources runs in this callback, so UI creation, the
    // background and the page unlock all wait until Main.Res.Load finishes.
    Main.Res.Load(items, () =>
    {
      var ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageMenu>();
      ui.Setup(StylishVersion.IsReview);
      Main.SetBG(RES_KEY_BG);
      Main.PageUnlock();
      TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpMenu);
    });
  }

  public override void OnDeactive(System.Type newCtrl)
  {
    base.OnDeactive(newCtrl);

    Main.Res.DestroyUI(RES_KEY_UI);
    Main.Res.Unload(RES_KEY_BG);

    // 戻るリスナーは削除しておく
    Main.SetChangePageListener(null);
  }

  /// <summary>
  /// Tests the event against each menu name in turn; a match acts and returns true, and an
  /// unmatched event returns false so the caller knows it was not handled here.
  /// </summary>
  public bool OnReceivedEvents(IPageEvent pageEvent)
  {
    if (ArgsPageEventParser.Parse(pageEvent, "MenuItemListClick"))
    {
      Main.ChangePage<ItemListCtrl>();
      return true;
    }

    if (ArgsPageEventParser.Parse(pageEvent, "MenuFriendListClick"))
    {
      Main.ChangePage<FriendTopCtrl>();
      return true;
    }

    // The dialog starts from the stored SettingInfo; each volume callback writes straight to
    // AudioPlayer as the dialog reports it, while the last callback builds and saves the new
    // settings.
    if (ArgsPageEventParser.Parse(pageEvent, "MenuOptionClick"))
    {
      // 保存されている情報を取得
      SettingInfo setting = Main.Model.LoadSettingInfo();

      // 設定ダイアログを表示
      var dialog = UIDialogSetting.Create(Main.Res);
      dialog.Setup(
        setting.BgmVolume,
        setting.SeVolume,
        setting.VoiceVolume,
        setting.Quality,
        sender => AudioPlayer.GetInstance().VolumeBGM = sender.BGM,
        sender => AudioPlayer.GetInstance().VolumeSE = sender.SE,
        sender => AudioPlayer.GetInstance().VolumeVoice = sender.Voice,
        quality =>
        {
          // 次回起動時にきくように
        },
        () => Main.ChangePage<UpdatePlayerProfileCtrl>(),
        sender =>
        {
          // Quality is not applied in its own callback above; it goes out only inside this
          // SettingInfo, together with the three volumes.
          var newSetting = new SettingInfo(
            sender.BGM,
            sender.SE,
            sender.Voice,
            sender.quality
          );

          Main.UpdateSettings(newSetting);
        }
      );

      return true;
    }

    if (ArgsPageEventParser.Parse(pageEvent, "MenuAccountClick"))
    {
      // The progress dialog opened here is deleted by all three callbacks below before anything
      // else is shown.
      UIDialogProcess.Create(Main.Res);

      UserModel userModel = Main.Model.User;
      System.Action<Stylish.Error> onError = error =>
      {
        UIDialogProcess.Delete();
        Main.Error.ShowError(error, null);
      };
      userModel.GetTransferCode(
        transferCode =>
        {
          UIDialogProcess.Delete();
          ShowDialogSNSCollaboration(transferCode);
        },
        () =>
        {
          UIDialogProcess.Delete();
          ShowDialogSNSCollaboration();
        },
        onError
      );
      return true;
    }

    if (ArgsPageEventParser.Parse(pageEvent, "MenuOfficialClick"))
    {
      Main.ChangePage<OfficialListCtrl>();
      return true;
    }

    if (ArgsPageEventParser.Parse(pageEvent, "MenuHelpClick"))
    {
      Main.ChangePage<HelpCtrl>();
      return true;
    }

    if (ArgsPageEventParser.Parse(pageEvent, "MenuUsePolicyClick"))
    {
      Main.ChangePage<PolicyListCtrl>();
      return true;
    }

    if (ArgsPageEventParser.Parse(pageEvent, "MenuToTitleClick"))
    {
      RestartApplication();
      return true;
    }

    if (ArgsPageEventParser.Parse(pageEvent, "MenuAllDownloadClick"))
    {
      // Download starts only on the Positive button; any other button type falls through the
      // switch and does nothing here.
      var confirmDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
      confirmDialog.Setup(
        Localization.Get("DIC_MENU_DOWNLOAD_ALL_CONFIRM_TITLE"),
        Localization.Get("DIC_MENU_DOWNLOAD_ALL_CONFIRM_MESSAGE"),
        buttonType =>
        {
          switch (buttonType)
          {
            case UIDialog.ButtonType.Positive:
              DownloadAllAssets();
              break;
          }
        });
      return true;
    }

    if (ArgsPageEventParser.Parse(pageEvent, "MenuClearCacheClick"))
    {
      var confirmDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
      confirmDialog.Setup(
        Localization.Get("DIC_MENU_CLEAR_CACHE_CONFIRM_DIALOG_TITLE"),
        Localization.Get("DIC_MENU_CLEAR_CACHE_CONFIRM_DIALOG_MESSAGE"),
        buttonType =>
        {
          switch (buttonType)
          {
            case UIDialog.ButtonType.Positive:
              StartCoroutine(CleanCacheAndRestart());
              break;
          }
        });
      return true;
    }

    return false;
  }

  /// <summary>
  /// Order matters: the bundle cache clear is awaited before the Utage and DZCache caches are
  /// flushed, the progress dialog is removed only then, and the completion dialog restarts the app
  /// on whichever button is pressed.
  /// </summary>
  private IEnumerator CleanCacheAndRestart()
  {
    UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_MENU_CLEAR_CACHE_PROCESSING_MESSAGE"));
    yield return StartCoroutine(Main.Res.Bundle.ClearCache());

    // Utage's file cache is cleared only when the scenario engine has started.
    if (Main.Scenario.IsEngineStarted)
    {
      Utage.AssetFileManager.DeleteCacheFileAll();
    }

    DZCache.FlushAll();
    UIDialogProcess.Delete();

    var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
    dialog.Setup(
      Localization.Get("DIC_MENU_CLEAR_CACHE_COMPLETE_DIALOG_TITLE"),
      Localization.Get("DIC_MENU_CLEAR_CACHE_COMPLETE_AND_RETRUN_TO_TITLE_DIALOG_MESSAGE"),
      buttonType =>
      {
        RestartApplication();
      });
  }

  /// <summary>
  /// Screen sleep is disabled for the whole download and restored to the system setting in both the
  /// completion and the error callback; every key from GetNeedDownloadKeys is requested in one
  /// call.
  /// </summary>
  private void DownloadAllAssets()
  {
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
    var progress = UIDialogProcess.Create(Main.Res);
    progress.SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_INITIALIZE"));

    var bundle = Main.Res.Bundle;
    bundle.DownloadItems(
      Main.Res.Bundle.GetNeedDownloadKeys(),
      () =>
      {
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        UIDialogProcess.Delete();

        var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        dialog.Setup(
          Localization.Get("DIC_MENU_DOWNLOAD_ALL_COMPLETE_TITLE"),
          Localization.Get("DIC_MENU_DOWNLOAD_ALL_COMPLETE_MESSAGE"),
          (buttonType) => { });
      },
      (key, error) =>
      {
        // Any failing key ends the flow with one generic network warning; the key and error values
        // are not used here.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        UIDialogProcess.Delete();
        Main.Error.Call(
          ErrorType.Warning,
          Localization.Get("DIC_NETWORK_ERROR_DIALOG_TITLE"),
          Localization.Get("DIC_NETWORK_ERROR_DIALOG_MESSAGE")
        );
      },
      (metadata, allCount, nowCount) =>
      {
        // Progress text is formatted with nowCount first and allCount second, e.g. 12 and 40 for
        // the twelfth of forty items.
        progress.SetMessage(Localization.Format("DIC_MENU_DOWNLOAD_ALL_NOW_LOADING_FORMAT2", nowCount, allCount));
      }
    );
  }

  /// <summary>
  /// transferCode is null when opened from the no-code callback; the first button closes this
  /// dialog and starts the password flow, and the second closes it and links or unlinks.
  /// </summary>
  private void ShowDialogSNSCollaboration(string transferCode = null)
  {
    var sns = UIDialogSNSCollaboration.Create(Main.Res);
    sns.Setup(
      Main.Model.User.IsLinkedAccount(),
      transferCode,
      () =>
      {
        Destroy(sns.gameObject);
        ShowDialogTransferCodePassword();
      },
      () =>
      {
        Destroy(sns.gameObject);
        // Link state is read again at click time, so an unlinked account is linked and a linked
        // one unlinked.
        if (Main.Model.User.IsLinkedAccount())
        {
          UnlinkSocialAccount();
        }
        else
        {
          LinkSocialAccount();
        }
      }
    );
  }

  /// <summary>
  /// Password length limits come from UserModel; the entered password goes to
  /// ChangeTransferCodePassword once the dialog's OK is pressed.
  /// </summary>
  private void ShowDialogTransferCodePassword()
  {
    var passwordInput = UIPasswordInputDialog.Create(Main.Res);
    passwordInput.Setup(
      UserModel.TransferCodePasswordMinLength,
      UserModel.TransferCodePasswordMaxLength,
      password => ChangeTransferCodePassword(password)
    );
  }

  private void ChangeTransferCodePassword(string password)
  {
    UIDialogProcess.Create(Main.Res);
    UserModel userModel = Main.Model.User;
    System.Action<Stylish.Error> onError = error =>
    {
      UIDialogProcess.Delete();
      Main.Error.ShowError(error, null);
    };
    // On success the returned transfer code is shown in its own dialog; on error the shared
    // handler removes the progress dialog first.
    userModel.ChangeTransferCodePassword(
      password,
      transferCode =>
      {
        UIDialogProcess.Delete();
        var transferCodeDialog = UIDialogTransferCode.Create(Main.Res);
        transferCodeDialog.Setup(transferCode);
      },
      onError
    );
  }

  /// <summary>
  /// The failure dialog is skipped when isAppHandleError is true; the progress dialog is removed in
  /// both outcomes.
  /// </summary>
  private void UnlinkSocialAccount()
  {
    UIDialogProcess.Create(Main.Res);
    Main.Model.User.RequestUnlinkSocialGame(() =>
    {
      UIDialogProcess.Delete();
      var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
      dialog.Setup(
        Localization.Get("DIC_ACCOUNT_LINK_DIALOG_TEXT1_UNLINK"),
        Localization.Get("DIC_ACCOUNT_UNLINK_SUCCESS")
      );
    },
    (isAppHandleError) =>
    {
      UIDialogProcess.Delete();
      if (!isAppHandleError)
      {
        var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        dialog.Setup(
          Localization.Get("DIC_ACCOUNT_LINK_DIALOG_TEXT1_UNLINK"),
          Localization.Get("DIC_ACCOUNT_UNLINK_ERROR")
        );
      }
    });
  }

  private void LinkSocialAccount()
  {
    UIDialogProcess.Create(Main.Res);

    // The four callbacks are, in order, success, the DIC_SOCIAL_LOGIN_ERROR_FORMAT1 case, the
    // already-linked case and a general failure; each removes the progress dialog, and the last
    // shows nothing when isAppHandleError is true.
    Main.Model.User.RequestEngageSocialGame(
      () =>
      {
        UIDialogProcess.Delete();
        var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        dialog.Setup(
          Localization.Get("DIC_ACCOUNT_LINK_DIALOG_TITLE"),
          Localization.Format("DIC_ACCOUNT_LINK_DIALOG_MESSAGE_FORMAT1", SocialHelper.GetSocialGameType())
        );
      },
      () =>
      {
        UIDialogProcess.Delete();
        var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        dialog.Setup(
          Localization.Get("DIC_ACCOUNT_LINK_ERROR"),
          Localization.Format("DIC_SOCIAL_LOGIN_ERROR_FORMAT1", SocialHelper.GetSocialGameType())
        );
      },
      () =>
      {
        UIDialogProcess.Delete();
        var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        dialog.Setup(
          Localization.Get("DIC_ACCOUNT_LINK_ERROR"),
          Localization.Format("DIC_ACCOUNT_LINK_ERROR_ALREADY_LINKED_FORMAT1", SocialHelper.GetSocialGameType())
        );
      },
      (isAppHandleError) =>
      {
        UIDialogProcess.Delete();
        if (!isAppHandleError)
        {
          var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
          dialog.Setup(
            Localization.Get("DIC_ACCOUNT_LINK_DIALOG_TITLE"),
            Localization.Get("DIC_ACCOUNT_LINK_ERROR")
          );
        }
      }
    );
  }

  private void RestartApplication()
  {
    Main.RestartApplication();
  }
}
