/*
 * Tracks one battle unit's identity, look, health, special skill points, status effects and skills
 * during a battle. SetHP clamps a new value into range and moves the unit into or out of the Dead
 * state. UpdateParameter applies a server snapshot only if it carries this unit's id and a newer
 * sequence number. Skills are stored by number, so the number helpers look a skill up directly,
 * while the type helpers return the first skill of that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SoldierInfo
{
	/// <summary>
	/// 戦闘中使用する状態.
	/// </summary>
	public enum State
	{
		/// <summary>通常状態. </summary>
		Active = 0,
		/// <summary>待機中. </summary>
		Wait,
		/// <summary>戦闘不能.</summary>
		Dead
	}

    public SoldierInfo(ulong unitID, ulong playerID, string name, ulong maxHP, ulong ssp, ulong maxSsp, ulong resID, SoldierUnitInfo unitInfo)
    {
        this.unitID = unitID;
        this.playerID = playerID;
        this.name = name;
        this.maxHP = maxHP;
        this.resID = resID;
        this.unitInfo = unitInfo;
        // A new soldier starts at full health, in the default Active state.
        hp = maxHP;
        this.ssp = ssp;
        this.maxSsp = maxSsp;
    }

    public string DisplayedName { get; set; }
    public ulong UnitID { get { return unitID; } }
    public ulong SSP { get { return ssp; } }
    public ulong MaxSSP { get { return maxSsp; } }
    public bool IsOperable { get { return isOperable; } }
    public int PlayerNumber { get; set; }

    [SerializeField]
    protected State state;
    private ulong unitID;
    private ulong playerID;
    private ulong maxHP;
    private ulong hp;
    private ulong ssp;
    private ulong maxSsp;
    /// <summary>
    /// Sequence number of the last applied snapshot. It starts at zero, so a snapshot with sequence
    /// 0 is never applied.
    /// </summary>
    private ulong seq;
    [SerializeField]
    public bool isOperable;
    [SerializeField]
    private string name;
    [SerializeField]
    private ulong resID;
    [SerializeField]
    private SoldierUnitInfo unitInfo;
    private Dictionary<ulong, SoldierSkillInfo> skillMap = new Dictionary<ulong, SoldierSkillInfo>();
    private BPUnitEffect[] effects = null;
    public BPUnitEffect[] Effects
    {
        get
        {
            // Effects stay null until the first snapshot, and a snapshot may also bring null.
            // Either way, the next read stores and returns an empty array instead.
            if (effects == null)
            {
                effects = new BPUnitEffect[0];
            }
            return effects;
        }
    }
    public bool IsBoss = false;

    public ulong PlayerID
    {
        get { return playerID; }
    }

    public string Name
    {
        get { return name; }
    }

    public ulong MaxHP
    {
        get { return maxHP; }
        private set
        {
            // A zero value is ignored, so this setter never drops max HP to zero.
            if (value > 0)
            {
                maxHP = value;
            }
        }
    }

    public ulong HP
    {
        get { return hp; }
    }

    public ulong ResID
    {
        get { return resID; }
    }

    public SoldierUnitInfo UnitInfo
    {
        get { return unitInfo; }
    }

    public bool IsDead
    {
        get { return state == State.Dead; }
    }

    public ElementType ElementType { get; set; }
    public ulong CoordValue { get; set; }

    public void AddSkill(SoldierSkillInfo info)
    {
        // A skill whose number already exists replaces the earlier one.
        skillMap[info.Number] = info;
    }

    public string[] AllUsmAssetBundleKeys
    {
        get
        {
            var keys = new List<string>();
            foreach (var pair in skillMap)
            {
                // Collects the asset bundle keys of every USM skill effect across all skills, in
                // dictionary order, keeping duplicates.
                keys.AddRange(pair.Value.skillEffectsForUSM.Select(e => e.UsmAssetBundleKey));
            }
            return keys.ToArray();
        }
    }

    public void SetHP(int value)
    {
        // Clamps the value into zero to max HP. With max 100, -20 gives 0 and the unit dies, and
        // 150 gives 100. A positive value revives a dead unit but leaves Wait unchanged.
        hp = (ulong)Mathf.Clamp(value, 0, maxHP);

        if (hp == 0)
        {
            state = State.Dead;
        }
        else if (state == State.Dead)
        {
            state = State.Active;
        }
    }

    public void UpdateParameter(BPUnitBase unitBase, ulong seq)
    {
        // Snapshots meant for another unit are skipped.
        if (unitBase.id != unitID)
        {
            return;
        }

        // Stale or repeated snapshots are dropped. With 5 already applied, sequence 5 or 3 is
        // ignored and 6 is applied.
        if (this.seq >= seq) return;

        // Max HP is updated before HP so that SetHP clamps against the new maximum.
        if (unitBase.IsValidMaxHpValue)
        {
            MaxHP = (ulong)unitBase.max_hp;
        }

        SetHP((int)unitBase.hp);
        ssp = unitBase.ssp;
        effects = unitBase.effects;

        this.seq = seq;
    }

    /// <summary>
    /// An unknown number gives SkillType.None, and each Is check below returns false for it.
    /// </summary>
    public SoldierSkillInfo.SkillType GetSkillType(ulong number)
    {
        SoldierSkillInfo info;
        return skillMap.TryGetValue(number, out info) ? info.type : SoldierSkillInfo.SkillType.None;
    }

    public bool IsAttackSkill(ulong number)
    {
        SoldierSkillInfo info;
        return skillMap.TryGetValue(number, out info) && info.type == SoldierSkillInfo.SkillType.Attack;
    }

    public bool IsActiveSkill(ulong number)
    {
        SoldierSkillInfo info;
        return skillMap.TryGetValue(number, out info)
            && (info.type == SoldierSkillInfo.SkillType.MainActive1
            || info.type == SoldierSkillInfo.SkillType.MainActive2
            || info.type == SoldierSkillInfo.SkillType.SubActive1
            || info.type == SoldierSkillInfo.SkillType.SubActive2);
    }

    public bool IsSpecialSkill(ulong number)
    {
        SoldierSkillInfo info;
        return skillMap.TryGetValue(number, out info) && info.type == SoldierSkillInfo.SkillType.Special;
    }

    public Skills GetSkill(ulong number)
    {
        SoldierSkillInfo info;
        return skillMap.TryGetValue(number, out info) ? info.skill : null;
    }

    public SkillEffects GetSkillEffects(ulong number)
    {
        SoldierSkillInfo info;
        return skillMap.TryGetValue(number, out info) ? info.mainSkillEffect : null;
    }

    public string GetEffectAnimationFileName(ulong number)
    {
        SoldierSkillInfo info;
        // An unknown number falls back to a fixed default effect file name rather than null.
        return skillMap.TryGetValue(number, out info) ? info.mainSkillEffect.EffectAnimationFileName : "effect_0.usm";
    }

    public SoldierSkillInfo SkillInfo(ulong number)
    {
        SoldierSkillInfo info;
        return skillMap.TryGetValue(number, out info) ? info : null;
    }

    /// <summary>
    /// Returns the first match found while enumerating the skill map, or null if no skill has that
    /// type.
    /// </summary>
    public SoldierSkillInfo SkillInfo(SoldierSkillInfo.SkillType type)
    {
        var skillInfoList = from info
                    in skillMap.Values
                    where info.type == type
                    select info;

        var skillInfo = skillInfoList.FirstOrDefault();

        return skillInfo;
    }

    public SoldierSkillInfo SpecialSkillInfo()
    {
        return SkillInfo(SoldierSkillInfo.SkillType.Special);
    }

    public SoldierSkillInfo MainActiveSkill1Info()
    {
        return SkillInfo(SoldierSkillInfo.SkillType.MainActive1);
    }

    public SoldierSkillInfo MainActiveSkill2Info()
    {
        return SkillInfo(SoldierSkillInfo.SkillType.MainActive2);
    }

    public SoldierSkillInfo SubActiveSkill1Info()
    {
        return SkillInfo(SoldierSkillInfo.SkillType.SubActive1);
    }

    public SoldierSkillInfo SubActiveSkill2Info()
    {
        return SkillInfo(SoldierSkillInfo.SkillType.SubActive2);
    }
}
