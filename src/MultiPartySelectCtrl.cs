/*
 * Runs the party-selection step that comes before a multiplayer room. OnActivePageEvent turns the
 * incoming page event into per-visit state: a URL event carries a passcode and quest id, and a
 * typed PageEvent carries a mode and quest. OnActive then loads the page UI and background, and
 * swipes update the chosen party. On confirm, the leader's power is checked against the quest, the
 * chosen party is saved on the server, and CreateOrJoinRoom dispatches on roomType. Each
 * successful room request hands its socket to MultiRoomLobbyCtrl and changes page. Setting
 * roomType clears every other per-visit field, so it must be assigned before them.
 */
using System;
using UnityEngine;

public class MultiPartySelectCtrl : BasePageCtrl
{
	/// <summary>
	/// Picks which room request CreateOrJoinRoom makes; Invalid means the page event could not be
	/// used and the page has already been left or an error shown.
	/// </summary>
	public enum RoomType
	{
		Invalid,
		Private,
		Create,
		Join,
		Auto
	}

	/// <summary>
	/// Base event holding the page to return to, the room mode and the quest; each subclass fixes
	/// the mode and adds only the data that mode needs.
	/// </summary>
	public class PageEvent : IPageEvent
	{
		public string BackPage
		{
			get;
			private set;
		}

		public MultiPartySelectCtrl.RoomType RoomType
		{
			get;
			private set;
		}

		public Quests Quest
		{
			get;
			private set;
		}

		public PageEvent(string backPage, MultiPartySelectCtrl.RoomType roomType, Quests quest)
		{
			this.BackPage = backPage;
			this.RoomType = roomType;
			this.Quest = quest;
		}
	}

	/// <summary>
	/// Carries the room target that CreateRoom passes to the room creation request.
	/// </summary>
	public class CreateRoomPageEvent : MultiPartySelectCtrl.PageEvent
	{
		public MultiRoomTargetRoomType RoomTarget
		{
			get;
			private set;
		}

		public CreateRoomPageEvent(string backPage, Quests quest, MultiRoomTargetRoomType roomTarget) : base(backPage, MultiPartySelectCtrl.RoomType.Create, quest)
		{
			this.RoomTarget = roomTarget;
		}
	}

	/// <summary>
	/// Carries the id that CreateOrJoinRoom hands to JoinRoom in Join mode.
	/// </summary>
	public class JoinRoomPageEvent : MultiPartySelectCtrl.PageEvent
	{
		public ulong RoomId
		{
			get;
			private set;
		}

		public JoinRoomPageEvent(string backPage, Quests quest, ulong roomId) : base(backPage, MultiPartySelectCtrl.RoomType.Join, quest)
		{
			this.RoomId = roomId;
		}
	}

	/// <summary>
	/// Carries no target of its own; OnActivePageEvent fills in Everyone, which CreateRoom uses if
	/// the search finds no room.
	/// </summary>
	public class AutoRoomPageEvent : MultiPartySelectCtrl.PageEvent
	{
		public AutoRoomPageEvent(string backPage, Quests quest) : base(backPage, MultiPartySelectCtrl.RoomType.Auto, quest)
		{
		}
	}

	private const string RES_KEY_UI = "ui_multi_party_select";

	private const string RES_KEY_BG = "bg_multi_room_type_select";

	private const int ROOM_NAME_MAX_LENGTH = 16;

	private ResMng.Item[] items;

	private UIPagePartySelect ui;

	private bool isUiSetupped;

	/// <summary>
	/// Starts as the user's currently selected party and follows swipes; it is only sent to the
	/// server when the player confirms.
	/// </summary>
	private ulong selectedPartyId;

	private MultiPartySelectCtrl.RoomType _roomType;

	/// <summary>
	/// The setter wipes quest, backPage, passCode, roomTarget and roomId, so each assignment
	/// discards the previous visit's data; callers set roomType first and fill the other fields
	/// after it.
	/// </summary>
	private MultiPartySelectCtrl.RoomType roomType
	{
		get
		{
			return this._roomType;
		}
		set
		{
			this.quest = null;
			this.backPage = null;
			this.passCode = null;
			this.roomTarget = null;
			this.roomId = null;
			this._roomType = value;
		}
	}

	private string backPage { get; set; }

	private Quests quest { get; set; }

	private string passCode { get; set; }

	/// <summary>
	/// Null when the current event supplied no target; CreateRoom reads Value, so Create and Auto
	/// modes rely on their event subclasses setting it.
	/// </summary>
	private MultiRoomTargetRoomType? roomTarget { get; set; }

	/// <summary>
	/// Null unless a JoinRoomPageEvent arrived; Join mode reads Value.
	/// </summary>
	private ulong? roomId { get; set; }

	private void Awake()
	{
		// Both resources are loaded together by the single Res.Load call in OnActive.
		this.items = new ResMng.Item[]
		{
			new ResMng.Item(RES_KEY_UI, "PagePartySelect/UIPagePartySelectRoot"),
			new ResMng.Item(RES_KEY_BG, "Backgrounds/bg_home")
		};
	}

	/// <summary>
	/// Returns false once it has already redirected or shown an error, so OnActive can stop without
	/// building the UI.
	/// </summary>
	private bool OnActivePageEvent(IPageEvent pageEvent)
	{
		this.roomType = MultiPartySelectCtrl.RoomType.Invalid;
		UrlPageEvent urlPageEvent = pageEvent as UrlPageEvent;
		if (urlPageEvent != null)
		{
			this.roomType = MultiPartySelectCtrl.RoomType.Private;
			this.backPage = "multi_room_type_select";
			this.passCode = urlPageEvent.GetQueryValueForKey("key");
			string queryValueForKey = urlPageEvent.GetQueryValueForKey("qid");
			// The quest is looked up by the qid query value, and the passcode comes from the key
			// value.
			this.quest = QuestsPeer.RetrieveByPK(queryValueForKey, null);
			// Any one failed condition sends the player to the room type select page: an empty
			// passcode, an unknown quest, a quest without multiplay, or the multi-quest tutorial
			// not yet cleared.
			if (string.IsNullOrEmpty(this.passCode) || this.quest == null || !this.quest.CanMultiPlay || !Main.Model.User.IsCleardTutorial(TutorialClearType.DisplayedMultiQuest))
			{
				this.roomType = MultiPartySelectCtrl.RoomType.Invalid;
				Main.PageUnlock(false);
				Main.ChangePage<MultiRoomTypeSelectCtrl>(null, true);
				return false;
			}
		}
		// A URL event is not a PageEvent, so the Private settings above survive; for typed events
		// this assignment resets every field before backPage and quest are copied.
		MultiPartySelectCtrl.PageEvent partySelectEvent = pageEvent as MultiPartySelectCtrl.PageEvent;
		if (partySelectEvent != null)
		{
			this.roomType = partySelectEvent.RoomType;
			this.backPage = partySelectEvent.BackPage;
			this.quest = partySelectEvent.Quest;
		}
		// These checks run after the base fields are copied, so each only adds its mode-specific
		// value without being cleared.
		MultiPartySelectCtrl.CreateRoomPageEvent createRoomPageEvent = pageEvent as MultiPartySelectCtrl.CreateRoomPageEvent;
		if (createRoomPageEvent != null)
		{
			this.roomTarget = new MultiRoomTargetRoomType?(createRoomPageEvent.RoomTarget);
		}
		if (pageEvent is MultiPartySelectCtrl.AutoRoomPageEvent)
		{
			this.roomTarget = new MultiRoomTargetRoomType?(MultiRoomTargetRoomType.Everyone);
		}
		MultiPartySelectCtrl.JoinRoomPageEvent joinRoomPageEvent = pageEvent as MultiPartySelectCtrl.JoinRoomPageEvent;
		if (joinRoomPageEvent != null)
		{
			this.roomId = joinRoomPageEvent.RoomId;
		}
		// Still Invalid here for a null event or any event type not handled above.
		if (this.roomType == MultiPartySelectCtrl.RoomType.Invalid)
		{
			Main.PageUnlock(false);
			Main.Error.ShowError(null, null, null, null);
			return false;
		}
		return true;
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		if (!this.OnActivePageEvent(pageEvent))
		{
			return;
		}
		// This progress dialog stays up until UiSetup deletes it inside the load callback.
		UIDialogProcess.Create(Main.Res);
		this.selectedPartyId = Main.Model.User.GetSelectedParty().Id();
		Main.Res.Load(this.items, delegate
		{
			this.ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPagePartySelect>();
			this.UiSetup();
			// The page is only unlocked after the UI is built, so input cannot reach a null ui.
			Main.PageUnlock(true);
			Main.SetBG(RES_KEY_BG);
		});
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		this.ui = null;
		Main.Res.DestroyUI(RES_KEY_UI, true);
		// Cleared so OnSwipe ignores gestures until the next activation finishes setup.
		this.isUiSetupped = false;
	}

	private void UiSetup()
	{
		this.SetupHeaderAndFooter();
		// The quest's required power is passed in so the UI can show it; the actual check happens
		// in OnEnterButtonClick.
		this.ui.Setup(Main.Model.User.GetPartySelectInfos(), this.quest.Name(), Main.Model.User.GetSelectedParty().Id(), false, new Action(this.OnEnterButtonClick), new Action<ulong>(this.OnSwipeCallback), new Action<UICharacterCell>(this.OnCharaThumbnailPress), new Action<ulong, Action<ulong, Texture2D>>(this.CharaThumbnailLoadHandler), this.quest.RequiredTotalPower());
		this.isUiSetupped = true;
		this.ui.gameObject.SetActive(true);
		UIDialogProcess.Delete();
	}

	private void SetupHeaderAndFooter()
	{
		Main.Pages.HomeCtrl.SetupHeaderFooter(true, true, true, false, new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_QUEST_PARTY_SELECT")), this.backPage, null, null);
	}

	/// <summary>
	/// Only the party leader (PlayerUnit1) is compared. A leader at 1200 against a requirement of
	/// 1500 shows the warning and stops. The test is strict, so a leader at exactly 1500 passes.
	/// </summary>
	private void OnEnterButtonClick()
	{
		ulong leaderUnitId = Main.Model.User.GetParty(this.selectedPartyId).PlayerUnit1Id();
		PlayerUnits unit = Main.Model.User.GetPlayerUnit(leaderUnitId);
		ulong totalPower = StatusUtility.GetTotalPower(Main.Model.User.GetUnitInfo(unit));
		ulong requiredTotalPower = this.quest.RequiredTotalPower();
		if (totalPower < requiredTotalPower)
		{
			Main.Error.Call(ErrorType.Warning, new string[]
			{
				this.quest.Name(),
				Localization.Get("DIC_QUEST_JOIN_CONDITION_ERROR_DIALOG_MESSAGE"),
				Localization.Get("DIC_COMMON_BUTTON_OK_EN")
			});
			return;
		}
		this.UpdateCurrentParty();
	}

	private void OnSwipe(SwipeGesture gesture)
	{
		// Guards gestures that arrive before the UI is loaded or after OnDeactive.
		if (this.ui && this.isUiSetupped)
		{
			this.ui.OnSwipe(gesture);
		}
	}

	private void OnSwipeCallback(ulong selectedPartyId)
	{
		this.selectedPartyId = selectedPartyId;
	}

	private void OnCharaThumbnailPress(UICharacterCell pressedCell)
	{
		// One callback hides the party UI while the description is open; the other restores it and
		// redraws the header and footer, which the dialog may have replaced.
		Main.Pages.CharaDescriptionDialog.Show(pressedCell.PlayerUnit, delegate
		{
			this.ui.gameObject.SetActive(true);
			this.SetupHeaderAndFooter();
		}, delegate
		{
			this.ui.gameObject.SetActive(false);
		}, false);
	}

	/// <summary>
	/// The room request only starts after the server accepts the party. When isAppHandleError is
	/// true, the error has already been shown elsewhere.
	/// </summary>
	private void UpdateCurrentParty()
	{
		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_COMMON_DIALOG_MESSAGE_ACCESSING"));
		Main.Model.User.UpdateCurrentParty(this.selectedPartyId, delegate
		{
			UIDialogProcess.Delete();
			this.CreateOrJoinRoom();
		}, delegate(bool isAppHandleError)
		{
			UIDialogProcess.Delete();
			if (!isAppHandleError)
			{
				Main.Error.ShowCommonErrorDialog(null, null);
			}
		});
	}

	private void CreateOrJoinRoom()
	{
		switch (this.roomType)
		{
		case MultiPartySelectCtrl.RoomType.Private:
			this.JoinPrivateRoom();
			break;
		case MultiPartySelectCtrl.RoomType.Create:
			this.CreateRoom();
			break;
		case MultiPartySelectCtrl.RoomType.Join:
			this.JoinRoom(this.roomId.Value, false);
			break;
		case MultiPartySelectCtrl.RoomType.Auto:
			this.AutoCreateOrJoinRoom();
			break;
		default:
			// Reached only for Invalid, which OnActivePageEvent normally filters out.
			Main.Error.ShowError(null, null, null, null);
			break;
		}
	}

	private void CreateRoom()
	{
		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_MULTI_DIALOG_MESSAGE_CREATING_ROOM"));
		// The room name comes from the Quest model. The third callback handles a locked event
		// quest.
		Main.Model.Quest.RequestRoomsMulti(this.quest.Id(), Main.Model.Quest.MultiRoomName, this.roomTarget.Value, delegate(RoomSocket roomSocket)
		{
			UIDialogProcess.Delete();
			Main.Pages.MultiRoomLobbyCtrl.Socket = roomSocket;
			Main.ChangePage<MultiRoomLobbyCtrl>(null, true);
		}, delegate(bool isAppHandleError, ErrorCode errorCode)
		{
			UIDialogProcess.Delete();
			if (isAppHandleError)
			{
				return;
			}
			// For a rejected room name, the dialog leads to the name editor. The edited name is
			// only stored, so the player must confirm again to retry.
			if (errorCode == ErrorCode.IncludeNGWord)
			{
				UIDialog uidialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
				string title = Localization.Get("DIC_PROFILE_UPDATE_DIALOG_TITLE");
				string message = Localization.Get("DIC_NAME_NG_DIALOG_MESSAGE");
				uidialog.Setup(title, message, delegate(UIDialog.ButtonType buttonType)
				{
					UIDialogInputMultiRoomName.Create(Main.Res).Setup(Main.Model.Quest.MultiRoomName, delegate(bool isChange, string roomName)
					{
						if (isChange)
						{
							Main.Model.Quest.MultiRoomName = roomName;
						}
					});
				});
			}
			else
			{
				Main.Error.ShowWarning(Localization.Get("DIC_ERROR_DIALOG_TITLE_ERROR"), Localization.Get("DIC_MULTI_ERROR_DIALOG_MESSAGE_CREATING_ROOM"), null, null);
			}
		}, delegate
		{
			UIDialogProcess.Delete();
			Main.Error.ShowError(this.quest.Name(), Localization.Get("DIC_QUEST_EVENT_LOCKED_ERROR_DIALOG_MESSAGE"), null, null);
		});
	}

	/// <summary>
	/// With isAutoCreateRoom set, a failed join falls back to creating a room instead of showing
	/// the join error. Otherwise, closing the error resets the mode and goes to the room search
	/// page.
	/// </summary>
	private void JoinRoom(ulong roomId, bool isAutoCreateRoom = false)
	{
		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_MULTI_DIALOG_MESSAGE_JOINING_TO_ROOM"));
		Main.Model.Quest.RequestRoomsJoin(roomId, delegate(RoomSocket roomSocket)
		{
			UIDialogProcess.Delete();
			Main.Pages.MultiRoomLobbyCtrl.Socket = roomSocket;
			Main.ChangePage<MultiRoomLobbyCtrl>(null, true);
		}, delegate(bool isAppHandleError, ErrorCode errorCode)
		{
			UIDialogProcess.Delete();
			if (!isAppHandleError)
			{
				if (isAutoCreateRoom)
				{
					this.CreateRoom();
				}
				else
				{
					Main.Error.ShowRoomJoinErrorDialog(errorCode, delegate
					{
						this.roomType = MultiPartySelectCtrl.RoomType.Invalid;
						Main.PageUnlock(false);
						Main.ChangePage<MultiRoomSearchCtrl>(null, true);
					});
				}
			}
		}, true);
	}

	private void AutoCreateOrJoinRoom()
	{
		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_MULTI_DIALOG_MESSAGE_SEARCHING_ROOMS"));
		Main.Model.Quest.RequestRoomsSearch(this.quest.Id(), delegate(RoomsSearchBody.Room[] rooms)
		{
			UIDialogProcess.Delete();
			// A null or empty search result creates a new room, using the Everyone target set for
			// Auto events.
			if (rooms == null || rooms.Length <= 0)
			{
				this.CreateRoom();
			}
			else
			{
				// The upper bound is exclusive, so with 3 rooms the index is 0, 1 or 2.
				int roomIndex = UnityEngine.Random.Range(0, rooms.Length);
				this.JoinRoom(rooms[roomIndex].id, true);
			}
		}, delegate(bool isAppHandleError)
		{
			UIDialogProcess.Delete();
			if (!isAppHandleError)
			{
				Main.Error.ShowCommonErrorDialog(null, null);
			}
		});
	}

	private void JoinPrivateRoom()
	{
		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_MULTI_DIALOG_MESSAGE_JOINING_TO_ROOM"));
		// Uses the passcode taken from the URL event. On failure, closing the error dialog returns
		// to the room type select page instead of room search.
		Main.Model.Quest.RequestPrivateRoomsJoin(this.quest.Id(), this.passCode, delegate(RoomSocket roomSocket)
		{
			UIDialogProcess.Delete();
			Main.Pages.MultiRoomLobbyCtrl.Socket = roomSocket;
			Main.ChangePage<MultiRoomLobbyCtrl>(null, true);
		}, delegate(bool isAppHandleError, ErrorCode code)
		{
			UIDialogProcess.Delete();
			if (!isAppHandleError)
			{
				Main.Error.ShowRoomJoinErrorDialog(code, delegate
				{
					this.roomType = MultiPartySelectCtrl.RoomType.Invalid;
					Main.PageUnlock(false);
					Main.ChangePage<MultiRoomTypeSelectCtrl>(null, true);
				});
			}
		});
	}
}
