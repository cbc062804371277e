/*
 * Turns battle server responses into view objects. RequestBattle and RequestBattleResult in the
 * same class call the methods here after unpacking a response. GetBattleResultInfo builds the
 * result screen data. It lists dropped items, pairs each party unit's state before the battle with
 * its state after, works out which fellow players can still be followed, and calls
 * GetBattleResultIncentiveInfos once for normal reward conditions and once for optional ones.
 * CreateWaveInfo turns each enemy wave in the battle start response into enemy info, looking up
 * each enemy's master data by id.
 */
using System.Collections.Generic;
using System.Linq;

// BattleModelの便利メソッド群

public partial class BattleModel
{

    // 戦闘結果情報作成メソッド
    BattleResultInfo GetBattleResultInfo(
		ulong questId, 
		RoomsBattleResultBody.Body responseBody, 
		ulong[] memberPlayerIds,
		PlayerUnits beforeLeader,
		PlayerUnits beforeMember1,
		PlayerUnits beforeMember2,
		bool isAlredyCleard
	) {
		///////////////////////////////
		// アイテム
		///////////////////////////////
		var itemList = new List<BattleResultItemInfo>();
        // Each drop is matched to its item master row by id. The response count is kept, so one
        // entry covers every copy of that item.
        foreach (var drops in responseBody.get_items)
        {
			var items = BaseItemsPeer.RetrieveByPK (drops.id);
            itemList.Add ( new BattleResultItemInfo(items, drops.count) );
        }

		///////////////////////////////
		// ユニット
		///////////////////////////////
		var unitList = new List<BattleResultUnitInfo>();
		// This is copied into a List so that Find can match each before-battle unit to its
		// after-battle state by unit Id.
		var playerUnitAfter = new List<PlayerUnits>(responseBody.player_units);

		// リーダー
		var leaderUnitAfter = playerUnitAfter.Find (d => d.Id () == beforeLeader.Id ());
		// A party unit that is absent from player_units is skipped, so unitList can hold fewer
		// than three entries.
		if (leaderUnitAfter != null) {
			// RequestBattleResult has already merged the response's equipment and units into
			// Model.User, so this lookup sees the inventory as it is after the battle.
			var equipmentId = Model.User.GetEquipmentInventory (leaderUnitAfter.Id (), Equipments.EquipmentType.Weapon, 1).EquipmentId();
			unitList.Add ( new BattleResultUnitInfo(beforeLeader, leaderUnitAfter, equipmentId) );
		}

		// メンバー1
		var member1UnitAfter = playerUnitAfter.Find (d => d.Id () == beforeMember1.Id ());
		if (member1UnitAfter != null) {
			var equipmentId = Model.User.GetEquipmentInventory (member1UnitAfter.Id (), Equipments.EquipmentType.Weapon, 1).EquipmentId();
			unitList.Add ( new BattleResultUnitInfo(beforeMember1, member1UnitAfter, equipmentId) );
		}

		// メンバー2
		var member2UnitAfter = playerUnitAfter.Find (d => d.Id () == beforeMember2.Id ());
		if (member2UnitAfter != null) {
			var equipmentId = Model.User.GetEquipmentInventory (member2UnitAfter.Id (), Equipments.EquipmentType.Weapon, 1).EquipmentId();
			unitList.Add ( new BattleResultUnitInfo(beforeMember2, member2UnitAfter, equipmentId) );
		}


		///////////////////////////////
		// フォロー申請対象Player
		///////////////////////////////
		var followTargetPlayerIdList = new System.Collections.Generic.List<ulong>();
		// A null memberPlayerIds gives an empty list. Each id is kept only if it is not the
		// current player, is not already followed and has not been added before. For example, ids
		// [5, 7, 5], with the player being 7, give [5].
		if (memberPlayerIds != null) {
			foreach (var memberPlayerId in memberPlayerIds) {
				if (memberPlayerId != Model.User.Player.Id () // 自身は除外
				 && Model.User.IsFollowingTarget (memberPlayerId) != true // フォロー済みであれば除外
				 && followTargetPlayerIdList.Contains(memberPlayerId) != true // すでに追加済みであれば除外
				) {
					followTargetPlayerIdList.Add (memberPlayerId);
				}
			}
		}


		///////////////////////////////
		// 戦闘結果情報作成
        /////////////////////////////// 
        var quest = BaseQuestsPeer.RetrieveByPK (questId);
		// These are the quest's normal reward conditions. The next line gets its optional
		// conditions in the same way.
		var incentiveInfos = GetBattleResultIncentiveInfos(questId, responseBody.quest_results);
		var optionalIncentiveInfos = GetBattleResultIncentiveInfos(questId, responseBody.quest_results, true);
		// A null stamp list counts as 0. Otherwise the count is the number of stamp entries in the
		// response.
		ulong questStamp = responseBody.player_quest_stamp != null ? (ulong)responseBody.player_quest_stamp.Count () : 0;

		// The last argument is true only when the quest had not been cleared before this battle.
		// The caller reads that before it updates the user model.
		var info = new BattleResultInfo(
			quest.Name(),
		    responseBody.get_character_exp, 
		    responseBody.get_gold, 
			questStamp,
		    incentiveInfos,
			optionalIncentiveInfos,
			itemList,
            responseBody.drop_stock_equipments.ToList(),
			unitList,
			followTargetPlayerIdList,
		    !isAlredyCleard
		);
		return info;
    }

	// BattleResultIncentiveInfoの取得メソッド
	public BattleResultIncentiveInfo[] GetBattleResultIncentiveInfos(
		ulong questId, 
		QuestResults[] questResultsGotOnBattle, 
		bool isOptional = false
	) {
		// クエストに登録されている報酬条件
		QuestIncentiveInfo[] questIncentiveInfos;
		// The flag selects which of the quest's condition sets Model.Quest returns.
		if (isOptional) {
			questIncentiveInfos = Model.Quest.GetQuestIncentiveInfos (questId, true);
		} else {
			questIncentiveInfos = Model.Quest.GetQuestIncentiveInfos (questId, false);
		}
		var gotQuestResultsList = new List<QuestResults> (questResultsGotOnBattle);

		// 各条件に対し報酬を受け取ったかどうかのフラグを作る
		var battleResultIncentiveInfos = new List<BattleResultIncentiveInfo> ();
		for (int i = 0; i < questIncentiveInfos.Length; i++) {
			// A condition counts as newly gained if any quest result in this battle's response has
			// the same condition id. For example, conditions 10, 11 and 12 with results for 11
			// give the flags false, true and false. The earlier IsGot value is passed through
			// beside this flag.
			var isGotNewIncentive = gotQuestResultsList.Any (d => d.QuestIncentiveConditionId () == questIncentiveInfos [i].QuestIncentiveConditionId);
            var info = new BattleResultIncentiveInfo(questIncentiveInfos[i].QuestIncentiveConditionId, questIncentiveInfos[i].ConditionText, questIncentiveInfos[i].IsGot, isGotNewIncentive);
			battleResultIncentiveInfos.Add (info);
		}
		// 配列に直す
		return battleResultIncentiveInfos.ToArray ();
	}

	// レスポンスから WaveInfo生成
	public static WaveInfo[] CreateWaveInfo(RoomsBattleBody.Wave[] waves){
		// The output arrays keep the order and length of the response. There is one WaveInfo per
		// wave and one EnemySoldierInfo per enemy.
		var waveCount = waves.Length;
		WaveInfo[] waveInfoArray = new WaveInfo[waveCount];
		for (int i = 0; i < waveCount; i++) {
			var waveResponse = waves [i];
			var enemySoldierCount = waveResponse.enemies.Length;
			EnemySoldierInfo[] enemySoldierInfoArray = new EnemySoldierInfo[enemySoldierCount];
			for (int j = 0; j < enemySoldierCount; j++) {
				var enemyResponse = waveResponse.enemies [j];
                var enemies = BaseEnemiesPeer.RetrieveByPK(enemyResponse.enemy_id);
                // An enemy with no character row gets a character id of 0.
                var enemyCharacters = EnemyCharactersPeer.RetrieveByEnemyId(enemyResponse.enemy_id);
				var enemySoldierInfo = new EnemySoldierInfo(
					enemyResponse.unit_id,
					enemies.Name(),
					enemyResponse.max_hp,
					enemyResponse.enemy_id,
                    enemyCharacters != null ? enemyCharacters.CharacterId() : 0
				);
                enemySoldierInfo.IsBoss = enemyResponse.is_boss;
                enemySoldierInfo.CoordValue = enemyResponse.coordinate_value;
				// Every enemy skill is recorded as an Attack skill, whatever the skill is.
				foreach (var skill in enemyResponse.skills) {
					enemySoldierInfo.AddSkill (new SoldierSkillInfo (enemyResponse.unit_id, skill, SoldierSkillInfo.SkillType.Attack));
				}
				// 属性の割り当て
                enemySoldierInfo.ElementType = enemies.ElementType;
                enemySoldierInfo.DisplayedName = enemies.Name();
				enemySoldierInfoArray[j] = enemySoldierInfo;
			}
			waveInfoArray [i] = new WaveInfo (enemySoldierInfoArray, waveResponse.background, waveResponse.bgm);
		}

		return waveInfoArray;
	}

}
