using Stylish;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// プレゼントボックス一覧のコントローラ.
/// </summary>
public class PresentBoxListCtrl : BasePageCtrl
{
	/// <summary>
	/// UIのプレハブのリソースキー.
	/// </summary>
	private const string RES_KEY_UI = "ui_present_box_list";

	/// <summary>
	/// 画面リソースキー.
	/// </summary>
	private const string RES_KEY_BG = "bg_download";

	/// <summary>
	/// 開始時に読み込むアイテム一覧.
	/// </summary>
	private ResMng.Item[] items;

	/// <summary>
	/// プレイヤープレゼントの情報.
	/// </summary>
	private List<PlayerPresentInfo> playerPresents;

	/// <summary>
	/// UIPresentBoxページ.
	/// </summary>
	private UIPagePresentBoxList uiPagePresentBoxList;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		// データの準備
		this.items = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_UI, "PagePresentBoxList/UIPagePresentBoxListRoot"),
			new ResMng.Item( RES_KEY_BG, "Backgrounds/bg_blur" ),
		};
	}


	/// <summary>
	/// Raises the activation event.
	/// </summary>
	/// <param name="oldCtrl">Old ctrl.</param>
	/// <param name="pageEvent">Page event.</param>
	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		// The loading window shown here is removed only inside the GetPresentList callbacks,
		// whether they succeed or fail.
		base.OnActive(oldCtrl, pageEvent);

		// Loading Window の表示
		UIDialogProcess.Create(Main.Res);

		// プレゼントダイアログの表示を開始する
		Main.Res.Load(this.items, () =>
		{
			// ヘッダフッタを設定
			Main.Pages.HomeCtrl.SetupHeaderFooter(
				true,
				true,
				true,
				false,
				null,
				"home",
				null,
				null
			);

			// 背景を差し替えて、もし古い画像が残っていたら削除する
			Main.SetBG(RES_KEY_BG);

			// UIの生成
			this.uiPagePresentBoxList = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPagePresentBoxList>();

			// プレイヤープレゼント一覧を取得する
			PresentModel presentModel = Main.Model.Present;

			// Unlocks the page and removes the loading window before showing the API error, so the
			// error dialog is not left under a locked page.
			Action<Error> onError = (error) =>
			{
				Main.PageUnlock(true);
				// Loading Window の削除
				UIDialogProcess.Delete();
				// APIエラー ハンドリング
				Main.Error.ShowError(error, null);
			};

			// The page stays locked until the present list arrives or the request fails.
			presentModel.GetPresentList((playerPresents) =>
				{
					Main.PageUnlock(true);
					// Loading Window の削除
					UIDialogProcess.Delete();

					// Copies the result into a list owned by this page, so later RemoveAll calls
					// change only this copy.
					this.playerPresents = playerPresents.ToList();

					this.SetupUi();
				},
				onError);
		});
	}

	/// <summary>
	/// Raises the deactivation event.
	/// </summary>
	/// <param name="newCtrl">New ctrl.</param>
	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);

		// UIの削除
		Main.Res.DestroyUI(RES_KEY_UI);

		// 各画面でキャッシュした画像を解放する
		Main.Res.Unload(RES_KEY_BG);
	}

	/// <summary>
	/// Raises the on cell click event.
	/// </summary>
	/// <param name="playerPresent">Player present.</param>
	private void OnCellClick(PlayerPresentInfo playerPresent)
	{
		// プレゼント受け取りのリクエストを送る(1つ)
		this.RequestReceivePresent(new[] { playerPresent.Id },
			// 受け取りに成功した
			() =>
			{
				// プレゼント受け取りの詳細画面を表示する
				this.ShowPresentGetDetailsDialog(playerPresent.Present);
			});
	}

	/// <summary>
	/// The last two Setup arguments are passed as null.
	/// </summary>
	private void ShowPresentGetDetailsDialog(PresentInfo present)
	{
		// プレゼント受け取りの詳細画面を表示する
		UIPresentGetDetailsDialog presentGetDetailsDialog = UIPresentGetDetailsDialog.Create(Main.Res);
		presentGetDetailsDialog.Setup(
			present,
			new PresentThumbnailTexturesLoader(
				this.CharaThumbnailLoadHandler,
				this.EquipThumbnailLoadHandler,
				this.ItemThumbnailLoadHandler,
				this.LoadChatStampPresentThumbnailImage
			),
			null,
			null
		);
	}

	/// <summary>
	/// Shows the error dialog.
	/// </summary>
	private void ShowErrorDialog()
	{
		// Loading Window の削除
		UIDialogProcess.Delete();
		// ダイアログの表示
		UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		dialog.Setup(
			Localization.Get("DIC_ERROR_DIALOG_TITLE_ERROR"),
			Localization.Get("DIC_ERROR_DIALOG_MESSAGE_ERROR"),
			(buttonType) =>
			{
			}
		);
	}

	/// <summary>
	/// Raises all presents receive button click event.
	/// </summary>
	private void OnAllPresentsReceiveButtonClick()
	{
		// プレゼントが無かったらなにもしない
		if (this.playerPresents.Count == 0) { return; }

		// The count is taken before the request, because a successful receive removes these
		// presents from playerPresents. For example, with 5 presents the message still shows 5
		// after the list has become empty.
		string message =  Localization.Format("DIC_PRESENT_GET_ALL_DIALOG_MESSAGE_FORMAT1", this.playerPresents.Count);

		// プレゼント受け取りのリクエストを送る(全部)
		this.RequestReceivePresent(this.playerPresents.Select(x => x.Id).ToArray(),
			// 受け取りに成功した
			() =>
			{
				// すべてのプレゼント受け取りですダイアログの表示
				UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
				dialog.Setup(
					Localization.Get("DIC_TITLE_PRESENT"),
					message,
					(buttonType) =>
					{
					}
				);
			});
	}

	/// <summary>
	/// プレゼント受け取りのリクエストを送る.
	/// </summary>
	/// <param name="presentIds">プレゼントID.</param>
	/// <param name="onComplete">完了時のイベント.</param>
	private void RequestReceivePresent(ulong[] presentIds, Action onComplete)
	{
		// Every request shows its own loading window, and both success and failure remove it.
		UIDialogProcess.Create(Main.Res);

		// プレゼントの受け取りを実施する
		PresentModel presentModel = Main.Model.Present;

		// On failure the list and UI are left unchanged, so no present is removed unless the
		// server confirms it.
		Action<Error> onError = (error) =>
		{
			UIDialogProcess.Delete();
			// APIエラー ハンドリング
			Main.Error.ShowError(error, null);
		};

		// On success the received IDs are removed locally and the UI is rebuilt before onComplete
		// runs, so the follow-up dialog opens over the updated list.
		presentModel.ReceivePresent(
			presentIds,
			() =>
			{
				// Loading Window の削除
				UIDialogProcess.Delete();

				// 受け取ったプレゼントを一覧から削除する
				this.playerPresents.RemoveAll(x => presentIds.Contains(x.Id));
				// UIを更新
				this.SetupUi();

				// 完了通知
				onComplete();
			},
			onError);
	}

	/// <summary>
	/// UI更新
	/// </summary>
	private void SetupUi()
	{
		// Takes the server's current time rather than the device clock, so time shown for presents
		// follows the server.
		this.uiPagePresentBoxList.Setup(
			this.playerPresents,
			Main.Model.Api.ServerUnixTimestampMilliSecNow,
			this.OnCellClick,
			this.OnAllPresentsReceiveButtonClick,
			new PresentThumbnailTexturesLoader(
				this.CharaThumbnailLoadHandler,
				this.EquipThumbnailLoadHandler,
				this.ItemThumbnailLoadHandler,
				this.LoadChatStampPresentThumbnailImage
			)
		);
	}
}
