/*
 * Synchronises the local SQLite master data with the server and serves a few record lookups and
 * fixed tip texts. StartMasterDataSync first fetches the in-review iOS client version, then the
 * master data. The download is unpacked and upserted by MasterDataSync on a thread-pool task,
 * inside one transaction. Progress, failure and completion are reported to the caller through
 * MainThreadTask. Progress is an integer percentage that climbs by fixed steps and then, through
 * the nested Progless counter, spreads the remaining share over the record count up to 100. After
 * a commit, the saved master version and API headers are cleared and the mission list is reloaded.
 */
using System;
using System.Collections.Generic;

public class MstModel : BaseModel {

  private const int TIME_DOWNLOADING = 9;
  private const int TIME_DB_CONNECTION = 2;
  private const int TIME_UNPACK = 14;
  private const int TIME_UPSERT = 42;
  private const int TIME_ALL = TIME_DOWNLOADING + TIME_DB_CONNECTION + TIME_UNPACK + TIME_UPSERT;

  /// <summary>
  /// Signature of MasterDataSync, so it can be wrapped and invoked inside Task.Run.
  /// </summary>
  private delegate void MasterDataSyncDelegate(
      BestHTTP.HTTPResponse response,
      string newVersion,
      Action<int> onUpdatingCallback,
      Action onCompleteCallback,
      Action<bool, Exception> onFailCallback);

  /// <summary>
  /// Set only when the in-review request succeeds; after a failed request it keeps whatever it held
  /// before.
  /// </summary>
  public string iOSInReviewClientVersion { get; private set; }

  public MstModel (GameModel model) : base(model) {}

  /// <summary>
  /// The two requests are chained: if the in-review request fails, master data is never requested.
  /// onFailCallback then receives the isAppHandleError flag and a plain Exception with no detail.
  /// </summary>
  public void StartMasterDataSync(Action<int> onUpdatingCallback, Action onCompleteCallback, Action<bool, Exception> onFailCallback) {
    RequestVersionsInReview((isSucceeded, isAppHandleError) => {
      if (!isSucceeded) {
        onFailCallback(isAppHandleError, new Exception());
        return;
      }
      RequestMasterDataSync(onUpdatingCallback, onCompleteCallback, onFailCallback);
    });
  }

  private void RequestMasterDataSync(Action<int> onUpdatingCallback, Action onCompleteCallback, Action<bool, Exception> onFailCallback) {
    Model.Api.Request(new MasterDataCond(), (bool isSucceeded, bool isAppHandleError, BestHTTP.HTTPResponse response) => {
      if (!isSucceeded) {
          onFailCallback(isAppHandleError, new Exception());
          return;
      }
      // 非同期でデータベースのupsert
      var asyncTask = new MasterDataSyncDelegate(MasterDataSync);
      // The master version is read from the response header before the task starts. Everything in
      // MasterDataSync, including its database work, runs on a thread-pool thread, not in the
      // request callback.
      System.Threading.Tasks.Task.Run(() => asyncTask(response, response.GetFirstHeaderValue(ApiManager.MASTER_DATA_VERSION_HEADER_KEY),
        onUpdatingCallback, onCompleteCallback, onFailCallback));
    });
  }

  /// <summary>
  /// onFinish runs on both success and failure. The body is unpacked only on success.
  /// </summary>
  private void RequestVersionsInReview(Action<bool, bool> onFinish) {
    Model.Api.Request(new VersionsInReviewCond(), (bool isSucceeded, bool isAppHandleError, BestHTTP.HTTPResponse response) => {
      if (isSucceeded) {
        var body = new MsgPack.ObjectPacker().Unpack<VersionsInReviewBody>(response.Data);
        iOSInReviewClientVersion = body.ios_in_review_version;
      }
      onFinish(isSucceeded, isAppHandleError);
    });
  }

  /// <summary>
  /// Reports progress 13, then 15 after the connection opens, then 35 after unpacking. The rest, up
  /// to 100, is shared across the upserted records.
  /// </summary>
  private void MasterDataSync(BestHTTP.HTTPResponse response, string newVersion, Action<int> onUpdatingCallback, Action onCompleteCallback, Action<bool, Exception> onFailCallback) {
    int syncProgress = 13;
    new MainThreadTask<int>(onUpdatingCallback, syncProgress).Start();
    // The connection is opened before the try below, so a failure to open it is reported by its own
    // catch, with nothing to roll back or close.
    SQLiteConnection connection;
    try {
      connection = DataBaseManager.Instance.GetConnection();
    } catch (Exception e) {
      new MainThreadTask<bool, Exception>(onFailCallback, false, e).Start();
      return;
    }
    // Example: 13 + TIME_DB_CONNECTION (2) = 15.
    syncProgress += TIME_DB_CONNECTION;
    new MainThreadTask<int>(onUpdatingCallback, syncProgress).Start();

    try {
      var masterData = new MsgPack.ObjectPacker().Unpack<MasterDataBody>(response.Data);
      syncProgress += 20;
      new MainThreadTask<int>(onUpdatingCallback, syncProgress).Start();

      // Everything from here to Commit runs in one transaction, so a throw from any upsert, from
      // the version parse or from Commit itself lands in the catch and rolls back.
      connection.BeginTransaction();

      // Worked example: with 35 reached and 650 records, plusPercent = (100 − 35) / 650 = 0.1 per
      // Increment call. With zero records the float division yields positive infinity rather than
      // throwing.
      float plusPercent = (float)(100 - syncProgress) / (float)masterData.CalcAllRecodeCount();
      var progress = new Progless(syncProgress, plusPercent, onUpdatingCallback);

      // Each peer receives the same connection and the same Increment delegate, so all tables
      // share one progress bar and one transaction.
      BaseWorldsPeer.DoUpsert(masterData.worlds, connection, progress.Increment);
      BaseChaptersPeer.DoUpsert(masterData.chapters, connection, progress.Increment);
      BaseEventChaptersPeer.DoUpsert(masterData.event_chapters, connection, progress.Increment);
      BaseKeyItemChaptersPeer.DoUpsert(masterData.key_item_chapters, connection, progress.Increment);
      BaseQuestsPeer.DoUpsert(masterData.quests, connection, progress.Increment);
      BaseCharactersPeer.DoUpsert(masterData.characters, connection, progress.Increment);
      BaseCharacterParametersPeer.DoUpsert(masterData.character_parameters, connection, progress.Increment);
      BaseCharacterEquipmentsPeer.DoUpsert(masterData.character_equipments, connection, progress.Increment);
      BaseEquipmentsPeer.DoUpsert(masterData.equipments, connection, progress.Increment);
      BaseEquipmentParametersPeer.DoUpsert(masterData.equipment_parameters, connection, progress.Increment);
      BaseSkillsPeer.DoUpsert(masterData.skills, connection, progress.Increment);
      BaseSkillLevelEffectsPeer.DoUpsert(masterData.skill_level_effects, connection, progress.Increment);
      BaseSkillEffectsPeer.DoUpsert(masterData.skill_effects, connection, progress.Increment);
      BaseItemsPeer.DoUpsert(masterData.items, connection, progress.Increment);
      BasePlayerRanksPeer.DoUpsert(masterData.player_ranks, connection, progress.Increment);
      BaseEnemiesPeer.DoUpsert(masterData.enemies, connection, progress.Increment);
      BaseEnemyCharactersPeer.DoUpsert(masterData.enemy_characters, connection, progress.Increment);
      BaseQuestIncentiveConditionsPeer.DoUpsert(masterData.quest_incentive_conditions, connection, progress.Increment);
      BaseEvolutionTypesPeer.DoUpsert(masterData.evolution_types, connection, progress.Increment);
      BaseEvolutionRequirementsPeer.DoUpsert(masterData.evolution_requirements, connection, progress.Increment);
      BaseItemEvolutionRequirementsPeer.DoUpsert(masterData.item_evolution_requirements, connection, progress.Increment);
      BaseGachasPeer.DoUpsert(masterData.gachas, connection, progress.Increment);
      BaseEventGachasPeer.DoUpsert(masterData.event_gachas, connection, progress.Increment);
      BaseGachaFeaturesPeer.DoUpsert(masterData.gacha_features, connection, progress.Increment);
      BaseGachaDetailsPeer.DoUpsert(masterData.gacha_details, connection, progress.Increment);
      BaseStampCategoriesPeer.DoUpsert(masterData.stamp_categories, connection, progress.Increment);
      BaseStoreCoinProductsPeer.DoUpsert(masterData.store_coin_products, connection, progress.Increment);
      BaseHelpsPeer.DoUpsert(masterData.helps, connection, progress.Increment);
      BaseHelpCategoriesPeer.DoUpsert(masterData.help_categories, connection, progress.Increment);
      BaseClientAssetBundleVersionsPeer.DoUpsert(masterData.client_asset_bundle_versions, connection, progress.Increment);
      BaseDailyMissionsPeer.DoUpsert(masterData.daily_missions, connection, progress.Increment);
      BaseMissionIncentivesPeer.DoUpsert(masterData.mission_incentives, connection, progress.Increment);
      BaseMissionsPeer.DoUpsert(masterData.missions, connection, progress.Increment);
      BaseGuerrillaEventsPeer.DoUpsert(masterData.guerrilla_events, connection, progress.Increment);
      BaseWeekdayEventsPeer.DoUpsert(masterData.weekday_events, connection, progress.Increment);
      BaseQuestStampIncentivesPeer.DoUpsert(masterData.quest_stamp_incentives, connection, progress.Increment);
			BasePresentsPeer.DoUpsert(masterData.presents, connection, progress.Increment);
      BasePromotionsPeer.DoUpsert(masterData.promotions, connection, progress.Increment);
      BasePromotionPresentsPeer.DoUpsert(masterData.promotion_presents, connection, progress.Increment);
      BaseGachaTicketsPeer.DoUpsert(masterData.gacha_tickets, connection, progress.Increment);

      // マスターバージョンの記録
      MasterDataVersionsPeer.DoUpsert(ulong.Parse(newVersion), connection);
      // Entity cache is cleared once the new rows are written, still inside the transaction.
      EntityCache.RemoveAllEntity();

      // 装備所持上限値の保存
      Players.maxEquipmentInventoryLimit = masterData.configs.equipment_storage_max_capacity;

      // 装備経験値の所持率
      EquipmentEnhanceCtrl.materialExpRate = masterData.configs.material_exp_rate;

      // クラン総合力の要件
      Model.Clan.RequirementTotalPowers = masterData.configs.clan_requirement_total_powers;

      // 100 is reported before Commit, so the caller may see 100 and then a failure if Commit
      // throws.
      new MainThreadTask<int>(onUpdatingCallback, 100).Start();

      // コミット
      connection.Commit();
      // After this point the connection is closed. The catch below therefore handles failures from
      // inside the transaction, including Commit and Close.
      connection.Close(false);
    } catch (Exception e) {
      // The failure callback is queued before RollBack and Close run, and receives false with the
      // caught exception.
      new MainThreadTask<bool, Exception>(onFailCallback, false, e).Start();
      connection.RollBack();
      connection.Close(true);
      return;
    }
    // 同期成功
    new MainThreadTask(() => {
      // 次の同期の為に端末に保存してあるマスターバージョンを削除する
      StylishVersion.MasterDataVersion = null;
      // 次の同期の為にApiManagerが持ってるHTTPヘッダーを初期化
      Model.Api.ResetHeaders();
    }).Start();

    // ミッションは同期したときにローカルUDに反映する
    Model.Mission.Sync();

    // Model.Mission.Sync above runs on the worker thread. If it throws, the task ends there and
    // onCompleteCallback is never queued.
    new MainThreadTask(onCompleteCallback).Start();
  }

  /// <summary>
  /// Reads go straight to the peers; no transaction or MainThreadTask is involved.
  /// </summary>
  public Characters GetCharacter(ulong characterId) {
    return BaseCharactersPeer.RetrieveByPK(characterId);
  }

  public Items GetItem(ulong itemId) {
    return BaseItemsPeer.RetrieveByPK(itemId);
  }

  public Skills GetSkill(ulong skillId) {
    return BaseSkillsPeer.RetrieveByPK(skillId);
  }

  public Equipments GetEquipment(ulong equipmentId){
    return BaseEquipmentsPeer.RetrieveByPK(equipmentId);
  }

  /// <summary>
  /// Returns every mission row; MissionModel.Sync stores this list as its cache.
  /// </summary>
  public List<Missions> GetMissions() {
    return BaseMissionsPeer.RetrieveAll();
  }

  /// <summary>
  /// Fixed tip entries built in code on each call; they are not read from master data.
  /// </summary>
  public CharacterTipsInfo[] GetCharacterTipsInfos () {
    return new CharacterTipsInfo[] {
      new CharacterTipsInfo (
          tips_id: 1000UL,
          name: "アルス=アークライト",
          cv_name: "佐藤一郎",
          desc: "ラスタリア王国騎士の少年。\n光国騎士団長ダグラスの養子であり、若くして優れた剣の技量を誇る。\n王女シエルとは幼い頃からの知り合いで、信頼も厚い。"),
      new CharacterTipsInfo (
          tips_id: 1001UL,
          name: "クロエ=ウォーカー",
          cv_name: "鈴木花子",
          desc: "冷静な判断力と果敢な胆力を併せ持つ、ラスタリア王国騎士の少女。\n孤児だったが、光国騎士団長ダグラスに引き取られ、同じダグラスの養子であるアルスと切磋琢磨して育った。"),
      new CharacterTipsInfo (
          tips_id: 1002UL,
          name: "シエル=ルミナス",
          cv_name: "高橋美咲",
          desc: "思いやりにあふれ民に慕われる、ラスタリア王女。\nふだんはおっとりとしているが、その胸には強い意志を秘めており、決断力・行動力に優れる。"),
      new CharacterTipsInfo (
          tips_id: 1004UL,
          name: "ダグラス=ウォーカー",
          cv_name: "田中健司",
          desc: "熟練の技量に裏打ちされた貫禄を持つ、ラスタリア王国騎士団長。\n心技体、いずれも達人と呼ぶにふさわしいレベルに達した猛者で、国王ローランの右腕と目されている。"),
      new CharacterTipsInfo (
          tips_id: 1005UL,
          name: "シリウス=ラインハイト",
          cv_name: "伊藤誠二",
          desc: "温和な性格だがダグラスに次ぐ剣の腕を誇る、ラスタリア王国騎士。\nアルスの良き兄貴分であり、アルスが悩みごとを抱えているときは、ささやかながらも適切な助言を与えてきた。"),
    };
  }

  /// <summary>
  /// Fixed list of twelve loading tips, with ids 1 to 12, rebuilt on every call.
  /// </summary>
  public DownloadTipsInfo[] GetDownloadTipsInfos () {
    return new DownloadTipsInfo[] {
      new DownloadTipsInfo (
          tips_id: 1UL,
          title: "奥義連携",
          body: "奥義連携が発生すると、後続で発生した奥義の効果が上昇するクル。後に発動した奥義ほど、上昇する値が大きくなるクル。"),
      new DownloadTipsInfo (
          tips_id: 2UL,
          title: "アルテマブレイク",
          body: "奥義が4連携すると、究極奥義（アルテマブレイク）が発動するクル。発動属性の属性値の合計が高いほど大ダメージだクル！"),
      new DownloadTipsInfo (
          tips_id: 3UL,
          title: "スキルレベル",
          body: "同じスキルを持つ装備を強化合成すると、確率でスキルレベルがアップするクル。スキルレベルが高いほど、スキルの効果が高くなるクル。"),
      new DownloadTipsInfo (
          tips_id: 4UL,
          title: "コンティニューボーナス",
          body: "コンティニューすると、全キャラクターのHPと状態異常が全回復し、さらにステータスが上昇した状態でそのバトルを再開できるクル。"),
      new DownloadTipsInfo (
          tips_id: 5UL,
          title: "ダメージリミット",
          body: "オートスキルやアクティブスキルによる攻撃ダメージには上限があるクル。ダメージ上限値を上昇させるスキルでさらに大ダメージを与えようクル！"),
      new DownloadTipsInfo (
          tips_id: 6UL,
          title: "アクセサリー",
          body: "武器だけでなく、アクセサリーの装備も忘れずにクル！アクセサリーは、協力プレイやイベントクエストでゲットできるクル！"),
      new DownloadTipsInfo (
          tips_id: 7UL,
          title: "ステータスアップアイテム",
          body: "この世界には、ステータスの上限値を上昇させる「種」アイテムが存在するクル。キャラクターによって上昇する値が変わってくるんだクル。"),
      new DownloadTipsInfo (
          tips_id: 8UL,
          title: "キャラクターのタイプ①",
          body: "キャラクターには、攻撃や防御、回復などそれぞれ得意な役割があるクル。キャラクターのステータスを見極めてうまく使いこなそうクル！"),
      new DownloadTipsInfo (
          tips_id: 9UL,
          title: "キャラクターのタイプ②",
          body: "物理攻撃力や魔法攻撃力が高いキャラクターはアタッカー向きだクル。強いスキルでどんどんモンスターを攻撃しようクル！"),
      new DownloadTipsInfo (
          tips_id: 10UL,
          title: "キャラクターのタイプ③",
          body: "HPが低く、魔法系ステータスが高いキャラクターはヒーラー向きだクル。回復スキルを使って仲間を助けようクル！"),
      new DownloadTipsInfo (
          tips_id: 11UL,
          title: "キャラクターのタイプ④",
          body: "HPや物理防御力が高いキャラクターは、ディフェンダー向きだクル。壁役となってモンスターの攻撃を受け止めて仲間を守ろうクル！"),
      new DownloadTipsInfo (
          tips_id: 12UL,
          title: "クエストがクリアできない時は",
          body: "アルテマロードやメタルロードなどのイベントクエストに参加して、キャラクターや装備のレアリティ、レベルをあげようクル！"),
    };
  }

  /// <summary>
  /// Uses id 0, outside the 1–12 range of GetDownloadTipsInfos, with localized title and body.
  /// </summary>
  public DownloadTipsInfo GetDownloadTipsInfoForTutorialBattle() {
    return new DownloadTipsInfo(
        tips_id: 0UL,
        title: Localization.Get("DIC_TUTORIAL_BATTLE_DOWNLOAD_TIPS_INFO_TITLE"),
        body: Localization.Get("DIC_TUTORIAL_BATTLE_DOWNLOAD_TIPS_INFO_DETAIL")
    );
  }

  /// <summary>
  /// Accumulates fractional progress and reports only whole-percent changes, so per-record upserts
  /// don't flood the caller with callbacks.
  /// </summary>
  private class Progless {
    private float currentPercent;
    /// <summary>
    /// Starts at 0, so the first Increment always reports, since the initial percent is above 0.
    /// </summary>
    private int currentPercentInt;
    private float plusPercent;
    private Action<int> onUpdatingCallback;

    public Progless(int initialPercent, float plusPercent, Action<int> onUpdatingCallback) {
      this.currentPercent = initialPercent;
      this.plusPercent = plusPercent;
      this.onUpdatingCallback = onUpdatingCallback;
    }

    /// <summary>
    /// Example: starting at 35 with a step of 0.1, the first call gives 35.1 and reports 35.
    /// Further reports come only as the integer part changes, about every tenth call.
    /// </summary>
    public void Increment() {
      currentPercent += plusPercent;
      if (currentPercentInt != (int)currentPercent) {
        currentPercentInt = (int)currentPercent;
        new MainThreadTask<int>(onUpdatingCallback, currentPercentInt).Start();
      }
    }
  }
}
