/*
 * Runs the page for changing the player name, reusing the sign-up name UI. OnActive loads the
 * prefab, fills it with the current name and unlocks the page. Register trims and checks the name
 * before sending the update. Success or cancel goes to MenuCtrl, and errors show a dialog.
 * OnDeactive destroys the UI.
 */
using System;

/// <summary>
/// プレーヤープロフィール変更Controller
/// </summary>
public class UpdatePlayerProfileCtrl : BasePageCtrl {

	/// <summary>リソースキー定数: UI</summary>
	private const string RES_KEY_UI = "ui_update_player_profile";

	/// <summary>ロードリソース配列</summary>
	private ResMng.Item[] items;

	/// <summary>ユーザー名登録ページUI</summary>
	private UIPageSignUpPlayerName ui;

	private void Awake() {
		// Built in Awake, so it is ready before OnActive loads it.
		items = new ResMng.Item[] {
			new ResMng.Item(RES_KEY_UI, "PageSignUpPlayerName/UIPageSignUpPlayerNameRoot")
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent) {
		base.OnActive(oldCtrl, pageEvent);
		Main.Res.Load(items, delegate {
			// The UI is created and the page unlocked only after loading completes.
			ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPageSignUpPlayerName>();
			ui.Setup(OnRegistClick, OnCancelClick, Localization.Get("DIC_PROFILE_UPDATE_DIALOG_TITLE"), Main.Model.User.Player.Name());
			Main.PageUnlock();
		});
	}

	public override void OnDeactive(Type newCtrl) {
		base.OnDeactive(newCtrl);
		Main.Res.DestroyUI(RES_KEY_UI);
	}

	/// <summary>
	/// 登録ボタンがクリックされた際のイベント
	/// </summary>
	/// <param name="name">プレーヤー名</param>
	private void OnRegistClick(string name) {
		// Input like "  Bob " becomes "Bob"; input that is only spaces becomes empty and shows a
		// dialog instead of sending a request.
		string trimmedName = name.Trim();

		if (string.IsNullOrEmpty(trimmedName))
		{
			UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
			dialog.Setup(Localization.Get("DIC_PROFILE_UPDATE_DIALOG_TITLE"), Localization.Get("DIC_NAME_EMPTY_DIALOG_MESSAGE"), delegate(UIDialog.ButtonType buttonType) {});
		}
		else
		{
			// UpdateSuccess and UpdateError receive the outcome of the request.
			Main.Model.User.UpdatePlayers(UpdateSuccess, this.UpdateError, trimmedName, null);
		}
	}

	/// <summary>
	/// Updateリクエスト成功時のイベント
	/// </summary>
	private void UpdateSuccess() {
		Main.ChangePage<MenuCtrl>();
	}

	/// <summary>
	/// キャンセルボタンがクリックされた時のイベント
	/// </summary>
	private void OnCancelClick () {
		Main.ChangePage<MenuCtrl>();
	}

	/// <summary>
	/// Updateリクエスト失敗時のイベント
	/// </summary>
	/// <param name="isAppHandleError">アプリでエラーを補足しているか</param>
	/// <param name="errorCode">エラーコード</param>
	private void UpdateError(bool isAppHandleError, int errorCode) 
	{
		// アプリでエラーを捕捉している場合は無視
		if (isAppHandleError == true) { return; }

		UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		var message = Localization.Get("DIC_PROFILE_UPDATE_ERROR_DIALOG_MESSAGE");

		// A 400 response gets the name-rejected message; any other code keeps the general error
		// message.
		switch (errorCode)
		{
			case 400:
				message = Localization.Get("DIC_NAME_NG_DIALOG_MESSAGE");
				break;
		}

		dialog.Setup(Localization.Get("DIC_PROFILE_UPDATE_DIALOG_TITLE"), message, delegate(UIDialog.ButtonType buttonType) {});
	}

}
