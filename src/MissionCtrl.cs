/*
 * OnActive loads the UI and background, refreshes the player's mission results from the server,
 * then builds the list from MissionModel; OnDeactive destroys and unloads them. Receiving a reward
 * sends the matching player mission result id, merges every returned change into UserModel,
 * rebuilds the list and shows the mission title in a dialog. missionInfos holds the snapshot the
 * list was built from, and both click handlers look missions up in it.
 */
using System;
using System.Linq;

/// <summary>
/// ミッション一覧のコントローラ.
/// 表示のたびにプレイヤーのミッション達成状況をサーバーから取り直し, クリア済みのミッションの報酬を受け取る.
/// </summary>
public class MissionCtrl : BasePageCtrl
{
	/// <summary>
	/// UIのプレハブのリソースキー.
	/// </summary>
	private const string RES_KEY_UI = "ui_mission";

	/// <summary>
	/// 画面リソースキー.
	/// </summary>
	private const string RES_KEY_BG = "bg_download";

	private ResMng.Item[] items;

	private UIPageMission ui;

	private MissionInfo[] missionInfos;

	private void Awake()
	{
		this.items = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_UI, "PageMission/UIPageMissionRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_blur"),
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);

		// This progress dialog stays up until the mission result request succeeds or fails.
		UIDialogProcess.Create(Main.Res);

		Main.Res.Load(this.items, () =>
		{
			Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, null, "home", null, null);
			Main.SetBG(RES_KEY_BG);

			this.ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageMission>();

			// 達成状況を取り直してから一覧を出す. 失敗してもページはロックしたままにしない.
			Main.Model.User.UpdatePlayerMissionResult(() =>
				{
					Main.PageUnlock(true);
					UIDialogProcess.Delete();
					this.SetupUi();
				},
				(isAppHandleError) =>
				{
					Main.PageUnlock(true);
					UIDialogProcess.Delete();
					// When isAppHandleError is true the app has already dealt with the error, so
					// no dialog is shown here and SetupUi is not called, leaving the list
					// unfilled.
					if (!isAppHandleError)
					{
						Main.Error.ShowCommonErrorDialog();
					}
				});
		});
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);

		Main.Res.DestroyUI(RES_KEY_UI);
		Main.Res.Unload(RES_KEY_BG);
	}

	private void SetupUi()
	{
		MissionModel missionModel = Main.Model.Mission;
		// Sync runs before GetMissionInfos every time the list is built, including the rebuild
		// after a reward.
		missionModel.Sync();
		this.missionInfos = missionModel.GetMissionInfos();

		this.ui.Setup(
			this.missionInfos,
			missionModel.GetUnderComment(),
			this.CharaThumbnailLoadHandler,
			this.EquipThumbnailLoadHandler,
			this.ItemThumbnailLoadHandler,
			this.OnReceive,
			this.OnDescription);
	}

	/// <summary>
	/// クリア済みのミッションの報酬を受け取る
	/// </summary>
	private void OnReceive(ulong missionId)
	{
		UIDialogProcess.Create(Main.Res);
		// 受け取りはプレイヤーのミッション達成結果のidで送る
		ulong resultId = Main.Model.User.PlayerMissionResults.Find(r => r.MissionId() == missionId).Id();
		Main.Model.Mission.ReceiveMission(new[] { resultId }, (body) =>
			{
				UIDialogProcess.Delete();

				// 報酬で増えたものを反映する
				UserModel user = Main.Model.User;
				user.SetPlayer(body.player);
				user.AddOrUpdatePlayerMissionResults(body.player_mission_results);
				// Normal and special mission results go through the same merge method.
				user.AddOrUpdatePlayerMissionResults(body.special_mission_results);
				user.AddOrUpdatePlayerUnits(body.player_units);
				user.AddOrUpdatePlayerUnitEquipment(body.player_unit_equipments);
				user.AddOrUpdateEquipmentInventory(body.stock_equipments);
				user.AddOrUpdateItemInventories(body.stock_items);
				user.AddOrUpdateOptionalEquipments(body.optional_equipments);

				// The title is read from the old snapshot before SetupUi replaces missionInfos, so
				// the lookup still succeeds even if the mission is gone from the rebuilt list.
				MissionInfo info = this.missionInfos.First(m => m.missionId == missionId);
				this.SetupUi();

				UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
				dialog.Setup(Localization.Get("DIC_TITLE_MISSION"), info.title, (buttonType) => { });
			},
			(isAppHandleError) =>
			{
				UIDialogProcess.Delete();
				if (!isAppHandleError)
				{
					Main.Error.ShowCommonErrorDialog();
				}
			});
	}

	/// <summary>
	/// ミッションの説明を見せる
	/// </summary>
	private void OnDescription(ulong missionId)
	{
		MissionInfo info = this.missionInfos.First(m => m.missionId == missionId);
		UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
		// Example: description "Win battles" with 3 achieved out of 5 shows "Win battles", then
		// "3/5" on the next line.
		dialog.Setup(info.title, string.Format("{0}\n{1}/{2}", info.description, info.achievedCount, info.conditionValue), (buttonType) => { });
	}
}
