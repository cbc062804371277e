/*
 * Runs the post-battle result page. When it becomes active it loads the result and stamp-incentive
 * UIs and asks the server for the battle result if none is set. It then builds one preview Spine
 * unit per result unit in a coroutine and passes them to the result UI. From there the flow goes
 * from the result to stamp incentives (only when StampCount is nonzero), then to friend requests
 * (only while candidates remain), then to the page ChangePage picks. A room socket may be held
 * across the page; the Socket setter keeps the closed and left-room handlers on whichever socket
 * is current, and ChangePage can hand that socket to the multi room lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class BattleResultCtrl : BasePageCtrl, IPageEventReceiver
{
	private const string RES_KEY_BATTLE_RESULT_UI = "ui_battle_result";
	private const string RES_PATH_BATTLE_RESULT_UI = "PageBattleResult/UIPageBattleResultRoot";

	private const string RES_KEY_FRIEND_REQUEST_UI = "ui_battle_friend_request";
	private const string RES_PATH_FRIEND_REQUEST_UI = "PageBattleResult/UIPageFriendRequestRoot";

	/// <summary>
	/// Event key that OnReceivedEvents matches to bring the result view back.
	/// </summary>
	private const string BACK_TO_BATTLE_RESULT_KEY = "battle_back_to_result";

	private const string RES_KEY_STAMP_INCENTIVES_UI = "ui_stamp_incentives";
	private const string RES_PATH_STAMP_INCENTIVES_UI = "PageQuest/UIPageStampIncentivesRoot";

	public BattleInfo BattleInfo { get; set; }

	private RoomSocket _socket;

	/// <summary>
	/// The setter unsubscribes the old socket before subscribing the new one, so swapping sockets
	/// never leaves handlers on both. Setting null only detaches the handlers; it does not close
	/// the socket.
	/// </summary>
	public RoomSocket Socket
	{
		get { return _socket; }
		set
		{
			if(_socket != null) {
				_socket.OnClosed -= OnSocketClosed;
				_socket.OnLeftRoom -= OnSocketLeftRoom;
			}
			_socket = value;
			if(_socket != null)
			{
				_socket.OnClosed += OnSocketClosed;
				_socket.OnLeftRoom += OnSocketLeftRoom;
			}
		}
	}

	private BattleResultInfo ResultInfo { get; set; }

	/// <summary>
	/// True only on a first-time clear of a quest the tutorial still wants a clear dialog for. When
	/// true, the friend-request exits show that dialog instead of changing page, and character
	/// thumbnail presses are ignored.
	/// </summary>
	private bool IsNeedDisplayTutorialClearDialogQuest
	{
		get { return ResultInfo != null && ResultInfo.IsFirstTime && Main.Tutorial.IsNeedDisplayTutorialClearDialog(BattleInfo.Quest.Id()); }
	}

	/// <summary>
	/// Loaded on activation; the friend request UI is loaded later, on first use, in
	/// ShowFriendRequest.
	/// </summary>
	private ResMng.Item[] items;

	private UIPageBattleResult uiBattleResult;
	private EquipmentDescriptionCtrl equipDescriptionCtrl;

	private void Awake()
	{
		items = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_BATTLE_RESULT_UI, RES_PATH_BATTLE_RESULT_UI),
			new ResMng.Item(RES_KEY_STAMP_INCENTIVES_UI, RES_PATH_STAMP_INCENTIVES_UI)
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		// Clears per-activation caches so follow marks and player descriptions from an earlier
		// result are not reused.
		partnerDataCache.Clear();
		followedIds.Clear();
		// Both UIs are created hidden inside the load callback, and UISetup decides when the
		// result view appears.
		Main.Res.Load(items, () =>
			{
				Main.PageUnlock(true);
				SetBG();
				uiBattleResult = Main.Res.CreateUI(RES_KEY_BATTLE_RESULT_UI).GetComponent<UIPageBattleResult>();
				uiBattleResult.gameObject.SetActive(false);
				uiStampIncentives = Main.Res.CreateUI(RES_KEY_STAMP_INCENTIVES_UI).GetComponent<UIPageStampIncentives>();
				uiStampIncentives.gameObject.SetActive(false);

				UISetup();
			}
		);
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		// On the way to the lobby ChangePage has already handed the socket over and cleared it
		// here, so it must not be closed. The null assignment below then only detaches handlers.
		if(newCtrl != typeof(MultiRoomLobbyCtrl))
		{
			CloseSocket();
		}
		Socket = null;
		if(uiBattleResult)
		{
			uiBattleResult = null;
			Main.Res.DestroyUI(RES_KEY_BATTLE_RESULT_UI, true);
		}
		if(uiFriendRequest)
		{
			uiFriendRequest = null;
			Main.Res.DestroyUI(RES_KEY_FRIEND_REQUEST_UI, true);
		}
		if(uiStampIncentives)
		{
			uiStampIncentives = null;
			Main.Res.DestroyUI(RES_KEY_STAMP_INCENTIVES_UI, true);
		}
		BattleInfo = null;
		ResultInfo = null;
		DestroySpineUnits();
	}

	/// <summary>
	/// Returns true only when the event carries the back-to-result key.
	/// </summary>
	public bool OnReceivedEvents(IPageEvent pageEvent)
	{
		if (ArgsPageEventParser.Parse(pageEvent, BACK_TO_BATTLE_RESULT_KEY))
		{
			ShowResult();
			return true;
		}
		return false;
	}

	/// <summary>
	/// There are three paths: no BattleInfo shows an error and returns home; no ResultInfo fetches
	/// it and builds units before showing; an existing ResultInfo shows the result at once.
	/// </summary>
	private void UISetup()
	{
		if(BattleInfo == null)
		{
			Main.Error.ShowCommonErrorDialog("(BattleInfo is null)", () =>
				{
					Main.PageUnlock(false);
					Main.ChangePage<HomeCtrl>();
				}
			);
			return;
		}
		if(ResultInfo == null)
		{
			UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_ACCESSING"));
			// The chain is result request, then unit creation, then UI setup, and the progress
			// dialog stays open until the units are ready.
			Main.Model.Battle.RequestBattleResult(BattleInfo.BattleId, BattleInfo.Quest.Id(), BattleInfo.AllPlayerIDs, resultInfo =>
				{
					ResultInfo = resultInfo;
					CreateSpineUnits(spines =>
						{
							uiBattleResult.gameObject.SetActive(true);
							// ShowStampIncentivesIfNeeded is given to the result UI as the step
							// that leads on to stamps and friend requests.
							uiBattleResult.Setup(ResultInfo, spines, ShowStampIncentivesIfNeeded, EquipThumbnailLoadHandler, ItemThumbnailLoadHandler, OnEquipCellLongPress);
							UIDialogProcess.Delete();
							ShowResult();
						}
					);
				},
				isAppHandleError =>
				{
					UIDialogProcess.Delete();
					if(!isAppHandleError)
					{
						// Errors the app already handled are left alone; any other error sends the
						// player home.
						Main.Error.ShowCommonErrorDialog(string.Empty, () => Main.ChangePage<HomeCtrl>());
					}
				}
			);
			return;
		}
		ShowResult();
	}

	private void SetBG()
	{
		Main.Image.LoadChapterBgImageWithChapterId(Main.Model.Quest.GetQuest(BattleInfo.Quest.Id()).ChapterId(), texture =>
		{
			Main.SetBGTexture(texture);
		});
	}

	private void SetupResultHeaderAndFooter()
	{
		Main.Pages.HomeCtrl.SetupHeaderFooter(false, false, false, false);
	}

	private void SetupFriendRequestHeaderAndFooter()
	{
		Main.Pages.HomeCtrl.SetupHeaderFooter(true, false, false, false, HomeCtrl.TitleSetting.Localize("DIC_HEADER_TITLE_FRIEND_REQUEST"));
	}

	private void ShowResult()
	{
		SetupResultHeaderAndFooter();
		uiBattleResult.gameObject.SetActive(true);
		// Returns the view to the origin every time it is shown.
		uiBattleResult.transform.localPosition = Vector3.zero;
	}

	private UIPageFriendRequest uiFriendRequest;
	private UIPageStampIncentives uiStampIncentives;

	private void ShowStampIncentivesIfNeeded()
	{
		// With zero stamps the incentive screen is skipped, and the friend request screen is
		// entered as a first entry rather than after a follow.
		if(ResultInfo.StampCount == 0)
		{
			ShowFriendRequest(false);
			return;
		}
		uiBattleResult.gameObject.SetActive(false);
		// ShowFriendRequest is passed as the follow-up, so leaving the incentive screen continues
		// into friend requests.
		uiStampIncentives.Show(Main.Model.StampIncentives.GetStampIncentiveInfos(BattleInfo.Quest.Id()), new PresentThumbnailTexturesLoader(CharaThumbnailLoadHandler, EquipThumbnailLoadHandler, ItemThumbnailLoadHandler, LoadChatStampPresentThumbnailImage), ResultInfo.StampCount, true, ResultInfo.QuestTitle, ShowFriendRequest);
	}

	private void ShowFriendRequest(bool isCalledAfterFollowFriend)
	{
		// With no candidates left, which also happens after the last one is followed, the tutorial
		// clear dialog takes priority over the page change.
		if(ResultInfo.FriendCandidatePlayerIds.Count == 0)
		{
			if(IsNeedDisplayTutorialClearDialogQuest)
			{
				Main.Tutorial.DisplayTutorialClearDialogIfNeeded();
				return;
			}
			ChangePage();
			return;
		}

		SetupFriendRequestHeaderAndFooter();
		uiBattleResult.gameObject.SetActive(false);
		// Reuses the already built UI and refreshes cells from followedIds. After a follow the
		// page is already on screen, so InUI runs only on a first entry.
		if(uiFriendRequest)
		{
			uiFriendRequest.gameObject.SetActive(true);
			uiFriendRequest.UpdateCells(followedIds);
			if(!isCalledAfterFollowFriend)
			{
				Main.Res.InUI();
			}
			return;
		}

		UIDialogProcess.Create(Main.Res);
		// Fetches the candidates' player data and then loads the friend request UI on demand,
		// building one FriendRequestInfo per returned player in the order returned.
		Main.Model.Friend.RequestPlayers(ResultInfo.FriendCandidatePlayerIds.ToArray(),
			players =>
			{
				UIDialogProcess.Delete();

				ResMng.Item[] items_FriendRequest = new ResMng.Item[]
				{
					new ResMng.Item(RES_KEY_FRIEND_REQUEST_UI, RES_PATH_FRIEND_REQUEST_UI),
				};

				Main.Res.Load(items_FriendRequest, () =>
					{
						friendRequestInfos = new List<FriendRequestInfo>();
						for(int i = 0; i < players.Length; i++)
						{
							FriendRequestInfo info = new FriendRequestInfo(players[i]);
							friendRequestInfos.Add(info);
						}

						uiFriendRequest = Main.Res.CreateUI(RES_KEY_FRIEND_REQUEST_UI, true).GetComponent<UIPageFriendRequest>();
						uiFriendRequest.Setup(friendRequestInfos, OnFriendRequestOkClick, OnFriendRequestFollowClick, OnCharaThumbnailPress, CharaThumbnailLoadHandler);
						Main.Res.InUI();
					}
				);
			}, isAppHandleError =>
			{
				UIDialogProcess.Delete();
				if(!isAppHandleError)
				{
					Main.Error.ShowCommonErrorDialog(string.Empty, () => Main.ChangePage<HomeCtrl>());
				}
			}
		);
	}

	private List<FriendRequestInfo> friendRequestInfos;

	private List<GameObject> spineObjects = new List<GameObject>();
	private Dictionary<UInt64, FriendBody.Body> partnerDataCache = new Dictionary<UInt64, FriendBody.Body>();
	private Dictionary<UInt64, bool> followedIds = new Dictionary<UInt64, bool>();

	private void CreateSpineUnits(Action<GameObject[]> callback)
	{
		StartCoroutine(_CreateSpineUnits(callback));
	}

	/// <summary>
	/// Waits one frame, then requests one unit per UnitInfo and yields a frame between requests.
	/// Creation is asynchronous, so the callback fires when the added count reaches
	/// UnitInfos.Count; with 3 unit infos it fires once, after the third unit arrives, with all
	/// three objects. Names use unitCellIndex, which advances in the completion callback, so they
	/// follow arrival order.
	/// </summary>
	private IEnumerator _CreateSpineUnits(Action<GameObject[]> callback)
	{
		yield return null;
		int unitCellIndex = 0;
		for(int i = 0; i < ResultInfo.UnitInfos.Count; i++)
		{
			BattleResultUnitInfo unitInfo = ResultInfo.UnitInfos[i];
			Equipments mainWeapon = Main.Model.Mst.GetEquipment(unitInfo.MainWeaponEquipmentId);
			Characters charaData = Main.Model.Mst.GetCharacter(unitInfo.CharacterId);
			UInt64 armorId = Main.Model.User.GetPlayerUnitLooksArmorID(unitInfo.PlayerUnitId);

			Main.Unit.CreateSpineUnit(UnitCtrl.CreateMotionType(UnitCtrl.MotionPackType.Preview, mainWeapon.GetAnimationType()), charaData.BustSize(), UnitCtrl.CreateAssetName(unitInfo.CharacterId, armorId, mainWeapon.Id()), newUnit =>
				{
					// A unit that arrives after the page has gone inactive is destroyed and is not
					// counted.
					if(!isActive)
					{
						Destroy(newUnit.gameObject);
						return;
					}
					newUnit.gameObject.SetActive(false);
					newUnit.name = "ResultUnit (" + unitCellIndex + ")";
					newUnit.SetAnimation(MotionPreviewAnimationNames.breath.GetAnimationName(), true);
					newUnit.SortingOrder = 1;
					spineObjects.Add(newUnit.gameObject);
					if(spineObjects.Count >= ResultInfo.UnitInfos.Count)
					{
						callback(spineObjects.ToArray());
					}
					unitCellIndex++;
				}
			);

			yield return null;
		}
	}

	/// <summary>
	/// Destroys every created unit, clears the list, then unloads assets no longer referenced.
	/// </summary>
	private void DestroySpineUnits()
	{
		for(int i = 0;i < spineObjects.Count; i++)
		{
			Destroy(spineObjects[i]);
		}
		spineObjects.Clear();
		Main.UnloadUnusedAssets();
	}

	private void OnFriendRequestOkClick()
	{
		if(IsNeedDisplayTutorialClearDialogQuest)
		{
			Main.Tutorial.DisplayTutorialClearDialogIfNeeded();
			return;
		}
		ChangePage();
	}

	private void OnFriendRequestFollowClick(UInt64 playerId)
	{
		// Compares the current following count with the player's friend cap; at 50 of 50, for
		// example, the limit dialog shows and no request is sent.
		if((UInt64)Main.Model.User.GetFollowingTargets().Count >= Main.Model.User.Player.MaxFriend())
		{
			Main.Error.ShowFollowLimitOverDialog();
			return;
		}

		UIDialogProcess.Create(Main.Res);
		Main.Model.User.FollowTargets(new UInt64[] { playerId }, () =>
			{
				UIDialogProcess.Delete();
				// Removes the followed player from the candidates and records whether the follow
				// is mutual for the cell refresh. ShowFriendRequest(true) then refreshes the cells
				// or, if the list is now empty, leaves the page.
				ResultInfo.FriendCandidatePlayerIds.Remove(playerId);
				bool isMutualFollowing = Main.Model.User.IsMutualFollowing(playerId);
				followedIds.Add(playerId, isMutualFollowing);
				ShowFriendRequest(true);
			}, isAppHandleError =>
			{
				UIDialogProcess.Delete();
				if(!isAppHandleError)
				{
					Main.Error.ShowCommonErrorDialog(null, null);
				}
			}
		);
	}

	private void OnCharaThumbnailPress(UInt64 playerId, UICharacterCell pressedCell)
	{
		if(IsNeedDisplayTutorialClearDialogQuest)
		{
			return;
		}

		// Descriptions are cached per player id for the life of the activation, so repeat presses
		// skip the request.
		if(partnerDataCache.ContainsKey(playerId))
		{
			ShowCharaDescription(partnerDataCache[playerId]);
			return;
		}
		UIDialogProcess.Create(Main.Res);
		Main.Model.Friend.RequestPlayersDescription(playerId, friendData =>
			{
				UIDialogProcess.Delete();
				partnerDataCache.Add(playerId, friendData);
				ShowCharaDescription(friendData);
			}, isAppHandleError =>
			{
				UIDialogProcess.Delete();
				if(!isAppHandleError)
				{
					Main.Error.ShowCommonErrorDialog(null, null);
				}
			}
		);
	}

	private void OnEquipCellLongPress(UIEquipmentCell equipCell)
	{
		// While the description is open, one callback hides the result view. The other restores it
		// along with the result header and footer, and refreshes the cell from inventory only when
		// the favorite status changed.
		Main.Pages.EquipmentDescriptionCtrl.Show(equipCell.EquipmentInventory, changedFavoriteStatus =>
			{
				if(changedFavoriteStatus)
				{
					equipCell.UpdateCell(Main.Model.User.GetEquipmentInventory(equipCell.EquipmentInventory.Id()));
				}
				uiBattleResult.gameObject.SetActive(true);
				SetupResultHeaderAndFooter();
			}, ()=>
			{
				uiBattleResult.gameObject.SetActive(false);
			}, equipCell.EquipmentInfo.isUnitEquipped, equipCell.EquipmentInfo.isOptionalEquipped);
	}

	private void ShowCharaDescription(FriendBody.Body friendData)
	{
		// Mirrors the equipment flow for the friend request view: one callback restores it and the
		// other hides it, and both reapply the friend request header.
		Main.Pages.CharaDescriptionDialog.ShowForFirend(friendData, () =>
			{
				uiFriendRequest.gameObject.SetActive(true);
				SetupFriendRequestHeaderAndFooter();
			}, () =>
			{
				uiFriendRequest.gameObject.SetActive(false);
				SetupFriendRequestHeaderAndFooter();
			}, false);
	}

	/// <summary>
	/// Multi quests go to the lobby only when the owner has not retired, the socket belongs to a
	/// reopened room and the owner is still among its members; otherwise they go to room type
	/// selection. Solo quests open the chapter list after the last quest of a chapter that is not
	/// the last one, and otherwise open the quest list for the quest's world.
	/// </summary>
	private void ChangePage()
	{
		if(Main.Model.Quest.IsMultiQuest(BattleInfo.Quest.Id()))
		{
			if(BattleInfo.isOwnerRetired)
			{
				CloseSocket();
				UIDialog dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
				dialog.Setup(Localization.Get("DIC_MULTI_DIALOG_TITLE_LEAVING_ROOM"), Localization.Get("DIC_MULTI_DIALOG_MESSAGE_OWNER_LEFT_ROOM"),
					buttonType => Main.ChangePage<MultiRoomTypeSelectCtrl>());
			}
			else if(Socket == null || !Socket.IsReopenedRoom)
			{
				Main.ChangePage<MultiRoomTypeSelectCtrl>();
			}
			else if(!Socket.MemberIds.Any(id => id == Socket.OwnerId))
			{
				Main.ChangePage<MultiRoomTypeSelectCtrl>();
			}
			else
			{
				Main.Pages.MultiRoomLobbyCtrl.Socket = Socket;
				// Detaches this page's handlers without closing the socket, since the lobby now
				// owns it.
				Socket = null;
				Main.ChangePage<MultiRoomLobbyCtrl>();
			}
		}
		else if(Main.Model.Quest.IsLastQuestOfNotLastChapter(BattleInfo.Quest.Id()))
		{
			Main.Pages.QuestCtrl.QuestViewMode = QuestCtrl.ViewMode.ChapterList;
			Main.ChangePage<QuestCtrl>();
		}
		else
		{
			Main.Pages.QuestCtrl.QuestViewMode = QuestCtrl.ViewMode.QuestList;
			Main.Pages.QuestCtrl.SelectedWorldType = Main.Model.Quest.GetWorldType(Main.Model.Quest.GetQuest(BattleInfo.Quest.Id()));
			Main.ChangePage<QuestCtrl>();
		}
	}

	private void CloseSocket()
	{
		// Captures the socket and clears it through the setter first, so this page's handlers are
		// already detached when Close runs.
		var socket = _socket;
		Socket = null;
		if(socket != null)
		{
			socket.Close();
		}
	}

	private void ReOpenSocket()
	{
		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_MULTI_DIALOG_MESSAGE_SOCKET_RESUMING"));
		// On success the new socket is stored, which attaches the handlers, and a completion
		// packet with RoomLobbyNotReady is sent. _socket.IsMulti is read when the call is made.
		Main.Model.Quest.RequestRoomsJoin(BattleInfo.RoomID, socket =>
			{
				UIDialogProcess.Delete();
				Socket = socket;
				BPCompleted completed = new BPCompleted(Main.Model.User.Player.Id(), 0, BPCompletedStatus.RoomLobbyNotReady);
				socket.Send(completed);
			},
			(isAppHandleError, errorCode) =>
			{
				UIDialogProcess.Delete();
				if(isAppHandleError)
				{
					return;
				}
				// Rooms that are closed or whose battle already finished get an OK dialog and then
				// close; any other error offers a retry, which re-enters ReOpenSocket, or a close.
				switch(errorCode)
				{
				case ErrorCode.RoomIsClosed:
				case ErrorCode.RoomBattleFinishedAndCleared:
				case ErrorCode.RoomBattleFinishedAndUncleared:
					var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
					dialog.SetButtonLabel(UIDialog.ButtonType.Positive, Localization.Get("DIC_COMMON_BUTTON_OK"));
					dialog.Setup(Localization.Get("DIC_BATTLE_RESUME_FAIL_TITLE"), Localization.Get("DIC_BATTLE_RECONECT_ERROR_ALREADY_FINISHED_BATTLE_MESSAGE"), bt => CloseSocket());
					break;
				default:
					var confirm = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
					confirm.Setup(Localization.Get("DIC_BATTLE_RESUME_FAIL_TITLE"), Localization.Get("DIC_BATTLE_RECONECT_ERROR_MESSAGE"),
						buttonType =>
						{
							if(buttonType == UIDialog.ButtonType.Positive)
							{
								ReOpenSocket();
							}
							else
							{
								CloseSocket();
							}
						});
					break;
				}
			}, _socket.IsMulti);
	}

	private void OnSocketClosed()
	{
		var confirm = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
		confirm.Setup(Localization.Get("DIC_COMMON_DIALOG_TITLE_CHECK"), Localization.Get("DIC_MULTI_DIALOG_MESSAGE_SOCKET_CLOSED"),
			buttonType =>
			{
				// Only the Negative button closes; any other choice tries to reopen.
				switch(buttonType)
				{
				case UIDialog.ButtonType.Negative:
					CloseSocket();
					break;
				default:
					ReOpenSocket();
					break;
				}
			});
	}

	private void OnSocketLeftRoom(BPLeftRoom leftRoom)
	{
		// Only the owner leaving closes the socket and shows a notice; other members leaving are
		// ignored.
		if(_socket != null && leftRoom.player_id == _socket.OwnerId)
		{
			CloseSocket();
			var dialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
			dialog.Setup(Localization.Get("DIC_MULTI_DIALOG_TITLE_LEAVING_ROOM"), Localization.Get("DIC_MULTI_DIALOG_MESSAGE_OWNER_LEFT_ROOM"));
		}
	}
}
