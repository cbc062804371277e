using System;
using System.Collections.Generic;

#if UNITY_EDITOR
using UnityEditor;
#endif

using UnityEngine;

/// <summary>
/// スキル効果テーブルデータ１レコードに対応する
/// BasePeerクラスです。
/// </summary>
public class BaseSkillEffectsPeer : EntityPeerBase<SkillEffects>
{
	public static SkillEffects RetrieveByPK(
		ulong pk, SQLiteConnection con = null)
	{
		// このインスタンス中から主キーの値が一致する値を
		// 検索します。
		SkillEffects result = EntityCache.EntityForKey<SkillEffects>(
			pk);

		// 主キーが一致するオブジェクトが発見されなかった場合
		if (result == null) {
			// データベースから検索を行ないます。
			result = RetrieveByPKWithoutCache (pk, con);

			// 取得結果が存在した場合は、
			// インスタンスキャッシュに保存します。
			if (result != null) {
				EntityCache.SetEntityForKey<SkillEffects> (result, pk);
			}
		}

		return result;
	}

	public static SkillEffects RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		SkillEffects result = null;

		SQLiteQuery qr = new SQLiteQuery (con,
			"SELECT * "
			+ "FROM skill_effects "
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

	public static List<SkillEffects> RetrieveByPKs(
		ulong[] pks, SQLiteConnection con = null)
	{
		if(pks == null || pks.Length <= 0) {
			return new List<SkillEffects> ();
		}

		// 返却用の結果値を用意します
		List<SkillEffects> result = new List<SkillEffects> ();

		// キャッシュから取得できなかった
		// 抽出対象のPKを保持するリストを作成します
		List<ulong> missingPks = new List<ulong> ();

		// それぞれのPKでキャッシュを探し、
		// キャッシュで見つかればそれを結果にセットし
		// 見つけられなかったPKの場合は
		// 「キャッシュから見つからなかったPK」として登録します
		foreach(ulong pk in pks) {
			SkillEffects obj = EntityCache.EntityForKey<SkillEffects>(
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
		List<SkillEffects> missingObjs = RetrieveByPKsWithoutCache(
			missingPks.ToArray(), con);

		// キャッシュから見つからなかったPKでDBから検索した結果を
		// 最終的な返却結果用のリストと
		// キャッシュ用リストにセットします
		result.AddRange(missingObjs);
		foreach(SkillEffects obj in missingObjs) {
			EntityCache.SetEntityForKey<SkillEffects>(obj, obj.Id ());
		}

		return result;
	}

	public static List<SkillEffects> RetrieveByPKsWithoutCache (
		ulong[] pks, SQLiteConnection con = null)
	{
		// 返却用の結果値を用意します
		if(pks == null || pks.Length <= 0) {
			return new List<SkillEffects> ();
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
			+ "FROM skill_effects "
			+ "WHERE id IN (" + string.Join(",", strPKs) + ") "
			+ ";");
		List<SkillEffects> result = FetchAll(qr);
		qr.Release (); qr = null;

		if (shouldCloseConnection) {
			con.Close ();
		}

		return result;
	}

	public static List<SkillEffects> RetrieveAll(SQLiteConnection con = null)
	{
		// このクラスが担当するテーブルのRETRIEVE_ALL_CACHE_KEYで
		// キャッシュからzの値を探し、存在したらそれを返却します
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<SkillEffects>(RETRIEVE_ALL_CACHE_KEY);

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
					"SELECT id FROM skill_effects ;");
			while (qr.Step ()) {
				pkList.Add((ulong)qr.GetLongInteger ("id"));
			}
			qr.Release (); qr = null;

			pks = pkList.ToArray ();

			EntityCache.SetPrimaryKeyArrayForKey<SkillEffects>(pks, RETRIEVE_ALL_CACHE_KEY);

			if (shouldCloseConnection) {
				con.Close ();
				con = null;
			}
		}

		List<SkillEffects> result = RetrieveByPKs (pks, con);

		result.Sort ((SkillEffects a, SkillEffects b) => {
			return a.Id().CompareTo(b.Id());
		});

		return result;
	}

	public static List<SkillEffects> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		SQLiteQuery qr = new SQLiteQuery (con,
			"SELECT * "
			+ "FROM skill_effects "
			+ "ORDER BY id "
			+ ";");
		List<SkillEffects> result = FetchAll(qr);
		qr.Release (); qr = null;

		if (shouldCloseConnection) {
			con.Close ();
		}

		return result;
	}

	/// <summary>
	/// Do Insert SQL
	/// </summary>
	public static void DoInsert(BaseSkillEffects obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con,
				"INSERT INTO skill_effects ("
				+ "id, "
				+ "effect_type, "
				+ "target_type, "
				+ "element, "
				+ "effect_animation_id, "
				+ "effect_count, "
				+ "additional_critical_rate, "
				+ "additional_dexterity_rate, "
				+ "created_at, "
				+ "updated_at"
				+ ") VALUES ("
				+ "?, ?, ?, ?, ?, ?, ?, ?, ?, ?"
				+ ")"
			);
			
			qr.Bind(obj.Id());
			qr.Bind(obj.EffectType());
			qr.Bind(obj.TargetType());
			qr.Bind(obj.Element());
			qr.Bind(obj.EffectAnimationId());
			qr.Bind(obj.EffectCount());
			qr.Bind(obj.AdditionalCriticalRate());
			qr.Bind(obj.AdditionalDexterityRate());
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
	public static void DoUpdate(BaseSkillEffects obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con,
				"UPDATE skill_effects SET "
				+ "effect_type = ?, "
				+ "target_type = ?, "
				+ "element = ?, "
				+ "effect_animation_id = ?, "
				+ "effect_count = ?, "
				+ "additional_critical_rate = ?, "
				+ "additional_dexterity_rate = ?, "
				+ "created_at = ?, "
				+ "updated_at = ? "
				+ "WHERE id = ?"
			);
			
			qr.Bind(obj.EffectType());
			qr.Bind(obj.TargetType());
			qr.Bind(obj.Element());
			qr.Bind(obj.EffectAnimationId());
			qr.Bind(obj.EffectCount());
			qr.Bind(obj.AdditionalCriticalRate());
			qr.Bind(obj.AdditionalDexterityRate());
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
	public static void DoUpsert(BaseSkillEffects obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con,
				"INSERT OR REPLACE INTO skill_effects ("
				+ "id, "
				+ "effect_type, "
				+ "target_type, "
				+ "element, "
				+ "effect_animation_id, "
				+ "effect_count, "
				+ "additional_critical_rate, "
				+ "additional_dexterity_rate, "
				+ "created_at, "
				+ "updated_at"
				+ ") VALUES ("
				+ "?, ?, ?, ?, ?, ?, ?, ?, ?, ?"
				+ ")"
			);
			
			qr.Bind(obj.Id());
			qr.Bind(obj.EffectType());
			qr.Bind(obj.TargetType());
			qr.Bind(obj.Element());
			qr.Bind(obj.EffectAnimationId());
			qr.Bind(obj.EffectCount());
			qr.Bind(obj.AdditionalCriticalRate());
			qr.Bind(obj.AdditionalDexterityRate());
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
	public static void DoUpsert(BaseSkillEffects[] objs,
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
				"DELETE FROM skill_effects WHERE id = ?"
			);

			SQLiteQuery insertQr = new SQLiteQuery (con,
				"INSERT INTO skill_effects ("
				+ "id, "
				+ "effect_type, "
				+ "target_type, "
				+ "element, "
				+ "effect_animation_id, "
				+ "effect_count, "
				+ "additional_critical_rate, "
				+ "additional_dexterity_rate, "
				+ "created_at, "
				+ "updated_at"
				+ ") VALUES ("
				+ "?, ?, ?, ?, ?, ?, ?, ?, ?, ?"
				+ ")"
			);

			for(int i = 0; i < objs.Length; i++)
			{
				BaseSkillEffects obj = objs[i];

				deleteQr.Bind(obj.Id());
				deleteQr.Step ();
				deleteQr.Reset ();
				deleteQr.ClearBindings ();
			
				insertQr.Bind(obj.Id());
				insertQr.Bind(obj.EffectType());
				insertQr.Bind(obj.TargetType());
				insertQr.Bind(obj.Element());
				insertQr.Bind(obj.EffectAnimationId());
				insertQr.Bind(obj.EffectCount());
				insertQr.Bind(obj.AdditionalCriticalRate());
				insertQr.Bind(obj.AdditionalDexterityRate());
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
	public static void DoDelete(BaseSkillEffects obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con,
				"DELETE FROM skill_effects WHERE id = ?"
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
				"DELETE FROM skill_effects"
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
