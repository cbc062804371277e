/*
 * Collects the distinct effect animation ids of all skill effects and caches them under one fixed
 * key. It also resolves the main skill effect for a skill and level through SkillLevelEffectsPeer.
 */
using System.Collections.Generic;

public class SkillEffectsPeer : BaseSkillEffectsPeer
{
	/// <summary>
	/// DBにある全て術エフェクトのアニメーションIDを取得します
	/// </summary>
	public static ulong[] GetAllEffectAnimationIDs(SQLiteConnection con = null)
	{
		// The key has no parameters, so the first result is reused for every later call.
		string key = string.Format("GetAllEffectAnimationIDs");
		
		ulong[] ids = EntityCache.PrimaryKeyArrayForKey<SkillEffects>(key);
		if (ids == null)
		{
			bool shouldCloseConnection = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				shouldCloseConnection = true;
			}
			
			List<ulong> idsList = new List<ulong>();
			
			// DISTINCT removes repeated animation ids, and no order is imposed.
			SQLiteQuery statement = new SQLiteQuery(con, "SELECT DISTINCT effect_animation_id FROM skill_effects");
			
			while (statement.Step())
			{
				idsList.Add((ulong)statement.GetLongInteger("effect_animation_id"));
			}
			
			ids = idsList.ToArray();
			// The cached array holds animation ids, not primary keys, although it is stored in the
			// SkillEffects key cache.
			EntityCache.SetPrimaryKeyArrayForKey<SkillEffects>(ids, key);

			statement.Release();
			
			if (shouldCloseConnection)
			{
				con.Close();
			}
		}
		
		return ids;
	}

	/// <summary>
	/// スキルの効果情報を取得する
	/// </summary>
	/// <returns>The by s kill identifier and level.</returns>
	/// <param name="skillId">Skill identifier.</param>
	/// <param name="level">Level.</param>
	public static SkillEffects RetrieveMainBySkillIdAndLevel(ulong skillId, ulong level, SQLiteConnection con = null)
	{
		// スキルエフェクトレベルを取得する
		SkillLevelEffects skillLevelEffect = SkillLevelEffectsPeer.RetrieveMainBySkillIdAndLevel (skillId, level, con);
		// Returns null when no main level effect exists for the skill and level.
		if(skillLevelEffect == null) {
			return null;
		}
		// スキルエフェクトを返す
		return BaseSkillEffectsPeer.RetrieveByPK(skillLevelEffect.SkillEffectId().Value, con);
	}
}
