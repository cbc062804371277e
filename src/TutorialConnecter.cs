/*
 * Runs a three-wave tutorial battle entirely on the client by producing the battle protocol
 * messages that a room would otherwise send, and queueing them for readers of Peek and Dequeue.
 * Setup(ResMng, ScenarioCtrl) must run first: it builds the fixed party, the waves and one
 * UnitCondition per unit, and that UnitCondition is the HP record the simulation changes and
 * reports. StartWave launches two coroutines that auto-attack on timers, while UseSkill accepts
 * the scripted player actions and rejects steps taken out of order. Progress flags move the script
 * from the flick dialog at 6 SP, through a first skill that clears the wave and the boss dropping
 * the party to 1 HP, to a four-unit special chain ending in an ultimate break.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TutorialConnecter : BaseConnecter {

	public override ulong RoomId { get { return 0; } }

	public override RoomSocket Socket { get; set; }

	public override bool IsMulti { get { return false; } }

	/// <summary>
	/// Returns a new array on each read, holding only the single local player.
	/// </summary>
	public override ulong[] MemberIds { get { return new ulong[]{ PLAYER_ID }; } }

	/// <summary>
	/// Builds a fresh Quests object on every read, carrying only the localized title.
	/// </summary>
	public override Quests Quest {
		get {
			var quest = new Quests ();
			quest.SetName (Localization.Get ("DIC_TUTORIAL_BATTLE_QUEST_TITLE"));
			return quest;
		}
	}

	public const ulong PLAYER_ID = 1UL;
	/// <summary>
	/// Compared against unit IDs in UseSkill to decide who may open the special-skill chain; the
	/// party member in slot 1 is built from character 1000.
	/// </summary>
	const ulong LEADER_CHARACTER_ID = 1000UL;
	const ulong FIRST_SKILL_USE_CHARACTER_ID = 1000UL;
	const ulong FIRST_SP_SKILL_USE_CHARACTER_ID = 1000UL;
	const ulong BOSS_UNIT_ID = 1000301UL;
	/// <summary>
	/// Caps the shared skill points, and is also the base of each enemy hit in
	/// EnemyAutoAttackCoroutine.
	/// </summary>
	const ulong MAX_SP = 20U;
	const ulong INITIAL_SP = 0U;
	/// <summary>
	/// Seconds a unit waits after it acts before its next auto attack, applied by
	/// UnitCondition.UpdateAutoAttackTime().
	/// </summary>
	const float AUTO_ATTACK_TIME_INTERVAL_FOR_PLAYER = 8F;
	const float AUTO_ATTACK_TIME_INTERVAL_FOR_ENEMY = 10F;
	const ulong FIRST_WAVE_START_SCENARIO_ID = 3UL;
	const ulong BOSS_WAVE_START_SCENARIO_ID = 4UL;
	const ulong OUGI_CHAIN_START_SCENARIO_ID = 5UL;
	const ulong PLAYER_UNIT_MAX_HP = 1000UL;

	public BattleInfo battleInfo;
	ResMng resMng;
	ScenarioCtrl scenario;
	RoomsBattleBody.Player player = new RoomsBattleBody.Player (PLAYER_ID, string.Empty, LEADER_CHARACTER_ID);
	/// <summary>
	/// Holds one entry per unit of every wave, keyed by unit ID and filled in CreateBattleInfo;
	/// lookups use the indexer, so an unknown ID throws KeyNotFoundException.
	/// </summary>
	Dictionary<ulong, UnitCondition> unitConditionDict = new Dictionary<ulong, UnitCondition> ();
	/// <summary>
	/// Units that joined the special-skill chain, in join order; index 0 is the unit that later
	/// fires the ultimate break. Any entry pauses both auto-attack loops and makes UseSkill reject
	/// normal skills.
	/// </summary>
	List<ulong> invokedSpecialSkillUnitIDs = new List<ulong>();
	ulong currentWaveNum = 0;
	ulong seq = 0;
	/// <summary>
	/// Skill points shared by the whole party, kept within 0..MAX_SP; both sides' auto attacks add
	/// one each and normal skills spend them.
	/// </summary>
	ulong sp;
	/// <summary>
	/// Progress flags for the script; apart from isPoseAutoSkill, each only ever goes from false to
	/// true.
	/// </summary>
	bool isInvokedFinalBossAttack = false;
	bool isShowedInvokedFirestSPSkill = false;
	bool isStartedFirestDoSkill = false;
	bool isShowedFirestDoSkill = false;
	bool isShowedFirestDoSpecialSkill = false;
	bool isInvokedFirestSkill = false;
	bool isShowedFirestADV = false;
	/// <summary>
	/// While true, both auto-attack loops skip their turns; the flick dialog and each SP skill set
	/// it, and only the first normal skill clears it.
	/// </summary>
	bool isPoseAutoSkill = false;

	//ゲーム始動時のフリック演出ダイアログ
	const string RES_PATH_DIALOG = "PageTutorial/UIDialogTutorialBattle";
	/// <summary>
	/// Names of scene objects found with GameObject.Find when a dialog is placed; if a name no
	/// longer matches an object, Find returns null and the GetComponent call fails.
	/// </summary>
	string[] flicCellNames = new string[]{ FLIC_CELL_1, FLIC_CELL_2, FLIC_CELL_3, FLIC_CELL_4 };
	UIDialogTutorialBattle uiDialogTutorialBattleFlick;
	UIDialogTutorialBattle uiDialogTutorialBattleSpecialSkill;
	UIDialogTutorialBattle uiDialogTutorialBattleUltimateSpecialSkill;
	const string FLIC_CELL_1 = "FlicCellPalceHolder_1";
	const string FLIC_CELL_2 = "FlicCellPalceHolder_2";
	const string FLIC_CELL_3 = "FlicCellPalceHolder_3";
	const string FLIC_CELL_4 = "FlicCellPalceHolder_4";

	/// <summary>
	/// Per-unit HP and auto-attack timer for this simulation; the battle messages report HP from
	/// here rather than from SoldierInfo.
	/// </summary>
	class UnitCondition {
		public bool IsPlayer { get; private set; }
		public ulong HP { get; private set; }
		/// <summary>
		/// Becomes true once Time.time passes the scheduled time; the schedule starts at 0, so a
		/// new unit can attack at once until a timer is set.
		/// </summary>
		public bool IsCanAutoAttack { get { return Time.time > nextAutoAttackTime; } }
		public ulong targetUnitID;
		public bool IsDeaded { get { return HP == 0UL; } }
		float nextAutoAttackTime = 0f;
		ulong maxHP;

		public UnitCondition(SoldierInfo info, bool isPlayer) {
			this.maxHP = info.MaxHP;
			this.HP = info.HP;
			IsPlayer = isPlayer;
		}

		/// <summary>
		/// Player units cannot die: 500 HP hit for 600 ends at 1, while an enemy at 500 HP hit for
		/// 600 ends at 0. Both comparisons also keep the unsigned HP from wrapping.
		/// </summary>
		public void AddDamage (ulong value) {
			if (IsPlayer) {
				HP = HP > value ? HP - value : 1UL;
			} else {
				HP = HP >= value ? (HP - value) : 0UL;
			}
		}

		public void AddRecover(ulong value) {
			// Recovery is capped at the stored maximum: 900 HP plus 300 with a maximum of 1000
			// gives 1000.
			HP = HP + value <= maxHP ? HP + value : maxHP;
		}

		public void UpdateAutoAttackTime(float time) {
			// The next attack is scheduled relative to the current time, so each call pushes the
			// unit's turn back by the full amount.
			nextAutoAttackTime = Time.time + time;
		}

		public void UpdateAutoAttackTime() {
			if(IsPlayer) {
				UpdateAutoAttackTime(AUTO_ATTACK_TIME_INTERVAL_FOR_PLAYER);
			} else {
				UpdateAutoAttackTime(AUTO_ATTACK_TIME_INTERVAL_FOR_ENEMY);
			}
		}
	}

	/// <summary>
	/// Does nothing; this connecter is prepared through the two-argument Setup overload instead.
	/// </summary>
	public override void Setup(RoomSocket socket) {}

	/// <summary>
	/// Must run before StartWave or UseSkill, since both read battleInfo and unitConditionDict.
	/// Removing the handler before adding it keeps BattleCtrl from holding it twice.
	/// </summary>
	public void Setup(ResMng resMng, ScenarioCtrl scenario) {
		this.resMng = resMng;
		this.scenario = scenario;
		battleInfo = CreateBattleInfo ();

		var c = GetComponent<BattleCtrl> ();
		c.OnSpecialSkillInvoked -= OnSpecialSkillInvoked;
		c.OnSpecialSkillInvoked += OnSpecialSkillInvoked;
	}

	/// <summary>
	/// Unsubscribes from BattleCtrl and drops the listener callbacks so they do not outlive this
	/// component.
	/// </summary>
	void OnDestroy() {
		var c = GetComponent<BattleCtrl> ();
		c.OnSpecialSkillInvoked -= OnSpecialSkillInvoked;

		OnChatMsg = null;
		OnEmoMsg = null;
		OnClosedCallback = null;
	}

	//------ SP画面から必殺技を発動させた時に呼び出されます。
	public void OnSpecialSkillInvoked() {
		if (isShowedInvokedFirestSPSkill) {
			return;
		}

		isShowedInvokedFirestSPSkill = true;
		TapjoyHelper.TrackEvent (TapjoyHelper.TrackEventType.TutorialBattleBattleScenario3);
		ShowStartScenario (OUGI_CHAIN_START_SCENARIO_ID, () => {
			//必殺技の破アイコンをタップするようなダイアログを出す。
			uiDialogTutorialBattleUltimateSpecialSkill = resMng.CreateDialog(Resources.Load (RES_PATH_DIALOG), false).GetComponent<UIDialogTutorialBattle>();
			Vector3[] targetLocalPositions = new Vector3[flicCellNames.Length];
			for(int i = 0; i < targetLocalPositions.Length; i++) {
				UIWidget flickTarget = GameObject.Find (flicCellNames[i]).GetComponent<UIWidget>();
				Transform parentTransform = flickTarget.gameObject.transform.parent;
				// Adds the cell's local position to its parent's, e.g. a cell at (10, 0) under a
				// parent at (100, -50) gives (110, -50).
				Vector3 combinLocalPosition = flickTarget.gameObject.transform.localPosition + parentTransform.localPosition;
				targetLocalPositions[i] = combinLocalPosition;
			}
			TapjoyHelper.TrackEvent(TapjoyHelper.TrackEventType.TutorialBattleUltimateBreakInfo);
			uiDialogTutorialBattleUltimateSpecialSkill.Setup(targetLocalPositions, TutorialBattleDialogType.UltimateSpecialSkill);
		});
	}

	//------- SPが溜まったら必殺技チュートリアルを始める
	void ShowMessageSpecialSkillStart () {
		TapjoyHelper.TrackEvent (TapjoyHelper.TrackEventType.TutorialBattleSpecialSkillInfo);
		RecoverSSPToMax ();
		UIWidget flickTarget = GameObject.Find (FLIC_CELL_2).GetComponent<UIWidget>();
		Transform parentTransform = flickTarget.gameObject.transform.parent;

		//必殺技フリックするダイアログの準備
		uiDialogTutorialBattleSpecialSkill = resMng.CreateDialog(Resources.Load (RES_PATH_DIALOG), false).GetComponent<UIDialogTutorialBattle>();
		Vector3[] targetLocalPositions = new Vector3[1];
		targetLocalPositions[0] = flickTarget.gameObject.transform.localPosition + parentTransform.localPosition;
		uiDialogTutorialBattleSpecialSkill.Setup(targetLocalPositions, TutorialBattleDialogType.SpecialSkill);
	}

	public void ShowStartScenario(ulong scenario_id, System.Action onFinishAction) {
		// The battle UI stays hidden while the scenario plays and is shown again in the callback
		// whatever isNormallyEnd reports; onFinishAction runs only from that callback.
		GetComponent<BattleCtrl> ().HiddenUI = true;
		scenario.StartScenario (scenario_id, (isNormallyEnd, errorDetail) => {
			GetComponent<BattleCtrl> ().HiddenUI = false;
			onFinishAction();
		});
	}

	void UseSkillPoint(ulong v) {
		sp = sp - v >= 0 ? sp - v : 0;
	}

	void RecoverSkillPoint(ulong v) {
		// Clamps at MAX_SP: 19 plus 1 gives 20, and 20 plus 1 stays 20.
		sp = sp + v <= MAX_SP ? sp + v : MAX_SP;

		//フリックをしてない状態で指定ターンになったら、フリックダイアログを表示する。
		if (!isStartedFirestDoSkill && sp >= 6) {
			StartCoroutine(ShowedFirestDoSkillDialog ());
		}
	}

	void RecoverSSPToMax() {
		// Queues one RecoverSSP message per party member, each with the gauge reported at its
		// MaxSSP and no target values.
		foreach(SoldierInfo info in battleInfo.Players) {
			BPBattleStateChanged buff = new BPBattleStateChanged();
			buff.skill_id = 99999;
			buff.type = (ulong)BPBattleStateChangedType.RecoverSSP;
			buff.trigger = SoldierInfoToBPUnit(info);
			buff.trigger.ssp = info.MaxSSP;
			buff.trigger.values = new BPValue[0];
			buff.trigger.target = 0;
			Enqueue(buff);
		}
	}

	// 表示
	IEnumerator ShowedFirestDoSkillDialog () {
		isStartedFirestDoSkill = true;
		isPoseAutoSkill = true;

		yield return new WaitForSeconds(0.5f);

		isShowedFirestDoSkill = true;
		TapjoyHelper.TrackEvent (TapjoyHelper.TrackEventType.TutorialBattleSkillInfo);

		//タッチターゲットの位置を取得
		UIWidget flickTarget = GameObject.Find (FLIC_CELL_2).GetComponent<UIWidget>();
		Transform parentTransform = flickTarget.gameObject.transform.parent;

		//フリックするダイアログの準備
		uiDialogTutorialBattleFlick = resMng.CreateDialog(Resources.Load (RES_PATH_DIALOG), false).GetComponent<UIDialogTutorialBattle>();
		Vector3[] targetLocalPositions = new Vector3[1];
		targetLocalPositions[0] = flickTarget.gameObject.transform.localPosition + parentTransform.localPosition;
		uiDialogTutorialBattleFlick.Setup(targetLocalPositions, TutorialBattleDialogType.Flick);
	}

	/// <summary>
	/// Each call advances the wave number, starting from 1. startWave queues BPStartedWave and
	/// restarts both auto-attack loops; StopAllCoroutines there also ends any other coroutine on
	/// this component, such as a pending flick dialog.
	/// </summary>
	public override void StartWave() {
		var startedWaveProtocol = new BPStartedWave();
		startedWaveProtocol.number = ++currentWaveNum;
		startedWaveProtocol.units = new BPUnit[]{};
		System.Action startWave = () => {
			Enqueue(startedWaveProtocol);
			StopAllCoroutines();
			StartCoroutine(PlayerAutoAttackCoroutine());
			StartCoroutine(EnemyAutoAttackCoroutine());
		};
		// Wave 1 starts at once with staggered first attacks: players after 1 to 3 seconds and
		// enemies after 3 to 4, so the party strikes first.
		if (currentWaveNum == 1) {
			TapjoyHelper.TrackEvent (TapjoyHelper.TrackEventType.TutorialBattleWave1);
			var keys = new List<ulong>(unitConditionDict.Keys);
			foreach(var key in keys) {
				if(unitConditionDict[key].IsPlayer){
					unitConditionDict[key].UpdateAutoAttackTime(UnityEngine.Random.Range(1F,3F));
				} else {
					unitConditionDict[key].UpdateAutoAttackTime(UnityEngine.Random.Range(3F,4F));
				}
			}
			startWave();
		}
		else if (currentWaveNum == 2) {
			TapjoyHelper.TrackEvent (TapjoyHelper.TrackEventType.TutorialBattleWave2);
			// The wave is started from the scenario callback, so no wave message is queued until
			// the scenario finishes.
			if (!isShowedFirestADV) {
				ShowStartScenario (FIRST_WAVE_START_SCENARIO_ID, () => {
					isShowedFirestADV = true;
					TapjoyHelper.TrackEvent (TapjoyHelper.TrackEventType.TutorialBattleScenario1);
					startWave ();
				});
			}
		}
		else if (currentWaveNum == 3) {
			// The boss wave always plays its scenario first and starts the wave from the callback.
			TapjoyHelper.TrackEvent (TapjoyHelper.TrackEventType.TutorialBattleScenario2);
			ShowStartScenario (BOSS_WAVE_START_SCENARIO_ID, () => {
				TapjoyHelper.TrackEvent (TapjoyHelper.TrackEventType.TutorialBattleWave3);
				startWave ();
			});
		}
		else {
			startWave ();
		}
	}

	/// <summary>
	/// Sends one step of the special-skill chain at every living enemy; if all enemies are dead it
	/// queues nothing and does not check for the wave end.
	/// </summary>
	void EnqueueSPSkillInvoked(ulong triggerID, ulong chainCount) {
		var ssp = new BPSPSkillInvoked ();
		ssp.skill_id = 200U;
		ssp.type = (ulong)BPSPSkillType.Skill;
		ssp.trigger = SoldierInfoToBPUnit (battleInfo.GetSoldier(triggerID));
		ssp.trigger.target = 0UL;
		ssp.trigger.values = new BPValue[0];

		List<SoldierInfo> targets = new List<SoldierInfo> ();
		for (int i = 0; i < battleInfo.Enemies.Length; i++) {
			if (unitConditionDict [battleInfo.Enemies [i].UnitID].IsDeaded) {
				continue;
			}
			targets.Add (battleInfo.Enemies [i]);
		}
		if (targets.Count == 0) {
			return;
		}
		ssp.targets = SoldierInfoToBPTargetUnit (targets.ToArray());
		for(int i = 0; i < ssp.targets.Length; i++) {
			var uc = unitConditionDict [ssp.targets [i].id];
			// The divisor is 7 minus chainCount, so step 1 takes a sixth of current HP and step 4
			// a third; e.g. 6000 HP at step 2 loses 6000 / 5 = 1200.
			var damage = uc.HP / (6UL - (chainCount - 1UL));
			ssp.targets[i].values = new BPValue[]{ new BPValue(damage, (ulong)BPValueFlagType.Damage) };
			uc.AddDamage(damage);
			ssp.targets[i].hp = uc.HP;
		}
		// Keeps auto attacks paused while the chain plays out.
		isPoseAutoSkill = true;
		ssp.chain = new BPSPSkillInvoked.Chain(chainCount, 999);
		Enqueue (ssp);
		ProceedNextWaveIfNeeded ();
	}

	/// <summary>
	/// Deals 9999 to every living enemy as chain step 5, after the four SP skills; the skill ID is
	/// the trigger unit's own special skill.
	/// </summary>
	void EnqueueUltimateBreakInvoked(ulong triggerID) {
		TapjoyHelper.TrackEvent (TapjoyHelper.TrackEventType.TutorialBattleUsedUltimateBreak);
		var ssp = new BPSPSkillInvoked();
		ssp.skill_id = battleInfo.GetSoldier (triggerID).SkillInfo (SoldierSkillInfo.SkillType.Special).skill.Id();
		ssp.type = (ulong)BPSPSkillType.UltimateBreak;
		ssp.trigger = SoldierInfoToBPUnit (battleInfo.GetSoldier(triggerID));
		ssp.trigger.target = 0UL;
		ssp.trigger.values = new BPValue[0];

		List<SoldierInfo> targets = new List<SoldierInfo> ();
		for (int i = 0; i < battleInfo.Enemies.Length; i++) {
			if (unitConditionDict [battleInfo.Enemies [i].UnitID].IsDeaded) {
				continue;
			}
			targets.Add (battleInfo.Enemies [i]);
		}

		ssp.targets = SoldierInfoToBPTargetUnit(targets.ToArray());

		for(int i = 0; i < ssp.targets.Length; i++) {
			var uc = unitConditionDict [ssp.targets [i].id];
			ulong damage = 9999UL;
			ssp.targets[i].values = new BPValue[]{ new BPValue(damage, (ulong)BPValueFlagType.Damage) };
			uc.AddDamage(damage);
			ssp.targets[i].hp = uc.HP;
		}

		ssp.chain = new BPSPSkillInvoked.Chain(5, 999);
		Enqueue (ssp);
		ProceedNextWaveIfNeeded ();
	}

	public override void UseSkill(ulong triggerID, ulong skillNum, ulong targetID) {
		// Skill number 200 is the special skill registered in AddSkillInfo; every other number is
		// handled as a normal skill.
		if (skillNum == 200) {
			var su = battleInfo.GetSoldier (triggerID);
			// Taps are ignored until the unit's special gauge is full.
			if (su.SSP < su.MaxSSP) {
				return;
			}
			//すでに必殺技は発動しているのにクリックされる場合
			if (invokedSpecialSkillUnitIDs.Contains(triggerID)) {
				return;
			}
			// Once the chain is open, other units may join only after OnSpecialSkillInvoked has
			// set its flag. The fourth member fires the rest at once: members 2 to 4 send steps 2
			// to 4, then the first member sends the ultimate break.
			if (invokedSpecialSkillUnitIDs.Count > 0) {
				if (!isShowedInvokedFirestSPSkill) {
					return;
				}
				invokedSpecialSkillUnitIDs.Add(triggerID);
				GetComponent<BattleCtrl> ().UpdateSpecialSkillChainPanelForTutorialBattle (triggerID, (ulong)invokedSpecialSkillUnitIDs.Count);
				if (invokedSpecialSkillUnitIDs.Count == 4) {
					GameObject.Destroy (uiDialogTutorialBattleUltimateSpecialSkill.gameObject);
					for (int i = 1; i < invokedSpecialSkillUnitIDs.Count; i++) {
						EnqueueSPSkillInvoked (invokedSpecialSkillUnitIDs [i], (ulong)(i+1));
					}
					EnqueueUltimateBreakInvoked (invokedSpecialSkillUnitIDs [0]);
				}
				return;
			}
			// Only the leader can open the chain; the special-skill dialog is closed and step 1 is
			// sent at once.
			if (su.UnitID != LEADER_CHARACTER_ID) {
				return;
			}
			if (uiDialogTutorialBattleSpecialSkill != null) {
				GameObject.Destroy (uiDialogTutorialBattleSpecialSkill.gameObject);
			}
			invokedSpecialSkillUnitIDs.Add(triggerID);

			EnqueueSPSkillInvoked (su.UnitID, 1);
		} else {
			//必殺技を使われてる状態でスキルを使われると、エラーを返して切断する。
			if (invokedSpecialSkillUnitIDs.Count > 0) {
				OnUseSkillResult (new BPUseSkillResult (triggerID, skillNum, BPUseSkillResult.ResultCodeType.Unknown));
				return;
			}
			//必殺技を使ったらチュートリアル終了なので、エラーを返して切断する。
			if (isShowedFirestDoSpecialSkill) {
				OnUseSkillResult (new BPUseSkillResult (triggerID, skillNum, BPUseSkillResult.ResultCodeType.Unknown));
				return;
			}
			//戦闘前演出のダイアログが表示される前にスキルを使われたら、エラーを返して切断する。
			if (!isShowedFirestDoSkill) {
				OnUseSkillResult (new BPUseSkillResult (triggerID, skillNum, BPUseSkillResult.ResultCodeType.Unknown));
				return;
			}
			//初めてスキルを使用するキャラがidols以外のキャラだったら、エラーを返して切断する。
			if (!isInvokedFirestSkill && triggerID != FIRST_SKILL_USE_CHARACTER_ID) {
				OnUseSkillResult (new BPUseSkillResult (triggerID, skillNum, BPUseSkillResult.ResultCodeType.Unknown));
				return;
			}
			bool isFirstSkill = false;
			// The first accepted skill resumes auto attacks, resets every unit's timer to its full
			// interval and closes the flick dialog.
			if (!isInvokedFirestSkill) {
				isFirstSkill = true;
				isPoseAutoSkill = false;
				isInvokedFirestSkill = true;
				var keys = new List<ulong>(unitConditionDict.Keys);
				foreach(var key in keys) {
					unitConditionDict[key].UpdateAutoAttackTime();
				}
				// The isShowedFirestDoSkill check above ensures this dialog exists, because the
				// coroutine sets that flag and creates the dialog in the same step.
				GameObject.Destroy (uiDialogTutorialBattleFlick.gameObject);
			}

			var triggerUnitInfo = battleInfo.GetSoldier (triggerID);
			var skillInfo = triggerUnitInfo.SkillInfo (skillNum);
			// Rejects with SPNotEnough before any points are spent.
			if (sp < skillInfo.skill.Cost()) {
				OnUseSkillResult(new BPUseSkillResult(triggerID, skillNum, BPUseSkillResult.ResultCodeType.SPNotEnough));
				return;
			}

			List<SoldierInfo> targets = new List<SoldierInfo> ();
			// The first skill, or a skill with no target (targetID 0), hits every living unit on
			// the matching side. Recovery and buff skills target players, and all other skills
			// target enemies.
			if (isFirstSkill || targetID == 0) {
				var unitInfos = skillInfo.mainSkillEffect.IsRecoverOrBuffEffect ? battleInfo.Players : battleInfo.Enemies;
				for (int i = 0; i < unitInfos.Length; i++) {
					var uinfo = unitInfos [i];
					if (unitConditionDict [uinfo.UnitID].IsDeaded) {
						continue;
					}
					targets.Add (uinfo);
				}
			} else {
				// With a single target, a dead unit leaves the list empty and produces
				// TargetNotFound below.
				var uinfo = battleInfo.GetSoldier(targetID);
				if (!unitConditionDict [uinfo.UnitID].IsDeaded) {
					targets.Add (uinfo);
				}
			}
			if (targets.Count <= 0) {
				OnUseSkillResult(new BPUseSkillResult(triggerID, skillNum, BPUseSkillResult.ResultCodeType.TargetNotFound));
				return;
			}

			// One value per effect hit, each from 1200 to 1320, since Random.Range with integers
			// excludes its upper bound.
			var damageCount = skillInfo.mainSkillEffect.EffectCount ();
			var damages = new ulong[damageCount];
			for(int i = 0; i < damages.Length; i++) {
				damages [i] = 1200 + (ulong)UnityEngine.Random.Range(0, 121);
			}

			// Points are spent and Success reported before the state-change message is queued.
			UseSkillPoint(skillInfo.skill.Cost());
			OnUseSkillResult (new BPUseSkillResult(triggerID, skillNum, BPUseSkillResult.ResultCodeType.Success));
			EnqueueBattleStateChanged(triggerUnitInfo.UnitID, skillNum, targets.ToArray(), damages, BPBattleStateChangedType.ImpositionOfSkill, skillInfo.mainSkillEffect.IsRecoverOrBuffEffect ? BPValueFlagType.Recovery : BPValueFlagType.Damage, isFirstSkill);
		}
	}

	/// <summary>
	/// Ends the wave only when every enemy's condition shows 0 HP; it stops the auto-attack loops,
	/// then queues a won BPEndWave, or BPBattleResult when there is no next wave.
	/// </summary>
	private void ProceedNextWaveIfNeeded() {
		for(int i = 0; i < battleInfo.Enemies.Length; i++) {
			if (!unitConditionDict [battleInfo.Enemies [i].UnitID].IsDeaded) {
				return;
			}
		}
		StopAllCoroutines ();
		if (battleInfo.HasNextWave) {
			var endWave = new BPEndWave ();
			endWave.won = true;
			Enqueue (endWave);
		} else {
			var result = new BPBattleResult ();
			Enqueue (result);
		}
	}

	/// <summary>
	/// HP comes from unitConditionDict and sp from battleInfo; callers that need the local point
	/// count overwrite sp afterwards.
	/// </summary>
	private BPUnit SoldierInfoToBPUnit(SoldierInfo info) {
		return new BPUnit () {
			id = info.UnitID, 
			hp = unitConditionDict [info.UnitID].HP,
			effects = info.Effects,
			sp = battleInfo.SP,
			ssp = info.SSP
		};
	}

	private BPTargetUnit SoldierInfoToBPTargetUnit(SoldierInfo info) {
		return new BPTargetUnit() {
			id = info.UnitID, 
			hp = unitConditionDict [info.UnitID].HP, 
			effects = info.Effects,
			sp = battleInfo.SP,
			ssp = info.SSP
		};
	}

	/// <summary>
	/// A null array gives an empty result instead of failing.
	/// </summary>
	private BPTargetUnit[] SoldierInfoToBPTargetUnit(SoldierInfo[] infos) {
		if (infos == null) {
			return new BPTargetUnit[0];
		}
		BPTargetUnit[] targets = new BPTargetUnit[infos.Length];
		for (int i = 0; i < infos.Length; i++) {
			targets [i] = SoldierInfoToBPTargetUnit(infos [i]);
		}
		return targets;
	}

	public override void NoticeCompleted(ulong progress, BPCompletedStatus status) {
		// Reports completion under the local player's ID.
		Enqueue (new BPCompleted (player.id, progress, status));
	}

	public override void Chat(ulong playerID, string body) {
		// Chat and emoticons are passed straight back to local listeners, stamped with the local
		// player's ID rather than playerID.
		ReceiveChatMsg (new BPChat (player.id, body));
	}

	public override void Emoticon(ulong playerID, ulong emoticonID) {
		ReceiveEmoMsg (new BPEmoticon (player.id, emoticonID));
	}

	public override void SetTarget(ulong unitID, ulong targetID) {
		// Stores the target on the unit's condition; an unknown unitID throws
		// KeyNotFoundException.
		unitConditionDict [unitID].targetUnitID = targetID;
	}

	public override void Continue(bool continued) {
		// Request does nothing in this class, so continue, bonus and dump requests go nowhere.
		Request (new BPReplyContinue (continued));
	}

	public override void SendSelectContinueBonus() {
		Request (new BPSelectContinueBonus ());
	}

	public override void SendDumpBattle() {
		Request (new BPDumpBattle ());
	}

	public override BPProtocol Peek() {
		// Returns null when the queue is empty, where Queue<T>.Peek would throw
		// InvalidOperationException.
		if (pQueue.Count == 0) {
			return null;
		}
		return pQueue.Peek ();
	}

	public override BPProtocol Dequeue() {
		if (pQueue.Count == 0) {
			return null;
		}
		return pQueue.Dequeue ();
	}

	protected override void Request (BPProtocol p) {}

	protected override void Enqueue (BPProtocol p) {
		// Stamps each message with the next sequence number, starting at 1, in the order the
		// messages are queued.
		p.seq = ++seq;
		pQueue.Enqueue (p);
	}

	protected override void ReceiveChatMsg (BPChat chat) {
		if (OnChatMsg != null) {
			OnChatMsg (chat);
		}
	}

	protected override void ReceiveEmoMsg (BPEmoticon emo) {
		if (OnEmoMsg != null) {
			OnEmoMsg (emo);
		}
	}

	protected override void ReceiveUseSkillResult (BPUseSkillResult usResult) {
		if (OnUseSkillResult != null) {
			OnUseSkillResult (usResult);
		}
	}

	protected override void ReceiveErrorProtocol (BPError error) {
		if (OnErrorProtocol != null) {
			OnErrorProtocol (error);
		}
	}

	protected override void ClosedSocket () {
		if (OnClosedCallback != null) {
			OnClosedCallback ();
		}
	}

	/// <summary>
	/// Loops until StopAllCoroutines ends it, checking one player per frame. Each player whose
	/// timer is due hits the first enemy, in array order, with HP above 0, for 1000 to 1100 per
	/// effect hit, and gains the party 1 SP.
	/// </summary>
	private IEnumerator PlayerAutoAttackCoroutine() {
		yield return null;
		if (battleInfo == null) {
			yield break;
		}
		var players = battleInfo.Players;
		if (players == null || players.Length <= 0) {
			yield break;
		}
		while(true) {
			for(int i = 0; i < players.Length; i++) {
				yield return null;

				///フリック演出中 or 必殺技演出中はぼこスカをとめる
				if (isPoseAutoSkill || invokedSpecialSkillUnitIDs.Count > 0) {
					continue;
				}

				var player = players [i];
				if (!unitConditionDict [player.UnitID].IsCanAutoAttack) {
					continue;
				}
				SoldierInfo enemyUnit = null;
				if (battleInfo.Enemies == null) {
					continue;
				}
				for (int j = 0; j < battleInfo.Enemies.Length; j++) {
					if (unitConditionDict [battleInfo.Enemies [j].UnitID].HP > 0) {
						enemyUnit = battleInfo.Enemies [j];
						break;
					}
				}
				if (enemyUnit == null) {
					continue;
				}
				var damageCount = player.SkillInfo (SoldierSkillInfo.SkillType.Attack).mainSkillEffect.EffectCount ();
				var damage = new ulong[damageCount];
				for(int j = 0; j < damage.Length; j++) {
					damage [j] = 1000 + (ulong)UnityEngine.Random.Range(0, 101);
				}
				// SP is added before the message is queued, so reaching 6 SP can start the flick
				// dialog on this same turn.
				RecoverSkillPoint (1);
				EnqueueBattleStateChanged (player.UnitID, 100, new SoldierInfo[]{ enemyUnit }, damage, BPBattleStateChangedType.ImpositionOfSkill, BPValueFlagType.Damage);
				yield return null;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Mirrors the player loop for enemies, skipping dead ones. The target starts at the first
	/// party member and switches only to one whose SoldierInfo HP is higher and above 1.
	/// </summary>
	private IEnumerator EnemyAutoAttackCoroutine() {
		yield return null;
		if (battleInfo == null) {
			yield break;
		}
		var enemies = battleInfo.Enemies;
		if (enemies == null || enemies.Length <= 0) {
			yield break;
		}
		while(true) {
			for(int i = 0; i < enemies.Length; i++) {
				yield return null;

				///フリック演出中 or 必殺技演出中はぼこスカをとめる
				if (isPoseAutoSkill || invokedSpecialSkillUnitIDs.Count > 0) {
					continue;
				}

				var enemie = enemies [i];
				if (!unitConditionDict [enemie.UnitID].IsCanAutoAttack) {
					continue;
				}
				if (unitConditionDict [enemie.UnitID].IsDeaded) {
					continue;
				}
				var playerUnit = battleInfo.Players [0];
				for (int j = 0; j < battleInfo.Players.Length; j++) {
					if (battleInfo.Players [j].HP > playerUnit.HP && battleInfo.Players [j].HP > 1) {
						playerUnit = battleInfo.Players [j];
					}
				}
				var damageCount = enemie.SkillInfo (SoldierSkillInfo.SkillType.Attack).mainSkillEffect.EffectCount ();
				var preHp = unitConditionDict[playerUnit.UnitID].HP;
				var damage = new ulong[damageCount];
				for(int j = 0; j < damage.Length; j++) {
					// Each hit is MAX_SP plus 0 to 4; a hit that would reach the player's
					// remaining HP counts as 0. E.g. 30 HP with hits of 22 and 21: the first
					// leaves 8, and the second becomes 0.
					var randomDamage = MAX_SP + (ulong)UnityEngine.Random.Range(0, 5);
					if (preHp > randomDamage) {
						damage [j] = randomDamage;
						preHp -= randomDamage;
					} else {
						damage [j] = 0UL;
					}
				}
				RecoverSkillPoint (1);
				EnqueueBattleStateChanged (enemie.UnitID, 100, new SoldierInfo[]{ playerUnit }, damage, BPBattleStateChangedType.ImpositionOfSkill, BPValueFlagType.Damage);
				yield return null;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Builds one state-change message for a skill or attack and applies it to unitConditionDict;
	/// nothing happens if the trigger is dead. Every target gets the same damages array, and the
	/// sum is applied once: recovery adds it, the first skill removes all remaining HP, and
	/// anything else subtracts it, e.g. {1250, 1300} removes 2550.
	/// </summary>
	private void EnqueueBattleStateChanged(ulong triggerUnitID, ulong skillNumber, SoldierInfo[] targetInfos, ulong[] damages, BPBattleStateChangedType changedType, BPValueFlagType flagType = BPValueFlagType.Damage, bool isFirestSkill = false) {
		var uc = unitConditionDict [triggerUnitID];
		if (uc.IsDeaded) {
			return;
		}
		var bp = new BPBattleStateChanged ();
		bp.skill_id = skillNumber;
		bp.type = (ulong)changedType;
		bp.trigger = SoldierInfoToBPUnit (battleInfo.GetSoldier (triggerUnitID));
		bp.trigger.values = new BPValue[0];
		bp.trigger.target = 0UL;
		bp.trigger.sp = sp;

		ulong totalDamage = 0;
		for (int i = 0; i < damages.Length; i++) {
			totalDamage += damages[i];
		}

		bp.targets = SoldierInfoToBPTargetUnit (targetInfos);
		for(int i = 0; i < bp.targets.Length; i++) {
			var target = bp.targets [i];
			target.values = new BPValue[damages.Length];
			for (int j = 0; j < damages.Length; j++) {
				var damage = damages [j];
				// Zero entries are sent as BPValue(0, 0) with no flag, matching the enemy hits
				// zeroed above.
				if (damage <= 0) {
					target.values[j] = new BPValue(0, 0);
				} else {
					target.values[j] = new BPValue(damage, (ulong)flagType);
				}
			}

			var uc2 = unitConditionDict [target.id];
			if (uc2.IsDeaded) {
				return;
			}

			if (flagType == BPValueFlagType.Recovery) {
				uc2.AddRecover (totalDamage);
			} else if (isFirestSkill) {
				uc2.AddDamage (uc2.HP);
			} else {
				uc2.AddDamage (totalDamage);
			}
			target.hp = uc2.HP;
			target.sp = sp;
		}
		// After the targets are updated, the trigger's timer restarts, the message is queued and
		// the wave end is checked, in that order.
		unitConditionDict [triggerUnitID].UpdateAutoAttackTime();
		Enqueue (bp);
		ProceedNextWaveIfNeeded ();
		// During wave 3 this fires the first time the boss's SoldierInfo HP drops under three
		// quarters of its MaxHP, e.g. below 6000 for a MaxHP of 8000.
		if (currentWaveNum == 3 && !isInvokedFinalBossAttack) {
			var boss = battleInfo.GetSoldier(BOSS_UNIT_ID);
			if ((float)boss.HP < ((float)boss.MaxHP * 0.75F)) {
				EnqueueFinalBossAttackBattleStateChanged (boss);
				//ボスの最後の攻撃から一拍おいてから必殺技を溜める演出を表示させる
				isShowedFirestDoSpecialSkill = true;
				// Invoke calls the method by its name string, so renaming
				// ShowMessageSpecialSkillStart would stop the call without a compile error.
				Invoke ("ShowMessageSpecialSkillStart", 3.5F);
			}
		}
	}

	/// <summary>
	/// Brings every party member to exactly 1 HP: 1000 HP takes 999, and a member already at 1 gets
	/// BPValue(0, 0). It then stops all coroutines, so auto attacks end until StartWave runs again.
	/// </summary>
	private void EnqueueFinalBossAttackBattleStateChanged(SoldierInfo enemie) {
		isInvokedFinalBossAttack = true;
		var bp = new BPBattleStateChanged ();
		bp.skill_id = 100;
		bp.type = (ulong)BPBattleStateChangedType.WithinAttackRange;
		bp.trigger = SoldierInfoToBPUnit (battleInfo.GetSoldier(enemie.UnitID));
		bp.trigger.values = new BPValue[0];
		bp.trigger.target = 0UL;
		bp.targets = SoldierInfoToBPTargetUnit (battleInfo.Players);
		for(int i = 0; i < bp.targets.Length; i++) {
			var bpTarget = bp.targets [i];
			bpTarget.values = new BPValue[1];
			if (unitConditionDict[bpTarget.id].HP == 1) {
				bpTarget.values[0] = new BPValue(0, 0);
			} else {
				bpTarget.values[0] = new BPValue(unitConditionDict[bpTarget.id].HP - 1, (ulong)BPValueFlagType.Damage);
				unitConditionDict [bpTarget.id].AddDamage(unitConditionDict[bpTarget.id].HP - 1);
			}
			bpTarget.hp = unitConditionDict[bpTarget.id].HP;
		}
		unitConditionDict [enemie.UnitID].UpdateAutoAttackTime();
		Enqueue (bp);
		ProceedNextWaveIfNeeded ();
		StopAllCoroutines ();
	}

	/// <summary>
	/// Registers a condition for every player and for the enemies of every wave up front;
	/// Dictionary.Add throws on a repeated unit ID, so all IDs must differ. SP is also reset to
	/// INITIAL_SP.
	/// </summary>
	private BattleInfo CreateBattleInfo() {
		SoldierInfo[] playersInfo = CreatePlayerSoldiers();
		for (int i = 0; i < playersInfo.Length; i++) {
			unitConditionDict.Add (playersInfo [i].UnitID, new UnitCondition(playersInfo [i], true));
		}
		WaveInfo[] waves = BattleModel.CreateWaveInfo(CreateWave ());
		for (int i = 0; i < waves.Length; i++) {
			for (int j = 0; j < waves [i].enemies.Length; j++) {
				unitConditionDict.Add (waves [i].enemies [j].UnitID, new UnitCondition(waves [i].enemies [j], false));
			}
		}
		battleInfo = new BattleInfo (0, 1, playersInfo, waves, new Dictionary<ulong, DropInfo[]>(), 0, MAX_SP, new RoomsBattleBody.Player[]{ player }, this.RoomId, this.Quest);
		battleInfo.isTutorial = true;
		sp = INITIAL_SP;
		return battleInfo;
	}
		
	/// <summary>
	/// Builds a fixed party of four; the array order sets the auto-attack turn order and makes slot
	/// 0 the enemies' default target.
	/// </summary>
	private SoldierInfo[] CreatePlayerSoldiers() {
		SoldierInfo[] playersInfo = new SoldierInfo[4];
		var slot0Character = BaseCharactersPeer.RetrieveByPK (1005, null);
		var slot0MainWeapon = BaseEquipmentsPeer.RetrieveByPK (1040006440, null);
		var slot0SubWeapon = BaseEquipmentsPeer.RetrieveByPK (1040006430, null);
		playersInfo [0] = CreatePlayerSoldierInfo (slot0Character, slot0MainWeapon, slot0SubWeapon);

		var slot1Character = BaseCharactersPeer.RetrieveByPK (1000, null);
		var slot1MainWeapon = BaseEquipmentsPeer.RetrieveByPK (1020005420, null);
		var slot1SubWeapon = BaseEquipmentsPeer.RetrieveByPK (1020005430, null);
		playersInfo[1] = CreatePlayerSoldierInfo (slot1Character, slot1MainWeapon, slot1SubWeapon);

		var slot2Character = BaseCharactersPeer.RetrieveByPK (1001, null);
		var slot2MainWeapon = BaseEquipmentsPeer.RetrieveByPK (1050004440, null);
		var slot2SubWeapon = BaseEquipmentsPeer.RetrieveByPK (1050004430, null);
		playersInfo[2] = CreatePlayerSoldierInfo (slot2Character, slot2MainWeapon, slot2SubWeapon);

		var slot3Character = BaseCharactersPeer.RetrieveByPK (1002, null);
		var slot3MainWeapon = BaseEquipmentsPeer.RetrieveByPK (1090007430, null);
		var slot3SubWeapon = BaseEquipmentsPeer.RetrieveByPK (1090007440, null);
		playersInfo[3] = CreatePlayerSoldierInfo (slot3Character, slot3MainWeapon, slot3SubWeapon);

		return playersInfo;
	}

	/// <summary>
	/// Every party member is created with PLAYER_UNIT_MAX_HP and marked operable.
	/// </summary>
	private SoldierInfo CreatePlayerSoldierInfo(Characters character, Equipments main, Equipments sub) {
		SoldierInfo info = new SoldierInfo (character.Id (),
			player.id,
			character.Name (),
			PLAYER_UNIT_MAX_HP,
			0U,
			100U,
			character.Id (),
			new SoldierUnitInfo (character.Id (), character.ArmorId (), main.Id (), main.GetAnimationType (), character.BustSize ()));
		info.isOperable = true;
		info.ElementType = main.GetElementType (1);
		info.DisplayedName = character.Name ();
		info.PlayerNumber = 1;

		AddSkillInfo (info, main, sub, character.SpecialSkillId ());
		return info;
	}

	/// <summary>
	/// The skill numbers here are the ones UseSkill and the auto-attack loops rely on: 200 for the
	/// special, 100 for the attack and 0 to 3 for the actives. A null main or sub equipment skips
	/// its skills.
	/// </summary>
	private void AddSkillInfo(SoldierInfo info, Equipments main, Equipments sub, ulong specialSkillID) {
		info.AddSkill (new SoldierSkillInfo (info.UnitID, new RoomsBattleBody.Skill (200, specialSkillID, 1), SoldierSkillInfo.SkillType.Special));
		if (main != null) {
			info.AddSkill (new SoldierSkillInfo (info.UnitID, new RoomsBattleBody.Skill (100, main.AttackSkillId (), 1), SoldierSkillInfo.SkillType.Attack));
			info.AddSkill (new SoldierSkillInfo (info.UnitID, new RoomsBattleBody.Skill (0, main.ActiveSkill1Id (), 1), SoldierSkillInfo.SkillType.MainActive1));
			info.AddSkill (new SoldierSkillInfo (info.UnitID, new RoomsBattleBody.Skill (1, main.ActiveSkill2Id (), 1), SoldierSkillInfo.SkillType.MainActive2));
		}
		if (sub != null) {
			info.AddSkill (new SoldierSkillInfo (info.UnitID, new RoomsBattleBody.Skill (2, sub.ActiveSkill1Id (), 1), SoldierSkillInfo.SkillType.SubActive1));
			info.AddSkill (new SoldierSkillInfo (info.UnitID, new RoomsBattleBody.Skill (3, sub.ActiveSkill2Id (), 1), SoldierSkillInfo.SkillType.SubActive2));
		}
	}

	/// <summary>
	/// Defines three fixed waves; the third holds only BOSS_UNIT_ID, the unit that
	/// EnqueueBattleStateChanged looks up for the final-attack check.
	/// </summary>
	private RoomsBattleBody.Wave[] CreateWave() {
		return new RoomsBattleBody.Wave[] {
			new RoomsBattleBody.Wave (1, 2, 6, new RoomsBattleBody.Enemie[] {
				new RoomsBattleBody.Enemie(1000101, 14U, 1, 5000U, 1, new RoomsBattleBody.Skill[] { new RoomsBattleBody.Skill(100, 90103, 1) }, 32000),
				new RoomsBattleBody.Enemie(1000102, 12U, 1, 5000U, 1, new RoomsBattleBody.Skill[] { new RoomsBattleBody.Skill(100, 90104, 1) }, 32001),
				new RoomsBattleBody.Enemie(1000103, 15U, 1, 5000U, 1, new RoomsBattleBody.Skill[] { new RoomsBattleBody.Skill(100, 90105, 1) }, 32002)
			}),
			new RoomsBattleBody.Wave (2, 2, 6, new RoomsBattleBody.Enemie[] {
				new RoomsBattleBody.Enemie(1000201, 4U, 1, 5000U, 1, new RoomsBattleBody.Skill[] { new RoomsBattleBody.Skill(100, 90105, 1) }, 32001),
				new RoomsBattleBody.Enemie(1000202, 10U, 1, 7000U, 1, new RoomsBattleBody.Skill[] { new RoomsBattleBody.Skill(100, 90104, 1) }, 32000),
				new RoomsBattleBody.Enemie(1000203, 4U, 1, 5000U, 1, new RoomsBattleBody.Skill[] { new RoomsBattleBody.Skill(100, 90105, 1) }, 32002)
			}),
			new RoomsBattleBody.Wave (3, 2, 7, new RoomsBattleBody.Enemie[] {
				new RoomsBattleBody.Enemie(BOSS_UNIT_ID, 128U, 2, 20000U, 1, new RoomsBattleBody.Skill[] { new RoomsBattleBody.Skill(100, 90269, 1) }, 10000)
			})
		};
	}
}
