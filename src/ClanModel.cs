/*
 * Keeps the client's view of the player's clan membership and sends the clan requests to the
 * server. Each public action checks local state and sends one request through Model.Api. On
 * success it does one of three things: rebuilds state from a lobby response (Sync, Join, and
 * Create through Sync, all via ReceiveLobbyBody), patches the stored clan from a clan response
 * (UpdateMyClan), or clears everything (OnLeaveClan). Building a Clan from a server clan that has
 * no stored owner data takes a second request through Model.Friend for the owner's player record.
 * Results and errors reach callers only through the onComplete and onFail callbacks, and the
 * membership properties stay empty until a Sync or Join has completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class ClanModel : BaseModel
{
	public ClanModel(GameModel model, ChatModel chat)
		: base(model)
	{
		Chat = chat;
	}

	/// <summary>
	/// Set from the lobby; a non-null value means there is a current event chapter, which also
	/// turns on ShowNotification.
	/// </summary>
	ulong? currentEventChapterId;

	/// <summary>
	/// Pending join request count from the last lobby; it is null before the first Sync and after
	/// leaving, and CountRequestsOrNull returns it unchanged.
	/// </summary>
	long? requestCount;

	public ulong[] RequirementTotalPowers { get; set; }

	public bool IsJoin { get; private set; }

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so this is true when an event chapter is set, or when the
	/// player has neither a clan nor a pending application. E.g. no clan, no application and no
	/// event gives true; a member with no event gives false.
	/// </summary>
	public bool ShowNotification { get { return currentEventChapterId != null || MyClan == null && UnapprovedClan == null; } }

	public Clan MyClan
	{
		get { return myClan; }
		// Setting the clan also points the chat at that clan's room, or clears the room with null,
		// so every path that changes membership keeps chat in step.
		private set
		{
			myClan = value;
			Chat.RoomId = value == null ? null : (ulong?)value.Id;
		}
	}

	Clan myClan;

	public Clan UnapprovedClan { get; private set; }

	private ClanBody.Member[] LobbyMembers { get; set; }

	public ClanBody.RankingLobby RankingLobby { get; private set; }

	/// <summary>
	/// Resolved on each read through two lookups: the event chapter by id, then its chapter; null
	/// if no id is set or the event chapter row is not found.
	/// </summary>
	public Chapters CurrentEventChapter
	{
		get
		{
			if (currentEventChapterId == null)
			{
				return null;
			}

			var ec = EventChaptersPeer.RetrieveByPK(currentEventChapterId.Value);
			if (ec == null)
			{
				return null;
			}

			var c = ChaptersPeer.RetrieveByPK(ec.ChapterId());
			return c;
		}
	}

	/// <summary>
	/// The short-circuit means MyClan is not read while IsJoin is false, which is when
	/// ReceiveLobbyBody and OnLeaveClan leave it null.
	/// </summary>
	public bool IsOwner { get { return IsJoin && MyClan.OwnerPlayerId == Model.User.Player.Id(); } }

	public ChatModel Chat { get; private set; }

	/// <summary>
	/// The create response is not used; on success a full Sync reloads the lobby, so membership,
	/// members and ranking all come from one response. An NG word error goes to onNgWordError, not
	/// onFail.
	/// </summary>
	public void Create(string name, string message, string announcement, ulong requirementTotalPower, bool isAutoApproval, Action onComplete, Action onNgWordError, Action<Stylish.Error> onFail)
	{
		var _onNgWordError = onNgWordError;

		PostClansCreate(name, message, announcement, requirementTotalPower, isAutoApproval, clanResponse =>
		{
			Sync(onComplete, onFail
			);
		}, _onNgWordError, onFail);
	}

	void PostClansCreate(string name, string message, string announcement, ulong requirementTotalPower, bool isAutoApproval, Action<ClanBody.Clan> onComplete, Action onNgWordError, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Clan>(new ClansCreateCond(name, message, announcement, requirementTotalPower, isAutoApproval), response =>
		{
			// The NG word code is tested before the generic error check, otherwise it would reach
			// onFail like any other error.
			if (ApiManager.IsErrorCode(response.Error, ErrorCode.IncludeNGWord))
			{
				onNgWordError();
				return;
			}
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			onComplete(response.Body);
		});
	}

	/// <summary>
	/// Fetches the lobby, then resolves its clan's owner before storing anything, so onComplete
	/// runs only after all state has been replaced.
	/// </summary>
	public void Sync(Action onComplete, Action<Stylish.Error> onFail)
	{
		var _onFail = onFail;

		GetClansLobby(lobby =>
		{
			ReceiveLobbyBody(lobby, onComplete, onFail);
		}, _onFail);
	}

	void GetClansLobby(Action<ClanBody.Lobby> onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Lobby>(new ClansLobbyCond(), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			onComplete(response.Body);
		});
	}

	/// <summary>
	/// A null clan completes at once with null and sends no request; this is how a player with no
	/// clan and no application is stored. Otherwise the owner is fetched so the Clan can carry the
	/// owner's leader unit data.
	/// </summary>
	void GetClanDetail(ClanBody.Clan clanResponse, Action<Clan> onComplete, Action<Stylish.Error> onFail)
	{
		if (clanResponse == null)
		{
			onComplete(null);
		}
		else
		{
			Model.Friend.RequestPlayers(clanResponse.owner_player_id,
				player => { onComplete(new Clan(clanResponse, player)); },
				isAppHandleError => { onFail(Stylish.ProcessedError.CreateError(isAppHandleError, "ClanModel.GetClanDetail: RequestPlayers")); }
			);
		}
	}

	/// <summary>
	/// The lobby's clan is the joined clan when is_join is true and the applied-to clan otherwise,
	/// so at most one of MyClan and UnapprovedClan is set (both null if lobby.clan is null).
	/// </summary>
	void ReceiveLobbyBody(ClanBody.Lobby lobby, Action onComplete, Action<Stylish.Error> onFail)
	{
		var _onFail = onFail;

		// State is assigned only inside this callback, so a failed owner lookup leaves the
		// previous state untouched.
		GetClanDetail(lobby.clan, clan =>
		{
			IsJoin = lobby.is_join;
			MyClan = IsJoin ? clan : null;
			UnapprovedClan = IsJoin ? null : clan;
			LobbyMembers = lobby.members;
			RankingLobby = lobby.ranking;
			currentEventChapterId = lobby.current_event_chapter_id;
			requestCount = lobby.join_request_count;

			onComplete();
		}, _onFail);
	}

	/// <summary>
	/// An empty result goes to onNotFoundError without a player request. Otherwise all owner ids go
	/// in one batched RequestPlayers call, and each clan is paired with its owner by player_id.
	/// </summary>
	public void Search(Action<IEnumerable<Clan>> onComplete, Action<Stylish.Error> onFail, Action onNotFoundError, string name = null, ulong? requirementTotalPower = null, bool? isAutoApproval = null)
	{
		var _onFail = onFail;

		PostClansSearch(clans =>
		{
			if (clans.Count() == 0)
			{
				onNotFoundError();
				return;
			}

			var id = clans.Select(x => x.owner_player_id).ToArray();

			Model.Friend.RequestPlayers(id,
				players =>
				{
					var playersById = players.ToDictionary(x => x.player_id);
					// Select is deferred, so the Clan objects are built when the caller enumerates
					// the result, not at this point.
					onComplete(clans.Select(clan => new Clan(clan, playersById[clan.owner_player_id])));
				},
				isAppHandleError =>
				{
					onFail(Stylish.ProcessedError.CreateError(isAppHandleError, "ClanModel.Search: RequestPlayers"));
				}
			);
		}, _onFail, name, requirementTotalPower, isAutoApproval);
	}

	void PostClansSearch(Action<IEnumerable<ClanBody.Clan>> onComplete, Action<Stylish.Error> onFail, string name = null, ulong? requirementTotalPower = null, bool? isAutoApproval = null)
	{
		Model.Api.Request(new ClansSearchCond(name: name, requirement_total_power: requirementTotalPower, is_auto_approval: isAutoApproval), (ApiManager.Response<ClanBody.Search> response) =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			onComplete(response.Body.clans);
		});
	}

	/// <summary>
	/// Requires MyClan; without it the call fails at once with a FatalError and sends nothing. The
	/// same guard opens every member-only action below.
	/// </summary>
	public void Edit(string name, string message, string announcement, ulong requirementTotalPower, bool isAutoApproval, Action onComplete, Action onNgWordError, Action<Stylish.Error> onFail)
	{
		if (MyClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.Edit: クランに参加していないのに呼ばれた!"));
			return;
		}

		var _onNgWordError = onNgWordError;

		PostClansEdit(MyClan.Id, name, message, announcement, requirementTotalPower, isAutoApproval, onComplete, _onNgWordError, onFail);
	}

	/// <summary>
	/// Keeps the owner's leader unit fields from the current MyClan, because a clan response
	/// carries only the owner id. MyClan must be non-null here, which the public callers check
	/// before sending.
	/// </summary>
	void UpdateMyClan(ClanBody.Clan clan)
	{
		MyClan = new Clan(clan, MyClan);
	}

	void PostClansEdit(ulong clanId, string name, string message, string announcement, ulong requirementTotalPower, bool isAutoApproval, Action onComplete, Action onNgWordError, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Clan>(new ClansEditCond(clanId, name, message, announcement, requirementTotalPower, isAutoApproval), response =>
		{
			if (ApiManager.IsErrorCode(response.Error, ErrorCode.IncludeNGWord))
			{
				onNgWordError();
				return;
			}
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			UpdateMyClan(response.Body);
			onComplete();
		});
	}

	/// <summary>
	/// The join response is a full lobby, so it goes through the same path as Sync; depending on
	/// is_join the player ends up either a member or an applicant.
	/// </summary>
	public void Join(ulong clanId, Action onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Lobby>(new ClansJoinCond(clanId), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			ReceiveLobbyBody(response.Body, onComplete, onFail);
		});
	}

	/// <summary>
	/// Works for an applicant as well as a member: the id comes from MyClan when set and from
	/// UnapprovedClan otherwise, so leaving also withdraws a pending application.
	/// </summary>
	public void Leave(Action onComplete, Action<Stylish.Error> onFail)
	{
		if (MyClan == null && UnapprovedClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.Leave: クランに参加も申請もしていないのに呼ばれた!"));
			return;
		}

		var clanId = MyClan != null ? MyClan.Id : UnapprovedClan.Id;

		PostClansLeave(clanId, onComplete, onFail);
	}

	void PostClansLeave(ulong clanId, Action onComplete, Action<Stylish.Error> onFail)
	{
		// Local state is cleared only after the server reports no error.
		Model.Api.RequestWithUnprocessedError(new ClansLeaveCond(clanId), (response, error) =>
		{
			if (error != null)
			{
				onFail(error);
				return;
			}
			OnLeaveClan();

			onComplete();
		});
	}

	/// <summary>
	/// Resets all lobby-derived state to its values before any Sync; clearing MyClan also clears
	/// Chat.RoomId through its setter.
	/// </summary>
	void OnLeaveClan()
	{
		IsJoin = false;
		MyClan = null;
		UnapprovedClan = null;
		LobbyMembers = null;
		RankingLobby = null;
		currentEventChapterId = null;
		requestCount = null;
	}

	/// <summary>
	/// Ends in the same local reset as Leave once the server accepts it.
	/// </summary>
	public void Breakup(Action onComplete, Action<Stylish.Error> onFail)
	{
		if (MyClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.Breakup: クランに参加していないのに呼ばれた!"));
			return;
		}

		PostClansBreakup(MyClan.Id, onComplete, onFail);
	}

	void PostClansBreakup(ulong clanId, Action onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.RequestWithUnprocessedError(new ClansBreakupCond(clanId), (response, error) =>
		{
			if (error != null)
			{
				onFail(error);
				return;
			}
			OnLeaveClan();

			onComplete();
		});
	}

	public void Remove(ulong targetPlayerId, Action onComplete, Action<Stylish.Error> onFail)
	{
		if (MyClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.Remove: クランに参加していないのに呼ばれた!"));
			return;
		}

		PostClansRemove(MyClan.Id, targetPlayerId, onComplete, onFail);
	}

	void PostClansRemove(ulong clanId, ulong targetPlayerId, Action onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Clan>(new ClansRemoveCond(clanId, targetPlayerId), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			UpdateMyClan(response.Body);
			onComplete();
		});
	}

	public long? CountRequestsOrNull()
	{
		return requestCount;
	}

	/// <summary>
	/// Takes two requests: first the pending requester ids, then their player records in one batch.
	/// Each record is wrapped with the user's follow relation in both directions.
	/// </summary>
	public void GetRequests(Action<IEnumerable<FriendListInfo>> onComplete, Action<Stylish.Error> onFail)
	{
		if (MyClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.GetRequests: クランに参加していないのに呼ばれた!"));
			return;
		}

		var _onFail = onFail;

		GetClansRequest(MyClan.Id, playerIds =>
		{
			Model.Friend.RequestPlayers(playerIds.ToArray(), players =>
			{
				onComplete(players.Select(player =>
					new FriendListInfo(player, Model.User.IsFollowingTarget(player.player_id), Model.User.IsFollower(player.player_id))));
			},
				isAppHandleError =>
				{
					onFail(Stylish.ProcessedError.CreateError(isAppHandleError, "ClanModel.GetRequests: RequestPlayers"));
				}
			);
		}, _onFail);
	}

	void GetClansRequest(ulong clanId, Action<IEnumerable<ulong>> onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Requests>(new ClansRequestCond(clanId), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			onComplete(response.Body.requests.Select(x => x.player_id));
		});
	}

	public void AcceptRequest(ulong targetPlayerId, Action onComplete, Action<Stylish.Error> onFail)
	{
		if (MyClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.AcceptRequest: クランに参加していないのに呼ばれた!"));
			return;
		}

		PostClansRequestAccept(MyClan.Id, targetPlayerId, onComplete, onFail);
	}

	void PostClansRequestAccept(ulong clanId, ulong targetPlayerId, Action onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Clan>(new ClansRequestAcceptCond(clanId, targetPlayerId), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			UpdateMyClan(response.Body);
			onComplete();
		});
	}

	public void RejectRequest(ulong targetPlayerId, Action onComplete, Action<Stylish.Error> onFail)
	{
		if (MyClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.RejectRequest: クランに参加していないのに呼ばれた!"));
			return;
		}

		PostClansRequestReject(MyClan.Id, targetPlayerId, onComplete, onFail);
	}

	void PostClansRequestReject(ulong clanId, ulong targetPlayerId, Action onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Clan>(new ClansRequestRejectCond(clanId, targetPlayerId), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			UpdateMyClan(response.Body);
			onComplete();
		});
	}

	public void RejectAllRequests(Action onComplete, Action<Stylish.Error> onFail)
	{
		if (MyClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.RejectAllRequests: クランに参加していないのに呼ばれた!"));
			return;
		}

		PostClansRequestClear(MyClan.Id, onComplete, onFail);
	}

	void PostClansRequestClear(ulong clanId, Action onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Clan>(new ClansRequestClearCond(clanId), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			UpdateMyClan(response.Body);
			onComplete();
		});
	}

	/// <summary>
	/// OrderBy on a bool puts false first, so the current player sorts to the front, and OrderBy's
	/// stable sort keeps everyone else in server order. E.g. [A, B, me, C] becomes [me, A, B, C].
	/// LobbyMembers must have been set by a Sync or Join.
	/// </summary>
	public IEnumerable<ClanBody.Member> GetLobbyMembers()
	{
		var playerId = Model.User.Player.Id();
		return LobbyMembers.OrderBy(x => x.player_id != playerId);
	}

	/// <summary>
	/// The members response already holds full player records, so unlike GetRequests no second
	/// player lookup is needed.
	/// </summary>
	public void GetMembers(Action<IEnumerable<FriendListInfo>> onComplete, Action<Stylish.Error> onFail)
	{
		if (MyClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.GetMembers: クランに参加していないのに呼ばれた!"));
			return;
		}

		var _onFail = onFail;

		GetClansMembers(MyClan.Id, players =>
		{
			onComplete(players.Select(player =>
				new FriendListInfo(player, Model.User.IsFollowingTarget(player.player_id), Model.User.IsFollower(player.player_id))));
		}, _onFail);
	}

	void GetClansMembers(ulong clanId, Action<IEnumerable<PlayersBody.Player>> onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<PlayersBody.Body>(new ClansMembersCond(clanId), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			onComplete(response.Body.players);
		});
	}

	/// <summary>
	/// This response changes the owner, so the old owner's leader unit data cannot be reused.
	/// GetClanDetail fetches the new owner and MyClan is replaced whole instead of going through
	/// UpdateMyClan.
	/// </summary>
	public void TransferAuthority(ulong targetPlayerId, Action onComplete, Action<Stylish.Error> onFail)
	{
		if (MyClan == null)
		{
			onFail(new Stylish.FatalError("ClanModel.GetMembers: クランに参加していないのに呼ばれた!"));
			return;
		}

		var _onFail = onFail;

		PostTransferAuthority(MyClan.Id, targetPlayerId, clanResponse =>
		{
			var __onFail = onFail;
			GetClanDetail(clanResponse, clan =>
			{
				MyClan = clan;
				onComplete();
			}, __onFail);
		}, _onFail);
	}

	void PostTransferAuthority(ulong clanId, ulong targetPlayerId, Action<ClanBody.Clan> onComplete, Action<Stylish.Error> onFail)
	{
		Model.Api.Request<ClanBody.Clan>(new ClansTransferAuthorityCond(clanId, targetPlayerId), response =>
		{
			if (response.Error != null)
			{
				onFail(response.Error);
				return;
			}

			onComplete(response.Body);
		});
	}

	/// <summary>
	/// Snapshot of a clan plus display data for its owner's leader unit; the properties are set
	/// only by the constructors.
	/// </summary>
	public class Clan
	{
		/// <summary>
		/// Used when the owner's player record is at hand; a null element on the leader unit
		/// becomes a null OwnerElementType.
		/// </summary>
		public Clan(ClanBody.Clan clan, PlayersBody.Player ownerPlayer)
		{
			Id = clan.id;
			Name = clan.name;
			Message = clan.message;
			RequirementTotalPower = clan.requirement_total_power;
			IsAutoApproval = clan.is_auto_approval;

			MemberCount = clan.member_count;
			Capacity = clan.capacity;

			OwnerPlayerId = clan.owner_player_id;
			OwnerCharacterId = ownerPlayer.leader_unit.character_id;
			OwnerElementType = ownerPlayer.leader_unit.element == null ? null : (ElementType?)ownerPlayer.leader_unit.element;
			OwnerRarity = ownerPlayer.leader_unit.rarity;
			OwnerLevel = ownerPlayer.leader_unit.level;
		}

		/// <summary>
		/// Used after clan updates: server fields come from the response, while the owner display
		/// fields are copied from oldClan.
		/// </summary>
		public Clan(ClanBody.Clan clan, Clan oldClan)
		{
			Id = clan.id;
			Name = clan.name;
			Message = clan.message;
			RequirementTotalPower = clan.requirement_total_power;
			IsAutoApproval = clan.is_auto_approval;

			MemberCount = clan.member_count;
			Capacity = clan.capacity;

			OwnerPlayerId = clan.owner_player_id;
			OwnerCharacterId = oldClan.OwnerCharacterId;
			OwnerElementType = oldClan.OwnerElementType;
			OwnerRarity = oldClan.OwnerRarity;
			OwnerLevel = oldClan.OwnerLevel;
		}

		public ulong Id { get; private set; }
		public string Name { get; private set; }
		public string Message { get; private set; }
		public ulong RequirementTotalPower { get; private set; }
		public bool IsAutoApproval { get; private set; }

		public ulong MemberCount { get; private set; }
		public ulong Capacity { get; private set; }

		public ulong OwnerPlayerId { get; private set; }
		public ulong OwnerCharacterId { get; private set; }
		public ElementType? OwnerElementType { get; private set; }
		public ulong OwnerRarity { get; private set; }
		public ulong OwnerLevel { get; private set; }
	}
}
