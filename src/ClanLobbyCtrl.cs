/*
 * Runs the clan lobby page. On activation it loads the page resources, syncs clan state and then
 * shows one of three views: the member lobby, the list holding the clan the player has asked to
 * join, or the join/create/search dialog flow. Each server call shows a process dialog that its
 * callbacks delete, and fatal failures go through OnFailAndReturnHome. The lobby wires its
 * buttons, a ranking balloon, a short chat preview fed through the chat model's OnMessage hook,
 * and one animated spine unit per member. The full chat dialog takes over OnMessage while open and
 * hands it back through SetupLobbyChat, and OnDeactive tears everything down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Stylish;

/// <summary>
/// Page controller that also receives page events so the header back button can return from search
/// results.
/// </summary>
public class ClanLobbyCtrl : BasePageCtrl, IPageEventReceiver
{
	private const string RES_KEY_UI = "ui_clan_lobby";
	private const string RES_KEY_BG = "bg_clan_lobby";

	/// <summary>
	/// Resource pairs built in Awake and loaded as one batch in OnActive.
	/// </summary>
	ResMng.Item[] items;
	/// <summary>
	/// Null until the resource load finishes and again after OnDeactive; methods reached from late
	/// callbacks check it before touching the UI.
	/// </summary>
	UIPageClanLobby ui;
	/// <summary>
	/// Keyed by player_id. A null value is a reservation for a unit still being created, so a
	/// second request for the same player is skipped.
	/// </summary>
	Dictionary<ulong, SpineUnit> unitMap = new Dictionary<ulong, SpineUnit>();

	/// <summary>
	/// Sent as the header back-button argument while search results are shown; OnReceivedEvents
	/// matches it.
	/// </summary>
	const string SearchClanResultBackEvent = "ClanLobbyCtrl.SearchClanResultBack";
	/// <summary>
	/// Set by ShowSearchClanResult to reopen the search dialog with the previous filters.
	/// </summary>
	Action onSearchClanResultBack = null;

	/// <summary>
	/// Non-null only while the full chat dialog is open, so ReconnectClanChat can close it before
	/// reconnecting.
	/// </summary>
	UIDialogChat chatDialog;

	/// <summary>
	/// Handles the event only when it parses as the search-result back event and a handler is set;
	/// any other event is reported as not handled.
	/// </summary>
	public bool OnReceivedEvents(IPageEvent pageEvent)
	{
		var result = ArgsPageEventParser.Parse(pageEvent, SearchClanResultBackEvent);
		if (result && onSearchClanResultBack != null) {
			onSearchClanResultBack();
			return true;
		}
		return false;
	}

	// MonoBehaviour method.
	void Awake()
	{
		items = new ResMng.Item[] {
			new ResMng.Item(RES_KEY_UI, "PageClanLobby/UIPageClanLobbyRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_clan"),
		};
	}

	// BasePageCtrl method.
	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);

		Main.Cam.SetAction<QuestMultiCameraAction>();

		// All UI work waits for the resource batch to load; the empty layout is shown until Sync
		// decides which view to build.
		Main.Res.Load(items, () => {
			Main.SetBG(RES_KEY_BG);

			ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPageClanLobby>();

			ui.SetupEmpty();

			SetupHeaderAndFooter(Localization.Get("DIC_CLAN_TITLE"));

			Main.PageUnlock(true);

			// The process dialog covers the Sync call and is removed by its success callback or by
			// OnFailAndReturnHome.
			UIDialogProcess.Create(Main.Res);
			Main.Model.Clan.Sync(() => {
				UIDialogProcess.Delete();
				// A member gets the lobby. A player with a pending request gets a list holding
				// that clan, where tapping offers to revoke. Anyone else gets the join dialog.
				if (Main.Model.Clan.IsJoin) {
					SetupLobbyUi();
					return;
				} else if (
					Main.Model.Clan.UnapprovedClan != null
				) {
					SetupHeaderAndFooter(Localization.Get("DIC_CLAN_UNAPPROVED_CLAN_LIST_TITLE"));
					ui.SetupForClanList(
						Main.Model.Clan.UnapprovedClan,
						CharaThumbnailLoadHandler,
						clan => {
							ShowRevokeRequestDialog(clan, () => {
								UIDialogProcess.Create(Main.Res);
								// Revoking a pending request is done with Leave, and the page then
								// returns home.
								Main.Model.Clan.Leave(() => {
									UIDialogProcess.Delete();
									Main.ChangePage<HomeCtrl>();
								}, OnFailAndReturnHome);
							});
						}
					);
					return;
				} else {
					ShowJoinClanDialog();
				}
			}, OnFailAndReturnHome);
		});
	}

	void SetupLobbyUi()
	{
		TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpClanLobby);
		
		SetupHeaderAndFooter();

		// The event button gets an action only while a clan event chapter is current; otherwise
		// null is passed.
		var currentEvent = Main.Model.Clan.CurrentEventChapter;
		var onMultiEventListButton = (currentEvent == null
			? null
			: new Action (() => {
				Main.ChangePage<MultiQuestListCtrl>(
					new MultiQuestListCtrl.PageEvent(
						true,
						MultiQuestListCtrl.ViewMode.EventQuestList,
						currentEvent.Id()
					),
					true
				);
			})
		);

		// Owner-only buttons get default(Action), which is null, when the player is not the owner.
		// The ranking handler is passed in two slots.
		ui.SetupForLobby(
			Main.Model.Clan.CountRequestsOrNull(),
			OnClickChat,
			OnClickMemberList,
			Main.Model.Clan.IsOwner ? OnClickApprovalList : default(Action),
			Main.Model.Clan.IsOwner ? OnClickConfigure : default(Action),
			OnClickRanking,
			onClickNews,
			OnClickRanking,
			onMultiEventListButton
		);
		UpdateRankingBaloon();

		// The chat preview is built only once the connection is ready.
		ConnectClanChat(() => {
			SetupLobbyChat();
		});

		// SetupLobbyUi can run again after an edit or a join, so old units are removed before
		// members are re-created; index is the slot passed to the UI.
		RemoveAllSpineUnit();
		int index = 0;
		foreach (var member in Main.Model.Clan.GetLobbyMembers()) {
			CreateSpineUnit(member, index++);
		}
	}

	void OnClickChat()
	{
		// Without a live connection, the dialog is not opened and WaitConnectChat decides what to
		// show instead.
		if (Main.Model.Clan.Chat.State != ChatModel.States.Connected)
		{
			WaitConnectChat();
			return;
		}

		// Hiding the preview also makes its OnMessage handler ignore messages while the dialog is
		// open.
		ui.IsChatVisible = false;

		chatDialog = UIDialogChat.Create(Main.Res);
		chatDialog.Setup(
			text => {
				Main.Model.Clan.Chat.Send(text);
			},
			() => {
				Main.ShowChatPolicyDialog();
			},
			() => {
				// On close, clearing the field and calling SetupLobbyChat refills the preview and
				// points OnMessage back at it.
				chatDialog = null;
				SetupLobbyChat();
			}
		);

		Action<ChatModel.Message> setMessage = message => {
			Action onClick = null;
			// Only other players' messages get a tap action, which offers to report them.
			if (!message.MySelf) {
				onClick = () => {
					ShowConfirmReportDialog(message);
				};
			}
			chatDialog.AddMessage(
				message.MySelf,
				message.CharacterId,
				message.Name,
				ServerTime.GetDisplayString(
					message.CreatedAt,
					Localization.Get("DIC_CLAN_CHAT_DATE_TIMEFORMAT")
				),
				message.Body,
				CharaThumbnailLoadHandler,
				onClick
			);
		};
		// Live messages now go to the dialog; the last 100 messages are then added through the
		// same path.
		Main.Model.Clan.Chat.OnMessage = setMessage;
		foreach (var message in Main.Model.Clan.Chat.GetRecentMessages(100)) {
			setMessage(message);
		}
	}

	void OnClickMemberList()
	{
		Main.ChangePage<ClanMembersCtrl>();
	}

	void OnClickApprovalList()
	{
		Main.ChangePage<ClanRequestsCtrl>();
	}

	private void OnClickConfigure()
	{
		ShowConfigureClanDialog(
			() => { }, // cancel.
			(dialog, setting) => {
				UIDialogProcess.Create(Main.Res);

				const string unused = "";
				// After a successful edit, Sync refreshes MyClan before the lobby is rebuilt. The
				// second callback handles a rejected word, the third any other error; both leave
				// the settings dialog open.
				Main.Model.Clan.Edit(setting.Name, setting.Message, unused, setting.RequirementTotalPower, setting.IsAutoApproval, () => {
					// success!
					Main.Model.Clan.Sync(() => {
						UIDialogProcess.Delete();
						dialog.Delete();
						SetupLobbyUi();
					}, OnFailAndReturnHome);
				}, () => {
					// The Server denied if an generated NG word exists.
					UIDialogProcess.Delete();
					Main.Error.ShowWarning(
						Localization.Get("DIC_ERROR_DIALOG_TITLE_INPUT_ERROR"),
						Localization.Get("DIC_CLAN_SETTING_DIALOG_ERROR_MESSAGE_INCLUDE_NG_WORD")
					);
				}, error => {
					UIDialogProcess.Delete();
					Main.Error.ShowError(error, () => { });
				});
			}
		);
	}

	private void SetupLobbyChat()
	{
		// A connection can finish after the page was left, when ui is already null.
		if (!ui) {
			return;
		}

		// Clears the preview and refills it with the three most recent messages. Live messages
		// pass true as the last argument and backfilled ones pass false.
		ui.CleanupChatMessages();
		ui.IsChatVisible = true;

		Main.Model.Clan.Chat.OnMessage = message => {
			if (ui && ui.IsChatVisible) {
				ui.AddChatMessage(
					message.CharacterId,
					message.Name,
					ServerTime.GetDisplayString(
						message.CreatedAt,
						Localization.Get("DIC_CLAN_CHAT_DATE_TIMEFORMAT")
					),
					message.Body,
					CharaThumbnailLoadHandler,
					true
				);
			}
		};
		var messages = Main.Model.Clan.Chat.GetRecentMessages(3);
		foreach (var message in messages) {
			ui.AddChatMessage(
				message.CharacterId,
				message.Name,
				ServerTime.GetDisplayString(
					message.CreatedAt,
					Localization.Get("DIC_CLAN_CHAT_DATE_TIMEFORMAT")
				),
				message.Body,
				CharaThumbnailLoadHandler,
				false
			);
		}
	}

	private void ConnectClanChat(Action onComplete)
	{
		// A closed connection offers a reconnect only while the page is active.
		Main.Model.Clan.Chat.OnClose = () => {
			if (!isActive) {
				return;
			}
			ReconnectClanChat();
		};
		Main.Model.Clan.Chat.OnErrorContainsNgWord = () => {
			Main.Error.ShowWarning(
				Localization.Get("DIC_ERROR_DIALOG_TITLE_INPUT_ERROR"),
				Localization.Get("DIC_CLAN_CHAT_ERROR_MESSAGE_CONTAINS_NG_WORD")
			);
		};

		// Connected calls onComplete at once. Connecting only installs the handlers and does not
		// call onComplete here. Any other state starts a connection, and a connect error returns
		// home.
		switch (Main.Model.Clan.Chat.State) {
		case ChatModel.States.Connected:
			// 接続確立済み.
			onComplete();
			break;
		case ChatModel.States.Connecting:
			// 接続確立中.
			break;
		default:
			// 接続していないので接続する.
			Main.Model.Clan.Chat.Connect(
				onComplete,
				error => { 
					Main.Error.ShowError(error, () => {
						Main.PageUnlock(false);
						Main.ChangePage<HomeCtrl>();
					});
				}
			);
			break;
		}
	}

	// BasePageCtrl method.
	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);

		// Units, UI and background are released, and ui is nulled so pending unit callbacks skip
		// the attach step.
		RemoveAllSpineUnit();

		ui = null;
		Main.Res.DestroyUI(RES_KEY_UI, true);
		Main.Res.Unload(RES_KEY_BG);

		Main.Model.Clan.Chat.Close();
	}

	/// <summary>
	/// OK callback shared by the create and configure dialogs; it receives the dialog so the
	/// handler can delete it after success.
	/// </summary>
	delegate void OnClickOkForClanSettingialog(UIDialogClanSetting dialog, UIDialogClanSetting.ClanSetting setting);
	void SetupHeaderAndFooter(string title = null, string[] backButtonArgs = null)
	{
		// Without an explicit title, a member sees their clan name and anyone else the generic
		// clan title.
		if (title == null) {
			title = (Main.Model.Clan.IsJoin
				? Main.Model.Clan.MyClan.Name
				: Localization.Get("DIC_CLAN_TITLE"));
		}

		const string nextPageName = "home";
		// Passing backButtonArgs replaces the back page name with null, so the back button sends
		// those args as an event; otherwise it goes to "home".
		string back = backButtonArgs != null ? null : nextPageName;
		Main.Pages.HomeCtrl.SetupHeaderFooter (true, true, true, false, new HomeCtrl.TitleSetting (title), back, backButtonArgs);
	}

	void ShowJoinClanDialog()
	{
		SetupHeaderAndFooter(Localization.Get("DIC_CLAN_TITLE"));
		ui.SetupEmpty();

		var joinClanDialog = UIDialogJoinClan.Create(Main.Res);
		Action onClickCancel = () => {
			Main.ChangePage<HomeCtrl>();
		};
		// Callbacks are create, search and cancel. Cancelling the create dialog reopens this join
		// dialog.
		joinClanDialog.Setup(
			() => { // onClickCreate.
				TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpClanCreate);
				ShowCreateClanDialog(
					() => {
						ShowJoinClanDialog();
					},
					(dialog, setting) => {
						UIDialogProcess.Create(Main.Res);

						const string unused = "";
						// Unlike the configure flow, a successful create goes straight to the
						// lobby without a second Sync.
						Main.Model.Clan.Create(setting.Name, setting.Message, unused, setting.RequirementTotalPower, setting.IsAutoApproval, () => {
							UIDialogProcess.Delete();
							dialog.Delete();
							SetupLobbyUi();
						}, () => {
							// The Server denied if an generated NG word exists.
							UIDialogProcess.Delete();
							Main.Error.ShowWarning(
								Localization.Get("DIC_ERROR_DIALOG_TITLE_INPUT_ERROR"),
								Localization.Get("DIC_CLAN_SETTING_DIALOG_ERROR_MESSAGE_INCLUDE_NG_WORD")
							);
						}, OnFailAndReturnHome);
					}
				);
			},
			() => { // onClickSearch.
				ShowSearchClanDialog();
			},
			onClickCancel
		);
	}

	/// <summary>
	/// The filters are nullable; null stands for the search dialog's "all" or no-requirement
	/// choice.
	/// </summary>
	delegate void OnClickOkForSearchClanDialog(
		UIDialogClanSetting dialog,
		string name,
		ulong? requirementTotalPower,
		bool? isAutoApproval
	);
	/// <summary>
	/// Convenience overload that supplies the flow. Cancel returns to the join dialog, and results'
	/// back reopens the search with the same filters.
	/// </summary>
	void ShowSearchClanDialog(string defaultName = "", ulong? defaultRequirementTotalPower = null, bool? defaultIsAutoApproval = null)
	{
		TapjoyHelper.ShowContentOnlyOnce(TapjoyHelper.PlacementType.HelpClanSearch);
		ui.SetupEmpty();

		ShowSearchClanDialog(defaultName, defaultRequirementTotalPower, defaultIsAutoApproval, () => {
			ShowJoinClanDialog();
		}, (dialog, name, requirementTotalPower, isAutoApproval) => {
			
			UIDialogProcess.Create(Main.Res);
			var nameCopy = name;
			// Callbacks are results, error and not found. Only success deletes the search dialog,
			// so the player can adjust the filters after the other two.
			Main.Model.Clan.Search(clans => {
				UIDialogProcess.Delete();
				dialog.Delete();
				ShowSearchClanResult(clans, () => {
					ShowSearchClanDialog(name, requirementTotalPower, isAutoApproval);
				});
			}, error => {
				UIDialogProcess.Delete();
				Main.Error.ShowError(error, () => { });
			}, () => {
				UIDialogProcess.Delete();
				Main.Error.ShowWarning(
					Localization.Get("DIC_CLAN_SETTING_DIALOG_SEARCH_TITLE"),
					Localization.Get("DIC_CLAN_SETTING_DIALOG_ERROR_MESSAGE_CLAN_NOT_FOUND")
				);
			}, nameCopy, requirementTotalPower, isAutoApproval);
		});
	}

	void ShowSearchClanResult(IEnumerable<ClanModel.Clan> clans, Action onBack)
	{
		// The header back button sends SearchClanResultBackEvent, which OnReceivedEvents routes to
		// this stored callback.
		onSearchClanResultBack = onBack;
		SetupHeaderAndFooter(
			Localization.Get("DIC_CLAN_SEARCH_CLAN_LIST_TITLE"),
			new string[] { SearchClanResultBackEvent }
		);
		ui.SetupForClanList(
			clans,
			CharaThumbnailLoadHandler,
			clan => {
				ShowConfirmJoinClanDialog(clan, () => {
					UIDialogProcess.Create(Main.Res);
					Main.Model.Clan.Join(clan.Id, () => {
						UIDialogProcess.Delete();
						// IsJoin after Join tells an immediate join, which opens the lobby, from a
						// request that is still pending, which returns home.
						if (Main.Model.Clan.IsJoin) {
							var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
							dialog.Setup(
								Localization.Get("DIC_CLAN_JOINED_CLAN_DIALOG_TITLE"),
								Localization.Format("DIC_CLAN_JOINED_CLAN_DIALOG_MESSAGE_FORMAT1", clan.Name),
								buttonType => {
									SetupLobbyUi();
								}
							);
						} else {
							var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
							dialog.Setup(
								Localization.Get("DIC_CLAN_REQUEST_CLAN_DIALOG_TITLE"),
								Localization.Format("DIC_CLAN_REQUEST_CLAN_DIALOG_MESSAGE_FORMAT1", clan.Name),
								buttonType => {
									Main.ChangePage<HomeCtrl>();
								}
							);
						}
					}, error => {
						UIDialogProcess.Delete();
						// On error, the error dialog's close reopens the search dialog through
						// onBack.
						Main.Error.ShowError(error, onBack);
					});
				});
			}
		);
	}

	void ShowRevokeRequestDialog(ClanModel.Clan clan, Action onClickOk)
	{
		var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
		dialog.Setup(
			Localization.Get("DIC_CLAN_REQUEST_CLAN_DIALOG_TITLE"),
			Localization.Format("DIC_CLAN_REQUEST_CLAN_CANCEL_MESSAGE_FORMAT1", clan.Name),
			buttonType => {
				// Only the positive button acts; any other button just closes the dialog.
				if (buttonType == UIDialog.ButtonType.Positive) {
					onClickOk();
				}
			}
		);
	}

	void ShowConfirmJoinClanDialog(ClanModel.Clan clan, Action onClickOk)
	{
		var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
		dialog.Setup(
			Localization.Get("DIC_CLAN_REQUEST_CLAN_DIALOG_TITLE"),
			Localization.Format("DIC_CLAN_REQUEST_CLAN_REQUEST_MESSAGE_FORMAT1", clan.Name),
			buttonType => {
				if (buttonType == UIDialog.ButtonType.Positive) {
					onClickOk();
				}
			}
		);
	}

	/// <summary>
	/// Cast to nullable so the search dialog can prepend a null "no requirement" entry.
	/// </summary>
	IEnumerable<ulong?> GetClanSettingRequirementTotalPowers()
	{
		return Main.Model.Clan.RequirementTotalPowers.Select(x => (ulong?)x);
	}

	void ShowCreateClanDialog(
		Action onClickCancel,
		OnClickOkForClanSettingialog onClickOk
	) {
		var requirementTotalPowers = GetClanSettingRequirementTotalPowers();
		// Needs at least one requirement value, because First throws on an empty sequence.
		var defaultRequirementTotalPower = requirementTotalPowers.First();
		var dialog = UIDialogClanSetting.Create(Main.Res);
		dialog.SetupCreateDialog(
			requirementTotalPowers,
			defaultRequirementTotalPower,
			d => {
				var setting = d.Setting;
				// Trim makes whitespace-only names count as empty; for example "   " becomes "".
				// Both branches return false, and the OK handler deletes the dialog itself after a
				// successful server call.
				if (string.IsNullOrEmpty(setting.Name.Trim())) {
					Main.Error.ShowWarning(
						Localization.Get("DIC_ERROR_DIALOG_TITLE_INPUT_ERROR"),
						Localization.Get("DIC_CLAN_SETTING_DIALOG_ERROR_MESSAGE_CLAN_NAME_EMPTY")
					);
					return false;
				}
				onClickOk(d, setting);
				return false;
			},
			onClickCancel
		);
	}

	void ShowSearchClanDialog(
		string defaultName,
		ulong? defaultRequirementTotalPower,
		bool? defaultIsAutoApproval,
		Action onClickCancel,
		OnClickOkForSearchClanDialog onClickOk
	) {
		// Maps null to All, true to Auto and false to Manual; the OK callback reverses this
		// mapping.
		var defaultSearchApprovalType = defaultIsAutoApproval == null
			? UIDialogClanSetting.SearchApprovalType.All
			: (defaultIsAutoApproval == true
			   ? UIDialogClanSetting.SearchApprovalType.Auto
			   : UIDialogClanSetting.SearchApprovalType.Manual
			  );
		// A null entry is placed first so the search can leave the requirement unset.
		var requirementTotalPowers =
			new ulong?[] { null }
			.Concat(GetClanSettingRequirementTotalPowers());
		var dialog = UIDialogClanSetting.Create(Main.Res);
		dialog.SetupSearchDialog(
			defaultName,
			defaultSearchApprovalType,
			requirementTotalPowers,
			defaultRequirementTotalPower,
			dialog2 => {
				var name = dialog2.Name;
				var requirementTotalPower = dialog2.RequirementTotalPower;
				var isAutoApproval = (dialog2.SearchApprovalToggle == UIDialogClanSetting.SearchApprovalType.All
				                      ? (bool?)null
				                      : (dialog2.SearchApprovalToggle == UIDialogClanSetting.SearchApprovalType.Auto));
				onClickOk(dialog2, name, requirementTotalPower, isAutoApproval);
				return false;
			},
			onClickCancel
		);
	}

	void ShowConfigureClanDialog(Action onClickCancel, OnClickOkForClanSettingialog onClickOk)
	{
		var requirementTotalPowers = GetClanSettingRequirementTotalPowers().ToList();
		// IndexOf gives -1 when the clan's current requirement is not in the list; for example, a
		// value missing from [a, b, c] falls back to index 0, so a.
		var currentRequirementIndex = requirementTotalPowers.IndexOf(Main.Model.Clan.MyClan.RequirementTotalPower);
		if (currentRequirementIndex < 0) {
			currentRequirementIndex = 0;
		}

		var defaultApprovalType = Main.Model.Clan.MyClan.IsAutoApproval ? UIDialogClanSetting.ApprovalType.Auto : UIDialogClanSetting.ApprovalType.Manual;
		var dialog = UIDialogClanSetting.Create(Main.Res);
		dialog.SetupConfigureDialog(
			Main.Model.Clan.MyClan.Name,
			Main.Model.Clan.MyClan.Message,
			requirementTotalPowers,
			requirementTotalPowers[currentRequirementIndex],
			defaultApprovalType,
			d => {
				var setting = d.Setting;
				if (string.IsNullOrEmpty(setting.Name.Trim())) {
					Main.Error.ShowWarning(
						Localization.Get("DIC_ERROR_DIALOG_TITLE_INPUT_ERROR"),
						Localization.Get("DIC_CLAN_SETTING_DIALOG_ERROR_MESSAGE_CLAN_NAME_EMPTY")
					);
					return false;
				}
				onClickOk(d, setting);
				return false;
			},
			onClickCancel
		);
	}

	/// <summary>
	/// The Unity bool check skips units already destroyed and null reservations whose creation is
	/// still pending.
	/// </summary>
	void RemoveAllSpineUnit()
	{
		foreach (var unit in unitMap.Values) {
			if (unit) {
				UnityEngine.Object.Destroy(unit.gameObject);
			}
		}
		unitMap.Clear();
	}

	void CreateSpineUnit(ClanBody.Member member, int index)
	{
		// 生成予約があればスキップ。
		if (unitMap.ContainsKey(member.player_id)) {
			return;
		}
		// 生成前に予約を押さえる。
		unitMap[member.player_id] = null;

		// Creation is asynchronous, so the callback may arrive after the page was left.
		Main.Unit.CreateSpineUnit(member.ClanLobbySpineData, newUnit => {
			if (!isActive) {
				// 生成待ちの間にページを抜けていたら。
				Destroy(newUnit.gameObject);
				return;
			}
			// 置き換える。
			unitMap[member.player_id] = newUnit;

			// モーション再生。
			newUnit.SetAnimation(MotionPreviewAnimationNames.breath.GetAnimationName(), true);

			// The unit is kept in the map even if the UI is already gone, so RemoveAllSpineUnit
			// can still destroy it.
			if (ui) {
				ui.AttachSpineUnit(newUnit, member.player_name, index);
			}
		});
	}

	private void UpdateRankingBaloon()
	{
		if (!ui) {
			return;
		}
		// A null ranking passes null to ShowBaloon instead of building text.
		var ranking = Main.Model.Clan.RankingLobby;
		if (ranking == null) {
			ui.ShowBaloon(null);
			return;
		}
		const string eventNameFormat1 = "DIC_CLAN_LOBBY_EVENT_BALOON_TITLE";
		const string rankFormat1 = "DIC_CLAN_LOBBY_EVENT_BALOON_RANK_FORMAT1";
		const string pointFormat1 = "DIC_CLAN_LOBBY_EVENT_BALOON_POINT_FORMAT1";
		// Builds three lines: the event title only while the event is in session, the rank, and
		// the score gap, which is left empty at rank 1. For example, rank 3 gives title, rank text
		// and gap text.
		var eventName = (ranking.is_in_session ? Localization.Get(eventNameFormat1) : string.Empty);
		var rank = Localization.Format(rankFormat1, ranking.rank);
		var point = (ranking.rank == 1
			? string.Empty
			: Localization.Format(pointFormat1, ranking.next_score_diff)
		);
		ui.ShowBaloon(string.Format("{0}\n{1}\n{2}", eventName, rank, point));
	}

	void ShowConfirmReportDialog(ChatModel.Message message)
	{
		// Reporting sends the message Id only after the player confirms with the positive button.
		var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
		var messageString = Localization.Format(
			"DIC_CLAN_CHAT_REPORT_DIALOG_MESSAGE_FORMAT2",
			message.Name, message.Body
		);
		dialog.Setup(
			Localization.Get("DIC_CLAN_CHAT_REPORT_DIALOG_TITLE"),
			messageString,
			button => {
				if (button == UIDialog.ButtonType.Positive) {
					Main.Model.Clan.Chat.ReportChat(message.Id);
				}
			}
		);
		dialog.SetButtonLabel(UIDialog.ButtonType.Positive, Localization.Get("DIC_CLAN_CHAT_REPORT_DIALOG_BUTTON_OK"));
	}

	/// <summary>
	/// Shared failure path: removes any process dialog, shows the error, then unlocks the page and
	/// goes home.
	/// </summary>
	private void OnFailAndReturnHome(Stylish.Error error)
	{
		UIDialogProcess.Delete();
		Main.Error.ShowError(error, () => {
			Main.PageUnlock(false);
			Main.ChangePage<HomeCtrl>();
		});
	}

	private void WaitConnectChat()
	{
		// The waiting dialog is offered only while connecting. Retry calls OnClickChat again,
		// which re-checks the state.
		if (Main.Model.Clan.Chat.State != ChatModel.States.Connecting)
		{
			Main.Error.ShowError((string)null, (string)null, (string)null, (Action)null);
			return;
		}

		var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
		dialog.Setup(
			Localization.Get("DIC_CLAN_LOBBY_WAITING_CONNECT_CHAT_DIALOG_TITLE"),
			Localization.Get("DIC_CLAN_LOBBY_WAITING_CONNECT_CHAT_DIALOG_MESSAGE"),
			button => {
				switch (button)
				{
				case UIDialog.ButtonType.Positive:
					{
						OnClickChat();
						break;
					}
				case UIDialog.ButtonType.Negative:
					{
						Main.ChangePage<HomeCtrl>();
						break;
					}
				}
			}
		);
	}

	private void ReconnectClanChat()
	{
		// Retry closes any open chat dialog and reconnects, rebuilding the preview; declining goes
		// home.
		var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
		dialog.Setup(
			Localization.Get("DIC_CLAN_LOBBY_RECONNECT_CHAT_DIALOG_TITLE"),
			Localization.Get("DIC_CLAN_LOBBY_RECONNECT_CHAT_DIALOG_MESSAGE"),
			button => {
				switch (button)
				{
				case UIDialog.ButtonType.Positive:
					{
						if (chatDialog)
						{
							chatDialog.Delete();
						}
						ConnectClanChat(() => {
							SetupLobbyChat();
						});
						break;
					}
				case UIDialog.ButtonType.Negative:
					{
						Main.ChangePage<HomeCtrl>();
						break;
					}
				}
			}
		);
		dialog.SetButtonLabel(UIDialog.ButtonType.Positive, Localization.Get("DIC_CLAN_LOBBY_RECONNECT_CHAT_DIALOG_BUTTON_OK"));
	}

	private void OnClickRanking()
	{
		// Both navigation handlers pass the string "clan_lobby" in the target page's event.
		var pageEvent = new RankingCtrl.PageEvent(
			"clan_lobby"
		);
		Main.ChangePage<RankingCtrl>(pageEvent, true);
	}
	private void onClickNews()
	{
		var pageEvent = new NewsListCtrl.PageEvent(
			"clan_lobby"
		);
		Main.ChangePage<NewsListCtrl>(pageEvent, true);
	}
}
