/*
 * Drives the multiplayer room search page. Once its UI resources load, it builds the view,
 * searches for rooms, then fetches the room owners' player data and hands the combined entries to
 * the view. A single progress dialog spans both requests: it opens in SearchRoom and is removed by
 * whichever callback ends the chain. A long press on an owner's thumbnail shows that player's
 * description, cached per player id until the page deactivates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MultiRoomSearchCtrl : BasePageCtrl {
	private const string RES_KEY_UI = "ui_multi_room_search";
	private ResMng.Item[] items;

	public ulong SelectedRoomId { get; private set; }
	private UIPageMultiRoomSearch ui;
	/// <summary>
	/// Descriptions already fetched, keyed by player id, so a repeated long press needs no request;
	/// emptied in OnDeactive.
	/// </summary>
	private Dictionary<ulong, FriendBody.Body> playerDetailCache = new Dictionary<ulong, FriendBody.Body>();

	void Awake() {
		items = new ResMng.Item[] {
			new ResMng.Item(RES_KEY_UI, "PageMultiRoomSearch/UIPageMultiRoomSearchRoot"),
		};
	}

	public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
	{
		base.OnActive(oldCtrl, pageEvent);
		// Setup waits for the asynchronous load, so ui stays null until this callback runs, and
		// the page is unlocked only after setup.
		Main.Res.Load(items, () =>
		{
			ui = Main.Res.CreateUI(RES_KEY_UI).GetComponent<UIPageMultiRoomSearch>();
			UiSetup();
			Main.PageUnlock(true);
		});
	}

	public override void OnDeactive(Type newCtrl)
	{
		base.OnDeactive(newCtrl);
		this.playerDetailCache.Clear();
		ui = null;
		Main.Res.DestroyUI(RES_KEY_UI, true);
	}

	private void UiSetup()
	{
		SetupHeaderAndFooter();
		ui.Init(OnSelectRoom, OnReSearchRoom);
		// Init runs first so that the re-search callback is stored and old cells are cleared
		// before the first search fills the list.
		SearchRoom();
	}

	private void SetupHeaderAndFooter()
	{
		Main.Pages.HomeCtrl.SetupHeaderFooter(
			showHeader: true, 
			showFooter: true, 
			showBack: true, 
			UNUSE: false, 
			titleOrNull: new HomeCtrl.TitleSetting(Localization.Get("DIC_HEADER_TITLE_MULTI_ROOM_SEARCH")),
			backButtonToPage: "multi_room_type_select");
	}

    private void SearchRoom()
	{
		UIDialogProcess.Create(Main.Res).SetMessage(Localization.Get("DIC_MULTI_DIALOG_MESSAGE_SEARCHING_ROOMS"));
        Main.Model.Quest.RequestRoomsSearch(
            (RoomsSearchBody.Room[] rooms) =>
            {
                // With no rooms, the dialog closes here and null goes to Setup, which shows the
                // not-found panel; otherwise the dialog stays open for the owner lookup.
                if (rooms == null || rooms.Length <= 0)
                {
                    UIDialogProcess.Delete();
                    ui.Setup(null, null, null, null);
                }
                else
                {
                    this.RequestRoomOwnersDetail(new List<RoomsSearchBody.Room>(rooms));
                }
            },
            (bool isAppHandleError) =>
            {
                UIDialogProcess.Delete();
                ui.Setup(null, null, null, null);
                // An error the app layer already handled shows only the empty list, with no second
                // dialog.
                if (!isAppHandleError)
                {
                    Main.Error.Call(ErrorType.Warning,
                        Localization.Get("DIC_ERROR_DIALOG_TITLE_ERROR"),
                        Localization.Get("DIC_MULTI_ERROR_DIALOG_MESSAGE_SEARCHING_ROOMS")
                    );
                }
            }
            );
    }

    private void OnReSearchRoom()
	{
        SearchRoom();
    }

    private void OnSelectRoom(MultiRoomSearchInfo info)
	{
		// Origin page key, the quest record looked up by questId, and the room id are passed to
		// the party select page.
		MultiPartySelectCtrl.JoinRoomPageEvent evt = new MultiPartySelectCtrl.JoinRoomPageEvent("multi_room_search", 
																								 BaseQuestsPeer.RetrieveByPK(info.questId), 
	                                                                                             info.roomId);
        Main.ChangePage<MultiPartySelectCtrl>(evt);
    }

	private void OnCharaThumbnailPress(ulong playerId, UICharacterCell pressedCell)
	{
		if (playerDetailCache.ContainsKey(playerId))
		{
			ShowCharaDescription(playerDetailCache[playerId]);
			return;
		}

		UIDialogProcess.Create(Main.Res);

		Main.Model.Friend.RequestPlayersDescription(
			playerId,
			(FriendBody.Body friendData) =>
			{
				UIDialogProcess.Delete();
				this.playerDetailCache.Add(playerId, friendData);
				this.ShowCharaDescription(friendData);
			},
			(bool isAppHandleError) =>
			{
				UIDialogProcess.Delete();
				if (!isAppHandleError)
				{
					Main.Error.ShowCommonErrorDialog();
				}
		});
	}

	private void ShowCharaDescription(FriendBody.Body friendData)
	{
		// One callback shows this page's UI again and restores its header and footer; the other
		// hides the UI.
		Main.Pages.CharaDescriptionDialog.ShowForFirend(
			friendData,
			() =>
			{
				this.ui.gameObject.SetActive(true);
				this.SetupHeaderAndFooter();
			},
			() =>
			{
				this.ui.gameObject.SetActive(false);
			});
	}

	private void RequestRoomOwnersDetail(List<RoomsSearchBody.Room> rooms)
	{
		// Owner ids are gathered in room order, so an owner of two rooms appears twice.
		List<ulong> ids = new List<ulong>();
		foreach (RoomsSearchBody.Room room in rooms)
		{
			ids.Add(room.owner_id);
		}

		Main.Model.Friend.RequestPlayers(
			ids.ToArray(),
			(PlayersBody.Player[] players) =>
			{
				UIDialogProcess.Delete();
				List<MultiRoomSearchInfo> roomInfos = new List<MultiRoomSearchInfo>();
				// Entries follow the order of the returned players, not the rooms. With owners [5,
				// 7] and players returned as [7, 5], the room owned by 7 is listed first; rooms
				// whose owner is missing from the reply get no entry.
				foreach (PlayersBody.Player player in players)
				{
					RoomsSearchBody.Room room = rooms.Find(d => d.owner_id == player.player_id);
					roomInfos.Add(new MultiRoomSearchInfo(player, room));
				}
				ui.Setup(roomInfos.ToArray(), this.OnSelectRoom, this.OnCharaThumbnailPress, this.CharaThumbnailLoadHandler);
			},
            (bool isAppHandleError) =>
            {
                UIDialogProcess.Delete();
                ui.Setup(null, null, null, null);
                if (!isAppHandleError)
                {
                    Main.Error.Call(ErrorType.Warning,
                        Localization.Get("DIC_ERROR_DIALOG_TITLE_ERROR"),
                        Localization.Get("DIC_MULTI_ERROR_DIALOG_MESSAGE_SEARCHING_ROOMS")
                    );
                }
            }
		);	
	}
}
