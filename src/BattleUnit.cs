/*
 * Each Play method starts a coroutine that plays a SpineUnit motion or a fade, then calls the
 * given callback with this unit; IsPlayingAction is true in between. The state field is read here
 * only through the Is properties and IsEffectiveTarget, and nothing in this file changes it from
 * its initial Breath. CalcAnyPositionOffset stores head and center positions as world offsets, so
 * it must be rerun whenever scale or placement changes.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// バトル中のユニット(味方・敵).
/// 状態は BattleCtrl が進め、ここはモーション(SpineUnit)の再生と、その終了時のコールバックを受け持つ.
/// </summary>
public class BattleUnit : BaseUnit
{
    public enum State
    {
        Breath,         // 待機(次の行動ができる)
        Casting,        // 詠唱中
        Executing,      // スキル実行中
        Knocking,       // ダメージのけぞり中
        BecomingDead,   // 死亡演出中
        Dead,           // 死亡
    }

    public enum UnitType
    {
        Player,         // 味方のユニット
        /// <summary>
        /// Member shares Player's underlying value, so the two names compare equal and a switch
        /// cannot list both as separate cases.
        /// </summary>
        Member = Player, // 味方 (TargetTypeExtension の呼び名: 敵でない側)
        Enemy,
    }

    const float SPAWN_FADE_TIME = 0.5f;
    const float DEAD_FADE_TIME = 0.5f;
    const float BOSS_DEAD_FADE_TIME = 1.5f;

    public State state = State.Breath;

    /// <summary>スキル発動時に頭上に出すエフェクト.</summary>
    public GameObject eff;

    /// <summary>攻撃時の踏み込み(戻りは逆再生).</summary>
    public AnimationClip StepAnimeClip;

    public bool IsBoss { get; set; }

    public ulong UnitID { get; private set; }

    public UnitType Type { get; private set; }

    /// <summary>Play*Action のモーション再生中.</summary>
    public bool IsPlayingAction { get; private set; }

    public bool IsBreath { get { return state == State.Breath; } }
    public bool IsCasting { get { return state == State.Casting; } }
    public bool IsDead { get { return state == State.Dead; } }
    /// <summary>
    /// Breath, Casting, Executing and Knocking count as alive, while a unit still playing its death
    /// effect already counts as not alive.
    /// </summary>
    public bool IsAlive { get { return state != State.BecomingDead && state != State.Dead; } }

    /// <summary>
    /// ターゲットにできるか. 表示中であること、敵は生きていること(味方は蘇生の対象になるので死んでいてもよい).
    /// </summary>
    public bool IsEffectiveTarget { get { return gameObject.activeInHierarchy && (Type != UnitType.Enemy || IsAlive); } }

    public SkillEffPlayer.SizeType SkillEffPlayerSoloSize
    {
        get
        {
            // Allied units use the medium solo size whatever IsBoss says.
            if (Type != UnitType.Enemy) return SkillEffPlayer.SizeType.PlayerSoloM;
            return IsBoss ? SkillEffPlayer.SizeType.EnemySoloL : SkillEffPlayer.SizeType.EnemySoloM;
        }
    }

    // 足元からの頭上・体の中心へのずれ(ワールド). CalcAnyPositionOffset で求める.
    Vector3 topOffset;
    Vector3 centerOffset;

    public Vector3 TopWorldPosition { get { return transform.position + topOffset; } }
    public Vector3 CenterWorldPosition { get { return transform.position + centerOffset; } }

    public void Init(ulong unitID, ulong charaID, int sortingOrder, UnitType type)
    {
        // The base Init runs first, and the sorting order is set only when a Renderer sits on the
        // same object.
        Init(charaID);
        UnitID = unitID;
        Type = type;
        var unitRenderer = GetComponent<Renderer>();
        if (unitRenderer) unitRenderer.sortingOrder = sortingOrder;
    }

    /// <summary>
    /// 拡大率や配置が決まった後に呼ぶ. タッチ範囲(BoxCollider)の上端と中心を頭上・体の中心とする.
    /// </summary>
    public void CalcAnyPositionOffset()
    {
        var box = GetComponent<BoxCollider>();
        // The collider's local center is raised by half its local height, then transformed to
        // world space. Example: with a center of (0,1,0), a height of 2 and a uniform scale of 1.5
        // with no rotation, the top ends up 3 units above the feet.
        topOffset = transform.TransformPoint(box.center + Vector3.up * box.size.y * 0.5f) - transform.position;
        centerOffset = transform.TransformPoint(box.center) - transform.position;
    }

    public void ShowSkillEff()
    {
        if (eff) eff.SetActive(true);
    }

    public void HydeSkillEff()
    {
        if (eff) eff.SetActive(false);
    }

    public void PlaySpawnAction(Action<BattleUnit> callback)
    {
        StartCoroutine(_Fade(SPAWN_FADE_TIME, true, callback));
    }

    public void PlayDamageAction(Action<BattleUnit> callback)
    {
        StartCoroutine(_PlayAction(MotionWeaponAnimationNames.damage_back, false, callback, null));
    }

    /// <summary>
    /// 味方は倒れたまま、敵は消えていく(ボスはゆっくり).
    /// </summary>
    public void PlayDeadAction(Action<BattleUnit> callback, bool isBoss = false)
    {
        if (Type == UnitType.Enemy)
        {
            // Enemies fade out instead of playing a knockout motion, and the slower fade depends
            // on the isBoss argument, not on the IsBoss property.
            StartCoroutine(_Fade(isBoss ? BOSS_DEAD_FADE_TIME : DEAD_FADE_TIME, false, callback));
            return;
        }
        StartCoroutine(_PlayAction(MotionWeaponAnimationNames.damage_knockout, true, callback, null));
    }

    public void PlayResurrection(Action<BattleUnit> callback)
    {
        StartCoroutine(_PlayAction(MotionWeaponAnimationNames.resurrection, false, callback, null));
    }

    public void PlayPleasureAction(Action<BattleUnit> callback)
    {
        StartCoroutine(_PlayAction(MotionWeaponAnimationNames.pleasure, false, callback, null));
        // The looping motion is added after the one-shot pleasure motion starts, and the callback
        // fires when that one-shot motion finishes, not the loop.
        GetComponent<SpineUnit>().AddAnimation(MotionWeaponAnimationNames.pleasure_loop.GetAnimationName(), true);
    }

    /// <summary>
    /// 詠唱の始まりを再生し、その後は詠唱モーションを繰り返す. waitCastLoops 回の繰り返しまで待つ.
    /// </summary>
    public IEnumerator PlayCastAction(int waitCastLoops)
    {
        // The opening runs as its own coroutine so the cast loop can be added right away. The
        // method then waits for the opening before it counts loops.
        var opening = StartCoroutine(_PlayAction(MotionWeaponAnimationNames.cast_opening, false, null, null));
        var loop = GetComponent<SpineUnit>().AddAnimation(MotionWeaponAnimationNames.cast.GetAnimationName(), true);
        yield return opening;
        // If AddAnimation returns null, no loops are awaited. With waitCastLoops 2, the method
        // waits for two Complete events after the opening ends.
        for (int i = 0; loop != null && i < waitCastLoops; i++)
        {
            bool looped = false;
            // A fresh flag on each pass means each iteration waits for one more Complete of the
            // looping entry.
            loop.Complete += delegate { looped = true; };
            while (!looped) yield return null;
        }
    }

    /// <summary>
    /// 攻撃(通常/スキル)、回復・強化は支援モーション. onEvent にはモーション中のイベント名("fire" など)が来る.
    /// </summary>
    public void PlaySkillTriggerAction(Action<BattleUnit> callback, bool isNormalAttack, Action<string> onEvent, bool isRecoverOrBuff)
    {
        // When isRecoverOrBuff is set, the support motion is chosen whatever isNormalAttack says.
        var motion = isRecoverOrBuff ? MotionWeaponAnimationNames.support
            : (isNormalAttack ? MotionWeaponAnimationNames.attack_middle : MotionWeaponAnimationNames.attack_large);
        StartCoroutine(_PlayAction(motion, false, callback, onEvent));
    }

    /// <summary>
    /// スキルの前に踏み込み(isStepIn)、後に戻る(逆再生). 通常攻撃と、踏み込みの無いユニット(敵)は動かない.
    /// </summary>
    public IEnumerator PlayStepAnime(bool isStepIn, bool isNormalAttack)
    {
        if (isNormalAttack || StepAnimeClip == null)
        {
            yield break;
        }
        var anim = GetComponent<Animation>();
        if (!anim)
        {
            // The Animation component and the clip are added on first use under the clip's own
            // name, so later calls reuse both.
            anim = gameObject.AddComponent<Animation>();
        }
        if (anim.GetClip(StepAnimeClip.name) == null)
        {
            anim.AddClip(StepAnimeClip, StepAnimeClip.name);
        }
        var animState = anim[StepAnimeClip.name];
        // Stepping back plays the same clip in reverse, from its end at speed -1. Example: a 0.4 s
        // clip runs from 0.4 down to 0.
        animState.speed = isStepIn ? 1f : -1f;
        animState.time = isStepIn ? 0f : animState.length;
        anim.Play(StepAnimeClip.name);
        // The coroutine ends when the Animation stops playing, so callers can yield on it before
        // or after the skill motion.
        while (anim.isPlaying)
        {
            yield return null;
        }
    }

    // モーションを1回再生し、終わったら callback. モーションの無いユニットは次のフレームで終わる.
    IEnumerator _PlayAction(MotionWeaponAnimationNames motion, bool stay, Action<BattleUnit> callback, Action<string> onEvent)
    {
        IsPlayingAction = true;
        bool finished = false;
        var spineUnit = GetComponent<SpineUnit>();
        var name = motion.GetAnimationName();
        // Both branches get a completion action that sets finished. The stay flag only chooses
        // SetOneTimeAnimation over SetAnimation.
        var entry = stay ? spineUnit.SetOneTimeAnimation(name, false, () => finished = true)
            : spineUnit.SetAnimation(name, false, () => finished = true);
        if (entry != null && onEvent != null)
        {
            // Only the event's name is passed to onEvent.
            entry.Event += delegate (Spine.AnimationState animationState, int trackIndex, Spine.Event e) { onEvent(e.Data.Name); };
        }
        // The first yield comes before any check, so the callback never runs in the same frame as
        // the Play call, and a null entry leaves the loop after that yield.
        do
        {
            yield return null;
        } while (entry != null && !finished);
        // IsPlayingAction is cleared before the callback, so a callback that starts another action
        // sees it set again by that action.
        IsPlayingAction = false;
        if (callback != null) callback(this);
    }

    IEnumerator _Fade(float time, bool isIn, Action<BattleUnit> callback)
    {
        IsPlayingAction = true;
        // Callback timing rests on WaitForSeconds over the same span, not on any signal that the
        // fade has finished.
        GetComponent<SpineUnit>().Fade(time, isIn);
        yield return new WaitForSeconds(time);
        IsPlayingAction = false;
        if (callback != null) callback(this);
    }
}
