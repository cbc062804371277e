/*
 * Wraps the present-box API: listing presents, claiming them and extracting character ids from the
 * list. Errors go to onFail with the response's error. On success, claims update the local user
 * model from the response before onComplete runs.
 */
using System.Collections.Generic;
using System.Linq;

public class PresentModel : BaseModel {

	public PresentModel(GameModel model) : base(model) {}

	public void GetPresentList(System.Action<IEnumerable<PlayerPresentInfo>> onComplete, System.Action<Stylish.Error> onFail) {
		Model.Api.Request<PresentListBody.Body>(new PresentCond(), (response) => {
			if (response.Error != null) {
				onFail(response.Error);
				return;
			}
			// The result is a lazy Select, so PlayerPresentInfo objects are built only when
			// onComplete enumerates them, and again on each enumeration.
			onComplete(response.Body.player_presents.Select<PresentListBody.PlayerPresent, PlayerPresentInfo>(x => new PlayerPresentInfo(x)));
		});
	}

	public void ReceivePresent(ulong[] presentID, System.Action onComplete, System.Action<Stylish.Error> onFail) {
		Model.Api.Request< PresentReceiveBody.Body >(new PresentCond(presentID), (response) => {
			if (response.Error != null) {
				onFail(response.Error);
				return;
			}
            // The player and all inventories in the response are merged into Model.User before
            // onComplete, so the caller sees updated local data.
            Model.User.SetPlayer(response.Body.player);
            Model.User.AddOrUpdatePlayerUnits(response.Body.player_units);
            Model.User.AddOrUpdateEquipmentInventory(response.Body.stock_equipments);
            Model.User.AddOrUpdateItemInventories(response.Body.stock_items);
            Model.User.AddOrUpdatePlayerUnitEquipment(response.Body.player_unit_equipments);
            Model.User.AddOrUpdatePlayerChatStamps(response.Body.stamps);
			onComplete();
		});
	}

	/// <summary>
	/// Only CharacterPresentInfo presents contribute ids; other present kinds are dropped by
	/// OfType. Errors from the list request pass straight to onFail.
	/// </summary>
	public void GetCharacterIdsInPresentBox(System.Action<IEnumerable<ulong>> onComplete, System.Action<Stylish.Error> onFail) {
		GetPresentList(playerPresents => {
			onComplete(playerPresents
					.Select(playerPresent => playerPresent.Present)
					.OfType<CharacterPresentInfo>()
					.Select(x => x.Character.Id()));
		}, onFail);
	}

}
