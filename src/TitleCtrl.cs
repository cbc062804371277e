/*
 * Title page controller: activation loads the title UI and background, shows any pending error
 * dialog, plays the opening theme and then waits for start, data-transfer or clear-cache events. A
 * start goes through RequestGameStart, which may first ask for policy agreement, then refreshes
 * the user's token and branches to the download and home pages, the tutorial, or account
 * registration. The isProcessing flag is set when a start or cache clear begins and is cleared on
 * the refusal and failure paths that reset it, so repeated taps are dropped while work is
 * underway. A service-end status shows a refund notice built from the player's purchased coin
 * count.
 */
using StylishRPG;
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public sealed class TitleCtrl : BasePageCtrl, IPageEventReceiver, IBackKeyEventReceiver
{
	private const string RES_KEY_UI = "ui_title";

	private const string RES_KEY_BG = "bg_title";

	private const string OPENING_BGM_BUNDLE_NAME = "bgm_0001";

	private static readonly string OPENING_BGM_ASSETS_BUNDLE_PATH = Path.Combine(Application.streamingAssetsPath, "bgm_0001.crypt.bytes");

	private UIPageTitle ui;

	private ResMng.Item[] items;

	private bool isProcessing;

	private IPageEvent startPageEvent;

	/// <summary>
	/// Static, so contents passed to SetErrorDialog before this page activates survive until
	/// ShowErrorDialogIfNeed consumes them.
	/// </summary>
	private static ErrorCtrl.ErrorContents? errorContents;

	public static void SetErrorDialog(ErrorCtrl.ErrorContents? contents)
	{
		errorContents = contents;
	}

	/// <summary>
	/// The stored contents are cleared before the dialog is raised, so each error set through
	/// SetErrorDialog is shown at most once, even if the page activates again.
	/// </summary>
	private void ShowErrorDialogIfNeed()
	{
		if (errorContents.HasValue)
		{
			ErrorCtrl.ErrorContents tempCtx = errorContents.Value;
			errorContents = null;
			Main.Error.Call(ErrorType.Error, tempCtx, delegate
			{
			});
		}
	}

	private void StartIndicator()
	{
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
	}

	private void StopIndicator()
	{
		Handheld.StopActivityIndicator();
	}

	private void Awake()
	{
		// The indicator keeps running until the load callback in OnActive stops it.
		StartIndicator();
		items = new ResMng.Item[2]
		{
			new ResMng.Item(RES_KEY_UI, "PageTitle/UIPageTitleRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_title")
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		// -2 is Unity's SleepTimeout.SystemSetting, which hands screen dimming back to the device
		// setting.
		Screen.sleepTimeout = -2;
		// Reset so that a page reactivated after an earlier start accepts taps again.
		isProcessing = false;
		// All UI work waits for this load callback; ui stays null until then, and RequestGameStart
		// waits for it.
		Main.Res.Load(items, delegate
		{
			StopIndicator();
			ShowErrorDialogIfNeed();
			string playerCode = Main.Model.User.PlayerCode;
			ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageTitle>();
			ui.Setup(playerCode, StylishVersion.APPLICATION_VERSION);
			Main.SetBG(RES_KEY_BG);
			Main.PageUnlock(false);
			RegisterAndPlayOpeningBGM();
			Main.RequestPush();
			ui.ShowGameStart();
		});
	}

	/// <summary>
	/// Returns true for each of the three title events, even when one is ignored because
	/// isProcessing is set, and false for any other event.
	/// </summary>
	public bool OnReceivedEvents(IPageEvent pageEvent)
	{
		if (ArgsPageEventParser.Parse(pageEvent, "TitleGameStartClick"))
		{
			if (isProcessing)
			{
				return true;
			}
			StartCoroutine(RequestGameStart());
			return true;
		}
		if (ArgsPageEventParser.Parse(pageEvent, "TitleDataTransferClick"))
		{
			if (isProcessing)
			{
				return true;
			}
			Main.Error.Call(ErrorType.Error);
			return true;
		}
		if (ArgsPageEventParser.Parse(pageEvent, "TitleClearCacheClick"))
		{
			if (isProcessing)
			{
				return true;
			}
			// The cache clear needs confirmation; only the positive button starts CleanCache, and
			// isProcessing is set only once that coroutine runs.
			UIDialog uIDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
			uIDialog.Setup(Localization.Get("DIC_MENU_CLEAR_CACHE_CONFIRM_DIALOG_TITLE"), Localization.Get("DIC_MENU_CLEAR_CACHE_CONFIRM_DIALOG_MESSAGE"), delegate(UIDialog.ButtonType buttonType)
			{
				switch (buttonType)
				{
				case UIDialog.ButtonType.Positive:
					StartCoroutine(CleanCache());
					break;
				case UIDialog.ButtonType.Negative:
					break;
				}
			});
			return true;
		}
		return false;
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		// Teardown matches the two items loaded in Awake.
		Main.Res.DestroyUI(RES_KEY_UI, true);
		Main.Res.Unload(RES_KEY_BG);
	}

	private void PlayTitleVoice()
	{
		// With int arguments Random.Range excludes its upper bound, so 3 clips give index 0, 1 or
		// 2; with no clips no voice plays.
		AudioClip[] titleCalls = Resources.LoadAll<AudioClip>("PreinstalledSounds/TitleCall");
		if (titleCalls.Length > 0)
		{
			AudioClip clip = titleCalls[UnityEngine.Random.Range(0, titleCalls.Length)];
			AudioSource.PlayClipAtPoint(clip, Vector3.zero, AudioPlayer.GetInstance().VolumeVoice);
		}
	}

	/// <summary>
	/// isProcessing is set first so further start requests are dropped; the loop yields one frame
	/// at a time until the load callback in OnActive has assigned ui, so a start requested before
	/// loading finished still proceeds.
	/// </summary>
	private IEnumerator RequestGameStart()
	{
		isProcessing = true;
		while (!ui)
		{
			yield return null;
		}

		if (Main.Model.User.NeedAgreeUserPolicy())
		{
			ShowUserPolicyDialog();
		}
		else
		{
			GameStart();
		}
	}

	/// <summary>
	/// Plays a title voice, starts the two services Main exposes, and keeps a progress dialog up
	/// until one of the RefreshToken callbacks closes it.
	/// </summary>
	private void GameStart()
	{
		PlayTitleVoice();
		Main.StartTapjoy();
		Main.StartPartyTrack();
		UIDialogProcess.Create(Main.Res).SetMessage("ログイン中…");
		UserModel user = Main.Model.User;
		Action registerAccountFromStart = delegate
		{
			UIDialogProcess.Delete();
			GameStartForNewAccount();
		};
		// The first callback passes the master data version on to the tutorial-or-download check;
		// the second and third both lead to registering a new account without a social link; the
		// last shows the generic error unless the app already handled it.
		user.RefreshToken(delegate(string masterDataVersion)
		{
			UIDialogProcess.Delete();
			GoTutorialOrDownload(masterDataVersion);
		}, delegate
		{
			UIDialogProcess.Delete();
			RegisterAccountWithSocialAccountLink(false);
		}, registerAccountFromStart, delegate(bool isAppHandledError)
		{
			UIDialogProcess.Delete();
			if (!isAppHandledError)
			{
				Main.Error.Call(ErrorType.Error);
			}
		});
	}

	private void GameStartForNewAccount()
	{
		RegisterAccountWithSocialAccountLink(false);
	}

	/// <summary>
	/// A finished tutorial goes to the download page first, and home is entered only when its
	/// normal start tasks report done, carrying startPageEvent from StartForPageEvent. A service
	/// status callback shows the service-end notice instead, and failures release isProcessing.
	/// </summary>
	private void GoTutorialOrDownload(string masterDataVersion)
	{
		UIDialogProcess.Create(Main.Res).SetMessage("進行状況を確認中…");
		Main.Model.User.CheckFinishTutorial(masterDataVersion, delegate(bool isFinishTutorial)
		{
			UIDialogProcess.Delete();
			if (isFinishTutorial)
			{
				Main.ChangePage<DownloadCtrl>((IPageEvent)null, true);
				Main.Pages.DownloadCtrl.StartNormalGameStartTasksIfNoTask(delegate
				{
					Main.Pages.HomeCtrl.SetupBeforeFirstChangePage();
					HomeCtrl.PageEvent homePageEvent = HomeCtrl.PageEvent.CreateForStartPageEvent(startPageEvent);
					Main.ChangePage<HomeCtrl>(homePageEvent, true);
				});
			}
			else
			{
				Main.ChangePage<TutorialCtrl>((IPageEvent)null, true);
			}
		}, delegate(ApplicationStatus status, Players player)
		{
			UIDialogProcess.Delete();
			isProcessing = false;
			ShowServiceEndDialog(status, player);
		}, delegate(bool isAppHandleError)
		{
			UIDialogProcess.Delete();
			isProcessing = false;
			if (!isAppHandleError)
			{
				Main.Error.Call(ErrorType.Error);
			}
		});
	}

	/// <summary>
	/// On success the page always moves to the tutorial; on failure isProcessing is released so the
	/// title accepts another start.
	/// </summary>
	private void RegisterAccountWithSocialAccountLink(bool link)
	{
		UIDialogProcess.Create(Main.Res).SetMessage("アカウント登録中…");
		_RegisterAccountWithSocialAccountLink(link, delegate
		{
			UIDialogProcess.Delete();
			Main.ChangePage<TutorialCtrl>((IPageEvent)null, true);
		}, delegate(bool isAppHandledError)
		{
			UIDialogProcess.Delete();
			isProcessing = false;
			if (!isAppHandledError)
			{
				Main.Error.Call(ErrorType.Error);
			}
		});
	}

	/// <summary>
	/// Returns without registering if either callback is null. With link false, success follows
	/// registration directly; with link true, social engagement is also requested, and its
	/// social-login failure shows a dialog before failing. Passing false to onFailed makes the
	/// caller show the generic error.
	/// </summary>
	private void _RegisterAccountWithSocialAccountLink(bool link, Action onSuccess, Action<bool> onFailed)
	{
		if (onSuccess == null || onFailed == null)
		{
			return;
		}
		Main.Model.User.RegisterAccount(delegate
		{
			if (!link)
			{
				onSuccess();
			}
			else
			{
				Main.Model.User.RequestEngageSocialGame(delegate
				{
					onSuccess();
				}, delegate
				{
					ShowSocialLoginErrorDialog(delegate
					{
						onFailed(obj: false);
					});
				}, delegate
				{
					onFailed(obj: false);
				}, delegate(bool isAppHandledError)
				{
					onFailed(isAppHandledError);
				});
			}
		}, delegate(bool isAppHandleError)
		{
			onFailed(isAppHandleError);
		});
	}

	private void ShowSocialLoginErrorDialog(Action callback)
	{
		UIDialog uIDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		uIDialog.Setup(Localization.Get("DIC_ACCOUNT_LINK_DIALOG_SOCIAL_TITLE"), Localization.Format("DIC_SOCIAL_LOGIN_ERROR_FORMAT1", SocialHelper.GetSocialGameType()), delegate(UIDialog.ButtonType buttonType)
		{
			if (callback != null)
			{
				callback();
			}
		});
	}

	private void ShowUserPolicyDialog()
	{
		// The Google Play policy text is used on Android and the App Store text on every other
		// platform, the editor included.
		string fileName = ((Application.platform != RuntimePlatform.Android) ? "text_appstore_Japanese" : "text_googleplay_Japanese");
		UIDialogUserPolicy uIDialogUserPolicy = UIDialogUserPolicy.Create(Main.Res);
		// Agreement is recorded and leads on to GameStart; declining only closes the dialog and
		// releases isProcessing.
		uIDialogUserPolicy.Set("PageAcceptableUsePolicy", fileName, delegate(bool agreed)
		{
			if (agreed)
			{
				UnityEngine.Object.Destroy(uIDialogUserPolicy.gameObject);
				Main.Model.User.AgreeUserPolicy();
				GameStart();
			}
			else
			{
				UnityEngine.Object.Destroy(uIDialogUserPolicy.gameObject);
				isProcessing = false;
			}
		});
	}

	/// <summary>
	/// The bundle cache clear is awaited before the second cache is flushed, and any button on the
	/// completion dialog restarts the application.
	/// </summary>
	private IEnumerator CleanCache()
	{
		isProcessing = true;
		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_MENU_CLEAR_CACHE_PROCESSING_MESSAGE"));
		yield return StartCoroutine(Main.Res.Bundle.ClearCache());
		DZCache.FlushAll();
		UIDialogProcess.Delete();
		UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		dialog.Setup(Localization.Get("DIC_MENU_CLEAR_CACHE_COMPLETE_DIALOG_TITLE"), Localization.Get("DIC_MENU_CLEAR_CACHE_COMPLETE_DIALOG_MESSAGE"), delegate(UIDialog.ButtonType buttonType)
		{
			Main.RestartApplication();
		});
	}

	public bool OnBackKeyPressed()
	{
		// Back on the title quits the app; returning true marks the key as consumed.
		Application.Quit();
		return true;
	}

	private void HidePlayerCode()
	{
		ui.Setup(null, StylishVersion.APPLICATION_VERSION);
	}

	private void RegisterAndPlayOpeningBGM()
	{
		AudioPlayer instance = AudioPlayer.GetInstance();
		// A theme that is already prepared is simply replayed; otherwise the encrypted bundle is
		// read from streaming assets and decrypted first.
		if (instance.IsAlreadyPreparedBGM(BgmType.BgmTheme))
		{
			instance.PlayBGM(BgmType.BgmTheme);
		}
		else
		{
			byte[] bundleBytes = null;
			// On Android, streaming assets sit inside the packed application and File cannot read
			// them, so WWW is used; other platforms read the file directly.
			if (Application.platform == RuntimePlatform.Android)
			{
				using (WWW www = new WWW(OPENING_BGM_ASSETS_BUNDLE_PATH))
				{
					while (!www.isDone)
					{
					}
					bundleBytes = www.bytes;
				}
			}
			else
			{
				bundleBytes = File.ReadAllBytes(OPENING_BGM_ASSETS_BUNDLE_PATH);
			}
			Main.Res.Bundle.Decrypt(bundleBytes, delegate(AssetBundle bundle)
			{
				AudioClip clip = bundle.Load(OPENING_BGM_BUNDLE_NAME, typeof(AudioClip)) as AudioClip;
				instance.prepareBGM(BgmType.BgmTheme, clip);
				instance.PlayBGM(BgmType.BgmTheme);
				// Unload(false) frees the bundle but keeps the loaded clip alive for playback.
				bundle.Unload(false);
			}, delegate
			{
			});
		}
	}

	/// <summary>
	/// Starts the game with a page event to hand on to home; ignored while a start is in progress.
	/// </summary>
	public void StartForPageEvent(IPageEvent pageEvent)
	{
		if (!isProcessing)
		{
			startPageEvent = pageEvent;
			StartCoroutine(RequestGameStart());
		}
	}

	/// <summary>
	/// The notice is the common body, then a status-specific part, then the contact link in every
	/// case. For InRefund the amount is purchased count times 20, so 15 purchased shows 300, and
	/// the refund link is added only when the count is above zero.
	/// </summary>
	private string GetServiceEndText(ApplicationStatus status, Players player)
	{
		string uuid = Main.Model.User.Uuid;
		// The user's uuid fills the REFUND format string.
		string url = string.Format(StylishRPG.URL.REFUND, uuid);
		string text = "「ヴァリアントナイツ～光と闇の覚醒～」は、\n2017年9月28日(木)16:00にサービス終了いたしました。\nサービス開始より、長きにわたりご愛顧いただきまして、\n誠にありがとうございました。\n\n[b]購入済魔石の未使用分について[/b]\n\nゲーム運用サービス終了後、購入済魔石の未使用分については\n資金決済に関する法律に基づき、2017年9月29日(金)\n15:00よりお申込みいただいたお客様へ払い戻しいたします。\n\n申込み受付期間：\n2017年9月29日(金)15:00～2017年11月30日(木)15:00\n";
		switch (status)
		{
		case ApplicationStatus.EndService:
			text += "\n※上記の期間中は、お客様への返金対象額が本画面に表示されます。返金対象額は、サービス終了時点で未使用だった魔石の残高をもとに算出されます。\n※魔石は消費税分を含めて「魔石1個=20円」として換算いたします。\n※返金申込みの受付およびお支払いにあたっては、株式会社イーコンテクストの送金サービス「CASH POST」を使用します。詳細については申込み受付開始をお待ちください。\n※「CASH POST」での手続きの際は、お客様の振込先口座の情報が必要になります。あらかじめご了承いただけますようお願いいたします。\n※iOSアプリ版とAndroidアプリ版を同時にご利用のお客様で、その両方で返金を希望される場合、それぞれで申込みが必要になります。大変恐れ入りますが、別々のメールアドレスをご用意のうえ申込みをお願いいたします。\n";
			break;
		case ApplicationStatus.InRefund:
		{
			text = text + "\n[b]返金対象額：" + player.GetPurchasedCoinDetails().Purchased * 20 + "円[/b]\n";
			if (0 < player.GetPurchasedCoinDetails().Purchased)
			{
				text = text + "\n[url=" + url + "][u]返金申込みはこちらから[/u][/url]\n\n※返金申込みの受付およびお支払いにあたっては、株式会社イーコンテクストの送金サービス「CASH POST」を使用します。\n※「CASH POST」での手続きの際は、お客様の振込先口座の情報が必要になります。あらかじめご了承いただけますようお願いいたします。\n※iOSアプリ版とAndroidアプリ版を同時にご利用のお客様で、その両方で返金を希望される場合、それぞれで申込みが必要になります。大変恐れ入りますが、別々のメールアドレスをご用意のうえ申込みをお願いいたします。\t\t\t\t\t\n";
			}
			break;
		}
		case ApplicationStatus.EndRefund:
			text += "\n返金受付は終了しました。\n";
			break;
		}
		return text + "\n[url=" + GetContactForRefundUrl() + "][u]返金についてのお問い合わせはこちら[/u][/url]\n";
	}

	private void ShowServiceEndDialog(ApplicationStatus status, Players player)
	{
		UIDialogTextViewer uIDialogTextViewer = UIDialogTextViewer.Create(Main.Res);
		uIDialogTextViewer.Set("サービス終了のお知らせ", GetServiceEndText(status, player), null);
	}

	private string GetContactForRefundUrl()
	{
		// The player code and application version fill the CONTACT_FOR_REFUND format string.
		return string.Format(StylishRPG.URL.CONTACT_FOR_REFUND, Main.Model.User.PlayerCode, StylishVersion.APPLICATION_VERSION);
	}
}
