/*
 * Asks the battle API for a battle's setup and for its result, and hands each parsed outcome to
 * caller callbacks. RequestBattle unpacks the response and builds a BattleInfo from three parts:
 * enemy waves from CreateWaveInfo, a drop map keyed by enemy unit id, and soldier info for each
 * party unit. RequestBattleResult first saves the pre-battle party and clear state, then merges
 * the response into Model.User, and then passes both to GetBattleResultInfo. In both methods a
 * failed request reports isAppHandleError, while any exception during parsing is logged and
 * reported as false.
 */
using System.Linq;
using MsgPack;

public partial class BattleModel : BaseModel
{

    public BattleModel(GameModel model) : base(model) { }

    // 戦闘情報をリクエスト
    public void RequestBattle(
        ulong battleId,
        ulong roomId,                           // RoomIDが必要
        System.Action<BattleInfo> onCompleteCallback,
        System.Action<bool> onFailCallback,
        bool isMulti,
        Quests quest)
    {
		// The response callback runs when the request completes, so both outcomes reach the caller
		// only through onCompleteCallback or onFailCallback.
		Model.Api.Request(new BattleCond(battleId),
            (bool isSucceeded, bool isAppHandleError, BestHTTP.HTTPResponse response) => {
                // A failed request never reaches parsing. The caller only gets the API's
                // isAppHandleError flag.
                if (!isSucceeded) {
                    onFailCallback (isAppHandleError);
                    return;
                }

                BattleInfo battleInfo = null;
                try {
                    // レスポンスの中身をパース
				    RoomsBattleBody.Body body = new ObjectPacker().Unpack<RoomsBattleBody.Body>(response.Data);

                    // ウェーブ情報
				    var waveInfo = CreateWaveInfo(body.waves);
				    
                    // ドロップ情報
				    var dropList = new System.Collections.Generic.Dictionary<ulong, DropInfo[]>();

                    // The drop map has one entry per enemy, keyed by unit_id. Each equipment id
                    // adds a TreasureBox with count 1, a non-null non-zero gold value adds one
                    // Gold entry, and each item id adds an Item with count 1. For example, two
                    // equipment ids, gold 50 and one item give [Box, Box, Gold 50, Item].
                    for (int i = 0; i < body.waves.Length; i++) {
					    var wave = body.waves[i];
					    for (int j = 0; j < wave.enemies.Length; j++){
						    // ドロップマップ(エネミーID:ドロップ)を作る
						    var dropInfoList = new System.Collections.Generic.List<DropInfo>();
						    var enemyResponse = wave.enemies[j];
						    if (enemyResponse.drops.equipment_id != null) {
							    foreach (ulong equipmentId in  enemyResponse.drops.equipment_id) {
								    dropInfoList.Add(new DropInfo(DropItemType.TreasureBox, 1, 0));
							    }
						    }
						    // Gold of 0 adds no entry, so an enemy that drops nothing maps to an
						    // empty array.
						    if (enemyResponse.drops.gold != null && enemyResponse.drops.gold != 0){
							    dropInfoList.Add(new DropInfo(DropItemType.Gold, 0, (ulong) enemyResponse.drops.gold));
						    }
						    if (enemyResponse.drops.item_id != null) {
							    foreach (ulong itemId in enemyResponse.drops.item_id) {
								    dropInfoList.Add(new DropInfo(DropItemType.Item, 1, 0));
							    }
						    }
						    // Dictionary.Add throws if a unit_id repeats. The catch below then
						    // turns that into onFailCallback(false).
						    dropList.Add(enemyResponse.unit_id, dropInfoList.ToArray());
					    }
				    }

                    /////////////////////////////////

                    // 自分の隊情報を展開
				    var playerPartyResponse = body.party;
                    // There is one SoldierInfo per party unit, in response order. Each uses the
                    // unit's main weapon inventory and look armor from the party data.
                    var playerSoldierInfoList = new SoldierInfo[playerPartyResponse.player_units.Length];
				    for (int i = 0; i < playerSoldierInfoList.Length; i++) {
					    var playerResponse = playerPartyResponse.player_units[i];
                        EquipmentInventory weaponInventory = playerPartyResponse.MainWeaponEquipmentInventory(playerResponse.Id());
					    SoldierUnitInfo unitSoldierInfo= new SoldierUnitInfo(
						    playerResponse.CharacterId(),
						    playerPartyResponse.GetLooksArmorID (playerResponse),
						    weaponInventory.EquipmentId(),
						    weaponInventory.AnimationType,
                            playerResponse.Character.BustSize()
					    );
					    var playerSoldierInfo = new SoldierInfo(
						    playerResponse.Id(),
						    playerResponse.PlayerId(),
						    playerResponse.Name,
						    playerResponse.max_hp,
						    playerResponse.ssp,
						    playerResponse.max_ssp,
						    playerResponse.CharacterId(),
						    unitSoldierInfo
					    );
					    foreach (var skill in playerResponse.skills) {
						    // The skill's number is cast straight to SkillType, so the number
						    // values must match that enum.
						    playerSoldierInfo.AddSkill(new SoldierSkillInfo(playerSoldierInfo.UnitID, skill, (SoldierSkillInfo.SkillType)skill.number));
					    }
					    // In multiplayer only the current player's units can be operated. In
					    // single play all units can.
					    playerSoldierInfo.isOperable = isMulti ? playerResponse.PlayerId() == Model.User.Player.Id() :true;
					    // 属性の割り当て
                        playerSoldierInfo.ElementType = playerResponse.ElementType;
					    // プレイヤー名設定
					    if (isMulti) {
						    // 相手のキャラならプレイヤー名を設定
						    var targetPlayer = body.players.FirstOrDefault(e => e.id == playerSoldierInfo.PlayerID);
						    // The name from the players list is preferred, and the unit's own name
						    // is used when that player is not listed.
						    playerSoldierInfo.DisplayedName = targetPlayer != null ? targetPlayer.name : playerResponse.Name;
						    playerSoldierInfo.PlayerNumber = body.GetPlayerNumber(playerSoldierInfo.PlayerID);
					    } else {
						    // シングル
						    // 自分のキャラならレスポンスのデータを使用
						    if(playerSoldierInfo.PlayerID == Model.User.Player.Id()){
							    playerSoldierInfo.DisplayedName = playerResponse.Name;
						    } else {
							    // フォローから取得している場合等npcからのキャラはここに回しフレンド名を使用
							    var targetPlayer = body.players.FirstOrDefault(e => e.id == playerSoldierInfo.PlayerID);
							    playerSoldierInfo.DisplayedName = targetPlayer != null ? targetPlayer.name : playerResponse.Name;
						    }
						    // In single play every unit, including borrowed ones, gets player
						    // number 1.
						    playerSoldierInfo.PlayerNumber = 1;
					    }

					    playerSoldierInfoList[i] = playerSoldierInfo;
				    }
				    // SP and max SP are read for the current player only.
				    battleInfo = new BattleInfo (
					    battleId,
					    Model.User.Player.Id(),
					    playerSoldierInfoList,
					    waveInfo,
					    dropList,
					    body.GetSP(Model.User.Player.Id()),
					    body.GetMaxSP(Model.User.Player.Id()),
					    body.players,
					    roomId,
                        quest
				    );

                }
                catch (System.Exception e) {
                    // 例外はDebug.Logの方で出し、失敗として返す
                    UnityEngine.Debug.LogException (e);
                    // Any exception while parsing or building is logged and reported as false,
                    // which the caller cannot tell apart from an error the API did not handle.
                    onFailCallback(false);
                    return;
                }

                // This runs outside the try, so an exception thrown by the caller's callback is
                // not turned into a failure callback.
                onCompleteCallback(battleInfo);
                return;
            }
        );
    }

    // 戦闘結果をリクエスト
	public void RequestBattleResult(
        ulong battleId, 
        ulong questId, 
        ulong[] memberPlayerIds,
        System.Action<BattleResultInfo> onCompleteCallback, 
        System.Action<bool> onFailCallback
    ) {
		// The response is merged into Model.User before the result info is built, and the
		// pre-battle values are read before that merge.
		Model.Api.Request(new BattleResultCond(battleId),
            (bool isSucceeded, bool isAppHandleError, BestHTTP.HTTPResponse response) => {
                if (!isSucceeded) {
                    onFailCallback (isAppHandleError);
                    return;
                }
				// The clear state and the selected party units are read before the user model
				// changes. This keeps the first-clear flag and the before-battle unit stats
				// reflecting the state before this battle.
				var isAlredyCleard = Model.User.IsCleardQuest(questId);

				var leaderUnitBefore = Model.User.GetSelectedPartyLeaderUnit ();
				var member1UnitBefore = Model.User.GetSelectedPartyMember1Unit ();
				var member2UnitBefore = Model.User.GetSelectedPartyMember2Unit ();
				
				// As in RequestBattle, unpacking here runs in a try block, so a parse exception
				// reports failure with false.
				BattleResultInfo resultInfo = null;
				try {
				var body = new ObjectPacker().Unpack<RoomsBattleResultBody.Body>(response.Data);

                // プレイヤー情報更新
                Model.User.SetPlayer (body.player);
				
				// インベントリ, 装備, ユニット, 称号, ストーリー等の報酬で更新
				Model.User.AddOrUpdateItemInventories( body.drop_stock_items );
				// Equipment is added before GetBattleResultInfo runs, so newly dropped weapons are
				// visible to its inventory lookups.
				Model.User.AddOrUpdateEquipmentInventory( body.drop_stock_equipments );
                Model.User.AddOrUpdateQuestResults(body.quest_results);
                Model.User.AddOrUpdatePlayerUnits(body.player_units);
				Model.User.AddOrUpdatePlayerQuestStamps (body.player_quest_stamp);

                // The units saved before the update are paired here with body.player_units from
                // the response.
                resultInfo = GetBattleResultInfo(questId, body, memberPlayerIds, leaderUnitBefore, member1UnitBefore, member2UnitBefore, isAlredyCleard);
				}
				catch (System.Exception e) {
					UnityEngine.Debug.LogException (e);
					onFailCallback(false);
					return;
				}

				onCompleteCallback(resultInfo);
            }
        );
    }

}
