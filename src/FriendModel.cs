/*
 * Fetches player records from the server and returns them through callbacks. Each request goes
 * through Model.Api and reports failure by passing its isAppHandleError flag to the fail callback.
 * On success it unpacks the raw response bytes with MsgPack into the body type for that call.
 */
using System;
using BestHTTP;
using System.Linq;
using Stylish;

public class FriendModel : BaseModel
{
	public FriendModel(GameModel model) : base(model) { }

	/// <summary>
	/// Wraps the id in a one-element array; FirstOrDefault yields null if the server returns no
	/// player.
	/// </summary>
	public void RequestPlayers(ulong playerId, Action<PlayersBody.Player> onCompleteCallback, Action<bool> onFailCallback)
	{
		var _onFailCallback = onFailCallback;

		RequestPlayers(new[] { playerId },
			players => onCompleteCallback(players.FirstOrDefault()),
			_onFailCallback);
	}

	public void RequestPlayers(ulong[] playerIds, Action<PlayersBody.Player[]> onCompleteCallback, Action<bool> onFailCallback)
	{
		// An empty id list completes at once, synchronously, with an empty array and sends no
		// request.
		if (playerIds.Length == 0)
		{
			onCompleteCallback(new PlayersBody.Player[0]);
			return;
		}

		Model.Api.Request(new PlayersCond(playerIds), (isSucceeded, isAppHandleError, httpResponse) =>
		{
			if (!isSucceeded)
			{
				onFailCallback(isAppHandleError);
			}
			else
			{
				var body = new MsgPack.ObjectPacker().Unpack<PlayersBody.Body>(httpResponse.Data);
				onCompleteCallback(body.players);
			}
		});
	}

	/// <summary>
	/// Sends the single-id PlayersCond but reads the response as a FriendBody.Body instead of a
	/// players list.
	/// </summary>
	public void RequestPlayersDescription(ulong playerId, Action<FriendBody.Body> onCompleteCallback, Action<bool> onFailCallback)
	{
		Model.Api.Request(new PlayersCond(playerId), (isSucceeded, isAppHandleError, httpResponse) =>
		{
			if (!isSucceeded)
			{
				onFailCallback(isAppHandleError);
			}
			else
			{
				var body = new MsgPack.ObjectPacker().Unpack<FriendBody.Body>(httpResponse.Data);
				onCompleteCallback(body);
			}
		});
	}

	public void SearchPlayer(string name, Action<PlayersBody.Player[]> onCompleteCallback, Action<bool> onFailCallback)
	{
		Model.Api.Request(new PlayerSearchCond(name), (isSucceeded, isAppHandleError, httpResponse) =>
		{
			if (!isSucceeded)
			{
				onFailCallback(isAppHandleError);
			}
			else
			{
				var body = new MsgPack.ObjectPacker().Unpack<PlayerSearchBody.Body>(httpResponse.Data);
				onCompleteCallback(body.results);
			}
		});
	}
}
