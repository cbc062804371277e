/*
 * Loads and writes player_units rows for PlayerUnits entities through static methods, with
 * EntityCache in front of the keyed reads. RetrieveByPK and RetrieveByPKs check the cache first,
 * query only the missing keys through their WithoutCache counterparts, and store what they load.
 * RetrieveAll also caches the full id list under RETRIEVE_ALL_CACHE_KEY. Each method takes an
 * optional connection: when none is given it gets one from DataBaseManager and closes it before
 * returning, otherwise the caller keeps it. The write methods wrap their statements in
 * BeginTransaction/Commit, roll back on any exception and rethrow it, and none of them touches
 * EntityCache.
 */
using System;
using System.Collections.Generic;

public class BasePlayerUnitsPeer : EntityPeerBase<PlayerUnits>
{
	/// <summary>
	/// Cache-first single lookup. A null from the cache counts as a miss and falls through to the
	/// database. Only a found entity is cached, so an id with no row is queried again on every
	/// call.
	/// </summary>
	public static PlayerUnits RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		PlayerUnits result = EntityCache.EntityForKey<PlayerUnits>(pk);
		if (result == null) {
			result = RetrieveByPKWithoutCache(pk, con);
			if (result != null) {
				EntityCache.SetEntityForKey(result, pk);
			}
		}
		return result;
	}

	public static PlayerUnits RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		// useTransaction is true only when this method opened the connection itself, and it marks
		// that the method must also close it.
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		PlayerUnits result = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_units WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		result = Fetch(qr);
		qr.Release();
		if (useTransaction) {
			con.Close();
		}
		return result;
	}

	/// <summary>
	/// Returns cached entities first, in the order of pks, then the rows loaded for uncached keys
	/// in whatever order the query yields them, so callers needing id order must sort, as
	/// RetrieveAll does. Ids with no row are simply absent. A key that is repeated in pks and
	/// already cached appears once per repetition, while a repeated uncached key comes back once.
	/// </summary>
	public static List<PlayerUnits> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerUnits>();
		}
		List<PlayerUnits> result = new List<PlayerUnits>();
		List<ulong> noCacheKeys = new List<ulong>();
		foreach (ulong pk in pks) {
			PlayerUnits data = EntityCache.EntityForKey<PlayerUnits>(pk);
			if (data != null) {
				result.Add(data);
			} else {
				noCacheKeys.Add(pk);
			}
		}

		// The query is skipped when every key was a cache hit.
		List<PlayerUnits> noCacheData = (noCacheKeys.Count > 0 ? RetrieveByPKsWithoutCache(noCacheKeys.ToArray(), con) : 
				new List<PlayerUnits>());
		result.AddRange(noCacheData);
		foreach (PlayerUnits data in noCacheData) {
			// Fresh rows are cached under their own Id(), the value the IN query matched on.
			EntityCache.SetEntityForKey(data, data.Id());
		}
		
		return result;
	}

	/// <summary>
	/// Bypasses the cache in both directions: nothing is read from it or written to it.
	/// </summary>
	public static List<PlayerUnits> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerUnits>();
		}
		
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}

		// IN句を作成
		string[] strKeys = Array.ConvertAll(pks, i => i.ToString());
		// The keys are written into the statement text as decimal numbers instead of being bound.
		// For pks {3, 7} the SQL becomes SELECT * FROM player_units WHERE id IN (3,7). The early
		// return keeps an empty list from reaching this point.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_units WHERE id IN (" + string.Join(",", strKeys) + ") ;" );
		List<PlayerUnits> result = FetchAll(qr);
		qr.Release();
		qr = null;
		
		if (useTransaction) {
			con.Close();
		}
		
		return result;
	}

	public static List<PlayerUnits> RetrieveAll(SQLiteConnection con = null)
	{
		// The id list is read from the table only when the cache holds none under
		// RETRIEVE_ALL_CACHE_KEY. Later calls reuse that cached list, so rows added afterwards are
		// left out until the entry is replaced.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerUnits>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null) {
			// キャッシュにない場合はすべてのキー配列をDBから取得してキャッシュする
			bool useTransaction = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				useTransaction = true;
			}
			
			List<ulong> keys = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM player_units ;");
			while (qr.Step()) {
				// ids are read as signed 64-bit values and cast to ulong to match the cache's key
				// type.
				keys.Add((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			
			pks = keys.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerUnits>(pks, RETRIEVE_ALL_CACHE_KEY);
			
			if (useTransaction) {
				con.Close();
				// con is set to null after this method closes its own connection, so RetrieveByPKs
				// below opens a fresh connection for any uncached entity instead of using the
				// closed one.
				con = null;
			}
		}
		
		// RetrieveByPKs puts cache hits ahead of loaded rows, which is why the result is sorted by
		// Id() before it is returned.
		List<PlayerUnits> result = RetrieveByPKs(pks, con);
		// IDによるソートをする
		result.Sort((a, b) => a.Id().CompareTo(b.Id()));
		return result;
	}

	/// <summary>
	/// Reads every row in one query ordered by id and leaves the cache untouched.
	/// </summary>
	public static List<PlayerUnits> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}

		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_units ORDER BY id ;");
		List<PlayerUnits> result = FetchAll(qr);
		qr.Release();
		qr = null;
		
		if (useTransaction) {
			con.Close();
		}
		
		return result;
	}

	/// <summary>
	/// Inserts one row with all seventeen columns. BeginTransaction is also called on a connection
	/// passed in by the caller.
	/// </summary>
	public static void DoInsert(BasePlayerUnits obj, SQLiteConnection con = null)
	{
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		
		con.BeginTransaction();
		try {
			string sql = "INSERT INTO player_units (" +
				"id, " +
				"player_id, " +
				"character_id, " +
				"rarity, " +
				"level, " +
				"exp, " +
				"special_skill_level, " +
				"additional_hp, " +
				"additional_attack, " +
				"additional_defense, " +
				"additional_magic_attack, " +
				"additional_magic_defense, " +
				"additional_dexterity, " +
				"additional_critical, " +
				"additional_agility, " +
				"created_at, " +
				"updated_at" +
				") VALUES (" +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?" +
				")";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			// Bind takes no index, so values fill the placeholders in call order. These calls must
			// stay in the same order as the column list above.
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.Rarity());
			qr.Bind(obj.Level());
			qr.Bind(obj.Exp());
			qr.Bind(obj.SpecialSkillLevel());
			qr.Bind(obj.AdditionalHp());
			qr.Bind(obj.AdditionalAttack());
			qr.Bind(obj.AdditionalDefense());
			qr.Bind(obj.AdditionalMagicAttack());
			qr.Bind(obj.AdditionalMagicDefense());
			qr.Bind(obj.AdditionalDexterity());
			qr.Bind(obj.AdditionalCritical());
			qr.Bind(obj.AdditionalAgility());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (Exception e) {
			// On failure the transaction is rolled back. If this method owns the connection, it
			// closes it with Close(true) rather than the plain Close used on success, and then the
			// exception is rethrown.
			con.RollBack();
			if (useTransaction) {
				con.Close(true);
			}
			throw e;
		}
		if (useTransaction) {
			con.Close();
		}
	}

	/// <summary>
	/// Rewrites every column except id for the row whose id matches obj.Id(). If no row has that
	/// id, the statement changes nothing.
	/// </summary>
	public static void DoUpdate(BasePlayerUnits obj, SQLiteConnection con = null)
	{
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		
		con.BeginTransaction();
		try {
			string sql = "UPDATE player_units SET " +
				"player_id = ?, " +
				"character_id = ?, " +
				"rarity = ?, " +
				"level = ?, " +
				"exp = ?, " +
				"special_skill_level = ?, " +
				"additional_hp = ?, " +
				"additional_attack = ?, " +
				"additional_defense = ?, " +
				"additional_magic_attack = ?, " +
				"additional_magic_defense = ?, " +
				"additional_dexterity = ?, " +
				"additional_critical = ?, " +
				"additional_agility = ?, " +
				"created_at = ?, " +
				"updated_at = ? " +
				"WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.Rarity());
			qr.Bind(obj.Level());
			qr.Bind(obj.Exp());
			qr.Bind(obj.SpecialSkillLevel());
			qr.Bind(obj.AdditionalHp());
			qr.Bind(obj.AdditionalAttack());
			qr.Bind(obj.AdditionalDefense());
			qr.Bind(obj.AdditionalMagicAttack());
			qr.Bind(obj.AdditionalMagicDefense());
			qr.Bind(obj.AdditionalDexterity());
			qr.Bind(obj.AdditionalCritical());
			qr.Bind(obj.AdditionalAgility());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// id is bound last because its placeholder is the one in the WHERE clause, after the
			// sixteen SET placeholders.
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (useTransaction) {
				con.Close(true);
			}
			throw e;
		}
		if (useTransaction) {
			con.Close();
		}
	}

	public static void DoUpsert(BasePlayerUnits obj, SQLiteConnection con = null)
	{
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		
		con.BeginTransaction();
		try {
			// In SQLite, INSERT OR REPLACE removes any existing row that breaks a uniqueness
			// constraint with the new one and then inserts. This lets one call both create and
			// overwrite a row.
			string sql = "INSERT OR REPLACE INTO player_units (" +
				"id, " +
				"player_id, " +
				"character_id, " +
				"rarity, " +
				"level, " +
				"exp, " +
				"special_skill_level, " +
				"additional_hp, " +
				"additional_attack, " +
				"additional_defense, " +
				"additional_magic_attack, " +
				"additional_magic_defense, " +
				"additional_dexterity, " +
				"additional_critical, " +
				"additional_agility, " +
				"created_at, " +
				"updated_at" +
				") VALUES (" +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?" +
				")";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.Rarity());
			qr.Bind(obj.Level());
			qr.Bind(obj.Exp());
			qr.Bind(obj.SpecialSkillLevel());
			qr.Bind(obj.AdditionalHp());
			qr.Bind(obj.AdditionalAttack());
			qr.Bind(obj.AdditionalDefense());
			qr.Bind(obj.AdditionalMagicAttack());
			qr.Bind(obj.AdditionalMagicDefense());
			qr.Bind(obj.AdditionalDexterity());
			qr.Bind(obj.AdditionalCritical());
			qr.Bind(obj.AdditionalAgility());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (useTransaction) {
				con.Close(true);
			}
			throw e;
		}
		if (useTransaction) {
			con.Close();
		}
	}

	/// <summary>
	/// Batch variant. Each object is written by deleting any row with its id and then inserting it,
	/// all inside one transaction, so a failure on any element rolls back the whole batch. When
	/// progless is not null, it is called once after each object, which lets the caller count up to
	/// objs.Length.
	/// </summary>
	public static void DoUpsert(BasePlayerUnits[] objs, SQLiteConnection con = null, Action progless = null)
	{
		if (objs == null || objs.Length <= 0) {
			return;
		}
		
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		
		con.BeginTransaction();
		try {
			string deleteSQL = "DELETE FROM player_units WHERE id = ?";
			// Both statements are prepared once before the loop and reused for every object.
			SQLiteQuery deleteQr = new SQLiteQuery(con, deleteSQL);
			string insertSQL = "INSERT INTO player_units (" +
				"id, " +
				"player_id, " +
				"character_id, " +
				"rarity, " +
				"level, " +
				"exp, " +
				"special_skill_level, " +
				"additional_hp, " +
				"additional_attack, " +
				"additional_defense, " +
				"additional_magic_attack, " +
				"additional_magic_defense, " +
				"additional_dexterity, " +
				"additional_critical, " +
				"additional_agility, " +
				"created_at, " +
				"updated_at" +
				") VALUES (" +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?, " +
				"?" +
				")";
			SQLiteQuery insertQr = new SQLiteQuery(con, insertSQL);
			for (int i=0;i<objs.Length;i++) {
				BasePlayerUnits obj = objs[i];
				deleteQr.Bind(obj.Id());
				deleteQr.Step();
				// Reset and ClearBindings return each prepared statement to its start with no
				// values bound, so the next object's Bind calls begin again at the first
				// placeholder.
				deleteQr.Reset();
				deleteQr.ClearBindings();
				insertQr.Bind(obj.Id());
				insertQr.Bind(obj.PlayerId());
				insertQr.Bind(obj.CharacterId());
				insertQr.Bind(obj.Rarity());
				insertQr.Bind(obj.Level());
				insertQr.Bind(obj.Exp());
				insertQr.Bind(obj.SpecialSkillLevel());
				insertQr.Bind(obj.AdditionalHp());
				insertQr.Bind(obj.AdditionalAttack());
				insertQr.Bind(obj.AdditionalDefense());
				insertQr.Bind(obj.AdditionalMagicAttack());
				insertQr.Bind(obj.AdditionalMagicDefense());
				insertQr.Bind(obj.AdditionalDexterity());
				insertQr.Bind(obj.AdditionalCritical());
				insertQr.Bind(obj.AdditionalAgility());
				insertQr.Bind(obj.CreatedAt());
				insertQr.Bind(obj.UpdatedAt());
				insertQr.Step();
				insertQr.Reset();
				insertQr.ClearBindings();
				if (progless != null) {
					progless();
				}
			}
			deleteQr.Release();
			insertQr.Release();
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (useTransaction) {
				con.Close(true);
			}
			throw e;
		}
		if (useTransaction) {
			con.Close();
		}
	}

	/// <summary>
	/// Deletes by obj.Id() only; no other field of obj is used, and any cache entry for this id
	/// stays in place.
	/// </summary>
	public static void DoDelete(BasePlayerUnits obj, SQLiteConnection con = null)
	{
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		
		con.BeginTransaction();
		try {
			string sql = "DELETE FROM player_units WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (useTransaction) {
				con.Close(true);
			}
			throw e;
		}
		if (useTransaction) {
			con.Close();
		}
	}

	/// <summary>
	/// Empties the table in one statement. Cached entities and the cached id list from RetrieveAll
	/// are left in place.
	/// </summary>
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		
		con.BeginTransaction();
		try {
			string sql = "DELETE FROM player_units";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (useTransaction) {
				con.Close(true);
			}
			throw e;
		}
		if (useTransaction) {
			con.Close();
		}
	}
}
