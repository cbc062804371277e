using System;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine;

/// <summary>
/// スキルレベル別効果データテーブルデータ１レコードに対応する
/// BasePeerクラスです。
/// </summary>
public class BaseSkillLevelEffectsPeer : EntityPeerBase<SkillLevelEffects>
{
	public static SkillLevelEffects RetrieveByPK(
		ulong pk, SQLiteConnection con = null)
	{
		// このインスタンス中から主キーの値が一致する値を
		// 検索します。
		SkillLevelEffects result = EntityCache.EntityForKey<SkillLevelEffects>(
			pk);

		// 主キーが一致するオブジェクトが発見されなかった場合
		if (result == null) {
			// データベースから検索を行ないます。
			result = RetrieveByPKWithoutCache (pk, con);

			// 取得結果が存在した場合は、
			// インスタンスキャッシュに保存します。
			if (result != null) {
				EntityCache.SetEntityForKey<SkillLevelEffects> (result, pk);
			}
		}

		return result;
	}

	public static SkillLevelEffects RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		SkillLevelEffects result = null;

		SQLiteQuery qr = new SQLiteQuery (con,
			"SELECT * "
			+ "FROM skill_level_effects "
			+ "WHERE id = ? "
			+ "LIMIT 1 "
			+ ";");
		qr.Bind(pk);
		result = Fetch(qr);
		qr.Release ();

		if (shouldCloseConnection) {
			con.Close ();
		}

		return result;
	}

	public static List<SkillLevelEffects> RetrieveByPKs(
		ulong[] pks, SQLiteConnection con = null)
	{
		if(pks == null || pks.Length <= 0) {
			return new List<SkillLevelEffects> ();
		}

		// 返却用の結果値を用意します
		List<SkillLevelEffects> result = new List<SkillLevelEffects> ();

		// キャッシュから取得できなかった
		// 抽出対象のPKを保持するリストを作成します
		List<ulong> missingPks = new List<ulong> ();

		// それぞれのPKでキャッシュを探し、
		// キャッシュで見つかればそれを結果にセットし
		// 見つけられなかったPKの場合は
		// 「キャッシュから見つからなかったPK」として登録します
		foreach(ulong pk in pks) {
			SkillLevelEffects obj = EntityCache.EntityForKey<SkillLevelEffects>(
				pk);

			// このPKに対応するキャッシュが見つからなかった場合
			if(obj == null) {
				// キャッシュで見つからなかったPKのリストに追加
				missingPks.Add(pk);
			} else {
				// 取得できたキャッシュを、結果用のリストに設定
				result.Add(obj);
			}
		}

		// キャッシュから見つからなかったPKについて
		// DBから取得します
		List<SkillLevelEffects> missingObjs = RetrieveByPKsWithoutCache(
			missingPks.ToArray(), con);

		// キャッシュから見つからなかったPKでDBから検索した結果を
		// 最終的な返却結果用のリストと
		// キャッシュ用リストにセットします
		result.AddRange(missingObjs);
		foreach(SkillLevelEffects obj in missingObjs) {
			EntityCache.SetEntityForKey<SkillLevelEffects>(obj, obj.Id ());
		}

		return result;
	}

	public static List<SkillLevelEffects> RetrieveByPKsWithoutCache (
		ulong[] pks, SQLiteConnection con = null)
	{
		// 返却用の結果値を用意します
		if(pks == null || pks.Length <= 0) {
			return new List<SkillLevelEffects> ();
		}

		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		string[] strPKs = Array.ConvertAll<ulong, string>(
			pks, i => i.ToString()
		);

		SQLiteQuery qr = new SQLiteQuery (con,
			"SELECT * "
			+ "FROM skill_level_effects "
			+ "WHERE id IN (" + string.Join(",", strPKs) + ") "
			+ ";");
		List<SkillLevelEffects> result = FetchAll(qr);
		qr.Release (); qr = null;

		if (shouldCloseConnection) {
			con.Close ();
		}

		return result;
	}

	public static List<SkillLevelEffects> RetrieveAll(SQLiteConnection con = null)
	{
		// このクラスが担当するテーブルのRETRIEVE_ALL_CACHE_KEYで
		// キャッシュからzの値を探し、存在したらそれを返却します
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<SkillLevelEffects>(RETRIEVE_ALL_CACHE_KEY);

		// キャッシュから見つからなかった場合
		if(pks == null) {
			// DBから取得し、PKの配列を作る
			bool shouldCloseConnection = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				shouldCloseConnection = true;
			}

			List<ulong> pkList = new List<ulong>();

			SQLiteQuery qr = new SQLiteQuery (con,
					"SELECT id FROM skill_level_effects ;");
			while (qr.Step ()) {
				pkList.Add((ulong)qr.GetLongInteger ("id"));
			}
			qr.Release (); qr = null;

			pks = pkList.ToArray ();

			EntityCache.SetPrimaryKeyArrayForKey<SkillLevelEffects>(pks, RETRIEVE_ALL_CACHE_KEY);

			if (shouldCloseConnection) {
				con.Close ();
				con = null;
			}
		}

		List<SkillLevelEffects> result = RetrieveByPKs (pks, con);

		result.Sort ((SkillLevelEffects a, SkillLevelEffects b) => {
			return a.Id().CompareTo(b.Id());
		});

		return result;
	}

	public static List<SkillLevelEffects> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		SQLiteQuery qr = new SQLiteQuery (con,
			"SELECT * "
			+ "FROM skill_level_effects "
			+ "ORDER BY id "
			+ ";");
		List<SkillLevelEffects> result = FetchAll(qr);
		qr.Release (); qr = null;

		if (shouldCloseConnection) {
			con.Close ();
		}

		return result;
	}

	/// <summary>
	/// Do Insert SQL
	/// </summary>
	public static void DoInsert(BaseSkillLevelEffects obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con,
				"INSERT INTO skill_level_effects ("
				+ "id, "
				+ "skill_id, "
				+ "level, "
				+ "skill_effect_id, "
				+ "is_main_effect, "
				+ "cumulative_hate, "
				+ "volatile_hate, "
				+ "effect_value, "
				+ "duration, "
				+ "created_at, "
				+ "updated_at"
				+ ") VALUES ("
				+ "?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?"
				+ ")"
			);
			
			qr.Bind(obj.Id());
			qr.Bind(obj.SkillId());
			qr.Bind(obj.Level());
			qr.Bind(obj.SkillEffectId());
			qr.Bind(obj.IsMainEffect());
			qr.Bind(obj.CumulativeHate());
			qr.Bind(obj.VolatileHate());
			qr.Bind(obj.EffectValue());
			qr.Bind(obj.Duration());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
		
			qr.Step ();
			qr.Release ();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			
			if (shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}

		if (shouldCloseConnection) {
			con.Close ();
		}
	}

	/// <summary>
	/// Do Update SQL
	/// </summary>
	public static void DoUpdate(BaseSkillLevelEffects obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con,
				"UPDATE skill_level_effects SET "
				+ "skill_id = ?, "
				+ "level = ?, "
				+ "skill_effect_id = ?, "
				+ "is_main_effect = ?, "
				+ "cumulative_hate = ?, "
				+ "volatile_hate = ?, "
				+ "effect_value = ?, "
				+ "duration = ?, "
				+ "created_at = ?, "
				+ "updated_at = ? "
				+ "WHERE id = ?"
			);
			
			qr.Bind(obj.SkillId());
			qr.Bind(obj.Level());
			qr.Bind(obj.SkillEffectId());
			qr.Bind(obj.IsMainEffect());
			qr.Bind(obj.CumulativeHate());
			qr.Bind(obj.VolatileHate());
			qr.Bind(obj.EffectValue());
			qr.Bind(obj.Duration());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());
		
			qr.Step ();
			qr.Release ();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			
			if (shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}

		if (shouldCloseConnection) {
			con.Close ();
		}
	}

	/// <summary>
	/// Do Insert if no record found, otherwise Update SQL
	/// </summary>
	public static void DoUpsert(BaseSkillLevelEffects obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con,
				"INSERT OR REPLACE INTO skill_level_effects ("
				+ "id, "
				+ "skill_id, "
				+ "level, "
				+ "skill_effect_id, "
				+ "is_main_effect, "
				+ "cumulative_hate, "
				+ "volatile_hate, "
				+ "effect_value, "
				+ "duration, "
				+ "created_at, "
				+ "updated_at"
				+ ") VALUES ("
				+ "?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?"
				+ ")"
			);
			
			qr.Bind(obj.Id());
			qr.Bind(obj.SkillId());
			qr.Bind(obj.Level());
			qr.Bind(obj.SkillEffectId());
			qr.Bind(obj.IsMainEffect());
			qr.Bind(obj.CumulativeHate());
			qr.Bind(obj.VolatileHate());
			qr.Bind(obj.EffectValue());
			qr.Bind(obj.Duration());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
		
			qr.Step ();
			qr.Release ();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			
			if (shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}

		if (shouldCloseConnection) {
			con.Close ();
		}
	}

	/// <summary>
	/// Do Upsert SQL (Update multi Entity)
	/// </summary>
	public static void DoUpsert(BaseSkillLevelEffects[] objs,
	                            SQLiteConnection con = null,
	                            System.Action progless = null
	                            )
	{
		if(objs == null || objs.Length <= 0) {
			return;
		}

		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery deleteQr = new SQLiteQuery (con,
				"DELETE FROM skill_level_effects WHERE id = ?"
			);

			SQLiteQuery insertQr = new SQLiteQuery (con,
				"INSERT INTO skill_level_effects ("
				+ "id, "
				+ "skill_id, "
				+ "level, "
				+ "skill_effect_id, "
				+ "is_main_effect, "
				+ "cumulative_hate, "
				+ "volatile_hate, "
				+ "effect_value, "
				+ "duration, "
				+ "created_at, "
				+ "updated_at"
				+ ") VALUES ("
				+ "?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?"
				+ ")"
			);

			for(int i = 0; i < objs.Length; i++)
			{
				BaseSkillLevelEffects obj = objs[i];

				deleteQr.Bind(obj.Id());
				deleteQr.Step ();
				deleteQr.Reset ();
				deleteQr.ClearBindings ();
			
				insertQr.Bind(obj.Id());
				insertQr.Bind(obj.SkillId());
				insertQr.Bind(obj.Level());
				insertQr.Bind(obj.SkillEffectId());
				insertQr.Bind(obj.IsMainEffect());
				insertQr.Bind(obj.CumulativeHate());
				insertQr.Bind(obj.VolatileHate());
				insertQr.Bind(obj.EffectValue());
				insertQr.Bind(obj.Duration());
				insertQr.Bind(obj.CreatedAt());
				insertQr.Bind(obj.UpdatedAt());
			
				insertQr.Step ();
				insertQr.Reset ();
				insertQr.ClearBindings ();

				if (progless != null) {
					progless.Invoke ();
				}
			}
			deleteQr.Release ();
			insertQr.Release ();

			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			
			if (shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}

		if (shouldCloseConnection) {
			con.Close ();
		}
	}

	/// <summary>
	/// Do Delete SQL
	/// </summary>
	public static void DoDelete(BaseSkillLevelEffects obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con,
				"DELETE FROM skill_level_effects WHERE id = ?"
			);
		
			qr.Bind(obj.Id());
		
			qr.Step ();
			qr.Release ();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			
			if (shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}

		if (shouldCloseConnection) {
			con.Close ();
		}
	}

	/// <summary>
	/// Do Delete All SQL
	/// </summary>
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con,
				"DELETE FROM skill_level_effects"
			);
		
			qr.Step ();
			qr.Release ();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			
			if (shouldCloseConnection) {
				con.Close (true);
			}
			throw e;
		}

		if (shouldCloseConnection) {
			con.Close ();
		}
	}

}
