/*
 * Converts a battle skill from the server into skill master data: the skill record, its main
 * effect at the given level, and every effect at that level with a valid animation ID. All lookups
 * happen once in the constructor, and the properties read the stored results.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// バトルで使用するSoldierSkillのデータモデル情報。
/// サーバから返ってくるデータをクライアントで扱いやすいように変換した情報を保持している。
/// </summary>
public class SoldierSkillInfo
{

	public Skills skill;
	public SkillEffects mainSkillEffect;
	public SkillType type;
	public List<SkillEffects> skillEffectsForUSM;

	public SoldierSkillInfo (ulong unitID, RoomsBattleBody.Skill battleSkill, SkillType type) {
		UnitID = unitID;
		Level = battleSkill.level;
		Number = battleSkill.number;
		this.type = type;

		skill = BaseSkillsPeer.RetrieveByPK (battleSkill.skill_id);


		// Main スキルタイプのレベルエフェクトを取得
		var levelEffect = SkillLevelEffectsPeer.RetrieveMainBySkillIdAndLevel(battleSkill.skill_id, battleSkill.level);
		// The main level effect must carry an effect ID; Value throws when it has none.
		mainSkillEffect = BaseSkillEffectsPeer.RetrieveByPK (levelEffect.SkillEffectId().Value);


		skillEffectsForUSM = new List<SkillEffects> ();

		var levelEffects = SkillLevelEffectsPeer.RetrieveBySkillIdAndLevel (battleSkill.skill_id, battleSkill.level);
		for (int i = 0; i < levelEffects.Count; i++) {

			// Level effects without an effect ID are skipped.
			if (levelEffects [i].SkillEffectId().HasValue){
				var _skillEffect = BaseSkillEffectsPeer.RetrieveByPK (levelEffects [i].SkillEffectId().Value);
				// USMエフェクトだったら
				if (_skillEffect.IsValidAnimationID) {
					skillEffectsForUSM.Add (_skillEffect);
				}
			}
		}
	}

    public ulong Number { get; private set; }
	public ulong SkillID { get { return skill.Id (); } }
    public ulong UnitID { get; private set; }
    public ulong Level { get; private set; }
    /// <summary>
    /// Skill name followed by its level; level 3 gives the name plus " Lv.3".
    /// </summary>
    public string NameWithLevel { get { return String.Format("{0} Lv.{1}", skill.Name(), Level); } }

	public enum SkillType
	{
		MainActive1 = 0,
		MainActive2 = 1,
		SubActive1 = 2,
		SubActive2 = 3,
		Attack = 100,
		Special = 200,
		None = 99999,
	}
}
