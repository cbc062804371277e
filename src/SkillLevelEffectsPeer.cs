/*
 * Three lookups over skill_level_effects, each caching ids in EntityCache under a key built from
 * the skill id and, where used, the level. They return the single main effect row, all rows for a
 * skill, or all rows for a skill at one level. Each checks the cache first. On a miss it opens a
 * connection if none was given, queries the ids and releases the statement. It then closes and
 * nulls its own connection, so the entity load does not receive a closed one, and stores the ids.
 * Finally, entities are loaded by primary key.
 */
using System.Collections.Generic;

public class SkillLevelEffectsPeer : BaseSkillLevelEffectsPeer
{
	/// <summary>
	/// スキルIDとレベルをもとにメインのスキルエフェクトレベルを取得する
	/// </summary>
	/// <returns>The by s kill level.</returns>
	/// <param name="skillId">Skill identifier.</param>
	/// <param name="level">Level.</param>
	public static SkillLevelEffects RetrieveMainBySkillIdAndLevel(ulong skillId, ulong level, SQLiteConnection con = null)
	{
		string key = string.Format("RetrieveMainBySkillIdAndLevel_{0}_{1}", skillId, level);
		
        ulong id = EntityCache.PrimaryKeyForKey<SkillLevelEffects>(key);
        // ulong.MaxValue is the value this code treats as a cache miss for a single key.
        if (id == ulong.MaxValue)
        {
			bool shouldCloseConnection = false;
			if (con == null) 
			{
				con = DataBaseManager.Instance.GetConnection();
				shouldCloseConnection = true;
			}
			
			// is_main_effect = 1 with LIMIT 1 keeps at most one main row per skill and level.
			SQLiteQuery statement = new SQLiteQuery (con, "SELECT id FROM skill_level_effects WHERE skill_id = ? AND level = ? AND is_main_effect = 1 LIMIT 1");			
			statement.Bind (skillId);								 									
			statement.Bind (level);										

			// When no row matches, nothing is cached and id stays ulong.MaxValue. The query then
			// runs again on the next call, and RetrieveByPK receives ulong.MaxValue.
			if (statement.Step ()) {
				id = (ulong)statement.GetLongInteger ("id");
				EntityCache.SetPrimaryKeyForKey<SkillLevelEffects>(id, key);
			}
			statement.Release ();
			
			if (shouldCloseConnection)
			{
				con.Close();
				con = null;
			}
		}

        return RetrieveByPK(id, con);
	}

	/// <summary>
	/// スキルIDがマッチするスキル効果のリストを返す
	/// </summary>
	/// <returns>The by skill identifier.</returns>
	/// <param name="skillId">Skill identifier.</param>
	/// <param name="con">Con.</param>	
	public static List<SkillLevelEffects> RetrieveBySkillId(ulong skillId, SQLiteConnection con = null) {
		// This key depends only on the skill id and differs from the per-level key below, so the
		// two cached lists do not collide.
		string key = string.Format("RetrieveBySpecialSkillId_{0}", skillId);
		
		ulong[] ids = EntityCache.PrimaryKeyArrayForKey<SkillLevelEffects>(key);
		if (ids == null)
		{
			List<ulong> idsList = new List<ulong>();
			
			bool shouldCloseConnection = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				shouldCloseConnection = true;
			}
			
			// Ascending id order is fixed here, unlike the per-level query.
			SQLiteQuery statement = new SQLiteQuery(con, "SELECT id FROM skill_level_effects WHERE skill_id = ? ORDER BY id ASC");
			
			statement.Bind(skillId);
			
			while (statement.Step()) {
				idsList.Add((ulong)statement.GetLongInteger("id"));
			}
			statement.Release();
			
			if (shouldCloseConnection) {
				con.Close();
				con = null;
			}
			
			ids = idsList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<SkillLevelEffects>(ids, key);
		}
		
		return RetrieveByPKs(ids, con);
	}

	/// <summary>
	/// スキルIDとレベルがマッチするスキル効果のリストを返す
	/// </summary>
	/// <returns>The by skill identifier.</returns>
	/// <param name="skillId">Skill identifier.</param>
	/// <param name="level">Skill Level</param>
	/// <param name="con">Con.</param>	
	public static List<SkillLevelEffects> RetrieveBySkillIdAndLevel(ulong skillId, ulong level, SQLiteConnection con = null) {
		string key = string.Format("RetrieveBySkillIdAndLevel_{0}_{1}", skillId, level);
		
		ulong[] ids = EntityCache.PrimaryKeyArrayForKey<SkillLevelEffects>(key);
		if (ids == null)
		{
			List<ulong> idsList = new List<ulong>();
			
			bool shouldCloseConnection = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				shouldCloseConnection = true;
			}
			
			// This query has no ORDER BY, so row order is left to SQLite.
			SQLiteQuery statement = new SQLiteQuery(con, "SELECT id FROM skill_level_effects WHERE skill_id = ? AND level = ?");
			
			statement.Bind(skillId);
			statement.Bind(level);
			
			while (statement.Step()) {
				idsList.Add((ulong)statement.GetLongInteger("id"));
			}
			statement.Release();
			
			if (shouldCloseConnection) {
				con.Close();
				con = null;
			}
			
			ids = idsList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<SkillLevelEffects>(ids, key);
		}
		
		return RetrieveByPKs(ids, con);
	}
}
