/*
 * Skill effect record that classifies effects by EffectType ranges: below 100 is attack, 100 to
 * 199 is recovery with 150 to 152 as resurrection, and 200 and up is buff or debuff. CanTarget
 * decides whether a battle unit can be affected, based on target type, resurrection and whether
 * the unit is alive. The effect video name, file path and bundle key are built from the animation
 * id. Name, path, id validity and range type are computed on first read and then kept in their
 * fields for the life of the instance.
 */
using System;
using System.IO;

public class SkillEffects : BaseSkillEffects
{
	public enum SkillEffectRangeType
	{
		Solo = 1,
		Map = 2,
		Undefined = 3,
	}

	private string effectAnimationFileName = null;
	private string usmFilePath = null;
	private Nullable<bool> isValidAnimationID;
	private Nullable<SkillEffectRangeType> rangeType;

	public ElementType Element {
		get { return (ElementType)Element(); }
	}

	public TargetType TargetType {
		get { return (TargetType)TargetType(); }
	}

	// 対象者かどうかを調べる
	public bool CanTarget (BattleUnit trigger, BattleUnit target)
	{
		// The allowed unit type is derived from the target type relative to the trigger's unit
		// type, and a mismatch rejects first.
		BattleUnit.UnitType targetUnitType = TargetTypeExtension.TargetUnitType((TargetType)TargetType(), trigger.Type);
		if (targetUnitType != target.Type) {
			return false;
		}
		// Resurrection effects, and target types that allow dead units, skip the alive check.
		if (IsEffectResurrection) {
			return true;
		}
		if (TargetTypeExtension.CanTargetDeadUnit ((TargetType)TargetType())) {
			return true;
		}
		if (!target.IsAlive) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// スキルエフェクト再生用 (動画ファイル名)
	/// </summary>
	public string EffectAnimationFileName
	{
		get
		{
			if (effectAnimationFileName == null) {
				// For example, animation id 123 gives "skill_effect_123.usm".
				effectAnimationFileName = string.Format("skill_effect_{0}.usm", EffectAnimationId());
			}
			return this.effectAnimationFileName;
		}
	}

	/// <summary>
	/// USMファイルパス
	/// </summary>
	public string UsmFilePath
	{
		get
		{
			if (usmFilePath == null) {
				usmFilePath = Path.Combine(BattleCommon.USM_DIR_PATH, EffectAnimationFileName);
			}
			return this.usmFilePath;
		}
	}

	/// <summary>
	/// バンドルキー
	/// </summary>
	public string UsmAssetBundleKey {
		get {
			// The bundle key uses the same stem without the .usm suffix and is rebuilt on every
			// read.
			return string.Format("skill_effect_{0}", effect_animation_id);
		}
	}

	public bool IsRecoverOrBuffEffect {
		get {
			// True only for target types 4 through 10 inclusive combined with a non-attack effect
			// type.
			return TargetType () >= 4 && TargetType () <= 10 && EffectType () >= 100;
		}
	}

	public bool IsValidAnimationID {
		get {
			if (isValidAnimationID == null) {
				var id = EffectAnimationId().ToString();
				// Valid only for a nine-digit id whose last digit is 1 or 2; for example,
				// 100200011 is valid and 12345 is not.
				isValidAnimationID = id.Length == 9 && (id[8] == '1' || id[8] == '2');
			}
			return (bool)isValidAnimationID;
		}
	}

	public SkillEffectRangeType RangeType {
		get {
			if (rangeType == null) {
				if (IsValidAnimationID) {
					string id = EffectAnimationId().ToString();
					// A last digit of 1 maps to Solo and 2 to Map; invalid ids become Undefined.
					rangeType = (SkillEffectRangeType)(id[8] == '1' ? 1 : 2);
				} else {
					rangeType = SkillEffectRangeType.Undefined;
				}
			}
			return (SkillEffectRangeType)rangeType;
		}
	}

	public bool IsEffectAttack {
		get {
			return EffectType() < 100;
		}
	}

	public bool IsEffectSupport {
		get {
			return IsEffectRecover || IsEffectBuffDebuff;
		}
	}

	public bool IsEffectRecover {
		get {
			return EffectType() >= 100 && EffectType() < 200;
		}
	}

	public bool IsEffectBuffDebuff {
		get {
			return EffectType() >= 200;
		}
	}

	public bool IsEffectResurrection {
		get {
			// Resurrection codes lie inside the recovery range, so these effects also count as
			// recover and support.
			return EffectType() >= 150 && EffectType() <= 152;
		}
	}
}
