/*
 * Runs the player-name sign-up page. It loads and shows the name entry UI, trims the submitted
 * name and rejects an empty one with a dialog. Any other name goes to the user model, which moves
 * on to DownloadCtrl on success or reports an error back here.
 */
using System;

public class SignUpPlayerNameCtrl : BasePageCtrl {

	private const string RES_KEY_UI = "ui_sign_up_player_name";
	
	ResMng.Item[] items;
    UIPageSignUpPlayerName ui;

	void Awake()
	{
		items = new ResMng.Item[] {
			new ResMng.Item(RES_KEY_UI, "PageSignUpPlayerName/UIPageSignUpPlayerNameRoot")
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);

		// The page unlocks only once the UI has been created inside the load callback.
		Main.Res.Load(items, () =>
		{
			ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageSignUpPlayerName>();
            ui.Setup(OnRegistClick, Localization.Get("DIC_SIGN_UP_DIALOG_TITLE"));
            Main.PageUnlock(true);
        });
		TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TutorialPlayerName);
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		Main.Res.DestroyUI(RES_KEY_UI);
	}

	void OnRegistClick(string name)
	{
		// Because of trimming, a name made only of spaces, such as "   ", counts as empty.
		var filteredName = name.Trim();

		if (string.IsNullOrEmpty(filteredName))
		{
			var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
            dialog.Setup(Localization.Get("DIC_SIGN_UP_DIALOG_TITLE"), Localization.Get("DIC_NAME_EMPTY_DIALOG_MESSAGE"), (buttonType) => {});
        }
		else
		{
			Main.Model.User.UpdatePlayers(ChangePage, SignupError, filteredName);
			TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TutorialSetPlayerName);
		}
	}

	void ChangePage()
	{
		Main.ChangePage<DownloadCtrl>();
	}

	void SignupError(bool isAppHandleError, int errorCode)
	{
		if(isAppHandleError)
		{
			return;
		}

		var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        var errorMessae = Localization.Get("DIC_SIGN_UP_ERROR_DIALOG_MESSAGE");
        // A 400 status is shown as a rejected-name message; any other code gets the general
        // sign-up error.
        if (errorCode == ApiException.HTTP_STATUS_CODE_400)
        {
            errorMessae = Localization.Get("DIC_NAME_NG_DIALOG_MESSAGE");
        }
        dialog.Setup(Localization.Get("DIC_SIGN_UP_DIALOG_TITLE"), errorMessae, (buttonType) => { });
    }
}
