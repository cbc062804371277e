/*
 * Defines the messages exchanged with the battle server and the unit objects they carry. Most
 * classes are plain holders whose snake_case fields keep raw wire values, and BPProtocol gives
 * every message a sequence number. The PascalCase properties cast raw ulong codes to enums or
 * replace a null array with an empty one, so callers can loop without null checks.
 * BPBattleStateChanged reads damage from the flag bits of each target's BPValue entries, and
 * BPTargetUnit reads recovery and damage from the same bits. BPContinueBonusTypeExt turns continue
 * bonus types into localized titles and effect texts.
 */
using System.Collections.Generic;
using System.Linq;


#region Received

/// <summary>
/// バトル結果プロトコル
/// </summary>
public class BPBattleResult : BPProtocol
{
}

/// <summary>
/// バトル状態が変化した際に受信するプロトコル
/// </summary>
public class BPBattleStateChanged : BPProtocol
{
    /// <summary>
    /// 発動者
    /// </summary>
    public BPUnit trigger;

    /// <summary>
    /// 標的情報
    /// </summary>
    public BPTargetUnit[] targets;

    /// <summary>
    /// スキルID
    /// </summary>
    public ulong skill_id;

    /// <summary>
    /// 状態変化タイプ
    /// </summary>
    public ulong type;

    /// <summary>
    /// Casts the raw type code straight to the enum with no range check, so an unknown code comes
    /// back as an unnamed enum value rather than a default.
    /// </summary>
    public BPBattleStateChangedType StateChangedType
    {
        get { return (BPBattleStateChangedType)type; }
    }

    /// <summary>
    /// Sums value over every BPValue whose flag has mask 1 set, across all targets; targets without
    /// values are skipped and a null targets gives 0. Example: target A with {flag 1, 100} and
    /// {flag 2, 50} and target B with {flag 3, 30} give 100 + 30 = 130, since flag 3 also contains
    /// mask 1.
    /// </summary>
    public ulong TotalDamage
    {
        get
        {
            ulong totalDamage = 0;
            if (null == targets) return totalDamage;

            for (int indexTargets = 0; indexTargets < targets.Length; ++indexTargets)
            {
                var targetUnit = targets[indexTargets];
                if (null == targetUnit.values) continue;

                for (int indexValues = 0; indexValues < targetUnit.values.Length; ++indexValues)
                {
                    var val = targetUnit.values[indexValues];

                    if ((val.flag & 1UL) == 1UL)
                    {
                        totalDamage += val.value;
                    }
                }
            }
            return totalDamage;
        }
    }

    /// <summary>
    /// Same scan as TotalDamage, but it keeps the largest mask-1 value instead of the sum; with the
    /// example there the result is 100, and it stays 0 when no entry has mask 1.
    /// </summary>
    public ulong MaxDamage
    {
        get
        {
            ulong maxDamage = 0;
            if (null == targets) return maxDamage;

            for (int indexTargets = 0; indexTargets < targets.Length; ++indexTargets)
            {
                var targetUnit = targets[indexTargets];
                if (null == targetUnit.values) continue;

                for (int indexValues = 0; indexValues < targetUnit.values.Length; ++indexValues)
                {
                    var val = targetUnit.values[indexValues];

                    if ((val.flag & 1UL) == 1UL && val.value > maxDamage)
                    {
                        maxDamage = val.value;
                    }
                }
            }
            return maxDamage;
        }
    }

    /// <summary>
    /// Like MaxDamage, but only targets whose id equals unitID are read; if that id appears in
    /// several targets the maximum runs over all of them, and an id that is not present gives 0.
    /// </summary>
    public ulong MaxDamageAtUnitID(ulong unitID)
    {
        ulong damage = 0;
        if (null == targets) return damage;

        for (int indexTargets = 0; indexTargets < targets.Length; ++indexTargets)
        {
            var targetUnit = targets[indexTargets];
            if (targetUnit.id != unitID || null == targetUnit.values) continue;

            for (int indexValues = 0; indexValues < targetUnit.values.Length; ++indexValues)
            {
                var val = targetUnit.values[indexValues];

                if ((val.flag & 1UL) == 1UL && val.value > damage)
                {
                    damage = val.value;
                }
            }
        }
        return damage;
    }
}

/// <summary>
/// ゲージが溜まった際の発動によって、動く情報を受け取る
/// </summary>
public class BPSPSkillInvoked : BPBattleStateChanged
{
    /// <summary>
    /// 連鎖情報の便利プロパティ
    /// </summary>
    public bool IsStartOfChain { get { return chain.count == 1; } }

    /// <summary>
    /// 崩し発動かどうか。
    /// </summary>
    public bool IsUltemaBreakInvoke
    {
        // True only when the inherited type code maps to ImpositionOfUltimateSpecialSkill.
        get
        {
            return StateChangedType == BPBattleStateChangedType.ImpositionOfUltimateSpecialSkill;
        }
    }

    /// <summary>
    /// 特殊スキル発動かどうか。
    /// </summary>
    public bool IsSpecialSkillInvoke
    {
        // Checks ImpositionOfSpecialSkill instead, so for a given message at most one of this and
        // IsUltemaBreakInvoke is true.
        get
        {
            return StateChangedType == BPBattleStateChangedType.ImpositionOfSpecialSkill;
        }
    }

    /// <summary>
    /// チェイン構造
    /// </summary>
    public class Chain
    {
        /// <summary>
        /// 連鎖数
        /// </summary>
        public ulong count;

        /// <summary>
        /// 効果値
        /// </summary>
        public ulong effect_value;

        /// <summary>
        /// Stores both values as given; count is the value IsStartOfChain compares with 1 to spot
        /// the first link of a chain.
        /// </summary>
        public Chain(ulong count, ulong effect_value)
        {
            this.count = count;
            this.effect_value = effect_value;
        }
    }

    /// <summary>
    /// 連鎖情報
    /// </summary>
    public Chain chain;
}

/// <summary>
/// ルーム情報が変動したプロトコル
/// </summary>
public class BPChangedRoomInfo : BPProtocol
{
}

/// <summary>
/// チャットプロトコル
/// </summary>
public class BPChat : BPProtocol
{
    /// <summary>
    /// プレイヤーID
    /// </summary>
    public ulong player_id;

    /// <summary>
    /// チャット本文
    /// </summary>
    public string body;

    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    /// <param name="player_id"></param>
    /// <param name="body"></param>
    public BPChat(ulong player_id, string body)
    {
        this.player_id = player_id;
        this.body = body;
    }
}

/// <summary>
/// 評価応答
/// </summary>
public class BPCompleted : BPProtocol
{
    /// <summary>
    /// プレイヤーID
    /// </summary>
    /// <remarks>
    /// 受信の場合：評価したプレイヤー
    /// 送信の場合：誰でもOK
    /// </remarks>
    public ulong player_id;

    /// <summary>
    /// 進捗度
    /// </summary>
    public ulong progress;

    /// <summary>
    /// 評価
    /// </summary>
    public ulong status;

    /// <summary>
    ///	デフォルトコンストラクタ
    /// </summary>
    /// <param name="player_id"></param>
    /// <param name="progress"></param>
    /// <param name="status"></param>
    public BPCompleted(ulong player_id, ulong progress, BPCompletedStatus status)
    {
        this.player_id = player_id;
        this.progress = progress;
        // The enum is kept as its raw ulong so the field holds the wire value; CompletedStatus
        // casts it back.
        this.status = (ulong)status;
    }

    public BPCompletedStatus CompletedStatus
    {
        get { return (BPCompletedStatus)status; }
    }
}

/// <summary>
/// コンティニュー応答受信プロトコル
/// </summary>
public class BPContinued : BPProtocol
{
    /// <summary>
    /// コンテニューボーナス
    /// </summary>
    public ulong[] bonuses;

    /// <summary>
    /// 再度戦闘開始時の敵ウェーブの数。
    /// </summary>
    public ulong count;

    /// <summary>
    /// 再度戦闘開始時のプレイヤーのバトル生存ユニット情報
    /// </summary>
    public BPUnitBase[] units;


    /// <summary>
    /// Builds a new array on each call by casting every raw bonus code to BPContinueBonusType; a
    /// null bonuses yields an empty array, never null.
    /// </summary>
    public BPContinueBonusType[] Bonuses
    {
        get
        {
            if (null == bonuses) return new BPContinueBonusType[0];

            BPContinueBonusType[] result = new BPContinueBonusType[bonuses.Length];
            for (int i = 0; i < bonuses.Length; ++i) 
            {
                result[i] = (BPContinueBonusType)bonuses[i];
            }
            return result;
        }
    }
    
    public ulong Count
    {
        get { return count; }
    }

    public BPUnitBase[] Units
    {
        // Returns the stored array itself when present, otherwise a new empty array.
        get { return (null != units) ? units : new BPUnitBase[0]; }
    }
}

/// <summary>
/// コンティニュー応答受信失敗
/// </summary>
public class BPContinueError : BPProtocol
{
}

/// <summary>
/// 切断受信プロトコル
/// </summary>
public class BPDisconnect : BPProtocol
{
}

/// <summary>
/// バトルのダンプを要求するプロトコル。
/// </summary>
public class BPDumpBattle : BPProtocol
{
}

/// <summary>
/// バトル情報 の受信プロトコル
/// </summary>
public class BPDumpedBattle : BPProtocol
{
    /// <summary>
    /// Continue details nested in a dumped battle; its Bonuses converts the raw codes the same way
    /// BPContinued.Bonuses does.
    /// </summary>
    public class ContinueStatus
    {
        /// <summary>
        /// コンティニュー済か、どうか
        /// </summary>
        public bool continued;

        /// <summary>
        /// コンティニューボーナスを選択した人
        /// </summary>
        public ulong player_id;

        /// <summary>
        /// 誰がどのボーナスを選択したか？
        /// </summary>
        public ulong[] bonuses;

        public BPContinueBonusType[] Bonuses
        {
            get
            {
                if (null == bonuses) return new BPContinueBonusType[0];

                BPContinueBonusType[] result = new BPContinueBonusType[bonuses.Length];
                for (int i = 0; i < bonuses.Length; ++i)
                {
                    result[i] = (BPContinueBonusType)bonuses[i];
                }
                return result;
            }
        }
    }

    /// <summary>
    /// Raw battle status code; read it through Status, which maps codes outside
    /// BPDumpedBattleStatusType to None.
    /// </summary>
    public ulong status;

    //ユニット情報
    public BPUnit[] player_units;
    public BPUnit[] enemy_units;

    //スキル発動中かどうか。
    public ulong[] special_skill_invoked_unit_ids;

    //現在のウェーブ番号
    private ulong current_wave_number;

    //コンティニュー情報。
    public ContinueStatus continue_status;

    /// <summary>
    /// ダンプされた時点での戦闘の状態。
    /// なし or 存在しない場合は、BPDumpedBattleStatusType.None
    /// </summary>
    public BPDumpedBattleStatusType Status
    {
        get
        {
            // Enum.IsDefined is asked with an int, so the ulong is converted first; a code that
            // names no member of BPDumpedBattleStatusType becomes None instead of an unnamed enum
            // value.
            if (!System.Enum.IsDefined(typeof(BPDumpedBattleStatusType), System.Convert.ToInt32(status))) return BPDumpedBattleStatusType.None;
            return (BPDumpedBattleStatusType)status;
        }
    }

    /// <summary>
    /// Puts player units first and enemy units after them into a new array on each call; a null or
    /// empty list is simply left out.
    /// </summary>
    public BPUnit[] AllUnits
    {
        get
        {
            var unitArray = new List<BPUnit>();
            if (player_units != null && player_units.Length > 0)
                unitArray.AddRange(player_units);
            if (enemy_units != null && enemy_units.Length > 0)
                unitArray.AddRange(enemy_units);

            return unitArray.ToArray();
        }
    }

    public bool IsSPSkillChainTime
    {
        get
        {
            // A skill chain counts as running only while the wave runs and at least one unit id is
            // listed as having invoked a special skill.
            return (Status == BPDumpedBattleStatusType.RunningWave) && (special_skill_invoked_unit_ids != null && special_skill_invoked_unit_ids.Length > 0);
        }
    }

    public ulong[] SpecialSkillInvokedUnitIDs
    {
        // Returns the stored array, or a new empty one when the field is null.
        get { return (null != special_skill_invoked_unit_ids) ? special_skill_invoked_unit_ids : new ulong[0]; }
    }

    public bool IsAlreadyContinue
    {
        get
        {
            // False both when no continue status was sent and when it says continued is false.
            return (null != continue_status) && continue_status.continued;
        }
    }

    public ulong ContinuedPlayerID
    {
        // Reads continue_status directly, so it needs continue_status to be set, as it is whenever
        // IsAlreadyContinue returns true.
        get { return continue_status.player_id; }
    }

    /// <summary>
    /// コンティニュー選択ボーナスの一覧
    /// </summary>
    public BPContinueBonusType[] Bonuses
    {
        // Delegates to ContinueStatus.Bonuses, falling back to an empty array when no continue
        // status was sent.
        get { return (null != continue_status) ? continue_status.Bonuses : new BPContinueBonusType[0]; }
    }

    public ulong CurrentWaveNumber
    {
        get
        {
            // In the WaveBeforeStartOrBetween state the stored number is reported plus one, so a
            // stored 2 reads as 3; in every other state it is returned unchanged.
            if (Status == BPDumpedBattleStatusType.WaveBeforeStartOrBetween)
                return current_wave_number + 1;

            return current_wave_number;
        }
    }
}

/// <summary>
/// エモーション
/// </summary>
public class BPEmoticon : BPProtocol
{
    /// <summary>
    /// プレイヤーID
    /// </summary>
    public ulong player_id;

    /// <summary>
    /// エモーションID
    /// </summary>
    public ulong emoticon_id;

    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    /// <param name="player_id"></param>
    /// <param name="emoticon_id"></param>
    public BPEmoticon(ulong player_id, ulong emoticon_id)
    {
        this.player_id = player_id;
        this.emoticon_id = emoticon_id;
    }
}

/// <summary>
/// エンドウェーブプロトコル
/// </summary>
public class BPEndWave : BPProtocol
{
    /// <summary>
    /// 勝利したかどうか
    /// </summary>
    public bool won;


    /// <summary>
    /// コンティニュー要求のタイムアウト時間（0で即座にゲーム終了）。
    /// </summary>
    public ulong continue_timeout;
}

/// <summary>
/// エラープロトコル
/// </summary>
public class BPError : BPProtocol
{
    /// <summary>
    /// Both fields are private and only exposed read-only through Code and Message; Code casts
    /// without a range check.
    /// </summary>
    private ulong code;
    private string message;
    public BPErrorCodeType Code
    {
        get { return (BPErrorCodeType)code; }
    }
    public string Message
    {
        get { return message; }
    }
}

/// <summary>
/// ルームステータスリクエスト
/// </summary>
public class BPGetRoomStatus : BPProtocol
{
}

/// <summary>
/// 入室受信プロトコル
/// </summary>
public class BPJoinedRoom : BPProtocol
{
    /// <summary>
    /// 入室プレイヤー
    /// </summary>
    public ulong player_id;

    /// <summary>
    /// 入室後のメンバー
    /// </summary>
    public ulong[] members;
}

/// <summary>
/// 退室プロトコル
/// </summary>
public class BPLeftRoom : BPProtocol
{
    /// <summary>
    /// 退室プレイヤー
    /// </summary>
    public ulong player_id;

    /// <summary>
    /// 退室後のメンバー
    /// </summary>
    public ulong[] members;
}

/// <summary>
/// 停止中プロトコル
/// </summary>
public class BPMaintenance : BPProtocol
{
}

/// <summary>
/// 基底プロトコル
/// </summary>
public class BPProtocol
{
    /// <summary>
    /// シーケンス番号
    /// </summary>
    public ulong seq;
}

/// <summary>
/// 準備OK応答
/// </summary>
public class BPReady : BPProtocol
{
    /// <summary>
    /// プレイヤーID
    /// </summary>
    public ulong player_id;

    /// <summary>
    /// 準備完了のメンバー
    /// </summary>
    public ulong[] members;
}

/// <summary>
/// Carries nothing beyond the inherited sequence number.
/// </summary>
public class BPReopenRoom : BPProtocol
{
}

/// <summary>
/// 再度戦う応答
/// </summary>
public class BPRepliedContinue : BPProtocol
{
    /// <summary>
    /// プレイヤーID
    /// </summary>
    public ulong player_id;

    /// <summary>
    /// 再度戦うか
    /// </summary>
    public bool continued;
}

/// <summary>
/// 再度戦う応答
/// </summary>
public class BPReplyContinue : BPProtocol
{
    /// <summary>
    /// 再度戦うか
    /// </summary>
    public bool continued;

    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    /// <param name="continued"></param>
    public BPReplyContinue(bool continued)
    {
        this.continued = continued;
    }
}

/// <summary>
/// 救済戦闘開始後に敵キャラ全滅などで、バトルを諦める
/// サーバーにキャラ状態を送信後切断後はサーバーに接続することはできない（ので、応答は無い）
/// </summary>
public class BPRetire : BPProtocol
{
}

/// <summary>
/// ユーザがリタイアした際に受信するプロトコル
/// </summary>
public class BPRetired : BPProtocol
{
    /// <summary>
    /// リタイアしたプレイヤーのID
    /// </summary>
    ulong player_id;

    /// <summary>
    /// リタイア組み
    /// </summary>
    ulong[] retired_members;

    /// <summary>
    /// player_id and retired_members are private, so these getters are the only way to read them;
    /// RetiredMembers gives an empty array when none were sent.
    /// </summary>
    public ulong PlayerID
    {
        get { return player_id; }
    }

    public ulong[] RetiredMembers
    {
        get { return (null != retired_members) ? retired_members : new ulong[0]; }
    }
}

/// <summary>
/// ルーム情報
/// </summary>
public class BPRoomStatus : BPProtocol
{
    public ulong[] members;
}

/// <summary>
/// スキル発動した結果受け取るプロトコル
/// </summary>
public class BPUseSkillResult : BPProtocol
{
    /// <summary>
    /// Backed by long to match result_code; the values are not consecutive, so a number such as 15
    /// is no member, and ResultCode maps such numbers to Unknown.
    /// </summary>
    public enum ResultCodeType : long
    {
        Success = 0,	//成功
        SPNotEnough = 11,  // SPゲージが足りなかった
        Recasting = 12,	//再キャスト中
        TargetIsDead = 13,  // 標的が死亡していた
        AllEnemiesAreDead = 14, // 敵が全滅しているため発動できなかった
        InvalidTrigger = 21,
        SkillNotFound = 22,
        TargetNotFound = 23,
        Unknown = 99,	//不明 おそらく送っていないものがサーバから送られてきた
    }

    #region 変数宣言
    private ulong trigger_id;
    public ulong UnitID
    {
        get { return trigger_id; }
    }

    private ulong	skill_id;
    /// <summary>
    /// Returns the same raw skill_id that SkillType casts to SoldierSkillInfo.SkillType.
    /// </summary>
    public ulong skillID
    {
        get { return skill_id; }
    }

    private long result_code;
    public bool IsSuccess
    {
        // Compares the raw code with 0, the value of Success, so any nonzero code, defined or not,
        // counts as failure.
        get { return result_code == (int)ResultCodeType.Success; }
    }

    public SoldierSkillInfo.SkillType SkillType
    {
        get { return (SoldierSkillInfo.SkillType)skill_id; }
    }

    public ResultCodeType ResultCode
    {
        get
        {
            // IsDefined takes the long directly because it matches the enum's underlying type; for
            // example 12 yields Recasting while 15 yields Unknown.
            if (System.Enum.IsDefined(typeof(ResultCodeType), result_code))
            {
                return (ResultCodeType)result_code;
            }
            else
            {
                return ResultCodeType.Unknown;
            }
        }
    }
    #endregion

    /// <summary>
    /// Builds a result from local values; storing the enum as its long lets IsSuccess and
    /// ResultCode read it exactly like a received result.
    /// </summary>
    public BPUseSkillResult(ulong inTriggerID, ulong inSkillID, ResultCodeType inResultCodeType)
    {
        trigger_id = inTriggerID;
        skill_id = inSkillID;
        result_code = (long)inResultCodeType;
    }
}

/// <summary>
/// 再度戦う場合のボーナス
/// </summary>
public class BPSelectContinueBonus : BPProtocol
{
}

/// <summary>
/// ターゲット設定
/// </summary>
public class BPSetTarget : BPProtocol
{
    /// <summary>
    /// ターゲットを設定するユニットのID
    /// </summary>
    public ulong unit_id;

    /// <summary>
    /// 選出された対象
    /// </summary>
    public ulong target_id;

    /// <summary>
    /// デフォルトコンストラクタ
    /// </summary>
    /// <param name="unit_id"></param>
    /// <param name="target_id"></param>
    public BPSetTarget(ulong unit_id, ulong target_id)
    {
        this.unit_id = unit_id;
        this.target_id = target_id;
    }
}

/// <summary>
/// 連鎖が切れた際に来るプロトコル
/// </summary>
public class BPSkillChainExpired : BPSPSkillInvoked
{
}

/// <summary>
/// ゲーム開始プロトコル
/// </summary>

public class BPStartBattle : BPProtocol
{
}

/// <summary>
/// ウェーブ開始プロトコル
/// </summary>

public class BPStartWave : BPProtocol
{
}

/// <summary>
/// ゲーム開始プロトコル応答
/// </summary>
public class BPStartedBattle : BPProtocol
{
    /// <summary>
    /// バトル設定
    /// </summary>
    public BPBattleSetting setting;

    public ulong battle_id;

    /// <summary>
    /// 戦闘メンバー
    /// </summary>
    public ulong[] members;
}

/// <summary>
/// ウェーブ開始プロトコル応答
/// </summary>
public class BPStartedWave : BPProtocol
{
    /// <summary>
    /// ウェーブ番号
    /// </summary>
    public ulong number;

    /// <summary>
    /// 戦闘参加ユニット
    /// </summary>
    public BPUnit[] units;
}

/// <summary>
/// スキル発動プロトコル
/// </summary>
public class BPUseSPSkill : BPUseSkill
{
    /// <summary>
    /// Passes skill id 0 to BPUseSkill, so an SP skill request differs from a normal skill request
    /// only by that id; target_id may be null.
    /// </summary>
    public BPUseSPSkill(ulong trigger_id, ulong? target_id) :
        base(trigger_id, 0UL, target_id) 
    {
    }
}

/// <summary>
/// スキル発動プロトコル
/// </summary>
public class BPUseSkill : BPProtocol
{
    /// <summary>
    /// スキル発動者のユニットID
    /// </summary>
    public ulong trigger_id;

    /// <summary>
    /// スキルID
    /// </summary>
    public ulong skill_id;

    /// <summary>
    /// ターゲットのユニットID
    /// </summary>
    public ulong? target_id;


    /// <summary>
    /// Copies the three values unchanged; a null target_id leaves the target unset.
    /// </summary>
    public BPUseSkill(ulong trigger_id, ulong skill_id, ulong? target_id)
    {
        this.trigger_id = trigger_id;
        this.skill_id = skill_id;
        this.target_id = target_id;
    }
}
#endregion

#region Objects

/// <summary>
/// バトル設定
/// </summary>
public class BPBattleSetting
{
    /// <summary>
    /// スキルポイント回復速度
    /// </summary>
    public ulong skill_point_recovery_speed;
}


/// <summary>
/// コンティニューボーナスタイプ拡張
/// </summary>
static class BPContinueBonusTypeExt
{
    /// <summary>
    /// タイトル一覧
    /// </summary>
    static readonly Dictionary<BPContinueBonusType , string> titleMap = new Dictionary<BPContinueBonusType, string>
    {
        { BPContinueBonusType.None , Localization.Get("DIC_BATTLE_CONTINUE_BONUS_TYPE_NONE") },
        { BPContinueBonusType.HPUP , Localization.Get("DIC_BATTLE_CONTINUE_BONUS_TYPE_HP_UP") },
        { BPContinueBonusType.AttackUP, Localization.Get("DIC_BATTLE_CONTINUE_BONUS_TYPE_ATTACK_UP") },
        { BPContinueBonusType.DefenseUP, Localization.Get("DIC_BATTLE_CONTINUE_BONUS_TYPE_DEFENSE_UP") },
        { BPContinueBonusType.MagicAttackUP, Localization.Get("DIC_BATTLE_CONTINUE_BONUS_TYPE_MAGIC_ATTACK_UP") },
        { BPContinueBonusType.MagicDefenseUP, Localization.Get("DIC_BATTLE_CONTINUE_BONUS_TYPE_MAGIC_DEFENSE_UP") },
    };

    /// <summary>
    /// タイトルの取得
    /// </summary>
    /// <param name="bonusType"></param>
    /// <returns></returns>
    public static string Title(this BPContinueBonusType bonusType)
    {
        // Looks the title up in titleMap, whose strings are fetched from Localization once when
        // the static map is initialized; a bonus type missing from the map makes the Dictionary
        // indexer throw KeyNotFoundException.
        return titleMap[bonusType];
    }

    /// <summary>
    /// コンティニューボーナス値のフォーマットを返す
    /// </summary>
    /// <param name="bonusType"></param>
    /// <param name="count"></param>
    public static string EffectStringFormat(this BPContinueBonusType bonusType, int count)
    {
        // bonusType is not read: the text depends only on count, and a count of 0 gets the
        // separate no-effect text.
        if (count == 0)
        {
            return Localization.Get("DIC_BATTLE_CONTINUE_BONUS_EFFECT_NONE");
        }
        // The amount shown is count times 10, so a count of 3 is formatted as 30.
        return Localization.Format("DIC_BATTLE_CONTINUE_BONUS_EFFECT_FORMAT1", count * 10);
    }

    /// <summary>
    /// 指定したボーナスを除いた、BPContinueBonusType の配列を作って返します。
    /// </summary>
    /// <param name="exileBonusType"></param>
    public static BPContinueBonusType[] GetAll(BPContinueBonusType exileBonusType = BPContinueBonusType.None)
    {
        // Enum.GetValues lists members in order of their underlying values, and the result keeps
        // that order.
        var arr = new List<BPContinueBonusType>();

        foreach (BPContinueBonusType type in System.Enum.GetValues(typeof(BPContinueBonusType)))
        {
            // None is always left out; with the default argument only None is dropped, otherwise
            // the given type is dropped as well.
            if (type == BPContinueBonusType.None || type == exileBonusType) continue;
            arr.Add(type);
        }

        return arr.ToArray();
    }
}

/// <summary>
/// 標的ユニットObject
/// </summary>
public class BPTargetUnit : BPUnitBase
{
    /// <summary>
    /// 戦闘の変動値情報を参照して、回復しているか、を判定し返す
    /// </summary>
    /// <returns>回復していれば true そうでなければ false</returns>
    public bool IsRecovery
    {
        // Returns true as soon as one value has flag mask 2 set; null or empty values give false.
        get
        {
            if (null == values) return false;

            for (int index = 0; index < values.Length; ++index)
            {
                var value = values[index];
                if ((value.flag & 2UL) == 2UL)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 戦闘の変動値情報を参照して、ダメージを受けているか、を判定し返す
    /// </summary>
    /// <returns>ダメージを受けていれば true そうでなければ false</returns>
    public bool IsDamage
    {
        // A value counts as damage when its flag contains mask 1 or mask 16, so this can be true
        // for a value that TotalDamage and MaxDamage, which read mask 1 only, ignore.
        get
        {
            if (null == values) return false;

            for (int index = 0; index < values.Length; ++index)
            {
                var value = values[index];
                if ((value.flag & 1UL) == 1UL || (value.flag & 16UL) == 16UL)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/// <summary>
/// バトルユニットObject
/// </summary>
public class BPUnit : BPUnitBase
{
}

/// <summary>
/// バトルユニット初期情報Object
/// </summary>
public class BPUnitBase
{
    /// <summary>
    /// ユニットID
    /// </summary>
    public ulong id;

    /// <summary>
    /// HP情報
    /// </summary>
    public ulong hp;

    /// <summary>
    /// HPの最大値
    /// </summary>
    public ulong max_hp;

    /// <summary>
    /// エフェクト情報
    /// </summary>
    public BPUnitEffect[] effects;

    /// <summary>
    /// SP情報
    /// </summary>
    public ulong sp;

    /// <summary>
    /// 特殊 SP情報
    /// </summary>
    public ulong ssp;

    /// <summary>
    /// ターゲット情報
    /// </summary>
    public ulong target;

    /// <summary>
    /// 変動値
    /// </summary>
    public BPValue[] values;


    /// <summary>
    /// False only when max_hp is 0.
    /// </summary>
    public bool IsValidMaxHpValue
    {
        get { return 0 != max_hp; }
    }

    /// <summary>
    /// 弱点の表示に使われる変動値を含んでいるかどうか。
    /// </summary>
    public bool IsContainWeakValue
    {
        // Returns true on the first value whose IsWeak is true; null or empty values give false.
        get
        {
            if (null == values) return false;

            for (int i = 0; i < values.Length; ++i)
            {
                if (values[i].IsWeak)
                {
                    return true;
                }
            }

            return false;
        }
    }
}

/// <summary>
/// バトルユニットエフェクト情報Object
/// </summary>
public class BPUnitEffect
{
    /// <summary>
    /// タイプ
    /// </summary>
    public ulong type;

    /// <summary>
    /// 状態
    /// </summary>
    ulong status;

    /// <summary>
    /// 値
    /// </summary>
    /// <remarks>
    /// プラスかマイナスで効果を判断するため、ulongではなく、longを使用している
    /// 正の値で回復
    /// 負の値でダメージ
    /// </remarks>
    long value;


    /// <summary>
    /// Casts without a range check, as Status below does too.
    /// </summary>
    public BPUnitEffectType Type
    {
        get { return (BPUnitEffectType)type; }
    }

    public BPUnitEffectStatus Status
    {
        get { return (BPUnitEffectStatus)status; }
    }

    public long Value
    {
        get { return value; }
    }

    /// <summary>
    /// Magnitude of value, dropping the sign that tells recovery from damage.
    /// </summary>
    public long AbsValue
    {
        get { return System.Math.Abs(value); }
    }
}

#endregion
