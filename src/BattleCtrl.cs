/*
 * Runs the battle page. It loads resources and units, reads server protocols from a connecter and
 * plays their results on screen. Each frame, Update collects dead units and lets ProcessProtocol
 * take at most one queued protocol, filtered by the current BattleMode. It then sends deferred
 * skill orders and drains the per-unit state-change queues one event per unit; LateUpdate pushes
 * soldier data to the UI. Longer flows run as coroutines that switch BattleMode and are fed
 * through their own protocol queues: setup, wave entrances, special-skill chains, the continue
 * prompt, reconnection and the result. battleUnitMap, keyed by unit ID, is the state most methods
 * share, and OnDeactive tears all of it down.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

using UnityEngine;

/// <summary>
/// 画面(Page)と挙動(Event)の橋渡しおよび画面在籍中の根幹処理の実行
/// </summary>
public class BattleCtrl : BasePageCtrl, IBackKeyEventReceiver
{
    /// <summary>
    /// 標的ポインタのリソースパス.
    /// </summary>
    private const string RES_POINTER_PATH = "PageBattle/TargetPointer/Pointer";

    /// <summary>
    /// 影リソースのパス
    /// </summary>
    private const string RES_SHADOW_PATH = "PageBattle/Shadow/ShadowProjector";

    /// <summary>
    /// スキルエフェクトリソースのパス.
    /// </summary>
    private const string RES_EXEC_SKILL_EFF_PATH = "PageBattle/Effect/ExecSkill_2/Eff_aura_base_n";

    /// <summary>
    /// USMプレイヤーのリソースパス
    /// </summary>
    private const string RES_USM_PLYAER_PATH = "PageCommon/USMPlayer";

    /// <summary>
    /// カメラワークオブジェクトのパス
    /// </summary>
    private const string RES_CAMERA_WORK_PATH = "PageBattle/CameraWork/BattleCameraWork";

    /// <summary>
    /// 標的ポインタのリソースキー名
    /// </summary>
    private const string RES_KEY_POINTER = "pointer";

    /// <summary>
    /// UIリソースキー名
    /// </summary>
    private const string RES_KEY_UI = "ui_battle";

    /// <summary>
    /// チャットUIリソースキー名
    /// </summary>
    private const string RES_KEY_CHAT_UI = "ui_battle_chat";

    /// <summary>
    /// 影リソースのキー
    /// </summary>
    private const string RES_KEY_SHADOW = "ui_battle_shadow";

    /// <summary>
    /// スキルエフェクトリソースキー名
    /// </summary>
    private const string RES_KEY_EXEC_SKILL_EFF = "battle_eff_exec_skill";

    /// <summary>
    /// USMプレイヤーリソースキー名
    /// </summary>
    private const string RES_KEY_USM_PLYAER = "bt_usm_player";

    /// <summary>
    /// カメラワークオブジェクトのリソースキー名
    /// </summary>
    private const string RES_KEY_CAMERA_WORK = "battle_camera_work";

    /// <summary>
    /// 敵登場演出リソースのパス
    /// </summary>
    private const string RES_PATH_ENNEMY_SPAWN_EFF = "PageBattle/Effect/EnemySpawnEff/Circle_emargence";

    /// <summary>
    /// 敵登場演出エフェクトのリソースキー名
    /// </summary>
    private const string RES_KEY_ENNEMY_SPAWN_EFF = "battle_enemy_spawn_eff";

    /// <summary>
    /// 敵退場演出エフェクトのリソースのパス
    /// </summary>
    private const string RES_PATH_ENNEMY_EXEC_VANISH_EFF = "PageBattle/Effect/ExecVanish/Dust_vanish";

    /// <summary>
    /// 敵退場演出エフェクトのリソースキー名 
    /// </summary>
    private const string RES_KEY_ENNEMY_EXEC_VANISH_EFF = "battle_enemy_exec_vanish_eff";

    /// <summary>
    /// 「続けますか？」画面プレファブのリソースパス
    /// </summary>
    private const string RES_PATH_CONTINUE_UI = "PageBattle/UIPageBattleContinue";

    /// <summary>
    /// 「続けますか？」画面プレファブのリソースキー名
    /// </summary>
    private const string RES_KEY_CONTINUE_UI = "ui_page_battle_continue";

    /// <summary>
    /// 指定ユニットがスキル発動した時の攻撃モーションアニメーション1のリソースパス
    /// </summary>
    private const string RES_PATHKEY_UNIT_1_STEP_ANIME = "PageBattle/UnitAnime/step1";

    /// <summary>
    /// 指定ユニットがスキル発動した時の攻撃モーションアニメーション2のリソースパス
    /// </summary>
    private const string RES_PATHKEY_UNIT_2_STEP_ANIME = "PageBattle/UnitAnime/step2";

    /// <summary>
    /// 指定ユニットがスキル発動した時の攻撃モーションアニメーション3のリソースパス
    /// </summary>
    private const string RES_PATHKEY_UNIT_3_STEP_ANIME = "PageBattle/UnitAnime/step3";

    /// <summary>
    /// 指定ユニットがスキル発動した時の攻撃モーションアニメーション4のリソースパス
    /// </summary>
    private const string RES_PATHKEY_UNIT_4_STEP_ANIME = "PageBattle/UnitAnime/step4";

    /// <summary>
    /// 「続けますか？」画面のリソース参照情報
    /// </summary>
    readonly ResMng.Item[] RES_ITEMS_CONTINUE_UI = new ResMng.Item[] {
        new ResMng.Item(RES_KEY_CONTINUE_UI, RES_PATH_CONTINUE_UI),
    };

    /// <summary>
    /// Battle model holding soldiers, waves and SP. It comes from the tutorial connecter or from
    /// the battle request reply, and OnDeactive sets it to null, after which Update and LateUpdate
    /// stop because the mode is Closing.
    /// </summary>
    private BattleInfo battleInfo;
    /// <summary>
    /// Created once bundles have loaded. Player units, enemies, pointers, the field, camera work
    /// and the skill effect player all end up under it, so destroying it in OnDeactive removes them
    /// together.
    /// </summary>
    private GameObject worldRoot;
    private GameObject field;
    private UnitCtrl unitCtrl;
    private UIPageBattle ui;
    private UIPageBattleContinue continueUI;
    private UIPageBattleChat uiChat;

    /// <summary>
    /// UIの更新が必要な戦闘モードかどうか
    /// </summary>
    private bool isNeedUIUpdate;

    /// <summary>
    /// Unit ID to on-screen unit, for players and enemies alike. A unit missing from this map is
    /// treated as gone: its queued state changes are dropped and its deferred skill order is
    /// cancelled. Enemies are removed when they die; players stay so they can be resurrected.
    /// </summary>
    private Dictionary<ulong, BattleUnit> battleUnitMap = new Dictionary<ulong, BattleUnit>();

    /// <summary>
    /// Filled during setup only for leader units. Chat and stamps from a player ID that is not a
    /// key here are ignored, because the chat bubble needs that leader's body ID.
    /// </summary>
    private Dictionary<ulong, BattleUnit> leaderSoldierMap = new Dictionary<ulong, BattleUnit>(); //プレイヤー[player.ID]に対し出撃している兵士のリスト
    /// <summary>
    /// Filled during setup from SoldierInfo.IsOperable. When an enemy target is chosen, SetTarget
    /// sends one target order per entry.
    /// </summary>
    private Dictionary<ulong, BattleUnit> operableSoldierMap = new Dictionary<ulong, BattleUnit>(); //兵士ID[UnitID]をキーにして操作可能兵士が格納される
    /// <summary>
    /// Rebuilt with one empty queue per soldier when setup finishes, enemies of later waves
    /// included. Update consumes at most one event per queue per frame, and only while that unit is
    /// idle, so one unit's events never overlap.
    /// </summary>
    private Dictionary<ulong, Queue<BPBattleStateChanged>> bscQueueMap = new Dictionary<ulong, Queue<BPBattleStateChanged>>(); //兵士ID[UnitID]をキーに、データインテグリティを保つためのキューが値に格納される.

    /// <summary>
    /// Holds at most one pending order per unit, because OnUseSkill writes by key. A newer tap
    /// replaces the older order, and MoveNextWave clears the whole map when a wave ends.
    /// </summary>
    private Dictionary<ulong, SendDelaySkill> delayExecSkillMap = new Dictionary<ulong, SendDelaySkill>(); //スキル発動指示待ちのマップ（スキル IDを発動することは決定しているが、その指示には待機時間がもうけられている場合に、ここに積む。）

    /// <summary>
    /// Source of every protocol and sink for every command. It is replaced by the Socket setter or
    /// by SetupTutorialBattle, and each replacement is wired to this page's handlers.
    /// </summary>
    [SerializeField]
    private BaseConnecter conn;
    /// <summary>
    /// Backing field only; write through BattleMode so that the recast pause and isNeedUIUpdate
    /// change with it.
    /// </summary>
    [SerializeField]
    private BattleModeType _battleMode;
    /// <summary>
    /// スキルエフェクトプレイヤー
    /// </summary>
    private SkillEffPlayer skillEffPlayer;
    /// <summary>
    /// The two pointers mark the current enemy and player targets. GetTarget treats their
    /// TargetBattleUnit as the current choice before falling back to auto-selection.
    /// </summary>
    private UITargetPointer enemyPointer;
    private UITargetPointer playerPointer;
    /// <summary>
    /// USMプレイヤーオブジェクト
    /// </summary>
    private USMPlayer usmPlayer;

    /// <summary>
    /// カメラワーク
    /// </summary>
    private BattleCameraWork cameraWork;

    /// <summary>
    /// 「続行」シーケンスのキュー。これが設定されたときは続行シーケンス中にあり、操作できない。
    /// </summary>
    private Queue<BPProtocol> currentContinueSequenceQueue;
    /// <summary>
    /// 特殊スキル発動時のキュー。これが設定されたとき、連鎖数が継続中であり、操作できない。
    /// </summary>
    private Queue<BPProtocol> currentSpecialSkillInvokeQueue;

    /// <summary>
    /// 特殊スキル発動通知に対して、特殊スキルエフェクト完了後（つまり隙間なく）にコールバックが発生する。
    /// </summary>
    public event Action OnSpecialSkillInvoked;

    /// <summary>
    /// 棄権ダイアログ.
    /// </summary>
    private UIDialog retireDialog;

    /// <summary>
    /// Player IDs that have reported Completed. When the count reaches the room's member count, the
    /// mode becomes InitializedAllPlayer, which the end of _StartSetupResources waits for.
    /// </summary>
    private List<ulong> initializedPlayerIDList = new List<ulong>();

    /// <summary>
    /// 戦闘中にロードしたアセットバンドルのキー
    /// </summary>
    private List<string> assetbundleKeys = new List<string>();

    /// <summary>
    /// The room socket this page holds. Depending on where the battle ends, it is closed or handed
    /// to the next page. It is separate from conn, which can be a tutorial connecter with no socket
    /// stored here.
    /// </summary>
    private RoomSocket _socket;

    //戦闘モード
    private BattleModeType BattleMode
    {
        get
        {
            return _battleMode;
        }
        set
        {
            _battleMode = value;

            if (ui)
            {
                // Skill recast timers run only in plain Battling. Special chains, the continue
                // prompt, wave moves, loading and the result all pause them.
                ui.PauseRecast = value != BattleModeType.Battling;
            }

            // The modes listed here make LateUpdate redraw unit status. Closing, Ready, ResumStart
            // and Resuming fall to the default and skip the redraw.
            switch (_battleMode)
            {
                case BattleModeType.InitializedBattle:
                case BattleModeType.InitializedAllPlayer:
                case BattleModeType.MovingWave:
                case BattleModeType.InitializedWave:
                case BattleModeType.Battling:
                case BattleModeType.BattlingAndInSPSkillChain:
                case BattleModeType.BattlingAndInContinue:
                case BattleModeType.Result:
                    isNeedUIUpdate = true;
                    break;
                default:
                    isNeedUIUpdate = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Socketの設定と戦闘モードをReadyに設定する.
    /// </summary>
    public RoomSocket Socket
    {
        set
        {
            // The old connecter is always destroyed first, so assigning null just drops the
            // connecter. _socket is not touched in the null case, which is why CloseSocket clears
            // it separately.
            if(conn != null)
            {
                Destroy(conn);
                conn = null;
            }

            if(value != null)
            {
                // Each socket gets a fresh MultiConnecter, wired to this page's handlers before
                // the mode returns to Ready. In Ready, ProcessProtocol accepts only start-up
                // protocols.
                conn = gameObject.AddComponent<MultiConnecter>();
                conn.Setup(value);
                conn.OnChatMsg = ShowChat;
                conn.OnEmoMsg = ShowEmoticon;
                conn.OnUseSkillResult = OnUseSkillResult;
                conn.OnMaintenance = OnMaintenanceProtocol;
                conn.OnRetire = OnRetireProtocol;
                conn.OnErrorProtocol = OnErrorProtocol;
                conn.OnClosedCallback = OnClosedConnecter;
                _socket = value;

                BattleMode = BattleModeType.Ready;
            }
        }
    }

    /// <summary>
    /// チュートリアル戦闘でセットアップを行う.
    /// </summary>
    public void SetupTutorialBattle(Action OnTutorialBattleFinished)
    {
        // Stored for ScreenTransitionToResult, which calls it instead of changing page when a
        // tutorial battle ends.
        this.OnTutorialBattleFinished = OnTutorialBattleFinished;

        if (conn)
        {
            Destroy(conn);
        }

        // Unlike the Socket setter, no maintenance or retire handler is wired here. battleInfo is
        // taken from the connecter itself instead of being requested from the server, so resource
        // setup can start at once.
        TutorialConnecter con = gameObject.AddComponent<TutorialConnecter>();
        con.Setup(Main.Res, Main.Scenario);
        con.OnChatMsg = ShowChat;
        con.OnEmoMsg = ShowEmoticon;
        con.OnUseSkillResult = OnUseSkillResult;
        con.OnErrorProtocol = OnErrorProtocol;
        con.OnClosedCallback = OnClosedConnecter;

        conn = con;
        BattleMode = BattleModeType.Ready;

        Main.ChangeTargetFrameRate(VSyncType.OffVsync, TargetFrameRateType.EffectPage);
        initializedPlayerIDList.Clear();

        battleInfo = con.battleInfo;
        StartCoroutine(_StartSetupResources());
    }

    void Awake()
    {
        // UnitCtrl must be on the same object; _StartSetupResources uses it to build the player
        // units.
        unitCtrl = GetComponent<UnitCtrl>();
    }

    void Update()
    {
        // After OnDeactive or a maintenance notice, nothing else runs per frame.
        if (BattleMode == BattleModeType.Closing)
        {
            return;
        }

        // 死亡した兵士の回収
        DeadUnitCollection();

        // Runs before the mode switch, so even in BattlingAndInContinue one protocol per frame is
        // still taken and routed into the continue sequence.
        ProcessProtocol();

        switch (BattleMode)
        {
            case BattleModeType.Ready:
                break;

            case BattleModeType.BattlingAndInContinue:
                //続行選択中はサーバ通信から伝わっているプロトコルの処理をしない.
                return;

            case BattleModeType.Battling:
            case BattleModeType.BattlingAndInSPSkillChain: //最初の特殊スキルを受け取って、特殊スキル発動シーケンスの最中に、
                //送信してもよい一時停止中のスキル発動指令があったらそれを送る
                if (delayExecSkillMap.Count > 0)
                {
                    // Keys are copied to an array because entries are removed inside the loop, and
                    // removing while enumerating the dictionary would throw.
                    ulong[] executableTriggerUnitIDList = new ulong[delayExecSkillMap.Keys.Count];
                    delayExecSkillMap.Keys.CopyTo(executableTriggerUnitIDList, 0);

                    foreach (ulong unitID in executableTriggerUnitIDList)
                    {
                        BattleUnit battleUnit;
                        var sendData = delayExecSkillMap[unitID];

                        //すでにスキル発動指示が出せなくなっている場合はその送信を取りやめる
                        if (!battleUnitMap.TryGetValue(unitID, out battleUnit))
                        {
                            delayExecSkillMap.Remove(unitID);
                            continue;
                        }

                        //スキルポイント不足の場合はその送信を取りやめる
                        if (sendData.skillPointCost > battleInfo.SP)
                        {
                            delayExecSkillMap.Remove(unitID);
                            continue;
                        }

                        //しばらく（ある程度時間がたてば）していればスキル発動指示できる（アクション中や詠唱中は、まだだめ）
                        if (!battleUnit.IsPlayingAction && battleUnit.IsBreath)
                        {
                            //特殊スキル再発動時にスキルが発動していない場合（チェインとチェインの間）は操作防ぐ為、特別スキル以外発動させない
                            if (BattleMode == BattleModeType.BattlingAndInSPSkillChain && sendData.skillNumber != 200)
                            {
                                continue;
                            }

                            //次の戦闘ステータス変化イベントが送られてくるまでの間に再詠唱がくるくるするので、ここで先に詠唱開始表示
                            ui.UpdateWhenSendSkill(unitID, sendData.skillNumber);

                            //送る
                            conn.UseSkill(unitID, sendData.skillNumber, sendData.targetUnitID);
                            // Removed only after sending, so each queued order is sent once.
                            delayExecSkillMap.Remove(unitID);
                        }
                    }
                }

                /*
                 * 状態変化プロトコルの処理
                 * 兵士ID（UnitID）ごとに用意されたキューに溜まったプロトコルを先入れ先出し（FIFO）で処理する.
                 * 処理するごとにキューから除かれて、処理対象プロトコルが消費されていく.
                 */
                foreach (Queue<BPBattleStateChanged> bscQueue in bscQueueMap.Values)
                {
                    if (bscQueue.Count == 0)
                    {
                        continue;
                    }

                    var bsc = bscQueue.Peek();
                    BattleUnit battleUnit;

                    // The head event is looked up by its trigger, so one missing unit clears its
                    // queue one event per frame.
                    if (!battleUnitMap.TryGetValue(bsc.trigger.id, out battleUnit))
                    {
                        //敵は退却後、表示を削除するので削除
                        bscQueue.Dequeue();
                        continue;
                    }

                    // Only an idle unit, breathing or casting and not acting, consumes its head
                    // event. Otherwise the event waits at the head until a later frame.
                    if (!battleUnit.IsPlayingAction && (battleUnit.IsBreath || battleUnit.IsCasting))
                    {
                        //2回同時に処理すると、スペシャルスキル時の状態が壊れうるので、1回の処理につき、1イベントだけ処理する、同じユニットの2イベント同時処理はできない。
                        ProcessBattleStateChangeProtocol(bsc);
                        bscQueue.Dequeue();
                    }
                }
                break;
            case BattleModeType.Result:
                break;
        }
    }

    /// <summary>
    /// UIの更新
    /// </summary>
    void LateUpdate()
    {
        if (BattleMode == BattleModeType.Closing)
        {
            return;
        }

        if (isNeedUIUpdate)
        {
            if (battleInfo != null)
            {
                // Covers players and enemies. Soldiers without an on-screen unit, such as enemies
                // already removed after death, are skipped.
                SoldierInfo[] allySoldierInfoList = battleInfo.AllSoldiers;

                foreach (SoldierInfo soldier in allySoldierInfoList)
                {
                    BattleUnit battleUnit;
                    if (battleUnitMap.TryGetValue(soldier.UnitID, out battleUnit))
                    {
                        // GetTarget receives isAutoSelect here, so redrawing the UI can also pick
                        // a new target. Player targets are re-picked only while battling, and
                        // enemy targets in every mode except a wave move.
                        ui.UpdateUI( //戦闘ステータス画面に核UnitのUI（HP、Stunやアイコン等）情報を反映.
                                soldier,
                                battleUnit,
                                WorldToUIPosition(battleUnit.transform.position),
                                WorldToUIPosition(battleUnit.TopWorldPosition),
                                WorldToUIPosition(battleUnit.CenterWorldPosition),
                                GetTarget(BattleUnit.UnitType.Player, BattleMode == BattleModeType.Battling || BattleMode == BattleModeType.BattlingAndInSPSkillChain),
                                GetTarget(BattleUnit.UnitType.Enemy, BattleMode != BattleModeType.MovingWave),
                                leaderSoldierMap.ContainsValue(battleUnit)
                            );
                    }
                }
                // The SP gauge is refreshed even when no soldier has a unit on screen.
                ui.SetSkillPoint(battleInfo.SP);
            }
            ui.UpdateSkillButton(delayExecSkillMap); //SKILLボタンにもUI更新.
        }
    }

    /// <summary>
    /// Called by a unit when its death animation ends. It marks the unit Dead, launches drop
    /// effects from its local position and destroys enemy objects; player objects are kept so
    /// continue and resurrection can revive them.
    /// </summary>
    private void DeadFinishDelegate(BattleUnit battleUnit)
    {
        battleUnit.state = BattleUnit.State.Dead;
        ShowDropItem(battleUnit.transform.localPosition, battleInfo.GetDropInfos(battleUnit.UnitID));

        if (battleUnit.Type == BattleUnit.UnitType.Enemy)
        {
            Destroy(battleUnit.gameObject);
        }
    }

    /// <summary>
    /// Projects a world point to screen space, sets depth to 0 and lets the resource manager map it
    /// into UI coordinates for status bars and balloons.
    /// </summary>
    private Vector3 WorldToUIPosition(Vector3 position)
    {
        Vector3 pos = Camera.main.WorldToScreenPoint(position);
        pos.z = 0;
        return Main.Res.TransformUIPosition(pos);
    }

    /*-- IPageCtrl --*/
    public override void OnActive(Type oldCtrl, IPageEvent pageEvent)
    {
        base.OnActive(oldCtrl, pageEvent);
        // Every activation starts in Ready, so early protocols such as state changes stay queued
        // until the battle is set up.
        BattleMode = BattleModeType.Ready;

        //自動消灯機能をOFF
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        //2度以上通らない想定
        AudioPlayer.GetInstance().UnloadAllBGM();

        GC.Collect();

        Main.ChangeTargetFrameRate(VSyncType.OffVsync, TargetFrameRateType.EffectPage);
    }

    public override void OnDeactive(Type newCtrl)
    {
        base.OnDeactive(newCtrl);

        // そもそも作ってないUIを呼び出してしまう、などの問題が出るのでここで強制終了しておく
        StopAllCoroutines();
        // Closing stops Update and LateUpdate. It also makes OnClosedConnecter return at once when
        // the socket is closed later in this method.
        BattleMode = BattleModeType.Closing;

        // チャットの入力状態が残ったままだとグレーアウトされてしまうため、
        // 画面破棄を持ってメインカメラを有効にすることで完全に死ぬ前に本来のゲームへ描画を戻す
        Main.Cam.gameObject.SetActive(true);

        // チャットを破棄
        if (uiChat)
        {
            uiChat = null;
        }
        // カメラワークを破棄
        if (cameraWork)
        {
            Destroy(cameraWork.gameObject);
            cameraWork = null;
        }
        // リタイアダイアログを消す
        CloseRetireDialog();
        // 「続けますか？」ダイアログを閉じる
        CloseContinueUI();

        if (ui)
        {
            ui = null;
        }

        // Voices and the field bundle are found through battleInfo, so they are released before it
        // is cleared below.
        if (battleInfo != null)
        {
            // ボイスのアンロードは戦闘終了時のみ
            for (var i = 0; i < battleInfo.Players.Length; i++)
            {
                var si = battleInfo.Players[i];
                AudioPlayer.GetInstance().UnloadVoice(si.UnitInfo.BodyID);
            }

            Main.Res.Unload(BattleCommon.FieldAssetBundleName(battleInfo.FieldID));
        }
        battleInfo = null;

        // Each resource key loaded by _StartSetupResources is released here. A key added there
        // needs a matching unload in this list.
        Main.Res.DestroyUI(RES_KEY_UI, true);
        Main.Res.DestroyUI(RES_KEY_CHAT_UI, true);
        Main.Res.Unload(RES_KEY_POINTER);
        Main.Res.Unload(RES_KEY_SHADOW);
        Main.Res.Unload(RES_KEY_USM_PLYAER);
        Main.Res.Unload(RES_KEY_CAMERA_WORK);
        Main.Res.Unload(RES_KEY_ENNEMY_SPAWN_EFF);
        Main.Res.Unload(RES_KEY_ENNEMY_EXEC_VANISH_EFF);
        Main.Res.Unload(RES_KEY_EXEC_SKILL_EFF);
        Main.Res.Unload(RES_PATHKEY_UNIT_1_STEP_ANIME);
        Main.Res.Unload(RES_PATHKEY_UNIT_2_STEP_ANIME);
        Main.Res.Unload(RES_PATHKEY_UNIT_3_STEP_ANIME);
        Main.Res.Unload(RES_PATHKEY_UNIT_4_STEP_ANIME);
        
        if( field != null)
        {
            Destroy( field);
        }
        if (enemyPointer)
        {
            Destroy(enemyPointer.gameObject);
        }

        if (playerPointer)
        {
            Destroy(playerPointer.gameObject);
        }

        if (usmPlayer)
        {
            Destroy(usmPlayer.gameObject);
        }

        if (skillEffPlayer)
        {
            Destroy(skillEffPlayer.gameObject);
        }

        // インゲーム終了したらユニットの消去処理を行う
        foreach (BattleUnit unit in battleUnitMap.Values)
        {
            Destroy(unit.gameObject);
        }

        battleUnitMap.Clear();
        leaderSoldierMap.Clear();
        operableSoldierMap.Clear();
        bscQueueMap.Clear();
        delayExecSkillMap.Clear();

        // ASSETバンドルをアンロードする
        for (var i = 0; i < assetbundleKeys.Count; i++)
        {
            Main.Res.Bundle.Unload(assetbundleKeys[i], false);
        }
        assetbundleKeys.Clear();

        // 【重要】
        // RoomLobby に戻る場合のみ Socket の開放をしない
        if (newCtrl != typeof(MultiRoomLobbyCtrl))
        {
            if (_socket != null) // 【重要】保持している Socketの Close
            {
                CloseSocket();
            }
            // Also runs when the socket was already closed, so the connecter is always removed
            // before the page is left.
            this.Socket = null;
        }

        // Removes player units, enemies, pointers, field and camera work together, since all were
        // parented under it.
        Destroy(worldRoot);

        //自動消灯機能をONの状態に
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    /// <summary>
    /// Starts the death sequence for a unit whose soldier data says it is dead, but only once its
    /// state-change queue is empty and it is idle, so pending hits play before it falls. A unit
    /// already dead or acting is skipped and checked again next frame.
    /// </summary>
    private void DeadUnitCollection()
    {
        //this.battleUnitMap.Valuesをそのまま回しながら削除するとエラーになるので、配列に変換したうえでループさせる.
        BattleUnit[] battleUnitList = new BattleUnit[battleUnitMap.Values.Count];
        battleUnitMap.Values.CopyTo(battleUnitList, 0);

        foreach (BattleUnit unit in battleUnitList)
        {
            // The unit array is a copy, because StartDeadingEnemy can remove entries from
            // battleUnitMap while this loop runs.
            SoldierInfo si = battleInfo.GetSoldier(unit.UnitID);
            if (si.IsDead && bscQueueMap[unit.UnitID].Count <= 0
                && !unit.IsPlayingAction && !unit.IsDead)
            {
                if (unit.IsBreath || unit.IsCasting)
                {
                    if (unit.Type == BattleUnit.UnitType.Player)
                    {
                        StartCoroutine(StartDeadingPlayer(si, unit));
                    }
                    else
                    {
                        StartCoroutine(StartDeadingEnemy(si, unit));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Player death. The unit is marked BecomingDead, its voice plays and its flick cell is
    /// disabled. GetTarget is asked to exclude dead units so the player target can move off it. The
    /// unit stays in battleUnitMap for later resurrection.
    /// </summary>
    private IEnumerator StartDeadingPlayer(SoldierInfo soldierInfo, BattleUnit battleUnit)
    {
        battleUnit.state = BattleUnit.State.BecomingDead;
        PlayVoiceDead(soldierInfo.UnitInfo.BodyID);
        ui.DisableFlickCell(battleUnit.UnitID);
        GetTarget(battleUnit.Type, enableExcludeDied: true);
        battleUnit.PlayDeadAction(DeadFinishDelegate);
        yield return null;
    }

    /// <summary>
    /// Enemy removal, used for normal death and, with isMomentarily, to clear a wave instantly on
    /// resume. Both paths take the unit out of battleUnitMap and remove its status and scope UI
    /// before DeadFinishDelegate destroys it. The normal path first waits 0.3 s and then plays
    /// voice, sound and a vanish effect.
    /// </summary>
    private IEnumerator StartDeadingEnemy(SoldierInfo soldierInfo, BattleUnit battleUnit, bool isMomentarily = false)
    {
        // Returns at once for a destroyed unit or one that is no longer alive, so a second call
        // for the same unit does nothing.
        if (battleUnit == null || !battleUnit.IsAlive)
        {
            yield break;
        }

        battleUnit.state = BattleUnit.State.BecomingDead;

        // アニメーションを行わない
        if (isMomentarily)
        {
            battleUnitMap.Remove(battleUnit.UnitID);
            ui.RemoveUnitStatus(battleUnit.UnitID);
            ui.RemoveScope(battleUnit.UnitID);
            GetTarget(battleUnit.Type);
            DeadFinishDelegate(battleUnit);
            yield break;
        }

        yield return new WaitForSeconds(0.3f); // 0.3秒くらい遅らせる
        battleUnitMap.Remove(battleUnit.UnitID);
        ui.RemoveUnitStatus(battleUnit.UnitID);
        ui.RemoveScope(battleUnit.UnitID);
        if (battleUnit.CharaID != 0)
        {
            PlayVoiceDead(battleUnit.CharaID);
        }
        if (soldierInfo.IsBoss)
        {
            PlaySE(SeType.SeBattleDisappearBoss);
        }
        else
        {
            PlaySE(SeType.SeBattleDisappearMonster);
        }
        // The effect is created under the unit to take its position, then detached so it survives
        // the unit's destruction, and it is destroyed after 3 seconds.
        GameObject effGo = U.Instantiate(Main.Res.Get(RES_KEY_ENNEMY_EXEC_VANISH_EFF), battleUnit.transform);
        effGo.transform.parent = null;
        ParticleSystem[] particles = effGo.GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particles)
        {
            particle.Play();
        }
        Destroy(effGo, 3.0f);
        // The unit has already left the map, so any replacement GetTarget picks comes from the
        // remaining enemies.
        GetTarget(battleUnit.Type);
        battleUnit.PlayDeadAction(DeadFinishDelegate, soldierInfo.IsBoss);
    }

    /// <summary>
    /// Handles the head of the connecter's queue, at most once per frame. The mode switch first
    /// decides whether the head is accepted. Returning early leaves it queued for a later frame, so
    /// a protocol a mode does not take waits instead of being lost. ResumStart is the exception: it
    /// discards everything until the battle dump. Accepted protocols are dispatched by type and
    /// dequeued at the end, unless a branch returns early to wait for animations.
    /// </summary>
    private void ProcessProtocol()
    {
        if (conn == null)
        {
            return;
        }

        var peek = conn.Peek();
        if (peek == null)
        {
            return;
        }

        // Plain Battling has no case here, so it accepts every protocol type.
        switch (BattleMode)
        {
            // ユーザが選択した「戦闘の再開」後にダンプが届く想定.
            case BattleModeType.ResumStart:
                if (!(peek is BPDumpedBattle))
                {
                    conn.Dequeue();
                    return;
                }
                break;
            // Result and Resuming hold all protocols, so nothing changes the battle while the
            // result plays or a dump is applied.
            case BattleModeType.Result:
            case BattleModeType.Resuming:
                return;
            case BattleModeType.Ready:
                // Ready accepts start-up, target and result protocols only; state changes wait
                // until setup is complete.
                if (!(peek is BPStartedBattle) && !(peek is BPCompleted) && !(peek is BPReady) && !(peek is BPSetTarget) && !(peek is BPBattleResult))
                {
                    return;
                }
                break;
            case BattleModeType.InitializedBattle:
                if (!(peek is BPCompleted) && !(peek is BPReady) && !(peek is BPSetTarget) && !(peek is BPBattleResult))
                {
                    return;
                }
                break;
            case BattleModeType.InitializedAllPlayer:
                if (!(peek is BPBattleResult))
                {
                    return;
                }
                break;
            // Nothing is taken while enemies make their entrance.
            case BattleModeType.MovingWave:
                return;
            case BattleModeType.InitializedWave:
                if (!(peek is BPReady) && !(peek is BPStartedWave) && !(peek is BPSetTarget) && !(peek is BPBattleResult))
                {
                    return;
                }
                break;
            case BattleModeType.BattlingAndInSPSkillChain:
                if (!(peek is BPEndWave) && !(peek is BPBattleResult) && !(peek is BPSPSkillInvoked) && !(peek is BPSkillChainExpired) && !(peek is BPSetTarget))
                {
                    return;
                }
                break;
            // In the continue prompt, state changes wait in the connecter; only continue traffic,
            // end protocols and targets are taken.
            case BattleModeType.BattlingAndInContinue:
                //「続ける（コンティニュー）」ラウンド中は状態を変更するプロトコルは受け取るだけ受け取ってキューに保管だけしておく
                if (!(peek is BPEndWave) && !(peek is BPBattleResult) && !(peek is BPRepliedContinue) && !(peek is BPContinued) && !(peek is BPSetTarget))
                {
                    return;
                }
                break;
        }

        // A chain-expired notice is forwarded into the running special skill sequence, and the
        // shared reference is cleared so the next chain starts a new queue. With no running chain
        // it is simply dropped.
        if (peek is BPSkillChainExpired)
        {
            //特殊スキルイベント中だったら、イベント終了後に連鎖数途切れたよ演出が出るようにキューに入れる.
            //そうでなければ'そういった特殊スキル演出が終わったんだね'ということで無視.
            if (BattleMode == BattleModeType.BattlingAndInSPSkillChain && currentSpecialSkillInvokeQueue != null)
            {
                currentSpecialSkillInvokeQueue.Enqueue((BPSkillChainExpired)peek);
                currentSpecialSkillInvokeQueue = null;
            }
        }
        else if (peek is BPSPSkillInvoked) //最初の特殊スキルイベント（BattlingAndInSPSkillChain）か、Battlingの状態で最初のSPSkillInvokedがくる
        {
            var spsp = (BPSPSkillInvoked)peek;

            // The first invocation of a chain creates a fresh queue and starts
            // StartImpositionSpecialSkill, which switches into the chain mode. Later invocations
            // are appended while that queue is open. The panel deadline is set five seconds from
            // now.
            if (spsp.IsStartOfChain) //最初.
            {
                ui.UpdateSpecialSkillChainPanel(spsp.chain.count, Time.time + 5, spsp.trigger.id, true);

                currentSpecialSkillInvokeQueue = new Queue<BPProtocol>();
                currentSpecialSkillInvokeQueue.Enqueue(spsp);
                StartCoroutine(StartImpositionSpecialSkill(currentSpecialSkillInvokeQueue));
            }
            else if (currentSpecialSkillInvokeQueue != null) //すでに特殊スキルイベント中ならイベント終了後に再度特殊スキルイベントが発生するように蓄積しておく.
            {
                currentSpecialSkillInvokeQueue.Enqueue(spsp);
                if (spsp.IsSpecialSkillInvoke) //フルスクリーン演出あり（特殊スキル発動時）
                {
                    ui.UpdateSpecialSkillChainPanel(spsp.chain.count, Time.time + 5, spsp.trigger.id, true);
                }
            }
            else
            {
                //UltimabreakはBattling時に流れてくる時があり、特殊スキルイベント中でないタイミングで来る事がある
            }
        }
        else if (peek is BPBattleStateChanged)
        {
            var bsc = (BPBattleStateChanged)peek;
            // Status-ailment damage bypasses the per-unit queues and plays at once alongside other
            // sequences. Every other state change goes into the trigger's queue.
            if (bsc.StateChangedType == BPBattleStateChangedType.DagameStatusAilment)
            {
                //状態異常ダメージは他のイベントのシーケンスと平行して処理される。
                StartCoroutine(_StartDagameStatusAilment(bsc));
            }
            else
            {
                bscQueueMap[bsc.trigger.id].Enqueue(bsc); //発動者のIDに対応するキューに、状態変化プロトコルを溜める（溜めたものはUpdate()で処理される）.
            }
        }
        else if (peek is BPSetTarget)
        {
        }
        else if (peek is BPStartedBattle) //ゲーム開始通知.
        {
            // Clears the completed-player list and requests the battle data. The success callback
            // stores the data and starts resource setup; the failure callback shuts the battle
            // down unless the app has already handled the error.
            initializedPlayerIDList.Clear();
            Main.Model.Battle.RequestBattle(((BPStartedBattle)peek).battle_id,
                conn.RoomId,
                (BattleInfo battleInfo) =>
                {
                    this.battleInfo = battleInfo;
                    StartCoroutine(_StartSetupResources());
                },
                (bool isAppHandleError) =>
                {
                    if (!isAppHandleError)
                    {
                        Main.PageUnlock(true);
                        StopAllCoroutines();
                        CloseSocket();

                        ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_INIT_FAILE_MESSAGE_FORMAT1", 9));
                    }
                }, conn.IsMulti, conn.Quest
            );
        }
        else if (peek is BPReady)
        {
            //ステージング（兵士毎の魂状態等の初期データを受信）を受信した
        }
        else if (peek is BPStartedWave)
        {
            // Wave start refreshes unit parameters and shows both pointers. Entering Battling
            // enables recasts, deferred skill orders and state-change processing.
            var startedWave = (BPStartedWave)peek;
            this.battleInfo.UpdateParameter(startedWave.units, startedWave.seq);

            enemyPointer.Hidden = false;
            playerPointer.Hidden = false;

            BattleMode = BattleModeType.Battling;
        }
        else if (peek is BPEndWave) //ウェーブ終了
        {
            // During a chain the end of wave is not applied. The chain is told to stop, and
            // because this branch returns before the dequeue, the same BPEndWave is seen again
            // once the mode is back to Battling.
            if (BattleMode == BattleModeType.BattlingAndInSPSkillChain)
            {
                //特殊スキル発動シーケンス中なら、終了後実行。
                if (currentSpecialSkillInvokeQueue != null)
                {
                    currentSpecialSkillInvokeQueue.Enqueue(new BPSkillChainExpired());
                    currentSpecialSkillInvokeQueue = null;
                }
                return;
            }
            else if (BattleMode == BattleModeType.BattlingAndInContinue)
            {
                // The continue prompt is ended the same way, and the protocol again stays queued.
                if (currentContinueSequenceQueue != null)
                {
                    currentContinueSequenceQueue.Enqueue(new BPContinueError());
                    currentContinueSequenceQueue = null;
                }
                return;
            }
            else
            {
                // イベントの遅れ対策
                // スキルエフェクト、アクション、キャスト中、状態異常ダメージに絡むイベントが終わっていないと、次に進まない
                if (isPlayingSomeAction() || isExistBattleStateChangedQueue())
                {
                    return;
                }
                // Reached only when every unit is idle and every state-change queue is empty, so
                // the last hits of the wave have finished playing.
                MoveNextWave((BPEndWave)peek);
            }
        }
        else if (peek is BPBattleResult) //クエスト終了（戦闘には関係ない成果画面表示関係に使われている）
        {
            // A result during a chain also stops the chain and stays queued for a later frame.
            if (BattleMode == BattleModeType.BattlingAndInSPSkillChain)
            {
                if (currentSpecialSkillInvokeQueue != null)
                {
                    currentSpecialSkillInvokeQueue.Enqueue(new BPSkillChainExpired());
                    currentSpecialSkillInvokeQueue = null;
                }
                return;
            }

            // A result during the continue prompt ends that sequence and returns without
            // dequeuing, so the result is handled on a later frame.
            if (currentContinueSequenceQueue != null)
            {
                //「続ける」シーケンス中に戦闘結果が届いた。
                currentContinueSequenceQueue.Enqueue(new BPContinueError());
                currentContinueSequenceQueue = null;
                return;
            }
            else
            {
                //最終演出のイベントが再生し終えたかを確認
                if (isPlayingSomeAction() || isExistBattleStateChangedQueue())
                {
                    return;
                }

                // Stops every running sequence, skill animations included, before the result
                // sequence starts.
                StopAllCoroutines();
                StartCoroutine(StartShowResult());
            }
        }
        else if (peek is BPCompleted) //ステージングを受け取ったというレスポンス
        {
            var completed = (BPCompleted)peek;

            // Repeated reports from one player count once. Example: with three members, reports
            // from A, A and B leave the count at 2; C's report brings it to 3 and sets
            // InitializedAllPlayer.
            if (completed.CompletedStatus == BPCompletedStatus.Completed) //Completed通知なので正規遷移
            {
                if (!initializedPlayerIDList.Contains(completed.player_id))
                {
                    initializedPlayerIDList.Add(completed.player_id);
                }

                if (initializedPlayerIDList.Count >= conn.MemberIds.Length)
                {
                    BattleMode = BattleModeType.InitializedAllPlayer;
                }
            }
        }
        else if (peek is BPRepliedContinue) //続ける（コンティニュー）の返信
        {
            //演出中に届いている可能性がある
            if (currentContinueSequenceQueue != null)
            {
                currentContinueSequenceQueue.Enqueue(peek);
            }
            else
            {
                //Battling中にたまたま「続ける」プロトコルが届いてしまった。
            }
        }
        else if (peek is BPContinued) //続ける（コンティニュー）があった通知
        {
            //演出中に届いている可能性がある
            if (currentContinueSequenceQueue != null)
            {
                currentContinueSequenceQueue.Enqueue(peek);
            }
            else
            {
                //Battling中にたまたま「続ける」プロトコルが届いてしまった。
            }
        }
        else if (peek is BPDumpedBattle) //任意のタイミングで再開を受け取った.
        {
            // A dump is accepted in ResumStart, in plain Battling and as a queued entry for a
            // chain.
            StartCoroutine(StartResumSequence((BPDumpedBattle)peek));
        }

        // Reached only by branches that are done with the protocol; every early return above keeps
        // it for the next frame.
        conn.Dequeue();
    }

    /// <summary>
    /// Dispatches one queued state change for an idle unit. A skill imposition starts the attack
    /// sequence, with basic attacks flagged so that voice and cast handling differ. A chant start
    /// begins the cast, and a recovery ailment only updates parameters. Special skill types are
    /// ignored here because the chain sequence plays them.
    /// </summary>
    private void ProcessBattleStateChangeProtocol(BPBattleStateChanged res)
    {
        if (res.StateChangedType == BPBattleStateChangedType.ImpositionOfSkill)
        {
            var si = battleInfo.GetSoldier(res.trigger.id);
            if (si == null)
            {
                //帰還した敵からくるできごとは無視する
                return;
            }
            // The type comes from the soldier's own skill list, so the same skill id can play
            // differently for different soldiers.
            SoldierSkillInfo.SkillType skillType = si.GetSkillType(res.skill_id); //プロトコルから発動したスキルのタイプを割り出して.
            switch (skillType)
            {
                case SoldierSkillInfo.SkillType.Attack:
                    StartCoroutine(_StartImpositionAttackSkill(res, true));
                    break;
                case SoldierSkillInfo.SkillType.MainActive1:
                case SoldierSkillInfo.SkillType.MainActive2:
                case SoldierSkillInfo.SkillType.SubActive1:
                case SoldierSkillInfo.SkillType.SubActive2:
                    StartCoroutine(_StartImpositionAttackSkill(res, false));
                    break;
                case SoldierSkillInfo.SkillType.Special:
                    break; // スペシャルスキルは自動攻撃として処理されない
            }
        }
        else if (res.StateChangedType == BPBattleStateChangedType.ChantStartOfSkill) //スキルの発動が始まったと同義
        {
            StartCoroutine(_StartChantSkill(res));
        }
        else if (res.StateChangedType == BPBattleStateChangedType.RecoveryStatusAilment) //回復の状態異常
        {
            var si = battleInfo.GetSoldier(res.trigger.id);
            if (si == null)
            {
                //帰還した敵からくるできごとは無視する
                return;
            }
            battleInfo.UpdateParameter(res.trigger, res.seq);
        }
        // 状態異常ダメージは、受信時に処理済み
        else if (res.StateChangedType == BPBattleStateChangedType.DagameStatusAilment)
        {
        }
        else if (res.StateChangedType == BPBattleStateChangedType.ImpositionOfSpecialSkill)
        {
        }
        else if (res.StateChangedType == BPBattleStateChangedType.ImpositionOfUltimateSpecialSkill)
        {
        }
    }

    //状態異常ダメージ．
    private IEnumerator _StartDagameStatusAilment(BPBattleStateChanged res)
    {
        // Plays a periodic effect, regen or poison, that a unit applies to itself. Trigger and
        // first target must both resolve to the same unit; otherwise nothing is shown or applied.
        // Parameters change only after the effect's USM finishes.
        SoldierInfo triggerSoldierInfo;
        BattleUnit triggerBattleUnit;
        if (!TryGetInfoAndUnit(res.trigger.id, out triggerSoldierInfo, out triggerBattleUnit))
        {
            yield break;
        }

        SoldierInfo targetSoldierInfo;
        BattleUnit targetBattleUnit;
        if (res.targets == null || res.targets.Length <= 0 || !TryGetInfoAndUnit(res.targets[0].id, out targetSoldierInfo, out targetBattleUnit))
        {
            yield break;
        }

        //発動者とターゲットが一致しない場合は処理しない。
        if (triggerSoldierInfo.UnitID != targetSoldierInfo.UnitID)
        {
            yield break;
        }

        BPTargetUnit target = res.targets[0];

        // Balloons for all targets appear with a 0.7 s delay, while the USM plays.
        ShowNumericBalloons(res.targets, 0.7f);

        if (target.IsRecovery) //回復
        {
            // The USM end callback clears this local, and the loop below polls it once per frame.
            bool isUsmPlaying = true;
            skillEffPlayer.PlayForSolo(new List<BattleUnit>() { targetBattleUnit }, BattleCommon.REGEN_RECOVERY_NORMAL_USM_FILE_PATH, 
                new List<SkillEffPlayer.SizeType>() { targetBattleUnit.SkillEffPlayerSoloSize }, () =>
            {
                isUsmPlaying = false;
            });
            while (isUsmPlaying)
            {
                yield return null;
            }
        }
        else if (target.IsDamage) //ダメージ
        {
            bool isUsmPlaying = true;
            skillEffPlayer.PlayForSolo(new List<BattleUnit>() { targetBattleUnit }, BattleCommon.POISON_DAMAGE_USM_FILE_PATH, 
                new List<SkillEffPlayer.SizeType>() { targetBattleUnit.SkillEffPlayerSoloSize }, () =>
            {
                isUsmPlaying = false;
            });
            while (isUsmPlaying)
            {
                yield return null;
            }

            // The damage sound follows the poison effect instead of starting with it.
            PlaySE(SeType.SeBattleDamage);

            //毒ダメージ発動時にBOSSにダメージエフェクト(UI)を表示
            if (targetSoldierInfo.IsBoss)
            {
                ui.PlayStatusDamageAnimation(targetSoldierInfo.UnitID);
            }
        }

        // Also applied when the target is flagged neither as recovery nor as damage.
        battleInfo.UpdateParameter(res.targets, res.seq);
    }

    /// <summary>
    /// Start of a cast. It applies the trigger's parameters, sets the Casting state and starts the
    /// recast UI. When the caster is a player and the skill is not the basic attack, a sound and
    /// the head effect are added.
    /// </summary>
    private IEnumerator _StartChantSkill(BPBattleStateChanged res)
    {
        SoldierInfo triggerSoldierInfo;
        BattleUnit triggerBattleUnit;
        if (!TryGetInfoAndUnit(res.trigger.id, out triggerSoldierInfo, out triggerBattleUnit))
        {
            yield break;
        }

        battleInfo.UpdateParameter(res.trigger, res.seq);
        triggerBattleUnit.state = BattleUnit.State.Casting;

        ui.StartRecast(triggerSoldierInfo.UnitID, res.skill_id);

        if (triggerBattleUnit.Type == BattleUnit.UnitType.Player && triggerSoldierInfo.GetSkillType(res.skill_id) != SoldierSkillInfo.SkillType.Attack) //自分でアクティブスキルを使った時の演出
        {
            //SE
            AudioPlayer.GetInstance().PlaySE(SeType.SeBattleSkill);

            //スキルトリガーの雰囲気表現エフェクトを味方キャラクターの頭から表示．
            triggerBattleUnit.ShowSkillEff();
        }

        //スキルのステップが0でも、次に攻撃ステップがくるので、キャストアクションしておく
        yield return StartCoroutine(triggerBattleUnit.PlayCastAction(0));
        yield return null;
    }

    /// <summary>
    /// 対象ユニットとサイズ区分のリストを作成する
    /// </summary>
    /// <param name="triggerBattleUnit"></param>
    /// <param name="bsc">リクエスト</param>
    /// <param name="skillEffect"></param>
    /// <param name="targetBattleUnitList">対象に指定するリスト</param>
    /// <param name="sizeTypeList">サイズ区分のリスト</param>
    private void CalcUsmSize(BattleUnit triggerBattleUnit, BPBattleStateChanged bsc, SkillEffects skillEffect, 
        ref List<BattleUnit> targetBattleUnitList, ref List<SkillEffPlayer.SizeType> sizeTypeList )
    {
        // Null lists are replaced, so callers can pass null and receive new lists through ref.
        targetBattleUnitList = targetBattleUnitList ?? new List<BattleUnit>();
        sizeTypeList = sizeTypeList ?? new List<SkillEffPlayer.SizeType>();

        // Keeps only targets on the side the skill aims at, seen from the trigger. Targets missing
        // from battleUnitMap are skipped. Both lists grow together, so entry i of each describes
        // the same unit.
        BattleUnit.UnitType unitType = skillEffect.TargetType.TargetUnitType(triggerBattleUnit.Type);

        // 対象の情報を探してくる（列挙ID＝unitID）
        for (int i = 0; i < bsc.targets.Length; i++)
        {
            BattleUnit targetBattleUnit;
            if (!battleUnitMap.TryGetValue(bsc.targets[i].id, out targetBattleUnit)
                || targetBattleUnit == null)
            {
                continue;
            }
            // ターゲットが合っていない（敵が味方、味方が敵とか）場合は
            if (targetBattleUnit.Type != unitType)
            {
                continue;
            }

            targetBattleUnitList.Add(targetBattleUnit);
            sizeTypeList.Add(targetBattleUnit.SkillEffPlayerSoloSize);
        }
    }

    /// <summary>
    /// Plays one skill or basic attack. It sets Executing, applies trigger parameters, plays voice
    /// and toast, and runs an extra cast for active skills without cast time. Then come the step
    /// forward, the attack animation, the effects and hits, and the step back. Finally it sets
    /// Breath, which lets the unit take its next queued event.
    /// </summary>
    private IEnumerator _StartImpositionAttackSkill(BPBattleStateChanged res, bool isNormalAttack)
    {
        SoldierInfo triggerSoldierInfo;
        BattleUnit triggerBattleUnit;
        if (!TryGetInfoAndUnit(res.trigger.id, out triggerSoldierInfo, out triggerBattleUnit))
        {
            yield break;
        }

        // 発動ユニット取得
        var mainSkillEffect = triggerSoldierInfo.GetSkillEffects(res.skill_id);

        // Executing makes isPlayingSomeAction report the battle busy, which holds back wave ends
        // and results.
        triggerBattleUnit.state = BattleUnit.State.Executing;

        /**
         *
         * スキル発動ユニットのセットアップ
         *
         */

        // スキル発動ユニットの魂情報更新
        battleInfo.UpdateParameter(res.trigger, res.seq);

        /**
         *
         * スキル発動シーケンス
         *
         */

        SoldierSkillInfo skillInfo = triggerSoldierInfo.SkillInfo(res.skill_id);
        Skills mSkill = triggerSoldierInfo.GetSkill(res.skill_id);

        // 詠唱時間のないスキルはここでリキャスト開始させる
        if (!mSkill.HasCastTime)
        {
            ui.StartRecast(triggerSoldierInfo.UnitID, res.skill_id);
        }

        // Voice
        if (triggerBattleUnit.Type == BattleUnit.UnitType.Player)
        {
            // Basic attacks choose a voice by the protocol's largest damage; skills choose one by
            // effect type.
            if (isNormalAttack)
            {
                PlayVoiceAutoAttack(triggerSoldierInfo.UnitInfo.BodyID, res.MaxDamage);
            }
            else
            {
                PlayVoiceSkillTrigger(triggerSoldierInfo.UnitInfo.BodyID, mainSkillEffect);
            }
        }
        else if (triggerBattleUnit.CharaID != 0)
        {
            PlayVoiceSkillTrigger(triggerBattleUnit.CharaID, mainSkillEffect);
        }

        ui.ShowSkillNameToast(triggerSoldierInfo.UnitID, skillInfo, triggerBattleUnit.Type);

        // Active skills pause 0.5 s after casting; basic attacks go straight to the step.
        if (!isNormalAttack)
        {
            if (!mSkill.HasCastTime)
            {
                //SE
                PlaySE(SeType.SeBattleSkill);

                //スキルトリガーの雰囲気表現エフェクトを味方キャラクターの頭からワンショット表示．
                triggerBattleUnit.ShowSkillEff();

                //キャストアクション再生
                yield return StartCoroutine(triggerBattleUnit.PlayCastAction(0));
            }

            //詠唱完了後、0.5秒足踏みしてから攻撃アクション
            yield return new WaitForSeconds(0.5f);

            //スキルエフェクト終了
            triggerBattleUnit.HydeSkillEff();

            yield return null;
        }

        /**
         *
         * ターゲットコルーチンの実行完了待ちへ
         *
         */

        yield return StartCoroutine(triggerBattleUnit.PlayStepAnime(true, isNormalAttack)); //ステップを踏んだら、ステップを戻すアニメーションの完了を待ってから次にいく

        // 攻撃アニメーション再生
        bool isPlayAttackActionFinished = false;                // アニメーション終了
        bool isPlayTragetCoroutineFinished = false;             // ターゲットコルーチン終了
        bool isFinishedSkillUSM = false;      // スキルUSMエフェクト終了
        // Ensures the effects and hits start once, even if the animation sends fire more than once
        // or the fallback below also triggers.
        bool isCalledFire = false;

        // ターゲットコルーチンと攻撃エフェクトのコルーチン起動
        Action targetCoroutineAction = () =>
        {
            // Effects and hits start together at fire, so damage numbers appear while the effect
            // still plays.
            StartCoroutine(StartPlaySkillUSM(res, triggerBattleUnit, skillInfo, () =>
            {
                isFinishedSkillUSM = true;
            }));

            StartCoroutine(StartSkillFinishDelegate(triggerSoldierInfo, triggerBattleUnit, res, mainSkillEffect, () =>
            {
                isPlayTragetCoroutineFinished = true;
            }, true));
        };

        triggerBattleUnit.PlaySkillTriggerAction(
            (unit) => // アニメーション終了時に呼ばれる
            {
                isPlayAttackActionFinished = true;
            }, isNormalAttack,
            // アニメーションのスキル発動演出タイミングで呼ばれる
            (string eventName) =>
            {
                if (eventName == "fire" && !isCalledFire)
                {
                    isCalledFire = true;
                    targetCoroutineAction();
                }
            }, mainSkillEffect.IsRecoverOrBuffEffect);

        while (!isPlayAttackActionFinished || !isFinishedSkillUSM || !isPlayTragetCoroutineFinished)
        {
            if (isPlayAttackActionFinished && !isCalledFire)
            {
                // FireのイベントデリゲートがSpine内で呼ばれなかった場合の処理
                isCalledFire = true;
                targetCoroutineAction();
            }
            yield return null;
        }
        yield return StartCoroutine(triggerBattleUnit.PlayStepAnime(false, isNormalAttack)); //攻撃アニメーションが終わったら、ステップを戻す
        yield return null;

        // Breath returns the unit to idle, so Update can give it its next queued state change.
        triggerBattleUnit.state = BattleUnit.State.Breath;
    }

    /// <summary>
    /// Consumes a special-skill chain queue. The chain ends on a chain-expired notice, an ultimate
    /// break or an unexpected protocol. ProcessProtocol fills the queue, and an empty queue means
    /// waiting a frame. Each special skill runs the preprocess and then the full-screen movie,
    /// whose end callback starts the attack motion without waiting for it. On exit the shared
    /// reference is cleared if it still points to this queue, and the mode returns to Battling.
    /// </summary>
    private IEnumerator StartImpositionSpecialSkill(Queue<BPProtocol> queue)
    {
        if (BattleMode == BattleModeType.BattlingAndInSPSkillChain) //既に発動処理中の場合
        {
            yield return null;
        }

        // In this mode Update sends only deferred orders for skill 200, and ProcessProtocol
        // accepts only chain, end and target protocols.
        BattleMode = BattleModeType.BattlingAndInSPSkillChain; //特殊スキル発動演出中の表示

        // Waits until every unit has finished its current action before the first cut-in.
        while (isPlayingSomeAction())
        {
            yield return null;
        }

        bool isRunning = true;
        while (isRunning)
        {
            if (queue.Count <= 0)
            {
                yield return null;
                continue;
            }

            var protocol = queue.Dequeue();

            if (protocol is BPSkillChainExpired) //連続スキル発動の終わり
            {
                // Clearing the shared reference makes the next chain invocation start a new
                // sequence.
                if (queue == currentSpecialSkillInvokeQueue)
                {
                    currentSpecialSkillInvokeQueue = null;
                }
                //キュー途切れたのでループも終了
                while (isPlayingSomeAction()) //アニメ終了後すぐに連鎖はじめる為、連鎖途切れる前にアニメーション待機する
                {
                    yield return null;
                }
                ui.UpdateSpecialSkillChainPanel(9999, 0f, 0, false);
                isRunning = false;
                continue;
            }
            else if (protocol is BPSPSkillInvoked)
            {
                var spSkillInvoked = (BPSPSkillInvoked)protocol;
                // An ultimate break ends the chain. It closes the queue to new entries, plays the
                // cut-in and then applies its hits without target lines and without a finish
                // callback.
                if (spSkillInvoked.StateChangedType == BPBattleStateChangedType.ImpositionOfUltimateSpecialSkill) //ウルトブレイク
                {
                    if (queue == currentSpecialSkillInvokeQueue)
                    {
                        currentSpecialSkillInvokeQueue = null;
                    }

                    ui.UpdateSpecialSkillChainPanel(0, 0f, 0, false);

                    SoldierInfo triggerSoldierInfo;
                    BattleUnit triggerBattleUnit;
                    if (!TryGetInfoAndUnit(spSkillInvoked.trigger.id, out triggerSoldierInfo, out triggerBattleUnit))
                    {
                        // If the trigger unit is gone, the chain ends without playing the break.
                        isRunning = false;
                        continue;
                    }
                    SoldierSkillInfo skillInfo = triggerSoldierInfo.SkillInfo(SoldierSkillInfo.SkillType.Special);

                    //ウルトブレイクの背景USMの切り替え
                    var elementType = ElementType.Light;
                    SkillEffects skillEffect = SkillEffectsPeer.RetrieveMainBySkillIdAndLevel(spSkillInvoked.skill_id, 1);
                    if (skillEffect != null)
                    {
                        elementType = skillEffect.Element;
                    }

                    // 最初のウルトブレイクは演出を挟む
                    yield return StartCoroutine(_PlayUltimateBreakCutin(elementType));

                    //既存の追撃演出・演出終了後処理を呼び出す
                    yield return StartCoroutine(StartSkillFinishDelegate(triggerSoldierInfo, triggerBattleUnit, spSkillInvoked, skillInfo.mainSkillEffect, null, false));
                    ui.UpdateSpecialSkillChainPanel(9999, 0f, spSkillInvoked.trigger.id, false);
                    yield return new WaitForSeconds(0.1f);

                    isRunning = false;
                    continue;
                }
                else if (spSkillInvoked.StateChangedType == BPBattleStateChangedType.ImpositionOfSpecialSkill) //スペシャルスキル
                {

                    // An unknown trigger skips this entry only; the loop goes on to the next.
                    SoldierInfo triggerSoldierInfo = battleInfo.GetSoldier(spSkillInvoked.trigger.id);
                    if (triggerSoldierInfo == null)
                    {
                        continue;
                    }
                    SoldierSkillInfo skillInfo = triggerSoldierInfo.SkillInfo(spSkillInvoked.skill_id);

                    ui.UpdateSpecialSkillChainPanel(spSkillInvoked.chain.count, Time.time + 5, spSkillInvoked.trigger.id, false);
                    yield return StartCoroutine(StartSpecialSkillPreProcess(spSkillInvoked));
                    yield return StartCoroutine(_PlaySpecialSkillFullScreenMovie(triggerSoldierInfo, skillInfo.NameWithLevel, () =>
                    {
                        // The attack motion is started, not awaited, so the next queued invocation
                        // can begin while it plays. The idle wait before the chain ends covers the
                        // motion still running.
                        StartCoroutine(_PlaySpecialSkillAttackMotion(spSkillInvoked));
                    }));
                }
                else
                {
                    if (queue == currentSpecialSkillInvokeQueue)
                    {
                        currentSpecialSkillInvokeQueue = null;
                    }
                    isRunning = false;
                    continue;
                    // ここにくることはなさそう
                }
            }
            //特殊スキル受信時にダンプが届いた場合、キュー登録しダンプ後の演出で処理を行う。
            else if (protocol is BPDumpedBattle)
            {
                BPDumpedBattle dumpedBattle = (BPDumpedBattle)protocol;
                // A dump entry only refreshes the chain panel; the loop continues reading the
                // queue.
                ui.UpdateSpecialSkillChainPanelForRresume(dumpedBattle);
            }
            else
            {
                if (queue == currentSpecialSkillInvokeQueue)
                {
                    currentSpecialSkillInvokeQueue = null;
                }
                isRunning = false;
                continue;
                // ここにくることはなさそう
            }
        }

        if (queue == currentSpecialSkillInvokeQueue)
        {
            currentSpecialSkillInvokeQueue = null;
        }

        yield return null;
        // Returns to Battling one frame after the loop, which lets a queued BPEndWave or
        // BPBattleResult be handled normally.
        BattleMode = BattleModeType.Battling;
    }

    /// <summary>
    /// Marks the trigger Executing and applies its parameters before the movie. The recast starts
    /// here only for skills without cast time.
    /// </summary>
    private IEnumerator StartSpecialSkillPreProcess(BPSPSkillInvoked res)
    {
        SoldierInfo triggerSoldierInfo;
        BattleUnit triggerBattleUnit;
        if (!TryGetInfoAndUnit(res.trigger.id, out triggerSoldierInfo, out triggerBattleUnit))
        {
            yield break;
        }

        triggerBattleUnit.state = BattleUnit.State.Executing;

        /**
         *
         * スキル発動ユニットのセットアップ
         *
         */

        // スキル発動ユニットの魂情報更新
        battleInfo.UpdateParameter(res.trigger, res.seq);

        /**
         *
         * スキル発動シーケンス
         *
         */

        // 詠唱時間がない場合だけリキャストさせる
        if (!triggerSoldierInfo.GetSkill(res.skill_id).HasCastTime)
        {
            ui.StartRecast(triggerSoldierInfo.UnitID, res.skill_id);
        }

        yield return null;
    }

    /// <summary>
    /// 特殊攻撃演出を再生する前にフルスクリーンのUSMを再生
    /// </summary>
    /// <param name="triggerSoldierInfo"></param>
    /// <param name="skillName"></param>
    /// <param name="playEndCallback">追撃演出のエフェクトとターゲット処理を呼び出す</param>
    /// <returns></returns>
    private IEnumerator _PlaySpecialSkillFullScreenMovie(SoldierInfo triggerSoldierInfo, string skillName, Action playEndCallback)
    {
        // Without soldier data or a USM player, the movie is skipped but the callback still runs,
        // so the attack motion still plays.
        if (triggerSoldierInfo == null || usmPlayer == null)
        {
            if (playEndCallback != null)
            {
                playEndCallback();
            }
            yield break;
        }

        //スペシャルスキル演出専用SE発生
        PlaySE(SeType.SeBattleSpecialSkill);

        PlayVoiceSpecialSkill(triggerSoldierInfo.UnitInfo.BodyID);
        // Battle UI is hidden for the movie and restored after it ends.
        ui.HiddenWhenFullUSM(true);

        // Play Usm
        // キャラクターテクスチャのロード
        bool isLoadImageFinished = false;
        // The cut-in texture has to be set before Play, so the coroutine waits for the image to
        // load.
        Main.Image.LoadCharacterCutinImage(triggerSoldierInfo.UnitInfo.BodyID, (texture, size) =>
        {
            isLoadImageFinished = true;
            usmPlayer.CharacterTexture = texture;
        });

        while (!isLoadImageFinished)
        {
            yield return null;
        }

        ui.SpecialSkillName = skillName;

        // USM再生とロードの完了コール
        bool isUsmPlayFinished = false;

        // The background comes from the element of the trigger's special skill, not from the
        // invoked skill id.
        usmPlayer.Play(
            null,
            triggerSoldierInfo.SkillInfo(SoldierSkillInfo.SkillType.Special).mainSkillEffect.Element.SpecialSkillBackgroundUSMFilePath(),
            () =>
            {
                ui.SpecialSkillName = null;
                usmPlayer.CharacterTexture = null;
                isUsmPlayFinished = true;
            },
            USMPlayer.DepthType.BetweenNGUIAndMian);

        yield return null;

        // 演出USM再生終了待機
        while (!isUsmPlayFinished)
        {
            yield return null;
        }

        ui.HiddenWhenFullUSM(false);

        if (playEndCallback != null)
        {
            playEndCallback();
        }
    }

    /// <summary>
    /// Works like the attack sequence without the steps. It plays the trigger animation and starts
    /// USM effects at fire, or at the end of the animation as a fallback. Hits are then applied,
    /// and after a 1 s wait the unit returns to Breath and OnSpecialSkillInvoked is raised.
    /// </summary>
    private IEnumerator _PlaySpecialSkillAttackMotion(BPSPSkillInvoked res)
    {
        SoldierInfo triggerSoldierInfo;
        BattleUnit triggerBattleUnit;
        if (!TryGetInfoAndUnit(res.trigger.id, out triggerSoldierInfo, out triggerBattleUnit))
        {
            yield break;
        }

        SkillEffects mainSkillEffect = triggerSoldierInfo.GetSkillEffects(res.skill_id);
        SoldierSkillInfo skillInfo = triggerSoldierInfo.SkillInfo(res.skill_id);

        // 攻撃アニメーション再生
        bool isPlayAttackActionFinished = false;                // アニメーション終了
        bool isFinishedSkillUSM = false;      // スキルUSMエフェクト終了
        bool isCalledFire = false;

        Action onFireEventAction = () =>
        {
            StartCoroutine(StartPlaySkillUSM(res, triggerBattleUnit, skillInfo, () =>
            {
                isFinishedSkillUSM = true;
            }));
        };
        triggerBattleUnit.PlaySkillTriggerAction(
            (unit) => // アニメーション終了時に呼ばれる
            {
                isPlayAttackActionFinished = true;
            }, false,
            // アニメーションのスキル発動演出タイミングで呼ばれる
            (string eventName) =>
            {
                if (eventName == "fire" && !isCalledFire)
                {
                    isCalledFire = true;
                    onFireEventAction();
                }
            }, mainSkillEffect.IsRecoverOrBuffEffect);

        // Unlike basic attacks, hits here start only after both the animation and the effects have
        // finished.
        while (!isPlayAttackActionFinished || !isFinishedSkillUSM)
        {
            if (isPlayAttackActionFinished && !isCalledFire)
            {
                // FireのイベントデリゲートがSpine内で呼ばれなかった場合の処理
                isCalledFire = true;
                onFireEventAction();
            }
            yield return null;
        }

        // ターゲットコルーチン開始
        yield return StartCoroutine(StartSkillFinishDelegate(triggerSoldierInfo, triggerBattleUnit, res, mainSkillEffect, null));
        yield return new WaitForSeconds(1.0f);

        triggerBattleUnit.state = BattleUnit.State.Breath;

        // 終了シグナル
        if (OnSpecialSkillInvoked != null)
        {
            OnSpecialSkillInvoked();
        }
    }

    /// <summary>
    /// スキルに紐付いたUSM再生
    /// </summary>
    /// <param name="res">ターゲットリスト（再生時に複数出力した場合に面倒な解析しなくてもいいように）</param>
    /// <param name="triggerBattleUnit"></param>
    /// <param name="skillInfo">スキル情報（再生時に複数出力した場合に面倒な解析しなくてもいいように）</param>
    /// <param name="endAction">再生終了時アクション</param>
    /// <returns></returns>
    private IEnumerator StartPlaySkillUSM(BPBattleStateChanged res, BattleUnit triggerBattleUnit, SoldierSkillInfo skillInfo, Action endAction)
    {
        // 終了を検知するための管理
        int playingUSMCount = 0;
        // ターゲット数分のスキルエフェクトを発動
        for (int i = 0; i < skillInfo.skillEffectsForUSM.Count; i++)
        {
            // Each effect adds one to the counter and its end callback subtracts one; the wait
            // below ends when the count reaches 0. A skill with no effects leaves it at 0, and
            // endAction runs at once.
            SkillEffects skillEffect = skillInfo.skillEffectsForUSM[i];

            // 前方に飛ばすものはこっち（ボスの背景エフェクトに対抗させて出したい)
            if (skillEffect.RangeType == SkillEffects.SkillEffectRangeType.Map)
            {
                // Map-wide effects aimed at players use the player size. Aimed at enemies, they
                // use the large size only while the camera is on the boss.
                var sizeType = (skillEffect.TargetType.TargetUnitType(triggerBattleUnit.Type) == BattleUnit.UnitType.Player ? SkillEffPlayer.SizeType.PlayerMapM :
                                    (cameraWork.Work == BattleCameraWork.WorkType.ToBoss ? SkillEffPlayer.SizeType.EnemyMapL : SkillEffPlayer.SizeType.EnemyMapM));
                playingUSMCount++;
                skillEffPlayer.PlayForMap(skillEffect.UsmFilePath, sizeType, () =>
                {
                    playingUSMCount--;
                });
            }
            else // ばらばらにしたいやつ等
            {
                // Scattered effects play on each matching target, with lists built by CalcUsmSize.
                List<BattleUnit> targetBattleUnitList = null;
                List<SkillEffPlayer.SizeType> sizeTypeList = null;
                //対象ユニットと、演出サイズリストを作成する
                CalcUsmSize(triggerBattleUnit, res, skillEffect, ref targetBattleUnitList, ref sizeTypeList);
                playingUSMCount++;
                skillEffPlayer.PlayForSolo(targetBattleUnitList, skillEffect.UsmFilePath, sizeTypeList, () =>
                {
                    playingUSMCount--;
                });
            }
        }

        // 終了を待つ
        while (playingUSMCount > 0)
        {
            yield return null;
        }

        // 終了コール
        endAction();
    }

    /// <summary>
    /// Applies a skill's hits. For each resolvable target it may play a knock-back, then shows a
    /// target line, waits 0.2 s, plays the hit sound and a target voice. Afterwards balloons and
    /// parameters are applied, all knock-backs are awaited and resurrection effects play.
    /// onFinishDelegate runs last, after all of this.
    /// </summary>
    private IEnumerator StartSkillFinishDelegate(SoldierInfo triggerSoldierInfo, BattleUnit triggerBattleUnit, BPBattleStateChanged res, SkillEffects mainSkillEffect, Action onFinishDelegate = null, bool isShowTargetLine = true)
    {
        // アニメーションの終了を待つための管理変数
        int playingActionCount = 0;

        // ダメージ演出、今はここでコルーチン終了を待たずにやってる
        BPTargetUnit[] targets = res.targets;
        if (targets != null)
        {
            foreach (BPTargetUnit target in targets)
            {
                SoldierInfo targetSoldierInfo;
                BattleUnit targetBattleUnit;
                // The result is ignored; each out value is checked separately, and a target
                // without a unit is skipped.
                TryGetInfoAndUnit(target.id, out targetSoldierInfo, out targetBattleUnit);
                if (targetSoldierInfo == null)
                {
                    continue;
                }
                if (targetBattleUnit == null)
                {
                    continue;
                }

                // Only a breathing, idle target is knocked back. A busy target still gets damage
                // numbers and parameter updates, but no animation.
                if (target.IsDamage && !targetBattleUnit.IsPlayingAction && targetBattleUnit.IsBreath)
                {
                    //ダメージくらいアニメーション再生
                    playingActionCount++;

                    targetBattleUnit.state = BattleUnit.State.Knocking;

                    targetBattleUnit.PlayDamageAction(
                        (unit) =>
                        {
                            playingActionCount--;
                            unit.state = BattleUnit.State.Breath;
                        });

                    //ボスにダメージ行ったらゲージの方もダメージ演出
                    if (targetSoldierInfo.IsBoss)
                    {
                        ui.PlayStatusDamageAnimation(targetSoldierInfo.UnitID);
                    }
                }

                if (isShowTargetLine)
                {
                    ui.ShowTargetLine(triggerBattleUnit.TopWorldPosition, targetBattleUnit.TopWorldPosition);
                }

                // The 0.2 s pause per target staggers the hits; four targets take about 0.8 s
                // before balloons appear.
                yield return new WaitForSeconds(0.2f);

                if (target.IsDamage)
                {
                    PlaySE(SeType.SeBattleDamage);
                }

                //対象キャラのボイス再生
                PlayVoiceTarget(res, triggerSoldierInfo, targetSoldierInfo, triggerBattleUnit, targetBattleUnit, mainSkillEffect);
            }
        }

        // battleinfoを先に更新しないと、ダメージ演出のアニメーション中（ボスゲージUIダウン等）に死人が出てえらいこと。
        ShowNumericBalloons(res.targets);
        // Parameters for all targets are applied together after the staggered hits, before waiting
        // for the knock-back animations.
        battleInfo.UpdateParameter(res.targets, res.seq);

        // アニメーションの終了待ち
        while (playingActionCount > 0)
        {
            yield return null;
        }

        // リザレクションの復活演出はやられアニメ後に行う
        if (mainSkillEffect.IsEffectResurrection && targets != null)
        {
            yield return new WaitForSeconds(1.5f);
            foreach (BPTargetUnit target in targets)
            {
                SoldierInfo targetSoldierInfo;
                BattleUnit targetBattleUnit;
                if (TryGetInfoAndUnit(target.id, out targetSoldierInfo, out targetBattleUnit))
                {
                    if (!targetBattleUnit.IsAlive)
                    {
                        targetBattleUnit.PlayResurrection((unit) =>
                        {
                            unit.state = BattleUnit.State.Breath;
                        });
                    }
                    else
                    {
                        targetBattleUnit.state = BattleUnit.State.Breath;
                    }
                    ui.EnableFlickCell(targetBattleUnit.UnitID);
                }
            }
        }

        if (onFinishDelegate != null)
        {
            onFinishDelegate();
        }
    }

    /// <summary>
    /// Units missing from battleUnitMap get no balloon.
    /// </summary>
    private void ShowNumericBalloons(BPUnitBase unit, float delay = 0)
    {
        BattleUnit battleUnit;
        if (battleUnitMap.TryGetValue(unit.id, out battleUnit))
        {
            ui.ShowNumericBalloons(battleUnit.UnitID, WorldToUIPosition(battleUnit.CenterWorldPosition),
                 unit.values, unit.IsContainWeakValue, delay);
        }
    }

    private void ShowNumericBalloons(BPTargetUnit[] targets, float delay = 0)
    {
        if (targets != null)
        {
            foreach (BPTargetUnit t in targets)
            {
                ShowNumericBalloons(t, delay);
            }
        }
    }

    /// <summary>
    /// 次のウェーブにステップする
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartStepWave()
    {
        // Ends quietly when no wave is left. Otherwise it advances the model first so StepWave
        // reads the new wave, and only after the enemies are in place tells the server to start,
        // which leads to BPStartedWave and Battling.
        if (!battleInfo.HasNextWave)
        {
            yield break;
        }

        BattleMode = BattleModeType.MovingWave;
        battleInfo.ProceedNextWave();
        yield return StartCoroutine(StepWave());
        BattleMode = BattleModeType.InitializedWave;
        conn.StartWave();
    }

    private IEnumerator StepWave()
    {
        // Spawns the current wave's enemies. It hides the pointers, plays the opening or wave
        // dialog and loads each distinct enemy bundle once. Enemy objects are built hidden, then
        // shown 0.3 s apart with spawn effects. A boss wave adds the appearance USM and a camera
        // move. Targets are reset at the end.
        WaveInfo waveInfo = battleInfo.CurrentWaveInfo;

        BattleUnit enemyTargetUnit = null;
        // Read before the wave changes, so the player target carries over into the new wave.
        BattleUnit plyaerTargetUnit = GetTarget(BattleUnit.UnitType.Player, false);
        enemyPointer.Hidden = true;
        playerPointer.Hidden = true;

        // The game-start USM runs only before the first wave, alongside the wave dialog.
        if (battleInfo.CurrentWaveNumber == 1)
        {
            StartCoroutine(ui.StartPalyGameStartUSM());
            yield return new WaitForSeconds(0.6f);
        }

        yield return StartCoroutine(ui.StartShowWaveNumberDialog(battleInfo.CurrentWaveNumber, battleInfo.LastWaveNumber));

        List<GameObject> tempEnemys = new List<GameObject>();
        // 敵モデル、アニメーション生成
        // ここで全部利用するリソースのローディングし終わるまで処理ストップ

        var enemies = waveInfo.enemies;
        // Bundles are fetched by key and mapped back by resource ID; this staying null is what the
        // loop below waits on.
        Dictionary<ulong, AssetBundle> enemyBundlesForResId = null;
        Main.Res.Bundle.LoadItemsDictionary(
            enemies.Select(enemy => CreateEnemyKey(enemy.ResID)).Distinct(),
            assetBundles =>
            {
                enemyBundlesForResId =
                    enemies.Select(enemy => enemy.ResID).Distinct().ToDictionary(
                        resId => resId, resId => assetBundles[CreateEnemyKey(resId)]);
            });
        while (enemyBundlesForResId == null)
        {
            yield return null;
        }

        // マテリアルの設定だけ一括でやると重複した時ぐちゃぐちゃになる
        for (int i = 0; i < enemies.Length; i++)
        {
            var enemy = enemies[i];
            AssetBundle bundle = enemyBundlesForResId[enemy.ResID];
            UnityEngine.Object[] matObjs = bundle.LoadAll(typeof(Material));
            for (int j = 0; j < matObjs.Length; j++)
            {
                (matObjs[j] as Material).shader = BattleCommon.ENEMY_SHADER;
            }

            // Objects start inactive, so the whole wave is built before any enemy appears.
            GameObject go = U.Instantiate(bundle.Load("enemy"), worldRoot.transform);
            go.SetActive(false);
            go.name = string.Format("Enemy {0}", enemy.UnitID);
            go.transform.position = BattleCommon.EnemySpawnPosition(enemy.CoordValue);

            SkeletonAnimation skeleton = go.GetComponent<SkeletonAnimation>();
            SpineHelper.OptimizeSkin(skeleton.skeletonDataAsset);
            skeleton.Reset();
            // Bosses are scaled to 1.8 times the prefab scale and other enemies to 1.6 times.
            go.transform.localScale = go.transform.localScale * (enemy.IsBoss ? 1.8f : 1.6f);

            // 影の追加
            U.Instantiate(Main.Res.Get(RES_KEY_SHADOW), go.transform);

            BattleUnit unit = go.AddComponent<BattleUnit>();
            unit.Init(enemy.UnitID, enemy.CharacterId, 2, BattleUnit.UnitType.Enemy);
            unit.IsBoss = enemy.IsBoss;

            // 敵登場演出エフェクト
            GameObject effGo = U.Instantiate(Main.Res.Get(RES_KEY_ENNEMY_SPAWN_EFF), unit.transform);
            // Named so the activation loop can find it again with Find.
            effGo.name = "EffGo";
            ParticleSystem[] particles = effGo.GetComponentsInChildren<ParticleSystem>();
            for (int j = 0; j < particles.Length; j++)
            {
                particles[j].startSize = 6.5f;
            }

            go.AddComponent<SpineUnit>();

            // The first listed enemy becomes the default enemy target.
            if (i == 0)
            {
                enemyTargetUnit = unit;
            }

            // Status bars are created hidden and shown together by HiddenStatusBar at the end.
            if (enemy.IsBoss)
            {
                var bar = ui.AddBossStatus(enemy.UnitID, enemy.DisplayedName, unit.Type, enemy.ElementType);
                bar.Hidden = true;
            }
            else
            {
                var bar = ui.AddUnitStatus(enemy.UnitID, enemy.DisplayedName, unit.Type, enemy.ElementType);
                bar.Hidden = true;
            }

            tempEnemys.Add(go);
            // From here the enemy is targetable and its queued events can be processed.
            battleUnitMap.Add(enemy.UnitID, unit);
        }

        for (int i = 0; i < tempEnemys.Count; i++)
        {
            GameObject go = tempEnemys[i];
            go.SetActive(true);

            BattleUnit unit = go.GetComponent<BattleUnit>();

            unit.PlaySpawnAction(
            (u) =>
            {
                u.state = BattleUnit.State.Breath;
            });


            Transform effEo = go.transform.Find("EffGo");

            if (effEo)
            {
                // 登場演出エフェクト回しとく
                ParticleSystem[] particles = effEo.GetComponentsInChildren<ParticleSystem>();
                for (int j = 0; j < particles.Length; j++)
                {
                    particles[j].Play();
                }
                Destroy(effEo.gameObject, 2.5f);
            }

            //SE発生
            PlaySE(SeType.SeBattleAppearMonster);

            SpineUnit su = go.GetComponent<SpineUnit>();
            if (su != null && su.HasAnimation(MotionWeaponAnimationNames.breath.GetAnimationName()))
            {
                su.SetAnimation(MotionWeaponAnimationNames.breath.GetAnimationName(), true);
            }

            // Enemies appear one at a time, 0.3 s apart; three enemies take about 0.9 s.
            yield return new WaitForSeconds(0.3f);
        }

        yield return new WaitForSeconds(0.3f);

        // BGM
        AudioPlayer.GetInstance().PlayBGM(waveInfo.BgmID);

        bool isCameraWorkFinish = false;

        // Boss
        if (waveInfo.IsContainsBoss)
        {
            usmPlayer.IsAdditiveMode = false;
            usmPlayer.Play(null,
                BattleCommon.BOSS_APPEAR_USM_FILE_PATH,
                () =>
                {
                    usmPlayer.IsAdditiveMode = true;
                },
                USMPlayer.DepthType.Front);

            yield return new WaitForSeconds(0.9f);

            cameraWork.Change(BattleCameraWork.WorkType.ToBoss, () =>
            {
                isCameraWorkFinish = true;
            });

            //cameraworkは4.6秒とのこと
            yield return new WaitForSeconds(4.6f);

            PlayVoiceBattleBossStart();

            // The camera move may take longer than the fixed wait, so its callback is also
            // awaited.
            while (!isCameraWorkFinish)
            {
                yield return null;
            }
        }

        //全員の位置オフセットを計算する
        for (int i = 0; i < tempEnemys.Count; i++)
        {
            // Offsets are computed after the boss camera move, once units are in final view.
            tempEnemys[i].GetComponent<BattleUnit>().CalcAnyPositionOffset();
        }

        // Both targets are set before GetTarget, which replaces either one if it is no longer an
        // effective target.
        SetTarget(enemyTargetUnit);
        SetTarget(plyaerTargetUnit);

        GetTarget(BattleUnit.UnitType.Enemy);
        GetTarget(BattleUnit.UnitType.Player);

        yield return new WaitForSeconds(0.3f);

        ui.HiddenStatusBar(false);
    }

    /// <summary>
    /// スタンプの送信.
    /// </summary>
    private void SendEmoticon(ulong emoticonID)
    {
        // Tutorial battles use player ID 1 in place of the user's ID, like chat and stamp sends.
        if (conn)
        {
            conn.Emoticon((ulong)(battleInfo.isTutorial ? 1 : Main.Model.User.Player.Id()), emoticonID);
        }
    }

    /// <summary>
    /// Handles an end of wave that ProcessProtocol has accepted. A loss on a continuable quest
    /// starts the continue sequence with this protocol as its first entry; a loss on any other
    /// quest only returns. A win steps to the next wave when one exists.
    /// </summary>
    private void MoveNextWave(BPEndWave res)
    {
        // Pending orders belong to the finished wave and are dropped.
        delayExecSkillMap.Clear();

        if (!res.won)
        {
            // ゲームオーバー
            if (conn.Quest.IsContinuable())
            {
                if (currentContinueSequenceQueue != null)
                {
                    //一つ前のプロトコルの「続ける」シーケンスが切れてないわけはない。すでにつながってたらおかしい。
                    ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_SOCKET_DISCONNECTION_MESSAGE_FORMAT1", 1));
                    return;
                }

                //「続ける」シーケンスを開始する→もろもろ終了して、パスしたプロトコルを更新して戦闘続行するか、戦闘終了する、かのどちらかになる。
                currentContinueSequenceQueue = new Queue<BPProtocol>();
                currentContinueSequenceQueue.Enqueue(res);
                StartCoroutine(StartContinueSequence(currentContinueSequenceQueue));
            }
            return;
        }

        // 次のウェーブへ
        if (battleInfo.HasNextWave)
        {
            StartCoroutine(StartStepWave());
        }
    }

    /// <summary>
    /// Runs the continue prompt, fed by its queue. An end of wave or a dump opens it, and replies
    /// either count give-ups or show who continued. BPContinued revives units and ends it. Error
    /// protocols show dialogs, and some of them end it too. On exit it closes the UI and returns to
    /// Battling.
    /// </summary>
    private IEnumerator StartContinueSequence(Queue<BPProtocol> queue)
    {
        if (BattleMode == BattleModeType.BattlingAndInContinue) //既に続行処理中の場合
        {
            yield return null;
        }

        // In this mode Update returns early and ProcessProtocol passes only continue, end and
        // target protocols.
        BattleMode = BattleModeType.BattlingAndInContinue;

        if (isPlayingSomeAction())
        {
            yield return null;
        }

        CloseContinueUI();

        // The UI is loaded anew each time; the loop below waits for the load callback to assign
        // continueUI.
        Main.Res.Load(RES_ITEMS_CONTINUE_UI, () =>
        {
            continueUI = Main.Res.CreateUI(RES_KEY_CONTINUE_UI, true).GetComponent<UIPageBattleContinue>();
        });

        while (continueUI == null)
        {
            yield return null;
        }

        var player = Main.Model.User.Player;
        ulong hasCoin = player.PurchasedCoin();
        // Number of give-ups that ends the prompt: every user in multiplayer, one otherwise.
        // Example: with 3 users, the third no ends the sequence, while any yes shows who
        // continued.
        int playerCount = conn.IsMulti ? battleInfo.Users.Length : 1;
        int giveupCount = 0;

        // 「続ける」選択時とボーナス選択時のコールバック
        continueUI.Init((isContinue) =>
        {
            conn.Continue(isContinue);
        }, (int selectedIndex) =>
            {
                conn.SendSelectContinueBonus();
            }
        );

        ulong continuedPlayerID = 0;

        bool isRunning = true;
        while (isRunning)
        {
            if (queue.Count <= 0)
            {
                yield return null;
                continue;
            }

            var protocol = queue.Dequeue();

            if (protocol is BPEndWave) //全滅
            {
                var endWave = (BPEndWave)protocol;
                continueUI.Show(endWave, hasCoin);
            }
            else if (protocol is BPRepliedContinue) //「続ける」選択結果が返ってくる
            {
                var repliedContinue = (BPRepliedContinue)protocol;
                if (!repliedContinue.continued)//「続けない」と返ってきた（誰かが）
                {
                    //人数分「続けない」が届いた場合.
                    if (++giveupCount >= playerCount)
                    {
                        if (queue == currentContinueSequenceQueue)
                        {
                            currentContinueSequenceQueue = null;
                        }
                        //プレイヤーが終了を選択したとみなす.
                        //戦闘終了
                        isRunning = false;
                        continue;
                    }
                }
                else
                {
                    continuedPlayerID = repliedContinue.player_id;

                    //「続ける」と誰かが選んだ
                    continueUI.Show(repliedContinue, battleInfo.ContinueBonus,
                        battleInfo.GetUser(repliedContinue.player_id), player.Id() == repliedContinue.player_id);
                }
            }
            else if (protocol is BPContinued) //「続ける」が選ばれたことをAPサーバが返す.
            {
                var continued = (BPContinued)protocol;
                battleInfo.UpdateContinueBonus(continued.Bonuses, protocol.seq);

                // The coin cost is deducted locally only when this player was the one who
                // continued; 5 coins are taken.
                if (continuedPlayerID != 0 && continuedPlayerID == player.Id())
                {
                    Main.Model.User.Player.ConsumePurchasedCoin(5);
                }
                continueUI.Show(continued, battleInfo.ContinueBonus);

                // 続行演出
                yield return new WaitForSeconds(3.9f);

                // Each returned unit gets its parameters, Breath and a resurrection effect; units
                // that no longer resolve are skipped.
                for (int i = 0; i < continued.Units.Length; i++)
                {
                    BPUnitBase unit = continued.Units[i];

                    SoldierInfo triggerSoldierInfo;
                    BattleUnit triggerBattleUnit;
                    if (!TryGetInfoAndUnit(unit.id, out triggerSoldierInfo, out triggerBattleUnit))
                    {
                        continue;
                    }
                    battleInfo.UpdateParameter(unit, continued.seq);
                    triggerBattleUnit.state = BattleUnit.State.Breath;
                    triggerBattleUnit.PlayResurrection((u) =>
                    {
                    });
                }

                ui.EnableAllFlickCell();

                if (queue == currentContinueSequenceQueue)
                {
                    currentContinueSequenceQueue = null;
                }
                isRunning = false;
            }
            else if (protocol is BPDumpedBattle)
            {
                var dumpedBattle = (BPDumpedBattle)protocol;
                // A dump received while the prompt is open rebuilds the view: a made-up reply if
                // someone already continued, or a fresh prompt with a 10-second timeout.
                if (dumpedBattle.IsAlreadyContinue)
                {
                    // 続けるが選択された後の返し
                    BPRepliedContinue repliedContinue = new BPRepliedContinue();
                    repliedContinue.continued = true;
                    repliedContinue.player_id = dumpedBattle.ContinuedPlayerID;

                    continueUI.Show(repliedContinue,
                        dumpedBattle.Bonuses,
                        battleInfo.GetUser(repliedContinue.player_id),
                        player.Id() == repliedContinue.player_id);
                }
                else
                {
                    // 続けるか考え中
                    BPEndWave endWave = new BPEndWave();
                    endWave.won = false;
                    endWave.continue_timeout = 10;

                    continueUI.Show(endWave, hasCoin);
                }
            }
            else if (protocol is BPError)
            {
                var error = (BPError)protocol;
                // Failed and expired continues show a dialog but keep the prompt open; only a
                // failed continued battle ends it.
                if (error.Code == BPErrorCodeType.ContinueFailed)
                {
                    // 続行に失敗した
                    continueUI.ResetSelectedContinueFlag();

                    UIDialog alert = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                    alert.Setup(Localization.Get("DIC_BATTLE_CONTINUE_ERROR_DIALOG_TITLE"), Localization.Get("DIC_BATTLE_CONTINUE_ERROR_DIALOG_MESSAGE_FAILED"),
                        (bt) => { });
                }
                else if (error.Code == BPErrorCodeType.AlreadyContinued)
                {
                }
                else if (error.Code == BPErrorCodeType.ContinueExpired)
                {
                    // 続行演出が途中で途切れてしまった時にだけ通る想定です

                    UIDialog alert = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                    alert.Setup(Localization.Get("DIC_BATTLE_CONTINUE_ERROR_DIALOG_TITLE"), Localization.Get("DIC_BATTLE_CONTINUE_ERROR_DIALOG_MESSAGE_EXPIRED"),
                        (bt) => { });
                }
                else if (error.Code == BPErrorCodeType.ContinueBattleFailed)
                {
                    // ボーナス有効期限切れとかで起こりうるエラー
                    UIDialog alert = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                    alert.Setup(Localization.Get("DIC_BATTLE_CONTINUE_ERROR_DIALOG_TITLE"), Localization.Get("DIC_BATTLE_CONTINUE_ERROR_DIALOG_MESSAGE_ERROR"),
                        (bt) => { });
                    if (queue == currentContinueSequenceQueue)
                    {
                        currentContinueSequenceQueue = null;
                    }
                    isRunning = false;
                }
            }
            else if (protocol is BPContinueError)
            {
                if (queue == currentContinueSequenceQueue)
                {
                    currentContinueSequenceQueue = null;
                }
                isRunning = false;
            }
            else
            {
                // Any other protocol type shows an error dialog, and the loop keeps running.
                ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_SOCKET_DISCONNECTION_MESSAGE_FORMAT1", 2));
            }
        }

        if (queue == currentContinueSequenceQueue)
        {
            currentContinueSequenceQueue = null;
        }

        CloseContinueUI();

        BattleMode = BattleModeType.Battling;
    }

    /// <summary>
    /// 「戦闘終了後の続けますか？」画面を閉じる
    /// </summary>
    private void CloseContinueUI()
    {
        // Destroys the UI through the held reference or, when that reference is already gone, only
        // if the resource is still registered.
        if (continueUI)
        {
            continueUI = null;
            Main.Res.DestroyUI(RES_KEY_CONTINUE_UI, true);
        }
        else
        {
            if (Main.Res.ContainsKey(RES_ITEMS_CONTINUE_UI))
            {
                Main.Res.DestroyUI(RES_KEY_CONTINUE_UI, true);
            }
        }
    }

    /// <summary>
    /// Final sequence. It closes dialogs and plays either the game-over or the stage-clear
    /// presentation. Multiplayer adds a 10-second countdown, and then the page is left.
    /// </summary>
    private IEnumerator StartShowResult()
    {
        BattleMode = BattleModeType.Result;

        // このタイミングで切りたいなー
        UIDialogProcess.DeleteAll();

        // このタイミングで切りたいなー
        CloseRetireDialog();
        CloseContinueUI();
        // ここのタイミングでタイトルテキストUIだけフェードアウトでスタート
        ui.TitleHidden = true;

        // A retire is presented as a loss.
        if (battleInfo.IsAllDead || battleInfo.isRetired)
        {
            Main.SetClearColor(Color.black);
            AudioPlayer.GetInstance().PlayBGM(BgmType.BgmLose);
            yield return StartCoroutine(ui.StartPalyGameOverUSM());
        }
        else
        {
            //生き残ったプレイヤーユニットに喜びアクションをさせる
            foreach (SoldierInfo playerInfo in battleInfo.Players)
            {
                if (!playerInfo.IsDead)
                {
                    BattleUnit battleUnit;
                    if (battleUnitMap.TryGetValue(playerInfo.UnitID, out battleUnit))
                    {
                        battleUnit.PlayPleasureAction((unit) =>
                        {

                        });
                    }
                }
            }

            yield return new WaitForSeconds(1.5f);

            AudioPlayer.GetInstance().PlayBGM(BgmType.BgmWin);

            yield return new WaitForSeconds(0.5f);

            bool isUsmPlaying = true;
            usmPlayer.Play(null, BattleCommon.STAGE_CLEAR_USM_FILE_PATH, () =>
            {
                isUsmPlaying = false;
            },
            USMPlayer.DepthType.Front);

            while (isUsmPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.4f);
        }

        // Only multiplayer waits for the end countdown.
        if (conn.IsMulti)
        {
            yield return StartCoroutine(ui.StartBattleEndCountDown(10));
        }

        ScreenTransitionToResult();
    }

    /// <summary>
    /// Chooses the next page. A tutorial only invokes its callback. In multiplayer, an own retire
    /// goes to quest top; a wipe-out goes to quest top if the owner retired and to the room lobby
    /// otherwise; a clear goes to results. In single play, a loss or retire goes to quest top and a
    /// clear goes to results.
    /// </summary>
    private void ScreenTransitionToResult()
    {
        // シーン遷移開始するタイミングでカウントダウンを止める
        worldRoot.SetActive(false);
        HiddenUI = true;
        // Quest-failed content is shown and tracked for any loss or retire, before the page is
        // chosen.
        if (battleInfo.IsAllDead || battleInfo.isRetired)
        {
            // タップジョイポップアップ再生（クエスト失敗）
            TapjoyHelper.ShowContent(TapjoyHelper.PlacementType.QuestFailed);
            TapjoyHelper.TrackEventWithCustomId(TapjoyHelper.TrackEventType.PlayQuestFailed, battleInfo.Quest.Id(), 0);

        }
        if (battleInfo.isTutorial)
        {
            if (OnTutorialBattleFinished != null)
            {
                OnTutorialBattleFinished();
            }
        }
        else
        {
            if (_socket.IsMulti)
            {
                if (battleInfo.isRetired)
                {
                    ScreenTransitionToQuestTop();
                }
                else if (battleInfo.IsAllDead)
                {
                    if (battleInfo.isOwnerRetired)
                    {
                        ScreenTransitionToQuestTop();
                    }
                    else
                    {
                        ScreenTransitionToMultiRoomLobby();
                    }
                }
                else
                {
                    TapjoyHelper.TrackEventWithCustomId(TapjoyHelper.TrackEventType.PlayQuestClear, battleInfo.Quest.Id(), 0);
                    ScreenTransitionToBattleResult();
                }
            }
            else
            {
                if (battleInfo.IsAllDead || battleInfo.isRetired)
                {
                    ScreenTransitionToQuestTop();
                }
                else
                {
                    // タップジョイポップアップ再生（クエスト成功）
                    TapjoyHelper.TrackEventWithCustomId(TapjoyHelper.TrackEventType.PlayQuestClear, battleInfo.Quest.Id(), 0);
                    ScreenTransitionToBattleResult();
                }
            }
        }
    }

    /// <summary>
    /// <para>バトル成果画面への画面遷移処理を行う.</para>
    /// <para>フィールドクエストのみ.</para>
    /// </summary>
    private void ScreenTransitionToBattleResult()
    {
        // The socket is passed on only for a reopened multiplayer room whose owner did not retire;
        // in every other case it is closed.
        Main.Pages.BattleResultCtrl.BattleInfo = battleInfo;

        if (!_socket.IsMulti || battleInfo.isOwnerRetired || !_socket.IsReopenedRoom)
        {
            // マルチではない
            // またはマルチルームを開いたプレイヤーがリタイアした.
            // またはリオープンされていないので room id が存在しない => もう消えた
            Main.Pages.BattleResultCtrl.Socket = null;

            CloseSocket();
        }
        else
        {
            /*
             * 成果に移る際に Socket を保持させて接続を切らないように
             */
            Main.Pages.BattleResultCtrl.Socket = _socket;
            // Both Socket and _socket are cleared, so OnDeactive will not close the socket that
            // the result page now owns.
            Socket = null;
            _socket = null;
        }

        Main.ChangePage<BattleResultCtrl>(null);
    }

    /// <summary>
    /// <para>マルチで全滅したタイミングで MultiRoomLobby に遷移する。</para>
    /// </summary>
    private void ScreenTransitionToMultiRoomLobby()
    {
        // The socket is handed over before the switch; OnDeactive also leaves it open when the
        // next page is the room lobby.
        RoomSocket socket = _socket;
        Socket = null;
        _socket = null;

        Main.Pages.MultiRoomLobbyCtrl.Socket = socket;
        Main.ChangePage<MultiRoomLobbyCtrl>(null);
    }

    /// <summary>
    /// <para>全滅/リタイア時のクエストTopへの遷移処理を行う.</para>
    /// <para>フィールドクエストまたはダンジョンクエスト.</para>
    /// </summary>
    private void ScreenTransitionToQuestTop()
    {
        // The socket is closed before leaving, whichever quest page comes next.
        CloseSocket();

        if (Main.Model.Quest.IsMultiQuest(battleInfo.Quest.Id()))
        {
            // マルチクエストは マルチ選択に戻る
            Main.ChangePage<MultiRoomTypeSelectCtrl>(null);
        }
        else
        {
            // シングルやフィールドは クエストリストに戻る
            Main.Pages.QuestCtrl.QuestViewMode = QuestCtrl.ViewMode.QuestList;
            Main.Pages.QuestCtrl.SelectedWorldType = Main.Model.Quest.GetWorldType(battleInfo.Quest);
            Main.ChangePage<QuestCtrl>(null);
        }
    }

    private void ShowChat(BPChat p)
    {
        // Server chat is shown in the normal text color; retire notices reuse the overload with
        // the system color.
        ShowChat(p.player_id, p.body, BattleCommon.CHAT_NORMAL_TEXT_COLOR);
    }

    /// <summary>
    /// チャットの表示.
    /// </summary>
    private void ShowChat(ulong playerID, string text, Color textColor)
    {
        // Ignored until both UIs exist, and for players without a leader unit, since the bubble
        // uses that leader's body ID.
        if (!ui || !uiChat)
        {
            return;
        }

        if (!leaderSoldierMap.ContainsKey(playerID))
        {
            return;
        }

        ui.AddChat(playerID, text, textColor);

        // Messages from this player are marked as their own; tutorial battles compare against ID
        // 1.
        bool isMine = playerID == (battleInfo.isTutorial ? 1 : Main.Model.User.Player.Id());
        uiChat.Chat(isMine, battleInfo.UserName(playerID), text,
            battleInfo.GetSoldier(leaderSoldierMap[playerID].UnitID).UnitInfo.BodyID, CharaThumbnailLoadHandler, textColor);
    }

    /// <summary>
    /// スタンプの表示.
    /// </summary>
    private void ShowEmoticon(BPEmoticon p)
    {
        if (!ui || !uiChat)
        {
            return;
        }

        if (!leaderSoldierMap.ContainsKey(p.player_id))
        {
            return;
        }

        // The stamp texture loads asynchronously, so the UI checks are repeated in the callback in
        // case the page has closed meanwhile.
        Main.Stamp.GetAsyncStampTexture(p.emoticon_id, (Texture2D tex) =>
        {
            if (!ui || !uiChat || tex == null)
            {
                return;
            }

            ui.AddEmoticon(p.player_id, tex);

            bool isMine = p.player_id == (battleInfo.isTutorial ? 1 : Main.Model.User.Player.Id());
            uiChat.Stamp(isMine, battleInfo.UserName(p.player_id), tex,
                battleInfo.GetSoldier(leaderSoldierMap[p.player_id].UnitID).UnitInfo.BodyID, CharaThumbnailLoadHandler);
        });
    }

    private void OnUseSkillResult(BPUseSkillResult usResult)
    {
        // Passes the server's accept or reject to the skill buttons, which were set to casting
        // when the order was sent.
        ui.UpdateWhenReceiveUseSkillResult(usResult.IsSuccess, usResult.UnitID, usResult.skillID);
    }

    private void OnMaintenanceProtocol(BPMaintenance maintenance)
    {
        // Closing comes first, so Update stops and the close callback returns at once.
        BattleMode = BattleModeType.Closing;
        conn.Socket.Close();
        Main.Error.ShowMaintenanceDialog();
    }

    private void OnErrorProtocol(BPError error)
    {
        // A start failure ends the battle. Continue errors go to the running continue sequence and
        // are ignored when there is none. Other codes are ignored here.
        switch (error.Code)
        {
            case BPErrorCodeType.StartBattleFailed:
                ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_INIT_FAILE_MESSAGE_FORMAT1", 10));
                break;
            case BPErrorCodeType.CannotContinue:
            case BPErrorCodeType.ContinueFailed:
            case BPErrorCodeType.AlreadyContinued:
            case BPErrorCodeType.ContinueExpired:
            case BPErrorCodeType.InvalidContinuePlayer:
            case BPErrorCodeType.ContinueBattleFailed:
                // 続行シーケンス中であればシーケンス側で処理する
                if (BattleMode == BattleModeType.BattlingAndInContinue && currentContinueSequenceQueue != null)
                {
                    currentContinueSequenceQueue.Enqueue(error);
                }
                break;
        }
    }

    private void OnRetireProtocol(BPRetired retired)
    {
        // An owner retire is recorded in every mode, since it decides where a multiplayer wipe-out
        // leads.
        if (conn.Socket.OwnerId == retired.PlayerID)
        {
            battleInfo.isOwnerRetired = true;
        }

        if (conn.IsMulti)
        {
            // An own retire in multiplayer stops every sequence and shows the result at once.
            // Another player's retire only appears in chat. In single play only the flag is set
            // here.
            if (retired.PlayerID == battleInfo.PlayerID)
            {
                // 自分がリタイアした
                battleInfo.isRetired = true;
                StopAllCoroutines();
                StartCoroutine(StartShowResult());
            }
            else
            {
                // 他のプレイヤーがリタイアした
                ShowChat(retired.PlayerID, Localization.Get("DIC_BATTLE_RETIRE_RETIRED_ANY_PLAYER_MESSAGE"), BattleCommon.CHAT_SYSTEM_TEXT_COLOR);
            }
        }
        else
        {
            battleInfo.isRetired = true;
        }
    }

    /// <summary>
    /// ドロップアイテムの演出を表示する
    /// </summary>
    private void ShowDropItem(Vector3 unitPos, DropInfo[] dropInfos)
    {
        // Nothing happens for a null or empty drop list.
        if (dropInfos == null || dropInfos.Length <= 0)
        {
            return;
        }

        foreach (DropInfo dropInfo in dropInfos)
        {
            Vector3 shootPos;
            // Each drop flies from the unit toward the UI icon for its kind; unknown kinds use the
            // coin position.
            switch (dropInfo.Type)
            {
                case DropItemType.TreasureBox:
                    shootPos = Main.Res.TransformWorldPosition(ui.BoxShootPosition);
                    break;
                case DropItemType.Item:
                    shootPos = Main.Res.TransformWorldPosition(ui.EvoItemShootPosition);
                    break;
                case DropItemType.Gold:
                default:
                    shootPos = Main.Res.TransformWorldPosition(ui.CoinShootPosition);
                    break;
            }
            shootPos.z = unitPos.z;
            Vector3 targetPos = Camera.main.ScreenToWorldPoint(shootPos);

            ui.CreateDropItemEffect(unitPos, targetPos, dropInfo, (DropItemType dropItemType) =>
            {
                switch (dropItemType)
                {
                    case DropItemType.Item:
                        PlaySE(SeType.SeBattleItemDrop);
                        break;
                    case DropItemType.TreasureBox:
                        PlaySE(SeType.SeBattleTreasureBoxDrop);
                        break;
                    case DropItemType.Gold:
                        PlaySE(SeType.SeBattleGoldDrop);
                        break;
                }
            }, () =>
            {
                PlaySE(SeType.SeDropItemAbsorption);
            });
        }
    }

    /// <summary>
    /// 戦闘に必要なリソースのロードとセットアップを行う
    /// </summary>
    private IEnumerator _StartSetupResources()
    {
        // UIのロード
        bool isUILoaded = false;
        // Setup runs in stages, and each stage waits on a flag set by a load callback: battle UI,
        // then chat, pointers and effects, then asset bundles with player units and field, then
        // voices. A failure at any stage logs, stops all coroutines, closes the socket and shows
        // an error carrying a stage number, so the waiting coroutine ends without going on.
        Main.Res.Load(new ResMng.Item[] {
            new ResMng.Item(RES_KEY_UI, "PageBattle/UIPageBattleRoot"),
        }, () =>
        {
            try
            {
                ui = Main.Res.CreateUI(RES_KEY_UI, false).GetComponent<UIPageBattle>();

                DownloadTipsInfo tipsInfo;
                if (battleInfo.isTutorial)
                {
                    tipsInfo = Main.Model.Mst.GetDownloadTipsInfoForTutorialBattle();
                }
                else
                {
                    DownloadTipsInfo[] tipsInfos = Main.Model.Mst.GetDownloadTipsInfos();
                    // A random tip is shown outside the tutorial, which uses a fixed one.
                    tipsInfo = tipsInfos[UnityEngine.Random.Range(0, tipsInfos.Length)];
                }
                ui.InitTitleView(conn.Quest.Name(), conn.MemberIds, tipsInfo);

                SoldierInfo leaderSoldierInfo = battleInfo.LeaderSoldierInfo(battleInfo.PlayerID);
                ui.AddLoadingCell(leaderSoldierInfo.PlayerID);
                ui.MenuButtonEnable = !battleInfo.isTutorial;
                ui.TitleHidden = false;
                ui.OnClickMenuButtonDelegate = OnClickMenuButton;
                ui.CommonMesseage = conn.IsMulti ? Localization.Get("DIC_BATTLE_COMMON_MESSEAGE_WAITING_FOR_OTHER_PLAYERS") : null;
                ui.SetWaveNumber(battleInfo.CurrentWaveNumber, battleInfo.LastWaveNumber);

                // The page is unlocked as soon as the battle UI exists, so the loading view is
                // visible while the rest loads.
                Main.PageUnlock(true);
                isUILoaded = true;
            }
            catch (Exception uiException)
            {
                UnityEngine.Debug.LogException(uiException);
                Main.PageUnlock(true);
                StopAllCoroutines();
                CloseSocket();
                ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_INIT_FAILE_MESSAGE_FORMAT1", 1));
            }
        });

        while (!isUILoaded)
        {
            yield return null;
        }

        // チャットUI、ポインタ、エフェクト等のロード
        AnimationClip[] stepAnimeClips = new AnimationClip[4];
        bool isResourcesLoaded = false;
        Main.Res.Load(new ResMng.Item[] {
            new ResMng.Item(RES_KEY_CHAT_UI, "PageBattle/UIPageBattleChat"),
            new ResMng.Item(RES_KEY_POINTER, RES_POINTER_PATH),
            new ResMng.Item(RES_KEY_SHADOW, RES_SHADOW_PATH),
            new ResMng.Item(RES_KEY_EXEC_SKILL_EFF, RES_EXEC_SKILL_EFF_PATH),
            new ResMng.Item(RES_KEY_USM_PLYAER, RES_USM_PLYAER_PATH),
            new ResMng.Item(RES_KEY_CAMERA_WORK, RES_CAMERA_WORK_PATH),
            new ResMng.Item(RES_KEY_ENNEMY_SPAWN_EFF, RES_PATH_ENNEMY_SPAWN_EFF),
            new ResMng.Item(RES_KEY_ENNEMY_EXEC_VANISH_EFF, RES_PATH_ENNEMY_EXEC_VANISH_EFF),
            new ResMng.Item(RES_PATHKEY_UNIT_1_STEP_ANIME, RES_PATHKEY_UNIT_1_STEP_ANIME),
            new ResMng.Item(RES_PATHKEY_UNIT_2_STEP_ANIME, RES_PATHKEY_UNIT_2_STEP_ANIME),
            new ResMng.Item(RES_PATHKEY_UNIT_3_STEP_ANIME, RES_PATHKEY_UNIT_3_STEP_ANIME),
            new ResMng.Item(RES_PATHKEY_UNIT_4_STEP_ANIME, RES_PATHKEY_UNIT_4_STEP_ANIME),
        }, () =>
        {
            try
            {
                uiChat = Main.Res.CreateUI(RES_KEY_CHAT_UI, true).GetComponent<UIPageBattleChat>();
                uiChat.Init();
                uiChat.OnChatSubmit = OnChatSubmit;
                uiChat.OnStampSubmit = OnStampSubmit;
                uiChat.isStampKeybordOpenButtonEnabled = !battleInfo.isTutorial;

                GameObject usmPlayerPrefab = Main.Res.Get(RES_KEY_USM_PLYAER) as GameObject;
                usmPlayer = (Instantiate(usmPlayerPrefab) as GameObject).GetComponent<USMPlayer>();

                stepAnimeClips[0] = Main.Res.Get(RES_PATHKEY_UNIT_1_STEP_ANIME) as AnimationClip;
                stepAnimeClips[1] = Main.Res.Get(RES_PATHKEY_UNIT_2_STEP_ANIME) as AnimationClip;
                stepAnimeClips[2] = Main.Res.Get(RES_PATHKEY_UNIT_3_STEP_ANIME) as AnimationClip;
                stepAnimeClips[3] = Main.Res.Get(RES_PATHKEY_UNIT_4_STEP_ANIME) as AnimationClip;

                isResourcesLoaded = true;
            }
            catch (Exception resourceException)
            {
                UnityEngine.Debug.LogException(resourceException);
                StopAllCoroutines();
                CloseSocket();
                ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_INIT_FAILE_MESSAGE_FORMAT1", 2));
            }
        });

        while (!isResourcesLoaded)
        {
            yield return null;
        }

        // アセットバンドルのロード
        int voiceCount = battleInfo.Players.Length;
        List<string> loadBundleKeys = new List<string>();
        bool isBundleLoaded = false;
        string fieldBundleKey = null;

        try
        {
            // Keys already loaded by this page are skipped. assetbundleKeys records every key so
            // that OnDeactive can unload them.
            List<string> enemyBundleKeys = battleInfo.Waves
                .SelectMany(wave => wave.enemies)
                .Select(enemy => CreateEnemyKey(enemy.ResID))
                .Distinct()
                .Except(assetbundleKeys)
                .ToList();
            loadBundleKeys.AddRange(enemyBundleKeys);
            assetbundleKeys.AddRange(enemyBundleKeys);

            fieldBundleKey = BattleCommon.FieldAssetBundleName(battleInfo.FieldID);
            loadBundleKeys.Add(fieldBundleKey);
            assetbundleKeys.Add(fieldBundleKey);

            string[] usmBundleKeys = battleInfo.AllUsmAssetBundleKeys;
            loadBundleKeys.AddRange(usmBundleKeys);
            assetbundleKeys.AddRange(usmBundleKeys);

            IEnumerable<string> predownloadKeys = Main.Tutorial.GetPredownloadBundleKeysForQuest(battleInfo.Quest.Id());
            if (predownloadKeys != null)
            {
                IEnumerable<string> addKeys = predownloadKeys.Except(assetbundleKeys);
                loadBundleKeys.AddRange(addKeys);
                assetbundleKeys.AddRange(addKeys);
            }

            Main.Res.Bundle.LoadItemsDictionary(loadBundleKeys,
                assetBundles =>
                {
                    try
                    {
                        worldRoot = new GameObject("WorldRoot");
                        ui.SetupDropItem(worldRoot);
                        Main.Stamp.SetupChatStampKeyboard(uiChat);
                        uiChat.ShowHistory(false);
                        uiChat.ShowEmoWindow(false);

                        // One request per player, in Players order. The units come back in the
                        // same order, which the loop below relies on to pair SpineUnit i with
                        // player i.
                        UnitCtrl.Request[] requests = new UnitCtrl.Request[battleInfo.Players.Length];
                        for (int i = 0; i < battleInfo.Players.Length; i++)
                        {
                            SoldierInfo si = battleInfo.Players[i];
                            requests[i] = si.UnitInfo.Request;
                        }

                        unitCtrl.CreateUnits(requests, (SpineUnit[] units) =>
                        {
                            try
                            {
                                ui.SetSkillPoint(battleInfo.MaxSP, battleInfo.SP);

                                enemyPointer = U.Instantiate(Main.Res.Get(RES_KEY_POINTER), worldRoot.transform).GetComponent<UITargetPointer>();
                                playerPointer = U.Instantiate(Main.Res.Get(RES_KEY_POINTER), worldRoot.transform).GetComponent<UITargetPointer>();
                                enemyPointer.Init(false);
                                playerPointer.Init(true);
                                // Pointers start hidden; BPStartedWave shows them.
                                playerPointer.transform.position = Vector3.zero * 1000f;

                                ui.SetupUnitCell(battleInfo.Players, CharaThumbnailLoadHandler, conn.IsMulti, OnUseSkill);

                                for (int i = 0; i < units.Length; i++)
                                {
                                    SpineUnit spineUnit = units[i];
                                    SoldierInfo si = battleInfo.Players[i];

                                    // Player units are shrunk to 0.55 of their prefab scale.
                                    spineUnit.gameObject.transform.localScale = spineUnit.gameObject.transform.localScale * 0.55f;

                                    BattleUnit battleUnit = spineUnit.gameObject.AddComponent<BattleUnit>();
                                    battleUnit.Init(si.UnitID, si.UnitInfo.BodyID, 2, BattleUnit.UnitType.Player);
                                    battleUnitMap.Add(si.UnitID, battleUnit);

                                    var bar = ui.AddUnitStatus(si.UnitID, si.DisplayedName, battleUnit.Type, si.ElementType);
                                    bar.Hidden = true;
                                    ui.AddPlayerStatePanel(si, i, OnSelectUnit);

                                    Transform unitTransform = spineUnit.transform;
                                    unitTransform.parent = worldRoot.transform;
                                    unitTransform.localPosition = BattleCommon.PlayerSpawnPosition(i);

                                    // 影の追加
                                    U.Instantiate(Main.Res.Get(RES_KEY_SHADOW), spineUnit.transform);

                                    spineUnit.SetAnimation(MotionWeaponAnimationNames.breath.GetAnimationName(), true);
                                    spineUnit.gameObject.SetActive(true);

                                    // Only leaders enter leaderSoldierMap, keyed by owning player,
                                    // and only operable soldiers get target orders.
                                    if (battleInfo.IsLeaderUnit(si.UnitID))
                                    {
                                        leaderSoldierMap[si.PlayerID] = battleUnit;
                                    }

                                    if (si.IsOperable)
                                    {
                                        operableSoldierMap.Add(si.UnitID, battleUnit);
                                    }

                                    GameObject skillEff = U.Instantiate(Main.Res.Get(RES_KEY_EXEC_SKILL_EFF), battleUnit.transform);
                                    battleUnit.eff = skillEff;
                                    battleUnit.HydeSkillEff();
                                    battleUnit.StepAnimeClip = stepAnimeClips[i];
                                }

                                // フィールドの生成
                                AssetBundle fieldBundle = assetBundles[fieldBundleKey];
                                GameObject fieldPrefab = null;
                                // A missing field bundle or prefab stops setup with an error and
                                // leaves isBundleLoaded false.
                                if (fieldBundle == null || (fieldPrefab = fieldBundle.Load("field") as GameObject) == null)
                                {
                                    ShowCommonErrorDialog("Data load fail");
                                    return;
                                }

                                field = Instantiate(fieldPrefab) as GameObject;
                                field.transform.parent = worldRoot.transform;
                                field.SetActive(true);

                                Main.Res.Bundle.Unload(fieldBundleKey, false);
                                Main.PageUnlock(true);
                                isBundleLoaded = true;
                            }
                            catch (Exception unitException)
                            {
                                UnityEngine.Debug.LogException(unitException);
                                StopAllCoroutines();
                                CloseSocket();
                                ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_INIT_FAILE_MESSAGE_FORMAT1", 7));
                            }
                        });
                    }
                    catch (Exception bundleException)
                    {
                        UnityEngine.Debug.LogException(bundleException);
                        StopAllCoroutines();
                        CloseSocket();
                        ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_INIT_FAILE_MESSAGE_FORMAT1", 6));
                    }
                },
                (int allCount, int nowCount, float progress) =>
                {
                    // The progress total adds one step per player voice. Example: 10 bundles and 3
                    // players report progress out of 13.
                    ui.UpdateLoadingMessage(battleInfo.PlayerID, allCount + voiceCount, nowCount, progress);
                },
                (string key, string error) =>
                {
                    StopAllCoroutines();
                    CloseSocket();
                    ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_INIT_FAILE_MESSAGE_FORMAT1", 4));
                });
        }
        catch (Exception loadException)
        {
            UnityEngine.Debug.LogException(loadException);
            StopAllCoroutines();
            CloseSocket();
            ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_INIT_FAILE_MESSAGE_FORMAT1", 5));
        }

        while (!isBundleLoaded)
        {
            yield return null;
        }

        // ボイスのロード
        int loadedVoiceCount = 0;
        SoldierInfo[] players = battleInfo.Players;
        // Voices load one at a time. A failure or an exception counts as loaded, so setup goes on
        // without that voice.
        for (int i = 0; i < players.Length; i++)
        {
            SoldierInfo si = players[i];
            bool isVoiceLoaded = false;
            try
            {
                AudioPlayer.GetInstance().LoadVoice(si.UnitInfo.BodyID, () =>
                {
                    isVoiceLoaded = true;
                }, (string key, string message) =>
                {
                    isVoiceLoaded = true;
                });
            }
            catch (Exception)
            {
                isVoiceLoaded = true;
            }

            while (!isVoiceLoaded)
            {
                yield return null;
            }

            loadedVoiceCount++;
            // Example: 10 bundles, 3 players; after the second voice this reports 12 of 13.
            ui.UpdateLoadingMessage(battleInfo.PlayerID, loadBundleKeys.Count + voiceCount, loadBundleKeys.Count + loadedVoiceCount, 1f);
        }

        // From here ProcessProtocol accepts completion reports while this device plays its camera
        // intro.
        BattleMode = BattleModeType.InitializedBattle;

        // Queues are created for all soldiers, including enemies of later waves, before the server
        // hears that loading is complete.
        bscQueueMap.Clear();
        foreach (SoldierInfo si in battleInfo.AllSoldiers)
        {
            bscQueueMap.Add(si.UnitID, new Queue<BPBattleStateChanged>());
        }

        ui.UpdateLoadingMessage(battleInfo.PlayerID, 1, 1, 1f);

        // ロード完了を通知
        conn.NoticeCompleted(100, BPCompletedStatus.Completed);

        Main.Cam.SetAction<BattleCameraAction>();
        cameraWork = U.Instantiate(Main.Res.Get(RES_KEY_CAMERA_WORK), worldRoot.transform).GetComponent<BattleCameraWork>();
        cameraWork.FieldObj = field;

        yield return null;

        // Offsets are computed one frame after the camera work is created.
        foreach (BattleUnit unit in battleUnitMap.Values)
        {
            unit.CalcAnyPositionOffset();
        }

        yield return new WaitForSeconds(0.4f);

        ui.TitleHidden = true;
        AudioPlayer.GetInstance().PlayBGM(battleInfo.OpeningBgmID);

        bool isCameraWorkFinished = false;
        cameraWork.Change(BattleCameraWork.WorkType.StartToNormal, () =>
        {
            isCameraWorkFinished = true;
        });

        while (!isCameraWorkFinished)
        {
            yield return null;
        }

        // 全プレイヤーのロード完了を待つ
        while (BattleMode != BattleModeType.InitializedAllPlayer)
        {
            yield return null;
        }

        ui.CommonMesseage = null;

        // The skill effect player is created only after all players are ready, just before the
        // first wave.
        GameObject skillEffPlayerGo = new GameObject("SkillEffPlayer");
        skillEffPlayerGo.transform.parent = worldRoot.transform;
        skillEffPlayer = skillEffPlayerGo.AddComponent<SkillEffPlayer>();

        StartCoroutine(StartStepWave());
    }

    /// <summary>
    /// Pads the ID to at least four digits: 7 gives enemy_0007, while 12345 gives enemy_12345.
    /// </summary>
    private string CreateEnemyKey(ulong enemyID)
    {
        return string.Format("enemy_{0:D4}", enemyID);
    }

    private void OnChatSubmit(string message)
    {
        // Empty messages are not sent.
        if (string.IsNullOrEmpty(message)) return;

        if (conn)
        {
            conn.Chat((ulong)(battleInfo.isTutorial ? 1 : Main.Model.User.Player.Id()), message);
        }
    }

    /// <summary>
    /// スタンプ送信時のコールバック（フラッグ管理はUIのほうで実施）
    /// </summary>
    /// <param name="stampID"></param>
    private void OnStampSubmit(ulong stampID)
    {
        if (conn)
        {
            conn.Emoticon((ulong)(battleInfo.isTutorial ? 1 : Main.Model.User.Player.Id()), stampID);
        }
    }

    /// <summary>
    /// Targets the unit the tap selected; an object without a BattleUnit gives null, which
    /// SetTarget ignores.
    /// </summary>
    private void OnTap(TapGesture g)
    {
        GameObject go = g.Selection;
        if (!go)
        {
            return;
        }

        SetTarget(go.GetComponent<BattleUnit>());
    }

    /// <summary>
    /// 指定したユニットIDに対応する魂（SoldierInfo）とSDUnit（ゲーム内表示アニメキャラクター）を取得する
    /// </summary>
    /// <param name="unitID"></param>
    /// <param name="info"></param>
    /// <param name="unit"></param>
    /// <returns></returns>
    private bool TryGetInfoAndUnit(ulong unitID, out SoldierInfo info, out BattleUnit unit)
    {
        // Returns true only when both soldier data and an on-screen unit exist. info can be
        // non-null on false, so callers that need the data can check it separately.
        info = battleInfo.GetSoldier(unitID);
        if (info == null)
        {
            unit = null;
            return false;
        }

        if (!battleUnitMap.TryGetValue(unitID, out unit))
        {
            // 無効ユニットの場合無演出
            return false;
        }

        return true;
    }

    /// <summary>
    /// Every selection plays a sound. Enemy targets are also sent to the server for each operable
    /// soldier; player targets stay local to the pointer.
    /// </summary>
    private void SetTarget(BattleUnit battleUnit)
    {
        if (!battleUnit)
        {
            return;
        }

        PlaySE(SeType.SeTargetLine);

        if (battleUnit.Type == BattleUnit.UnitType.Enemy)
        {
            enemyPointer.TargetBattleUnit = battleUnit;
            foreach (BattleUnit operableSoldier in operableSoldierMap.Values)
            {
                conn.SetTarget(operableSoldier.UnitID, battleUnit.UnitID);
            }
        }
        else
        {
            playerPointer.TargetBattleUnit = battleUnit;
        }
    }

    /// <summary>
    /// unitTypeのターゲットを取得する。調整事項：死んでいない1体以上は必ず存在しているものとする
    /// </summary>
    /// <returns>The target.</returns>
    /// <param name="unitType">Unit type.</param>
    /// <param name="isAutoSelect">Is auto select.</param>
    /// <param name="enableExcludeDied">Enable exclude died 死亡Unitを除外したい場合はtrue</param>
    private BattleUnit GetTarget(BattleUnit.UnitType unitType, bool isAutoSelect = true, bool enableExcludeDied = false)
    {
        // Starts from the pointer's current unit. With isAutoSelect, an empty or ineffective
        // target is replaced by the first effective unit of that side in map order, and SetTarget
        // is called for it, so this getter can also send target orders. Returns null when no unit
        // qualifies.
        BattleUnit battleUnit = null;
        if (unitType == BattleUnit.UnitType.Enemy)
        {
            battleUnit = enemyPointer.TargetBattleUnit;
        }
        else
        {
            battleUnit = playerPointer.TargetBattleUnit;
        }

        // trueなら死亡Unitを除外
        if (enableExcludeDied && battleUnit != null && !battleUnit.IsAlive)
        {
            battleUnit = null;
        }

        if (isAutoSelect)
        {
            if (battleUnit == null || !battleUnit.IsEffectiveTarget)
            {
                foreach (BattleUnit unit in battleUnitMap.Values)
                {
                    if (unit.Type == unitType && unit.IsEffectiveTarget)
                    {
                        if (enableExcludeDied && !unit.IsAlive)
                        {
                            continue;
                        }

                        battleUnit = unit;
                        SetTarget(battleUnit);
                        break;
                    }
                }
            }
        }

        return battleUnit;
    }

    /// <summary>
    /// スキル発動.
    /// </summary>
    /// <param name="triggerUnitID">発動ユニットID</param>
    /// <param name="skillNumber">skill_id</param>
    private void OnUseSkill(ulong triggerUnitID, ulong skillNumber)
    {
        // Validates a tap and defers it. The soldier must be on screen, operable and alive. Skills
        // other than number 200 need enough SP; example: cost 4 with 3 SP returns without queuing.
        // Skills that need a target take that side's current target, which must be allowed by the
        // skill. The order is then queued for Update to send.
        BattleUnit battleUnit;
        if (!battleUnitMap.TryGetValue(triggerUnitID, out battleUnit))
        {
            return;
        }
        SoldierInfo si = battleInfo.GetSoldier(triggerUnitID);
        if (si == null || !si.IsOperable || si.IsDead)
        {
            return;
        }

        // スペシャルスキル以外はスキルポイントをチェック
        SoldierSkillInfo ssi = si.SkillInfo(skillNumber);
        ulong skillPointCost = 0;
        if (skillNumber != 200)
        {
            skillPointCost = ssi.skill.Cost();
            if (skillPointCost > battleInfo.SP)
            {
                return; // スキル発動できないよー
            }
        }

        SkillEffects se = si.GetSkillEffects(skillNumber);
        if (se == null)
        {
            return;
        }

        ulong targetUnitID = 0;
        if (se.TargetType.IsNeedSelectTarget())
        {
            // スキル発動者 (battleUnit)の敵味方とターゲットの敵味方が
            BattleUnit.UnitType targetType = se.TargetType.TargetUnitType(battleUnit.Type);

            // デフォルトのターゲットを取得して
            BattleUnit targetUnit = GetTarget(targetType);
            if (!targetUnit)
            {
                return; // スキル発動できないよー
            }

            // スキルが対象として選択可能であれば
            if (!se.CanTarget(battleUnit, targetUnit))
            {
                return; // 対象は対象でないのですぅー
            }
            // 送るターゲット安全確認
            targetUnitID = targetUnit.UnitID;
        }

        //【重要】
        //ユーザ操作を伴うスキル発動指示は一時停止する.
        //スペシャルスキルは自動実行が基本なので、スキル実行シーケンス中にユーザが操作タップしても、何もしないようにする。
        //一時停止したスキル発動情報は各Update()でスキル発動処理ができる状態になるまで溜められて、APに発動指示を出す.
        delayExecSkillMap[triggerUnitID] = new SendDelaySkill(triggerUnitID, skillNumber, targetUnitID, skillPointCost);
    }

    /// <summary>
    /// キャラクターのアニメーションや特殊演出中かどうか
    /// Update処理中に常に見られてるんじゃないかと思われ重、処理的にだいじょうぶか
    /// 呼ばれる回数が多めならキャッシュを用意したほうがよさそうです
    /// </summary>
    /// <returns></returns>
    private bool isPlayingSomeAction()
    {
        // バトル中のキャラクターのアニメーションが行われているか
        foreach (BattleUnit unit in battleUnitMap.Values)
        {
            // A unit counts as busy when acting, or when in any state other than breathing,
            // casting or dead. One busy unit makes this return true.
            if (unit.IsPlayingAction ||     // 独自アクションが行われている
                (!unit.IsBreath && !unit.IsCasting && !unit.IsDead))  // アクション中
            {
                return true;
            }
        }

        return false;
    }

    private bool isExistBattleStateChangedQueue()
    {
        // True while any unit still has an unprocessed state change.
        foreach (Queue<BPBattleStateChanged> bscQueue in bscQueueMap.Values)
        {
            if (bscQueue.Count > 0)
            {
                return true;
            }
        }

        return false;
    }

    private void OnClosedConnecter()
    {
        // Ignored once the lobby is active. Otherwise the mode decides: a drop during waves or
        // fighting starts a reconnect, a drop during setup is fatal, and a drop during the result
        // or after closing is ignored.
        if (Main.ActiveCtrlType == typeof(MultiRoomLobbyCtrl))
        {
            // 【重要】Lobby に戻るので Socket は殺さない
            return;
        }

        switch (BattleMode)
        {
            case BattleModeType.Closing: //放置ゲームで、ゲームが終了していた
                return;
            case BattleModeType.MovingWave:
            case BattleModeType.InitializedWave:
            case BattleModeType.Battling:
            case BattleModeType.BattlingAndInSPSkillChain:
            case BattleModeType.BattlingAndInContinue:
            case BattleModeType.ResumStart:
            case BattleModeType.Resuming:
                //戦闘中に接続が切れた場合は、バトルWebSocketに接続しなおしてもらう
                StartCoroutine(StartReconnection());
                break;
            case BattleModeType.Ready: //準備完了
                //ここで接続が切られていた場合は致命的なので、ゲームを終了する。
                ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_SOCKET_DISCONNECTION_MESSAGE_FORMAT1", 3));
                break;
            case BattleModeType.Result: //クエスト画面帰還シーケンス中 再接続はしない
                break;
            case BattleModeType.InitializedBattle: //兵士ロード完了通知前
            case BattleModeType.InitializedAllPlayer: //兵士ロード完了通知後
                //ステージング中に接続が切られていた場合は致命的なので、ゲームを終了する。
                StopAllCoroutines();
                ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_SOCKET_DISCONNECTION_MESSAGE_FORMAT1", 5));
                break;
            default:
                ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_SOCKET_DISCONNECTION_MESSAGE_FORMAT1", 6));
                break;
        }
    }

    /// <summary>
    /// 戦闘状態に対応した現在地によって、特殊スキル発動シーケンスや続行シーケンスを一時停止したあと、接続を開始する
    /// </summary>
    /// <returns></returns>
    private IEnumerator StartReconnection()
    {
        //接続途切れ表示中

        if (ui != null)
        {
            ui.ShowResumeView();
            yield return new WaitForSeconds(0.3f);
        }

        //現在発動中のシーケンスがあれば、終了させてから終わるまでをまつ
        if (BattleMode == BattleModeType.BattlingAndInContinue && currentContinueSequenceQueue != null)
        {
            currentContinueSequenceQueue.Enqueue(new BPContinueError());
            currentContinueSequenceQueue = null;

            while (BattleMode == BattleModeType.BattlingAndInContinue)
            {
                yield return null;
            }
        }
        else if (BattleMode == BattleModeType.BattlingAndInSPSkillChain && currentSpecialSkillInvokeQueue != null)
        {
            currentSpecialSkillInvokeQueue.Enqueue(new BPSkillChainExpired());
            currentSpecialSkillInvokeQueue = null;

            while (BattleMode == BattleModeType.BattlingAndInSPSkillChain)
            {
                yield return null;
            }
        }
        // ウェーブステップ
        else if (BattleMode == BattleModeType.MovingWave)
        {
            while (BattleMode == BattleModeType.MovingWave)
            {
                yield return null;
            }
        }

        // ResumStart makes ProcessProtocol discard everything until the battle dump arrives.
        BattleMode = BattleModeType.ResumStart;
        Reconnection();
    }

    /// <summary>
    /// 接続を再開する
    /// </summary>
    private void Reconnection()
    {
        // Rejoins the room. On success the connecter gets the new socket and asks for a battle
        // dump, handled as BPDumpedBattle. Closed rooms lead to quest top or results, and other
        // failures offer a retry, which calls this method again, or a return home.
        Main.Model.Quest.RequestRoomsJoin(conn.RoomId, (socket) =>
        {
            conn.Socket = socket;
            _socket = socket;
            conn.SendDumpBattle();
        }, (bool isAppHandleError, ErrorCode errorCode) =>
        {
            if (isAppHandleError)
            {
                return;
            }
            switch (errorCode)
            {
                case ErrorCode.RoomIsClosed:
                case ErrorCode.RoomBattleFinishedAndUncleared:
                    {
                        UIDialog alert = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                        alert.SetButtonLabel(UIDialog.ButtonType.Positive, Localization.Get("DIC_COMMON_BUTTON_OK"));
                        alert.Setup(Localization.Get("DIC_BATTLE_RESUME_FAIL_TITLE"), Localization.Get("DIC_BATTLE_RECONECT_ERROR_ALREADY_FINISHED_BATTLE_MESSAGE"),
                            (bt) => { ScreenTransitionToQuestTop(); });
                        return;
                    }
                case ErrorCode.RoomBattleFinishedAndCleared:
                    {
                        UIDialog alert = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
                        alert.SetButtonLabel(UIDialog.ButtonType.Positive, Localization.Get("DIC_COMMON_BUTTON_OK"));
                        alert.Setup(Localization.Get("DIC_BATTLE_RESUME_FAIL_TITLE"), Localization.Get("DIC_BATTLE_RECONECT_ERROR_ALREADY_FINISHED_BATTLE_MESSAGE"),
                            (bt) => { ScreenTransitionToBattleResult(); });
                        return;
                    }
                default:
                    //「再接続に失敗しました。電波の届くところで再接続してください。」と出して、再試行するかホームに戻ってもらう。
                    UIDialog alert_again = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
                    alert_again.Setup(Localization.Get("DIC_BATTLE_RESUME_FAIL_TITLE"), Localization.Get("DIC_BATTLE_RECONECT_ERROR_MESSAGE"),
                        (buttonType) =>
                        {
                            if (buttonType == UIDialog.ButtonType.Positive)
                            {
                                // 再試行
                                Reconnection();
                            }
                            else
                            {
                                // キャンセル
                                Main.ChangePage<HomeCtrl>(null);
                            }
                        });
                    return;
            }
        }, conn.IsMulti);
    }

    /// <summary>
    /// 再開シーケンスを開始する
    /// ・途中から開始するだけで、特に重要なイベントは無いので、即時処理をまきます
    /// </summary>
    /// <param name="dumpedBattle"></param>
    /// <returns></returns>
    private IEnumerator StartResumSequence(BPDumpedBattle dumpedBattle)
    {
        //ダンプがきてない（nullが返ってきた）場合は強制終了
        if (dumpedBattle == null)
        {
            ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_RESUME_FAIL_MESSAGE_FORMAT1", 1));
            yield break;
        }

        //再開待ち状態でなければ失敗
        if (BattleMode != BattleModeType.ResumStart)
        {
            ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_RESUME_FAIL_MESSAGE_FORMAT1", 2));
            yield break;
        }

        // Resuming holds all protocols until the dump has been applied.
        BattleMode = BattleModeType.Resuming;

        //ダンプのウェーブがクライアントが表示しているウェーブより前だったら、ゲームを終了する
        if (battleInfo.CurrentWaveNumber > dumpedBattle.CurrentWaveNumber)
        {
            ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_RESUME_FAIL_MESSAGE_FORMAT1", 3));
            yield break;
        }

        // Example: client on wave 2 and dump on wave 4. Wave 2 enemies vanish at once, the model
        // advances twice, and StepWave spawns wave 4.
        if (battleInfo.CurrentWaveNumber < dumpedBattle.CurrentWaveNumber) //クライアント状態のほうが前だったら、指定ウェーブに移動する
        {
            //全ての敵兵士オブジェクトを消去
            WaveInfo wave = battleInfo.CurrentWaveInfo;
            for (int i = 0; i < wave.enemies.Length; i++)
            {
                EnemySoldierInfo soldierInfo = wave.enemies[i];
                BattleUnit battleUnit;
                if (battleUnitMap.TryGetValue(soldierInfo.UnitID, out battleUnit))
                {
                    StartCoroutine(StartDeadingEnemy(soldierInfo, battleUnit, true));
                }
            }

            //続行はスキップして次ウェーブにいく
            while (battleInfo.CurrentWaveNumber < dumpedBattle.CurrentWaveNumber)
            {
                //ウェーブを移動した時に最終ウェーブだと、falseが返ってくるので、ダンプ通りに進めてる場合は最終ステップ前でくる事はない筈
                if (!battleInfo.ProceedNextWave())
                {
                    ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_RESUME_FAIL_MESSAGE_FORMAT1", 4));
                    yield break;
                }
            }

            //次ウェーブの敵の登場演出
            yield return StartCoroutine(StepWave());
        }

        //【重要】以下の処理を実行する事で、途中ウェーブにいる状態であっても、
        //各キャラクターの状態を反映できる。
        this.battleInfo.UpdateParameter(dumpedBattle.AllUnits, dumpedBattle.seq);

        //【重要】指定ウェーブでの「ダンプ取得時開始状態」に合わせて表示状態と表示位置を演出する
        switch (dumpedBattle.Status)
        {
            // Before or between waves the server is asked to start the wave. A running chain is
            // replayed by putting the dump itself into a new chain queue, and
            // StartImpositionSpecialSkill uses it to refresh the panel.
            case BPDumpedBattleStatusType.WaveBeforeStartOrBetween: //ウェーブはじまってない
                BattleMode = BattleModeType.InitializedWave;
                conn.StartWave();
                break;
            case BPDumpedBattleStatusType.RunningWave:
                //ウェーブ戦闘中
                // 特殊スキルのチェーンが繋がっている時
                if (dumpedBattle.IsSPSkillChainTime)
                {
                    // 再開用のプロトコルを生成し、チェーン中の状態にしてから再生する
                    currentSpecialSkillInvokeQueue = new Queue<BPProtocol>();
                    currentSpecialSkillInvokeQueue.Enqueue(dumpedBattle);
                    StartCoroutine(StartImpositionSpecialSkill(currentSpecialSkillInvokeQueue));
                }
                else
                {
                    BattleMode = BattleModeType.Battling;
                }
                break;
            // A pending continue reopens the prompt from the dump.
            case BPDumpedBattleStatusType.ContinueWaiting:
                // 続けるタイム中の場合
                currentContinueSequenceQueue = new Queue<BPProtocol>();
                currentContinueSequenceQueue.Enqueue(dumpedBattle);
                StartCoroutine(StartContinueSequence(currentContinueSequenceQueue));
                break;
            case BPDumpedBattleStatusType.EndAlready:
                //バトル終了後（成果表示まち）の人の戻り
                ScreenTransitionToResult();
                break;
            case BPDumpedBattleStatusType.BeforeStart:
                //まだ始まって無かった時
                BattleMode = BattleModeType.Ready;
                break;
            case BPDumpedBattleStatusType.None:
            default:
                ShowCommonErrorDialog(Localization.Format("DIC_BATTLE_RESUME_FAIL_MESSAGE_FORMAT1", 5));
                break;
        }
        if (ui != null)
        {
            ui.HideResumeView();
        }
    }

    /// <summary>
    /// Resolves target IDs to on-screen units, dropping unknown ones; null gives an empty list.
    /// </summary>
    private List<BattleUnit> GetBattleUnit(BPTargetUnit[] targets)
    {
        List<BattleUnit> battleUnits = new List<BattleUnit>();
        if (targets == null)
        {
            return battleUnits;
        }

        foreach (BPTargetUnit target in targets)
        {
            BattleUnit battleUnit;
            if (battleUnitMap.TryGetValue(target.id, out battleUnit) && battleUnit != null)
            {
                battleUnits.Add(battleUnit);
            }
        }

        return battleUnits;
    }

    /// <summary>
    /// メニューボタン押下時
    /// </summary>
    private void OnClickMenuButton()
    {
        // Retiring is offered only after the battle has started, and not during the first wave's
        // entrance.
        if (BattleMode == BattleModeType.Result
            || BattleMode == BattleModeType.Closing
            || BattleMode == BattleModeType.Ready
            || BattleMode == BattleModeType.InitializedBattle
            || BattleMode == BattleModeType.InitializedAllPlayer)
        {
            return;
        }

        // 最初のウェーブへの移動中はリタイアできない
        if (battleInfo.CurrentWaveNumber == 1 && BattleMode == BattleModeType.MovingWave)
        {
            return;
        }

        ShowRetireDialog();
    }

    /// <summary>
    /// リタイア確認ダイアログを表示する
    /// </summary>
    private void ShowRetireDialog()
    {
        // Only one retire dialog is shown at a time.
        if (retireDialog)
        {
            return;
        }

        retireDialog = UIDialog.Create(Main.Res, UIDialog.DialogType.Select);
        retireDialog.SetButtonLabel(UIDialog.ButtonType.Positive, Localization.Get("DIC_BATTLE_RETIRE_CONFIRM_DIALOG_BUTTON_LABEL_YES"));
        retireDialog.SetButtonLabel(UIDialog.ButtonType.Negative, Localization.Get("DIC_BATTLE_RETIRE_CONFIRM_DIALOG_BUTTON_LABEL_NO"));
        retireDialog.Setup(Localization.Get("DIC_BATTLE_RETIRE_CONFIRM_DIALOG_TITLE"), Localization.Get("DIC_BATTLE_RETIRE_CONFIRM_DIALOG_MESSAGE"), (bt) =>
        {
            if (bt == UIDialog.ButtonType.Positive)
            {
                // Only the request is sent; the page reacts in OnRetireProtocol.
                conn.Socket.Send(new BPRetire());
            }
            CloseRetireDialog();
        });
    }

    /// <summary>
    /// リタイア確認ダイアログを閉じる
    /// </summary>
    private void CloseRetireDialog()
    {
        // Destroys the dialog and clears the reference so a new one can open.
        if (retireDialog)
        {
            Destroy(retireDialog.gameObject);
            retireDialog = null;
        }
    }

    #region デバッグログ

    [Conditional("UNITY_EDITOR")]
    [ContextMenu("Protocol dump")]
    public void BSCDump()
    {
    }

[ContextMenu("Soldier dump")]
[Conditional("UNITY_EDITOR")]
public void SoldierDump()
{
    // 各兵士の魂情報
    BattleUnit[] battleUnitList = new BattleUnit[battleUnitMap.Values.Count];
    battleUnitMap.Values.CopyTo(battleUnitList, 0);
    foreach (BattleUnit unit in battleUnitList)
    {
        SoldierInfo si = battleInfo.GetSoldier(unit.UnitID);
    }
}


    #endregion

    [Conditional("UNITY_EDITOR")]
    [ContextMenu("Close WS")]
    public void CloseWS()
    {
        conn.Socket.Close();
    }

    [Conditional("UNITY_EDITOR")]
    [ContextMenu("Play UltimateBreak")]
    public void TestPlayUltimateBreak()
    {
        StartCoroutine(_PlayUltimateBreakCutin(ElementType.Light));
    }

    [Conditional("UNITY_EDITOR")]
    [ContextMenu("Play SpecialSkill")]
    public void TestPlaySpecialSkill()
    {
        StartCoroutine(_PlaySpecialSkillFullScreenMovie(battleInfo.Players[0], "TEST SKILL NAME", null));
    }

    [Conditional("UNITY_EDITOR")]
    [ContextMenu("PlayUSM StageClear")]
    public void TestPlayUSMStageClear()
    {
        usmPlayer.Play(null, BattleCommon.STAGE_CLEAR_USM_FILE_PATH, null, USMPlayer.DepthType.Front);
    }

    [Conditional("UNITY_EDITOR")]
    [ContextMenu("Start Tutorial Battle")]
    public void StartTutorialBattle()
    {
        Main.ChangePage<BattleCtrl>(null);
        SetupTutorialBattle(null);
    }

    private void PlaySE(SeType type)
    {
        AudioPlayer.GetInstance().PlaySE(type);
    }

    /// <summary>
    /// バトル最初のセリフ、早く戦いたい的な
    /// </summary>
    private void PlayVoiceBattleStart()
    {
        // 最初のウェーブじゃないとき行かない
        if (battleInfo.CurrentWaveIndex != 0)
        {
            return;
        }

        foreach (var si in battleInfo.Players)
        {
            if (!si.IsDead)
            {
                StartCoroutine(_PlayVoice(VoiceType.BattleStartFiresWave, si.UnitInfo.BodyID));
            }
        }
    }

    private void PlayVoiceBattleBossStart()
    {
        foreach (var si in battleInfo.Players)
        {
            if (!si.IsDead)
            {
                StartCoroutine(_PlayVoice(VoiceType.BattleStartBossWave, si.UnitInfo.BodyID));
            }
        }
    }
    /// <summary>
    /// SPスキルボイス、個別キャラの番号指定して使ってください
    /// </summary>
    private void PlayVoiceSpecialSkill(ulong charID)
    {
        StartCoroutine(_PlayVoice(VoiceType.SpecialSkill1, charID));
    }
    /// <summary>
    /// ウルトブレイクボイス、全員に発行する感じで
    /// </summary>
    private void PlayVoiceUltimateBreak()
    {
        foreach (var si in battleInfo.Players)
        {
            StartCoroutine(_PlayVoice(VoiceType.UltimateBreak, si.UnitInfo.BodyID));
        }
    }
    private void PlayVoiceDead(ulong charID)
    {
        StartCoroutine(_PlayVoice(VoiceType.Dead, charID));
    }

    private void PlayVoiceAutoAttack(ulong charID, ulong damage)
    {
        // Example: 999 damage gives the low line, 1000 to 4999 the middle line, and 5000 or more
        // the high line.
        if (damage < 1000)
        {
            StartCoroutine(_PlayVoice(VoiceType.AutoAttackLow, charID));
        }
        else if (damage < 5000)
        {
            StartCoroutine(_PlayVoice(VoiceType.AutoAttackMiddle, charID));
        }
        else
        {
            StartCoroutine(_PlayVoice(VoiceType.AutoAttackHight, charID));
        }
    }

    private void PlayVoiceSkillTrigger(ulong charID, SkillEffects skillEffect)
    {
        if (skillEffect == null)
        {
            return;
        }
        // Effect type and target type ranges choose between attack, buff and debuff lines.
        if (skillEffect.EffectType() < 100)
        {
            StartCoroutine(_PlayVoice(VoiceType.TriggerAttack, charID));
        }
        else if (4 <= (int)skillEffect.TargetType && (int)skillEffect.TargetType <= 7)
        {
            StartCoroutine(_PlayVoice(VoiceType.TriggerBuff, charID));
        }
        else
        {
            StartCoroutine(_PlayVoice(VoiceType.TriggerDebuff, charID));
        }
    }

    private void PlayVoiceTarget(BPBattleStateChanged bsc, SoldierInfo triggerSoldierInfo, SoldierInfo targetSoldierInfo, BattleUnit triggerBattleUnit, BattleUnit targetBattleUnit, SkillEffects mainEffect)
    {
        // Picks a reaction line for the target. Units without a character ID, dead targets and
        // player attacks landing on players get none. Enemies react according to weakness. Players
        // say a buff line when another unit buffs them, a guard line on resistance, or else a
        // damage line by their largest hit: under 1000 low, under 5000 middle, otherwise high.
        if (mainEffect == null || targetSoldierInfo == null || targetBattleUnit == null || triggerSoldierInfo == null)
        {
            return;
        }
        if (targetBattleUnit.CharaID == 0)
        {
            // キャラクターIDの無いユニットのセリフは無い
            return;
        }
        if (targetSoldierInfo.IsDead)
        {
            return;
        }
        if (triggerBattleUnit.Type == BattleUnit.UnitType.Player && mainEffect.IsEffectAttack && targetBattleUnit.Type == BattleUnit.UnitType.Player)
        {
            // 攻撃系のスキルは味方が味方に掛からない
            return;
        }


        // 敵の場合
        if (targetBattleUnit.Type == BattleUnit.UnitType.Enemy)
        {
            if (mainEffect.IsEffectSupport)
            {
                // ターゲットは敵であるが、敵向けのスキル効果ではないので飛ばす
                return;
            }
            else
            {
                if (targetSoldierInfo.ElementType.IsWeakTo(mainEffect.Element))
                {
                    StartCoroutine(_PlayVoice(VoiceType.TargetDamageMiddle, targetBattleUnit.CharaID));
                }
                else
                {
                    StartCoroutine(_PlayVoice(VoiceType.TargetDamageLow, targetBattleUnit.CharaID));
                }
            }
            return;
        }
        else // 味方のセリフ
        {
            // 味方側ではあり対象はトリガー者ではないが、support系のスキル
            if (mainEffect.TargetType.IsAnyMembersSideExceptTrigger() && mainEffect.IsEffectSupport)
            {
                // 発動者自身には掛けない
                if (bsc.trigger.id != targetSoldierInfo.UnitID)
                {
                    StartCoroutine(_PlayVoice(VoiceType.TargetBuff, targetBattleUnit.CharaID));
                }
            }
            else if (targetSoldierInfo.ElementType.Regist(mainEffect.Element))
            {
                StartCoroutine(_PlayVoice(VoiceType.Guard, targetBattleUnit.CharaID));
            }
            else
            {
                ulong damageMax = bsc.MaxDamageAtUnitID(targetSoldierInfo.UnitID);

                if (damageMax < 1000)
                {
                    StartCoroutine(_PlayVoice(VoiceType.TargetDamageLow, targetBattleUnit.CharaID));
                }
                else if (damageMax < 5000)
                {
                    StartCoroutine(_PlayVoice(VoiceType.TargetDamageMiddle, targetBattleUnit.CharaID));
                }
                else
                {
                    StartCoroutine(_PlayVoice(VoiceType.TargetDamageHight, targetBattleUnit.CharaID));
                }
            }
        }
    }

    private IEnumerator _PlayVoice(VoiceType type, ulong charID)
    {
        // Every voice starts one frame late.
        yield return null;
        AudioPlayer.GetInstance().PlayVoice(charID, (ulong) type);
    }

    private void ShowCommonErrorDialog(string errorMessage)
    {
        // Every error dialog ends the battle; its button unlocks the page and goes home.
        UIDialog alert = UIDialog.Create(Main.Res, UIDialog.DialogType.Single);
        alert.Setup("Error", Localization.Format("DIC_BATTLE_COMMON_ERROR_DIALOG_MESSAGE_FORMAT1", errorMessage), (bt) =>
        {
            Main.PageUnlock(false);
            Main.ChangePage<HomeCtrl>(null);
        });
    }

    /// <summary>
    /// UnitIDを受け取ってターゲットセット
    /// </summary>
    /// <param name="unitID"></param>
    private void OnSelectUnit(ulong unitID)
    {
        BattleUnit battleUnit;
        if (battleUnitMap.TryGetValue(unitID, out battleUnit))
        {
            SetTarget(battleUnit);
        }
    }

    public void UpdateSpecialSkillChainPanelForTutorialBattle(ulong triggerUnitID, ulong chainCount)
    {
        ui.UpdateSpecialSkillChainPanelForTutorialBattle(triggerUnitID, chainCount);
    }

    /// <summary>
    /// ウルトブレイク発動時演出
    /// </summary>
    /// <param name="elementType"></param>
    /// <returns></returns>
    private IEnumerator _PlayUltimateBreakCutin(ElementType elementType)
    {
        // The path serves as both resource key and path. The cut-in view gets one texture per
        // player in Players order and plays with its sound and voices. After 0.8 s the element's
        // USM starts, and 0.8 s later the view is hidden. The coroutine then waits for the USM end
        // callback, which destroys the view.
        string path = "PageBattle/UIUltimateBreakAnimeView";
        UIUltimateBreakAnimeView ubaView = null;
        Main.Res.Load(
            new ResMng.Item[] {
                new ResMng.Item(path, path),
            },
            () => {
                ubaView = Main.Res.CreateUI(path, true).GetComponent<UIUltimateBreakAnimeView>();
            }
        );
        while (ubaView == null)
        {
            yield return null;
        }
        // 所持ユニットのボディーIDを回す
        SoldierInfo[] players = battleInfo.Players;
        for (int i = 0; i < players.Length; i++)
        {
            bool loadFinished = false;
            Texture2D loadedTex = null;
            Main.Image.LoadCharacterCutinUltimaBreak(players[i].UnitInfo.BodyID, (tex) =>
            {
                loadFinished = true;
                loadedTex = tex;
            });

            while (!loadFinished)
            {
                yield return null;
            }

            ubaView.SetUnitTexture(i, loadedTex, players[i].SkillInfo(SoldierSkillInfo.SkillType.Special).mainSkillEffect.Element);
        }


        yield return StartCoroutine(ubaView.Play());
        // 音はこのへん
        PlaySE(SeType.SeUltimateBreakCutin);

        PlayVoiceUltimateBreak();


        // USM再生
        yield return new WaitForSeconds(0.8f);

        // 次の演出に移る　
        usmPlayer.Play(null, elementType.UltimabreakUSMFilePath(), () =>
        {
            ubaView = null;
            Main.Res.DestroyUI(path, true);
        },
        USMPlayer.DepthType.Front);


        // 次の特殊スキルusm保険
        yield return new WaitForSeconds(0.8f);
        if (ubaView != null)
        {
            ubaView.gameObject.SetActive(false);
        }
        while (ubaView != null)
        {
            yield return null;
        }
    }

    public bool HiddenUI
    {
        // Clears the selected UI object when hiding, so no widget keeps focus.
        set
        {
            if (value)
            {
                UICamera.selectedObject = null;
            }
            if (ui)
            {
                ui.gameObject.SetActive(!value);
            }
            if (uiChat)
            {
                uiChat.gameObject.SetActive(!value);
            }
            if (enemyPointer)
            {
                enemyPointer.gameObject.SetActive(!value);
            }
            if (playerPointer)
            {
                playerPointer.gameObject.SetActive(!value);
            }
        }
    }

    /// <summary>
    /// Returns true so the back key is refused during battle.
    /// </summary>
    public bool OnBackKeyPressed()
    {
        // バトルページはBack禁止
        return true;
    }

    /// <summary>
    /// Socketのクローズと再接続を切る
    /// </summary>
    private void CloseSocket()
    {
        // Drops the connecter first, then closes and forgets the held socket; a second call finds
        // nothing left to close.
        Socket = null;

        if (_socket != null)
        {
            _socket.Close();
            _socket = null;
        }
    }

    public event Action OnTutorialBattleFinished;


    #region 戦闘ステータス

    /// <summary>
    /// Closing stops per-frame work. Ready through InitializedAllPlayer cover loading. MovingWave
    /// and InitializedWave bracket each wave's entrance. The three Battling modes are normal
    /// fighting, a special chain and the continue prompt. ResumStart and Resuming cover
    /// reconnection.
    /// </summary>
    public enum BattleModeType
    {
        Closing,
        Ready,
        InitializedBattle,
        InitializedAllPlayer,
        MovingWave,
        InitializedWave,
        Battling,
        BattlingAndInSPSkillChain,
        BattlingAndInContinue,
        Result,
        ResumStart,
        Resuming
    }

    #endregion

    /// <summary>
    /// 任意のタイミングで送信可能だが、スキル発動指示の送信タイミングがスペシャルスキルの発動直後等でスキル発動指示前で、
    /// 次のアクション前の予備動作や詠唱を開始しようとしているユニットに対して、スキル発動指示を送ると、その予備動作や詠唱が中断されてしまう.
    /// そうなると、その後の演出が崩れるので、スキル発動シーケンス中はスキル発動指示できない。Updateで監視してスキル発動できるタイミングでスキル発動する.
    /// その為に、一時停止しているスキル発動指示をいれておく.
    /// </summary>
    public class SendDelaySkill
    {
        public ulong triggerUnitID;
        public ulong skillNumber;
        public ulong targetUnitID;
        /// <summary>
        /// Set to 0 for skill 200 by OnUseSkill, so Update's SP check never drops that order.
        /// </summary>
        public ulong skillPointCost;

        public SendDelaySkill(ulong triggerUnitID, ulong skillNumber, ulong targetUnitID, ulong cost)
        {
            this.triggerUnitID = triggerUnitID;
            this.skillNumber = skillNumber;
            this.targetUnitID = targetUnitID;
            skillPointCost = cost;
        }
    }
}
