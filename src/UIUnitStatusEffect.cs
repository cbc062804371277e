/*
 * Shows a unit's active effects one at a time, switching each 1.6 seconds of Time.time. In Sprite
 * mode it runs two separate rotations over the same array: buff or debuff effects in the buff
 * sprite, and condition effects in the condition sprite. In Label mode it cycles every effect as
 * localised text. The Effects setter stores the array and precomputes whether each kind is
 * present, and each frame Update reads those flags, the cursor index and the due time.
 * BuffSpriteName, ConditionSpriteName and EffectDescription map an effect to what is shown, and
 * return null or empty to clear the display.
 */
using UnityEngine;

public class UIUnitStatusEffect : MonoBehaviour 
{
    private enum WorkMode {
        Sprite,
        Label,
    }

    /// <summary>
    /// Seconds each effect stays on screen; both sprite rotations and Label mode share it.
    /// </summary>
    private static readonly float SHOW_INTERVAL_TIME = 1.6f;

    /// <summary>
    /// Set only through Effects; replacing it does not reset the cursors below.
    /// </summary>
    private BPUnitEffect[] effects;

    [SerializeField] private WorkMode workMode;
    [SerializeField] private UISprite buffSprite;
    [SerializeField] private UISprite conditionSprite;
    [SerializeField] private UILabel effLabel;

    /// <summary>
    /// Buff cursor in Sprite mode and the only cursor in Label mode. It holds the effect shown, its
    /// index in effects and the Time.time at which to advance.
    /// </summary>
    private BPUnitEffect currentEffect;
    private int currentIndex;
    private float nextUpdateTime;

    /// <summary>
    /// Condition cursor, used only in Sprite mode.
    /// </summary>
    private BPUnitEffect currentCondition;
    private int currentConditionIndex;
    private float nextUpdateTimeCondition;

    private bool isContainsBuffOrDebuffEff;
    private bool isContainsConditionEff;

    public BPUnitEffect[] Effects {
        set {
            effects = value;
            // Computed once per assignment so that Update can test for presence without scanning.
            // They stay in step with effects, and the search loops in Update rely on a match
            // existing whenever a flag is true.
            isContainsBuffOrDebuffEff = effects.EXFirstOrDefault(e => e.Type.IsBuffOrDebuffEffect()) != null;
            isContainsConditionEff = effects.EXFirstOrDefault(e => e.Type.IsConditionEffect()) != null;
        }
    }


    private void Awake()
    {
        // Clears whatever the prefab shows, so nothing appears before the first effect list
        // arrives.
        switch (workMode) {
        case WorkMode.Sprite:
            buffSprite.spriteName = null;
            conditionSprite.spriteName = null;
            break;

        case WorkMode.Label:
            effLabel.text = string.Empty;
            break;
        }
    }


    private void OnDestroy()
    {
        effects = null;
        currentEffect = null;
    }


    private void Update()
    {
        if (WorkMode.Sprite == workMode) {

            // With no buff or debuff present, the sprite is cleared once: BuffSpriteName(null)
            // returns null, and the null cursor keeps this from repeating every frame.
            if (!isContainsBuffOrDebuffEff) {
                if (currentEffect != null) {
                    currentEffect = null;
                    buffSprite.spriteName = BuffSpriteName(currentEffect);
                }
            } else {
                // First show: the flag guarantees that the loop finds the earliest buff or debuff.
                // The timer then starts and the frame ends.
                if (currentEffect == null) {
                    for (int i = 0; i < effects.Length; i++) {
                        if (effects[i].Type.IsBuffOrDebuffEffect()) {
                            currentIndex = i;
                            break;
                        }
                    }
                    currentEffect = effects[currentIndex];
                    buffSprite.spriteName = BuffSpriteName(currentEffect);
                    nextUpdateTime = Time.time + SHOW_INTERVAL_TIME;
                    return;
                }

                // Searches forward from the next slot. If nothing is found, currentIndex is
                // unchanged, so the check below restarts the search from 0. With [Attack buff,
                // Poison, Defense buff] at index 2, the forward search finds nothing and the wrap
                // picks 0. With a single buff, the same one is shown again and its timer is
                // renewed.
                if (Time.time > nextUpdateTime) {
                    int i = currentIndex;
                    for (int j = currentIndex + 1 /*next*/; j < effects.Length; j++) {
                        if (effects[j].Type.IsBuffOrDebuffEffect()) {
                            currentIndex = j;
                            break;
                        }
                    }
                    if (i == currentIndex) {
                        for (int j = 0; j < effects.Length; j++) {
                            if (effects[j].Type.IsBuffOrDebuffEffect()) {
                                currentIndex = j;
                                break;
                            }
                        }
                    }
                    currentEffect = effects[currentIndex];
                    buffSprite.spriteName = BuffSpriteName(currentEffect);
                    nextUpdateTime = Time.time + SHOW_INTERVAL_TIME;
                    return;
                }
            }

            // Same scheme as the buff rotation, with its own index and due time so the two sprites
            // switch on separate schedules. Each return above ends the frame first, so the
            // condition sprite only starts or advances on frames where the buff sprite did not
            // change.
            if (!isContainsConditionEff) {
                if (currentCondition != null) {
                    currentCondition = null;
                    conditionSprite.spriteName = ConditionSpriteName(currentCondition);
                }
            } else {
                if (currentCondition == null) {
                    for (int i = 0; i < effects.Length; i++) {
                        if (effects[i].Type.IsConditionEffect()) {
                            currentConditionIndex = i;
                            break;
                        }
                    }
                    currentCondition = effects[currentConditionIndex];
                    conditionSprite.spriteName = ConditionSpriteName(currentCondition);
                    nextUpdateTimeCondition = Time.time + SHOW_INTERVAL_TIME;
                    return;
                }

                if (Time.time > nextUpdateTimeCondition) {
                    int i = currentConditionIndex;
                    for (int j = currentConditionIndex + 1 /*next*/; j < effects.Length; j++) {
                        if (effects[j].Type.IsConditionEffect()) {
                            currentConditionIndex = j;
                            break;
                        }
                    }
                    if (i == currentConditionIndex) {
                        for (int j = 0; j < effects.Length; j++) {
                            if (effects[j].Type.IsConditionEffect()) {
                                currentConditionIndex = j;
                                break;
                            }
                        }
                    }
                    currentCondition = effects[currentConditionIndex];
                    conditionSprite.spriteName = ConditionSpriteName(currentCondition);
                    nextUpdateTimeCondition = Time.time + SHOW_INTERVAL_TIME;
                    return;
                }
            }

            return;
        }


        // Label mode from here on, where every effect is shown regardless of type. A null or empty
        // list clears the label once, as with the sprites.
        if ((null == effects) || (effects.Length <= 0)) {
            if (currentEffect != null) {
                currentEffect = null;
                effLabel.text = EffectDescription(currentEffect);
            }
            return;
        }

        if (currentEffect == null) {
            currentIndex = 0;
            currentEffect = effects[currentIndex];
            effLabel.text = EffectDescription(currentEffect);
            nextUpdateTime = Time.time + SHOW_INTERVAL_TIME;
            return;
        }
        
        if (Time.time > nextUpdateTime) {
            // Wraps to the start: with 3 effects, index 2 goes to 0, and with one effect the index
            // stays at 0.
            currentIndex = currentIndex < effects.Length - 1 ? currentIndex + 1 : 0;
            currentEffect = effects[currentIndex];
            effLabel.text = EffectDescription(currentEffect);
            nextUpdateTime = Time.time + SHOW_INTERVAL_TIME;
            return;
        }

        // Between switches, this checks that the shown effect's type is still in the list. If
        // Effects was replaced without that type, the rotation restarts at index 0 rather than
        // waiting out the interval.
        BPUnitEffect eff = effects.EXFirstOrDefault(e => e.type == currentEffect.type);
        if (eff == null) {
            currentIndex = 0;
            currentEffect = effects[currentIndex];
            effLabel.text = EffectDescription(currentEffect);
            nextUpdateTime = Time.time + SHOW_INTERVAL_TIME;
            return;
        }
    }


    /// <summary>
    /// Builds the name from a per-type pattern whose first slot is buff or debuff and whose second
    /// is a suffix for the strongest levels. Defense at Highest gives battle_buff_defense_max, and
    /// Attack at Low gives battle_debuff_attack. Types without a pattern, status None and unlisted
    /// statuses give null, which clears the sprite.
    /// </summary>
    public string BuffSpriteName(BPUnitEffect eff)
    {
        if (eff == null) {
            return null;
        }

        string bsfmt;
        switch (eff.Type) {
        case BPUnitEffectType.Attack:
            bsfmt = "battle_{0}_attack{1}";
            break;
        case BPUnitEffectType.Defense:
            bsfmt = "battle_{0}_defense{1}";
            break;
        case BPUnitEffectType.MagicAttack:
            bsfmt = "battle_{0}_magicattack{1}";
            break;
        case BPUnitEffectType.MagicDefense:
            bsfmt = "battle_{0}_magicdefence{1}";
            break;
        case BPUnitEffectType.Dexterity:
            bsfmt = "battle_{0}_dexterity{1}";
            break;
        case BPUnitEffectType.Evasion:
            bsfmt = "battle_{0}_evasion{1}";
            break;
        case BPUnitEffectType.Critical:
            bsfmt = "battle_{0}_critical{1}";
            break;
        case BPUnitEffectType.FireAspect:
            bsfmt = "battle_{0}_fire{1}";
            break;
        case BPUnitEffectType.WaterAspect:
            bsfmt = "battle_{0}_watar{1}";
            break;
        case BPUnitEffectType.WoodAspect:
            bsfmt = "battle_{0}_wind{1}";
            break;
        case BPUnitEffectType.LightAspect:
            bsfmt = "battle_{0}_light{1}";
            break;
        case BPUnitEffectType.DarkAspect:
            bsfmt = "battle_{0}_dark{1}";
            break;
        case BPUnitEffectType.DamageLimit:
            bsfmt = "battle_{0}_attacklimit{1}";
            break;
        case BPUnitEffectType.PoisonResistant:
            bsfmt = "battle_{0}_poison{1}";
            break;
        case BPUnitEffectType.DeadlyPoisonResistant:
            bsfmt = "battle_{0}_deadlypoison{1}";
            break;
        case BPUnitEffectType.ParalysisResistant:
            bsfmt = "battle_{0}_paralysis{1}";
            break;
        default:
            return null;
        }

        switch (eff.Status) {
        case BPUnitEffectStatus.None:
            return null;
        case BPUnitEffectStatus.High:
            return string.Format(bsfmt, "buff", string.Empty);
        case BPUnitEffectStatus.Highest:
            return string.Format(bsfmt, "buff", "_max");
        case BPUnitEffectStatus.Low:
            return string.Format(bsfmt, "debuff", string.Empty);
        case BPUnitEffectStatus.Lowest:
            return string.Format(bsfmt, "debuff", "_min");
        }

        return null;
    }

    /// <summary>
    /// Condition icons do not vary with status; every other type gives null.
    /// </summary>
    public string ConditionSpriteName(BPUnitEffect eff)
    {
        if (eff == null) {
            return null;
        }

        switch (eff.Type) {
        case BPUnitEffectType.Poison:
            return "battle_condition_poison";
        case BPUnitEffectType.DeadlyPoison:
            return "battle_condition_deadlypoison";
        case BPUnitEffectType.Paralysis:
            return "battle_condition_paralysis";
        case BPUnitEffectType.Regen:
            return "battle_condition_regene";
        }
        return null;
    }

    /// <summary>
    /// Unlisted types give an empty string, so they leave the label blank.
    /// </summary>
    public string EffectDescription(BPUnitEffect eff)
    {
        if (null == eff) {
            return string.Empty;
        }

        string typeName;
        switch (eff.Type) {
        case BPUnitEffectType.Attack:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_ATK");
            break;
        case BPUnitEffectType.Defense:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_DEF");
            break;
        case BPUnitEffectType.MagicAttack:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_MAT");
            break;
        case BPUnitEffectType.MagicDefense:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_MDE");
            break;
        case BPUnitEffectType.Dexterity:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_DEX");
            break;
        case BPUnitEffectType.Evasion:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_EVA");
            break;
        case BPUnitEffectType.Critical:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_CRITICAL");
            break;
        case BPUnitEffectType.FireAspect:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_FIRE");
            break;
        case BPUnitEffectType.WaterAspect:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_WATER");
            break;
        case BPUnitEffectType.WoodAspect:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_WOOD");
            break;
        case BPUnitEffectType.LightAspect:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_LIGHT");
            break;
        case BPUnitEffectType.DarkAspect:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_DARK");
            break;
        case BPUnitEffectType.DamageLimit:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_MAX_ATTACK");
            break;
        case BPUnitEffectType.Poison:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_POISON");
            break;
        case BPUnitEffectType.DeadlyPoison:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_DEADLY_POISON");
            break;
        case BPUnitEffectType.Paralysis:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_PARALYSIS");
            break;
        case BPUnitEffectType.PoisonResistant:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_POISON_RESISTANT");
            break;
        case BPUnitEffectType.DeadlyPoisonResistant:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_DEADLYPOISON_RESISTANT");
            break;
        case BPUnitEffectType.ParalysisResistant:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_PARALYSIS_RESISTANT");
            break;
        case BPUnitEffectType.Regen:
            typeName = Localization.Get("DIC_BATTLE_UNIT_EFFECT_TYPE_REGEN");
            break;
        default:
            return string.Empty;
        }

        // Condition effects carry no strength, so their text is the localised name alone.
        if (eff.Type.IsConditionEffect()) {
            return typeName;
        }

        // Each format key receives the type name and AbsValue; None and any unlisted status give
        // an empty label.
        switch (eff.Status) {
        case BPUnitEffectStatus.None:
            return string.Empty;
        case BPUnitEffectStatus.High:
            return Localization.Format("DIC_BATTLE_UNIT_EFFECT_STATUS_HIGH_FORMAT2", typeName, eff.AbsValue);
        case BPUnitEffectStatus.Highest:
            return Localization.Format("DIC_BATTLE_UNIT_EFFECT_STATUS_HIGHEST_FORMAT2", typeName, eff.AbsValue);
        case BPUnitEffectStatus.Low:
            return Localization.Format("DIC_BATTLE_UNIT_EFFECT_STATUS_LOW_FORMAT2", typeName, eff.AbsValue);
        case BPUnitEffectStatus.Lowest:
            return Localization.Format("DIC_BATTLE_UNIT_EFFECT_STATUS_LOWEST_FORMAT2", typeName, eff.AbsValue);
        }

        return string.Empty;
    }
}
