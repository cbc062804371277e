using System;
using System.Collections.Generic;

/// <summary>
/// Static query and write helpers for the missions table. Single-key reads go through EntityCache.
/// </summary>
public class BaseMissionsPeer : EntityPeerBase<Missions>
{ 
	/// <summary>
	/// Returns the cached instance when one exists, so callers share and mutate the same object. A
	/// missing row returns null and is not cached.
	/// </summary>
	public static Missions RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		Missions obj = (Missions)EntityCache.EntityForKey<Missions>(pk);
		if (obj == null)
		{
			obj = RetrieveByPKWithoutCache(pk, con);
			if (obj != null)
			{
				EntityCache.SetEntityForKey<Missions>(obj, pk);
			}			
		}
		return obj;
	}
	
	public static Missions RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}

		Missions obj = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM missions WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		obj = EntityPeerBase<Missions>.Fetch(qr);		
		qr.Release();
		
		if (autocon)
		{
			con.Close(false);
		}
		
		return obj;
	}
		
	/**
	 * Retrieves Missions objects by a slice of primary keys (IDs).
	 *
	 * @param pks array of ulong in order to do a SELECT ... WHERE id IN (pk1, pk2, ...).
	 * @return a list of the Missions objects found for the specified IDs.
	 */
	public static List<Missions> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		// A null or empty key array returns an empty list without opening a connection.
		if (pks == null || pks.Length <= 0)
		{
			return new List<Missions>();
		}
		
		List<Missions> collFromCache = new List<Missions>();
		List<ulong> pksNotInCache = new List<ulong>();
		// Duplicate keys that are cached appear once per occurrence. Duplicate keys that are
		// uncached appear once, because SQL IN removes duplicates.
		foreach (ulong pk in pks)
		{
			Missions obj = (Missions)EntityCache.EntityForKey<Missions>(pk);

			if (obj != null)
			{
				collFromCache.Add(obj);
			}
			else
			{
				pksNotInCache.Add(pk);
			}
		}

		// Cached objects come first, then database hits, so the result does not follow the order
		// of pks. Keys with no row are simply absent.
		List<Missions> result = RetrieveByPKsWithoutCache(pksNotInCache.ToArray(), con);
		collFromCache.AddRange(result);

		foreach (Missions obj in result)
		{
			EntityCache.SetEntityForKey<Missions>(obj, obj.Id());
		}
		return collFromCache;
	}
		
	public static List<Missions> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
		{
			return new List<Missions>();
		}

		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}

		// The keys are numbers, so they are inlined into the IN list rather than bound. A very
		// large array produces one long statement.
		string[] pksString = Array.ConvertAll<ulong, string>(pks, i => i.ToString());
		string selectQuery = "SELECT * FROM missions WHERE id IN (" + string.Join(",", pksString) + ") ;";
		SQLiteQuery qr = new SQLiteQuery(con, selectQuery);
		List<Missions> objs = EntityPeerBase<Missions>.FetchAll(qr);
		qr.Release();
		qr = null;
		
		if (autocon)
		{
			con.Close(false);
		}

		return objs;
	}
		
	/**
	 * Used to retrieve all objects of this class.
	 *       
	 * @return     A list of Missions sorted by id.
	 * @throws     System.Exception
	 * @see        Missions
	 */
	public static List<Missions> RetrieveAll(SQLiteConnection con = null)
	{
		// The key list is cached under one key, so rows inserted afterward are not seen
		// until that cache entry is cleared.
		ulong[] pksArray = EntityCache.PrimaryKeyArrayForKey<Missions>(RETRIEVE_ALL_CACHE_KEY);
		
		if (pksArray == null)
		{
			bool autocon = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				autocon = true;
			}
			
			List<ulong> pks = new List<ulong>();
			// By retrieving only the primary keys and using RetrieveByPKs, 
			// we can take advantage of the object caching mechanism which 
			// will save us some trips to the database.
			string selectQuery = "SELECT id FROM missions ;";
			SQLiteQuery qr = new SQLiteQuery(con, selectQuery);
			while (qr.Step())
			{
				pks.Add((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			
			pksArray = pks.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Missions>(pksArray, RETRIEVE_ALL_CACHE_KEY);
			
			if (autocon)
			{
				con.Close(false);
				// This is nulled so that RetrieveByPKs opens its own connection instead of using
				// the closed one.
				con = null;
			}
		}

		List<Missions> results = RetrieveByPKs(pksArray, con);
		// This sort is needed because RetrieveByPKs returns cache hits before database hits.
		results.Sort ((Missions a, Missions b) => {
			return a.Id().CompareTo(b.Id());
		});
		return results;
	}
	
	/**
	 * Used to retrieve all objects of this class without using the cache.
	 *       
	 * @return     A list of Missions sorted by id.
	 * @throws     System.Exception
	 * @see        Missions
	 */
	public static List<Missions> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}
			
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM missions ORDER BY id ;");
		List<Missions> results = EntityPeerBase<Missions>.FetchAll(qr);
		qr.Release();
		qr = null;

		if (autocon)
		{
			con.Close(false);
		}
		
		return results;
	}
	

	/**
	 * Inserts the given Missions into the database.
	 *
	 * @param object - the Missions to insert.
	 */
	public static void DoInsert(BaseMissions obj, SQLiteConnection con = null)
	{
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}
		
		// Begin a transaction.
		con.BeginTransaction();
		try
		{
			// Build the SQL statement to execute.
			string query = "INSERT INTO missions (id, mission_type, mission_condition, condition_value, title, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)";
			
			// Create a SQLiteQuery to use for the insert.
			SQLiteQuery qr = new SQLiteQuery(con, query);

			// Specifiy which values the query will contain.
			qr.Bind(obj.Id());
			qr.Bind(obj.MissionType());
			qr.Bind(obj.MissionCondition());
			qr.Bind(obj.ConditionValue());
			qr.Bind(obj.Title());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			// Finally, execute.
			qr.Step();
			qr.Release();
			// If the transaction was successfully executed without Exceptions,
			// finalize it.
			con.Commit();
		}
		catch (System.Exception transactionex)
		{
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			throw transactionex;
		}
		if (autocon)
		{
			con.Close(false);
		}
	}
	
	/**
	 * Updates the given Missions in the database.
	 *
	 * @param object - the Missions to update.
	 */
	public static void DoUpdate(BaseMissions obj, SQLiteConnection con = null)
	{
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}

		con.BeginTransaction();
		try
		{			
			string query = "UPDATE missions SET mission_type = ?, mission_condition = ?, condition_value = ?, title = ?, created_at = ?, updated_at = ? WHERE id = ?";
				
			SQLiteQuery qr = new SQLiteQuery(con, query);

			qr.Bind(obj.MissionType());
			qr.Bind(obj.MissionCondition());
			qr.Bind(obj.ConditionValue());
			qr.Bind(obj.Title());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());
			
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (System.Exception transactionex)
		{
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			throw transactionex;
		}
		
		if (autocon)
		{
			con.Close(false);
		}
	}

	/**
	 * Inserts or replaces the given Missions in the database.
	 *
	 * @param object - the Missions to insert or replace.
	 */
	public static void DoUpsert(BaseMissions obj, SQLiteConnection con = null)
	{
		bool autocon = false;
		if (con == null)
		{
			// When called from Replace, con is passed in and this transaction nests inside the
			// caller's transaction.
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}

		con.BeginTransaction();
		try
		{
			// INSERT OR REPLACE removes any row that conflicts on a unique key, then inserts the
			// new row.
			string query = "INSERT OR REPLACE INTO missions (id, mission_type, mission_condition, condition_value, title, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)";

			SQLiteQuery qr = new SQLiteQuery(con, query);
			qr.Bind(obj.Id());
			qr.Bind(obj.MissionType());
			qr.Bind(obj.MissionCondition());
			qr.Bind(obj.ConditionValue());
			qr.Bind(obj.Title());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release();

			con.Commit();
		}
		catch (System.Exception transactionex)
		{
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			throw transactionex;
		}
		if (autocon)
		{
			con.Close(false);
		}
	}
	
	/**
	 * Inserts or updates the given Missions objects in the database.
	 *
	 * @param obj an array of Missions.
	 * @return none
	 * @throws System.Exception
	 * @remarks 大量データの入出力時にパフォーマンスを向上する
	 */
	public static void DoUpsert(BaseMissions[] objs, SQLiteConnection con = null, System.Action progless = null)
	{
		// null or empty 配列の場合は、何もしない
		if (objs == null || objs.Length <= 0)
		{
			return;
		}
		
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}

		con.BeginTransaction();
		try
		{
			// SQLiteステートメントの作成
			// PrimaryKey が存在しているかを確認するためのdeleteステートメント & prepare
			string deleteQuery = "DELETE FROM missions WHERE id = ?";
			SQLiteQuery deleteQr = new SQLiteQuery(con, deleteQuery);

			// 新しい値を INSERT文 & prepare
			string insertupdQuery = "INSERT INTO missions (id, mission_type, mission_condition, condition_value, title, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery insertupdQr = new SQLiteQuery(con, insertupdQuery);
			
			// Within the batch a later duplicate id overwrites an earlier one. progless is called
			// once per row after that row is written.
			foreach (BaseMissions obj in objs)
			{
				deleteQr.Bind(obj.Id()); // where
				deleteQr.Step();

				deleteQr.Reset();
				deleteQr.ClearBindings();

				// insert or update
				insertupdQr.Bind(obj.Id());
				insertupdQr.Bind(obj.MissionType());
				insertupdQr.Bind(obj.MissionCondition());
				insertupdQr.Bind(obj.ConditionValue());
				insertupdQr.Bind(obj.Title());
				insertupdQr.Bind(obj.CreatedAt());
				insertupdQr.Bind(obj.UpdatedAt());
				insertupdQr.Step();

				insertupdQr.Reset();
				insertupdQr.ClearBindings();
				
				if (progless != null)
				{
					progless();
				}
			}
			deleteQr.Release();
			insertupdQr.Release();

			con.Commit();
		}
		catch (System.Exception transactionex)
		{
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			// A failure rolls back the whole batch, so no row of the array is kept.
			throw transactionex;
		}

		if (autocon)
		{
			con.Close(false);
		}
	}	
			
	/**
	 * Deletes the given Missions from the database.
	 *
	 * @param object the Missions to delete, a primary key must be set an will be used to delete the object.
	 */
	public static void DoDelete(BaseMissions obj, SQLiteConnection con = null)
	{
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}
		
		// Begin a transaction.
		con.BeginTransaction();
		try
		{
			// Build the SQL query.
			string deleteQuery = "DELETE FROM missions WHERE id = ?";
		
			// Make a new SQLiteQuery object from the sql.
			SQLiteQuery qr = new SQLiteQuery(con, deleteQuery);

			// Specify variables for the template.
			qr.Bind(obj.Id());

			// Execute the statement.
			qr.Step();
			qr.Release();
			// If the query and the disposition are executed without errors, commit.
			con.Commit();
		}
		catch (System.Exception transactionex)
		{
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			throw transactionex;
		}
		if (autocon)
		{
			con.Close(false);
		}
	}

	/**
	 * Deletes all the Missions from the database.
	 */
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool autocon = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			autocon = true;
		}
		
		// Begin a transaction.
		con.BeginTransaction();
		try
		{
			// Build the SQL query.
			string deleteAllQuery = "DELETE FROM missions";
		
			// Make a new SQLiteQuery object from the sql.
			SQLiteQuery qr = new SQLiteQuery(con, deleteAllQuery);

			// Execute the statement.
			qr.Step();
			qr.Release();
			// If the query and the disposition are executed without errors, commit.
			con.Commit();
		}
		catch (System.Exception transactionex)
		{
			con.RollBack();
			if (autocon)
			{
				con.Close(true);
			}
			throw transactionex;
		}
		if (autocon)
		{
			con.Close(false);
		}
	}
			
}
