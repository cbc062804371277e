/*
 * Drives the policy list page: on activation it sets the shared home header and footer, loads the
 * prefab listed in Awake, then creates the UI and unlocks page input once loading completes; on
 * deactivation it destroys that UI. Button clicks arrive through OnReceivedEvents as named page
 * events. Each recognised name opens its matching dialog with an empty close callback and returns
 * true, and any other event returns false.
 */
using System;

/// <summary>
/// 規約一覧画面のコントローラ.
/// </summary>
public sealed class PolicyListCtrl : BasePageCtrl, IPageEventReceiver
{
	/// <summary>
	/// UIのプレハブリソースキー.
	/// </summary>
	private const string RES_KEY_UI = "ui_policy_list";

	/// <summary>
	/// 開始時に読み込むアイテム一覧.
	/// </summary>
	private ResMng.Item[] items;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// データの準備
		this.items = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_UI, "PagePolicy/UIPagePolicyListRoot")
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		// The base handler runs before the header setup and the asynchronous load that this page
		// starts.
		base.OnActive(oldCtrl, pageEvent);

		// ヘッダ/フッタを設定
		this.SetupHeaderAndFooter();

		// リソースの読み込みを開始する
		Main.Res.Load(this.items, () =>
		{
			// UI生成
			Main.Res.CreateUI(RES_KEY_UI);

			// ページ操作のロックを解除する
			Main.PageUnlock(true);
		});
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);

		// UIの削除
		Main.Res.DestroyUI(RES_KEY_UI);
	}

	/// <summary>
	/// Raises the received events event.
	/// </summary>
	/// <returns><c>true</c> if received events; otherwise, <c>false</c>.</returns>
	/// <param name="pageEvent">Page event.</param>
	public bool OnReceivedEvents(IPageEvent pageEvent)
	{
		// Names are tested in order and the first match returns at once, so at most one dialog
		// opens per event.
		if (ArgsPageEventParser.Parse(pageEvent, "UserPolicyClick"))
		{
			Main.ShowUserPolicyDialog(() =>
				{
					// 閉じた所で特になにもしない
				});
			return true;
		}
		if (ArgsPageEventParser.Parse(pageEvent, "PrivacyPolicyClick"))
		{
			Main.ShowPrivacyPolicyDialog(() =>
				{
					// 閉じた所で特になにもしない
				});
			return true;
		}
		if (ArgsPageEventParser.Parse(pageEvent, "ActOnSettlementClick"))
		{
			Main.ShowActOnSettlementDialog(() =>
				{
					// 閉じた所で特になにもしない
				});
			return true;
		}
		if (ArgsPageEventParser.Parse(pageEvent, "ActOnSpecifiedCommercialTransactionsClick"))
		{
			Main.ShowActOnSpecifiedCommercialTransactions(() =>
				{
					// 閉じた所で特になにもしない
				});
			return true;
		}
		if (ArgsPageEventParser.Parse(pageEvent, "PurchaseHistoryClick"))
		{
			// The coin split comes from the current player model at click time, so the dialog
			// shows fresh totals each time it opens.
			Players.PurchasedCoinDetails purchasedCoinDetails = Main.Model.User.Player.GetPurchasedCoinDetails();
			ulong serviceCoin = purchasedCoinDetails.Service;
			ulong purchaseCoin = purchasedCoinDetails.Purchased;

			// Setup takes the purchased count first and the service count second, the reverse of
			// the order in which they are read.
			UIDialogPurchaseHistory.Create(Main.Res).Setup(purchaseCoin, serviceCoin, () =>
				{
					// 閉じた所で特になにもしない
				});
			return true;
		}
		if (ArgsPageEventParser.Parse(pageEvent, "ChatPolicyClick"))
		{
			Main.ShowChatPolicyDialog(() =>
				{
					// 閉じた所で特になにもしない
				});
			return true;
		}
		// Returning false reports that the event was not handled here.
		return false;
	}

	/// <summary>
	/// ヘッダとフッタを最新の状態にする.
	/// </summary>
	private void SetupHeaderAndFooter()
	{
		// The title comes from a localization key and the footer is given the key "menu".
		Main.Pages.HomeCtrl.SetupHeaderFooter(
			true,
			true,
			true,
			false,
			// タイトル設定
			new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_POLICY")),
			// フッター
			"menu",
			null,
			null
		);
	}
}
