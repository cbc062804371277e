using UnityEngine;

/// <summary>
/// フレンドトップ画面のCtrl.
/// </summary>
public class FriendTopCtrl : BasePageCtrl
{
	//--------------------------------------
	// メンバー変数.

	/// <summary> 文言管理キー(UI). </summary>
	private const string RES_KEY_UI = "ui_menu_friend_top";
	/// <summary> 文言管理キー(背景). </summary>
	private const string RES_KEY_BG = "bg_menu_friend_top";

	/// <summary> UIのPATH. </summary>
	private const string RES_PATH_UI = "PageFriend/UIPageFriendTopRoot";
	/// <summary> 背景のPATH. </summary>
	private const string RES_PATH_BG = "Backgrounds/bg_blur";

	/// <summary> フレンドトップ画面のUI. </summary>
	protected UIPageFriendTop uiPageFriendTop;
	/// <summary> フレンド一覧画面のCtrl. </summary>
	protected FriendCtrl friendCtrl;

	//--------------------------------------
	// 公開メソッド.

	public override void OnActive(System.Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);

		// The FriendCtrl on this same GameObject is fetched once and reused, so the view mode and
		// search name set here are the state that page sees when it opens.
		friendCtrl = friendCtrl ?? GetComponent<FriendCtrl>();

		// ロード.
		Main.Res.Load(
			new ResMng.Item[]
			{
				new ResMng.Item(RES_KEY_UI, RES_PATH_UI),
				new ResMng.Item(RES_KEY_BG, RES_PATH_BG),
			},
			delegate
			{
				// 生成.
				uiPageFriendTop = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageFriendTop>();
				// Background and page unlock run only after both resources have loaded, so input
				// stays locked until the UI exists.
				Main.SetBG(RES_KEY_BG);
				Main.PageUnlock();

				// 処理のセットアップ.
				SetupButton();
				// Buttons are wired before the header and footer are set up; both run inside the
				// load callback because uiPageFriendTop is null until then.
				SetupHomeElement();
			});
	}

	public override void OnDeactive(System.Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		// Teardown mirrors the two keys loaded in OnActive; a key added there must also be
		// released here.
		Main.Res.DestroyUI(RES_KEY_UI, true);
		Main.Res.Unload(RES_KEY_BG);
	}

	//--------------------------------------
	// 非公開メソッド.

	/// <summary>
	/// ボタン処理をセットアップ.
	/// </summary>
	private void SetupButton()
	{
		uiPageFriendTop.Setup(OnFollowButtonClick, OnFollowerButtonClick, OnSearchButtonClick, OnBlockListButtonClick);
	}

	/// <summary>
	/// ヘッダーとフッターのセットアップ.
	/// </summary>
	private void SetupHomeElement()
	{
		Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_FRIEND")), "menu");
	}

	/// <summary>
	/// フォローボタンがクリックされた.
	/// </summary>
	private void OnFollowButtonClick()
	{
		// The mode is set before the page change so FriendCtrl reads it when it activates.
		friendCtrl.currentViewMode = FriendCtrl.ViewMode.Follow;
		Main.ChangePage<FriendCtrl>();
	}
	/// <summary>
	/// フォロワーボタンがクリックされた.
	/// </summary>
	private void OnFollowerButtonClick()
	{
		friendCtrl.currentViewMode = FriendCtrl.ViewMode.Follower;
		Main.ChangePage<FriendCtrl>();
	}
	/// <summary>
	/// 検索ボタンがクリックされた.
	/// </summary>
	private void OnSearchButtonClick()
	{
		// 検索ダイアログを生成してセットアップ.
		UISeachFriendDialog dialog = UISeachFriendDialog.Create(Main.Res);
		// The dialog destroys itself after calling back, so no reference to it is kept here.
		dialog.Setup(OnSearchDialogEnterClick);
	}
	/// <summary>
	/// ブロックリストボタンがクリックされた.
	/// </summary>
	private void OnBlockListButtonClick()
	{
		Main.ChangePage<MenuBlockListCtrl>();
	}
	/// <summary>
	/// 検索ダイアログの決定がクリックされた.
	/// </summary>
	/// <param name="searchName">名前.</param>
	private void OnSearchDialogEnterClick(string searchName)
	{
		// searchName is passed through as typed, including an empty string; filtering is left to
		// FriendCtrl.
		friendCtrl.searchName = searchName;
		friendCtrl.currentViewMode = FriendCtrl.ViewMode.SearchResult;
		Main.ChangePage<FriendCtrl>();
	}
}
