// Stand-in for the game's server (not its real battle rules): a plain battle driven by the clients' intents, with damage from the units' stats in the master data.
namespace GameServer
{
	public sealed partial class Server
	{
		/// <summary>A unit's skills as RoomsBattleBody.Skill rows, numbered as SoldierSkillInfo.SkillType: 100 the main weapon's attack,
		/// 0 and 1 its active skills, 2 and 3 the sub weapon's, 200 the character's special skill.</summary>
		internal List<Row> UnitSkills(PlayerState p, Row unit)
		{
			var skills = new List<Row>();
			void Add(ulong number, ulong? skillId, ulong level) { if (skillId is ulong id && id != 0) skills.Add(new Row { ["number"] = number, ["skill_id"] = id, ["level"] = Math.Max(1UL, level) }); }
			Row Weapon(ulong number)
			{
				var slot = p["player_unit_equipments"].FirstOrDefault(e => e.U("player_unit_id") == unit.U("id") && e.U("equipment_type") == EquipWeapon && e.U("number") == number);
				var stock = slot?.N("stock_equipment_id") is ulong id ? p["equipment_inventory"].FirstOrDefault(e => e.U("id") == id) : null;
				return stock == null ? null : State.Find("equipments", stock.U("equipment_id"));
			}
			if (Weapon(1) is Row main) { Add(100, main.N("attack_skill_id"), 1); Add(0, main.N("active_skill1_id"), 1); Add(1, main.N("active_skill2_id"), 1); }
			if (Weapon(2) is Row sub) { Add(2, sub.N("active_skill1_id"), 1); Add(3, sub.N("active_skill2_id"), 1); }
			Add(200, State.Find("characters", unit.U("character_id"))?.N("special_skill_id"), unit.U("special_skill_level"));
			return skills;
		}

		internal Row StatusOf(Row unit) => UnitStatus(unit);
		internal Row LeaderOf(PlayerState p) => Leader(p);
		internal bool TakeCoins(PlayerState p, ulong coins) { try { SpendCoin(p, coins); return true; } catch (ApiError) { return false; } }
	}

	/// <summary>
	/// One battle as the socket plays it. Players act only through their intents (UseSkill, UseSPSkill, SetTarget, StartWave,
	/// ReplyContinue, Retire); the enemy hit strikes back at once. SP starts full (the client learns it only from the
	/// units' views in the answers) and refills with time (SpPerSecond), SSP by 25 a skill.
	/// Damage per hit: attack × the skill level's effect value / 100 − defence / 2, at least 1 (magic stats for an elemental effect);
	/// effect types 100–199 heal instead. Enemies have their wave's max_hp and 20 × level attack and defence.
	/// </summary>
	sealed class BattlePlay
	{
		public const ulong SpPerSecond = 10, MaxSp = 100, MaxSsp = 100;
		// BPDumpedBattleStatusType
		public const ulong BetweenWaves = 1, Running = 2, ContinueWaiting = 3, Ended = 5, BeforeStart = 99;
		// BPMsgType
		const int StartWave = 23, StartedWave = 24, UseSkill = 25, BattleStateChanged = 26, EndWave = 27, BattleResult = 28, SetTarget = 29,
			SPSkillInvoked = 32, UseSPSkill = 33, SkillChainExpired = 34, ReplyContinue = 35, RepliedContinue = 36, Continued = 38, Retire = 41, Retired = 42, UseSkillResult = 43, Error = 255;
		// BPUseSkillResult.ResultCodeType
		const long Success = 0, SPNotEnough = 11, Recasting = 12, AllEnemiesAreDead = 14, InvalidTrigger = 21, SkillNotFound = 22, TargetNotFound = 23;
		// BPBattleStateChangedType, BPValueFlagType
		const ulong ChantStartOfSkill = 1, ImpositionOfSkill = 2, RecoveryStatusAilment = 3, ImpositionOfSpecialSkill = 4, FlagDamage = 1, FlagRecovery = 2;
		const ulong SpecialSkill = 200;
		// BPEndWave.continue_timeout: the time left to answer, in seconds, as the client reads it
		const ulong ContinueTimeoutSeconds = 30;
		// the coins a continue takes from its player, as the client takes them (BattleCtrl); BPErrorCodeType.ContinueFailed with fewer
		const ulong ContinueCoins = 5, ContinueFailed = 2002;

		sealed class Unit
		{
			public ulong Id, PlayerId, Hp, MaxHp, Attack, Defense, MagicAttack, MagicDefense, Ssp, Target;
			public bool Enemy;
			public readonly Dictionary<ulong, Row> Skills = new();
			public readonly Dictionary<ulong, long> UsedAt = new();
			public bool Alive => Hp > 0;
		}

		public readonly Battle Battle;
		public ulong Status = BeforeStart;
		public readonly HashSet<ulong> Loaded = new();
		readonly HashSet<ulong> retired = new();
		readonly State state;
		readonly Server server;
		readonly List<Unit> players = new();
		List<Unit> enemies = new();
		int wave;
		readonly Dictionary<ulong, (double sp, long at)> sp = new();

		public BattlePlay(Server server, Battle battle)
		{
			Battle = battle;
			state = server.State;
			this.server = server;
			foreach (var pid in battle.PlayerIds)
			{
				var p = state.FindPlayer(pid);
				sp[pid] = (MaxSp, state.NowMs);
				var party = p["parties"].First(x => x.U("id") == p.Player.U("selected_party_id"));
				foreach (var k in Server.PartySlots(battle))
					AddUnit(server, pid, p, p["player_units"].FirstOrDefault(x => x.U("id") == party.U(k)));
			}
			// A solo room's partner lends its leader, which the player moves (and pays SP for) as one of its own.
			if (state.FindPlayer(battle.Room.FriendId) is PlayerState partner)
				AddUnit(server, battle.PlayerIds[0], partner, server.LeaderOf(partner));
		}

		void AddUnit(Server server, ulong pid, PlayerState p, Row u)
		{
			if (u == null) return;
			var s = server.StatusOf(u);
			var unit = new Unit { Id = u.U("id"), PlayerId = pid, Hp = s.U("hp"), MaxHp = s.U("hp"), Attack = s.U("attack"), Defense = s.U("defense"), MagicAttack = s.U("magic_attack"), MagicDefense = s.U("magic_defense") };
			foreach (var skill in server.UnitSkills(p, u)) unit.Skills[skill.U("number")] = skill;
			players.Add(unit);
		}

		/// <summary>Answers one intent of a player: (message type, payload, to every member or only the sender).</summary>
		public List<(int, object, bool)> Handle(ulong playerId, int type, Dictionary<object, object> p)
		{
			var outs = new List<(int, object, bool)>();
			switch (type)
			{
				case StartWave:
					if (Status != BetweenWaves || wave >= Battle.Waves.Count) break;
					var w = Battle.Waves[wave++];
					enemies = ((List<object>)w["enemies"]).Cast<Row>().Select(e =>
					{
						var unit = new Unit { Id = e.U("unit_id"), Enemy = true, Hp = e.U("max_hp"), MaxHp = e.U("max_hp"), Attack = 20 * Math.Max(1, e.U("level")) };
						unit.Defense = unit.MagicAttack = unit.MagicDefense = unit.Attack;
						foreach (Row skill in (List<object>)e["skills"]) unit.Skills[skill.U("number")] = skill;
						return unit;
					}).ToList();
					Status = Running;
					outs.Add((StartedWave, new Row { ["number"] = w["number"], ["units"] = players.Concat(enemies).Select(u => View(u, null)).ToList() }, true));
					break;
				case SetTarget:
					var own = players.FirstOrDefault(u => u.Id == RoomSession.U(p, "unit_id") && u.PlayerId == playerId);
					if (own == null) break;
					own.Target = RoomSession.U(p, "target_id");
					outs.Add((SetTarget, new Row { ["unit_id"] = own.Id, ["target_id"] = own.Target }, true));
					break;
				case UseSkill:
				case UseSPSkill:
					UseSkillOf(playerId, RoomSession.U(p, "trigger_id"), type == UseSPSkill ? SpecialSkill : RoomSession.U(p, "skill_id"), RoomSession.U(p, "target_id"), outs);
					break;
				case ReplyContinue:
					if (Status != ContinueWaiting) break;
					var continued = p.GetValueOrDefault("continued") is bool b && b;
					if (continued && !server.TakeCoins(state.FindPlayer(playerId), ContinueCoins))
					{
						outs.Add((Error, new Row { ["code"] = ContinueFailed, ["message"] = "not enough coins" }, false));
						break;
					}
					outs.Add((RepliedContinue, new Row { ["player_id"] = playerId, ["continued"] = continued }, true));
					if (!continued)
					{
						Finish(false, outs);
						break;
					}
					var standing = players.Where(u => !retired.Contains(u.PlayerId)).ToList();
					foreach (var u in standing) u.Hp = u.MaxHp;
					Status = Running;
					outs.Add((Continued, new Row { ["bonuses"] = new List<object>(), ["count"] = (ulong)wave, ["units"] = standing.Select(u => View(u, null)).ToList() }, true));
					break;
				case Retire:
					retired.Add(playerId);
					// the member leaves the room: its client goes back to the multi pages
					Battle.Room.Members.Remove(playerId);
					outs.Add((Retired, new Row { ["player_id"] = playerId, ["retired_members"] = retired.Cast<object>().ToList() }, true));
					// its units are out (HP 0), as the others' clients count a wipe over every unit (they learn an HP from a unit's view)
					foreach (var u in players.Where(u => u.PlayerId == playerId && u.Alive))
					{
						u.Hp = 0;
						outs.Add((BattleStateChanged, new Row { ["trigger"] = View(u, null), ["targets"] = new List<object>(), ["skill_id"] = 0UL, ["type"] = RecoveryStatusAilment }, true));
					}
					// a solo client leaves the battle on the result that follows; a multi one on Retired, while the others fight on
					if (Battle.PlayerIds.All(retired.Contains)) Finish(false, outs, result: Battle.Room.Solo);
					break;
			}
			return outs;
		}

		void UseSkillOf(ulong playerId, ulong triggerId, ulong number, ulong targetId, List<(int, object, bool)> outs)
		{
			void Result(long code) => outs.Add((UseSkillResult, new Row { ["trigger_id"] = triggerId, ["skill_id"] = number, ["result_code"] = code }, false));
			var trigger = players.FirstOrDefault(u => u.Id == triggerId);
			if (Status != Running || trigger == null || !trigger.Alive || Battle.PlayerIds.Count > 1 && trigger.PlayerId != playerId) { Result(InvalidTrigger); return; }
			if (!trigger.Skills.TryGetValue(number, out var skillRow) || state.Find("skills", skillRow.U("skill_id")) is not Row skill) { Result(SkillNotFound); return; }
			if (!enemies.Any(e => e.Alive)) { Result(AllEnemiesAreDead); return; }
			var now = state.NowMs;
			if (trigger.UsedAt.TryGetValue(number, out var at) && now - at < (long)skill.U("recast_time") * 1000) { Result(Recasting); return; }
			var special = number == SpecialSkill;
			var points = Sp(trigger.PlayerId);
			if (special ? trigger.Ssp < MaxSsp : points < skill.U("cost")) { Result(SPNotEnough); return; }

			var (value, effect) = Effect(skillRow);
			var heal = effect != null && effect.U("effect_type") >= 100 && effect.U("effect_type") < 200;
			List<Unit> targets;
			if (heal) targets = new List<Unit> { players.FirstOrDefault(u => u.Id == targetId && u.Alive) ?? trigger };
			else if (special) targets = enemies.Where(e => e.Alive).ToList();
			else
			{
				var target = enemies.FirstOrDefault(e => e.Id == (targetId != 0 ? targetId : trigger.Target) && e.Alive) ?? enemies.FirstOrDefault(e => e.Alive);
				if (target == null) { Result(TargetNotFound); return; }
				targets = new List<Unit> { target };
			}

			trigger.UsedAt[number] = now;
			if (special) trigger.Ssp = 0;
			else
			{
				sp[trigger.PlayerId] = (points - skill.U("cost"), now);
				trigger.Ssp = Math.Min(MaxSsp, trigger.Ssp + 25);
			}
			Result(Success);
			// A skill with a cast time is announced as chanted first (the client starts its recast there).
			if (!special && skill.U("cast_time") > 0)
				outs.Add((BattleStateChanged, new Row { ["trigger"] = View(trigger, null), ["targets"] = new List<object>(), ["skill_id"] = number, ["type"] = ChantStartOfSkill }, true));
			var hits = Math.Max(1UL, effect?.U("effect_count") ?? 1);
			var magic = effect != null && effect.U("element") != 0;
			var views = targets.Select(t => View(t, Enumerable.Range(0, (int)hits).Select(_ => heal ? Heal(trigger, t, value) : Hit(trigger, t, value, magic)).ToList())).ToList();
			var changed = new Row { ["trigger"] = View(trigger, null), ["targets"] = views, ["skill_id"] = number, ["type"] = special ? ImpositionOfSpecialSkill : ImpositionOfSkill };
			if (special)
			{
				changed["chain"] = new Row { ["count"] = 1UL, ["effect_value"] = value };
				outs.Add((SPSkillInvoked, changed, true));
				outs.Add((SkillChainExpired, changed, true));
			}
			else outs.Add((BattleStateChanged, changed, true));

			// The enemy that was hit strikes back at the trigger.
			var striker = targets.FirstOrDefault(t => t.Enemy && t.Alive);
			if (striker != null && striker.Skills.Count > 0)
			{
				var enemySkill = striker.Skills.OrderBy(s => s.Key).First();
				var enemyValue = Effect(enemySkill.Value).value;
				var blow = Hit(striker, trigger, enemyValue, false);
				outs.Add((BattleStateChanged, new Row { ["trigger"] = View(striker, null), ["targets"] = new List<object> { View(trigger, new List<Row> { blow }) }, ["skill_id"] = enemySkill.Key, ["type"] = ImpositionOfSkill }, true));
			}

			if (!enemies.Any(e => e.Alive))
			{
				if (wave >= Battle.Waves.Count) { Finish(true, outs); return; }
				Status = BetweenWaves;
				outs.Add((EndWave, new Row { ["won"] = true, ["continue_timeout"] = 0UL }, true));
			}
			else if (!players.Any(u => u.Alive))
			{
				var continuable = state.Find("quests", Battle.QuestId)?.B("is_continuable") == true;
				outs.Add((EndWave, new Row { ["won"] = false, ["continue_timeout"] = continuable ? ContinueTimeoutSeconds : 0UL }, true));
				if (continuable) Status = ContinueWaiting;
				else Finish(false, outs);
			}
		}

		/// <summary>The main effect of a skill at its level: (effect value, skill_effects row); 100 and null when the master data has none.</summary>
		(ulong value, Row effect) Effect(Row skill)
		{
			var level = state.Table("skill_level_effects").FirstOrDefault(l => l.U("skill_id") == skill.U("skill_id") && l.U("level") == Math.Max(1, skill.U("level")) && l.B("is_main_effect"));
			return level == null ? (100, null) : (level.U("effect_value"), state.Find("skill_effects", level.U("skill_effect_id")));
		}

		Row Hit(Unit from, Unit to, ulong value, bool magic)
		{
			var raw = (long)((magic ? from.MagicAttack : from.Attack) * value / 100) - (long)(magic ? to.MagicDefense : to.Defense) / 2;
			var damage = (ulong)Math.Max(1, raw);
			to.Hp = to.Hp > damage ? to.Hp - damage : 0;
			return new Row { ["value"] = damage, ["flag"] = FlagDamage };
		}

		Row Heal(Unit from, Unit to, ulong value)
		{
			var amount = Math.Max(1, from.MagicAttack * value / 100);
			to.Hp = Math.Min(to.MaxHp, to.Hp + amount);
			return new Row { ["value"] = amount, ["flag"] = FlagRecovery };
		}

		double Sp(ulong playerId)
		{
			var (points, at) = sp[playerId];
			return Math.Min(MaxSp, points + (state.NowMs - at) / 1000.0 * SpPerSecond);
		}

		/// <summary>BPUnit / BPTargetUnit fields.</summary>
		Row View(Unit u, List<Row> values) => new()
		{
			["id"] = u.Id, ["hp"] = u.Hp, ["max_hp"] = u.MaxHp, ["effects"] = new List<object>(), ["sp"] = u.Enemy ? 0UL : (ulong)Sp(u.PlayerId),
			["ssp"] = u.Ssp, ["target"] = u.Target, ["values"] = values ?? new List<Row>(),
		};

		void Finish(bool cleared, List<(int, object, bool)> outs, bool result = true)
		{
			Status = Ended;
			state.FinishBattle(Battle, cleared);
			if (result) outs.Add((BattleResult, new Row(), true));
		}

		/// <summary>BPDumpedBattle fields.</summary>
		public Row Dump() => new()
		{
			["status"] = Status, ["player_units"] = players.Select(u => View(u, null)).ToList(), ["enemy_units"] = enemies.Select(u => View(u, null)).ToList(),
			["special_skill_invoked_unit_ids"] = new List<object>(), ["current_wave_number"] = (ulong)wave,
			["continue_status"] = new Row { ["continued"] = false, ["player_id"] = 0UL, ["bonuses"] = new List<object>() },
		};
	}
}
