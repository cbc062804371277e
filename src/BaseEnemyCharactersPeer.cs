using System;
using System.Collections.Generic;

/// <summary>
/// Handles fetching of EnemyCharacters objects from the database.
/// 
/// </summary>
public class BaseEnemyCharactersPeer : EntityPeerBase<EnemyCharacters>{
	/// <summary>
	/// Ids are unsigned integers, so their decimal text is safe to join into the IN list.
	/// </summary>
	private static Converter<ulong, String> _genArrayToStrMapperForRetrieveByPKs
		= delegate(ulong i){
				return i.ToString();
		  	};
	/// <summary>
	/// Puts mixed cached and fresh results back into id order after RetrieveByPKs.
	/// </summary>
	private static Comparison<EnemyCharacters> _genPostCacheSortForRetrieveByPKs
		= delegate(EnemyCharacters a, EnemyCharacters b) { return a.Id().CompareTo(b.Id()); };

	/**
     * Retrieves a single EnemyCharacters record from the database, given its primary key.
     *
     * @param pk The unique id of the record to fetch.
     * @param con An optional existing SQLite connection to execute this query on.
     *
     * @return A EnemyCharacters for the given parameters or null if no rows are found.
     */
	public static EnemyCharacters RetrieveByPK(ulong pk, SQLiteConnection con = null){
		// Only found rows are cached, so a missing id is queried again on each call.
		EnemyCharacters result = EntityCache.EntityForKey<EnemyCharacters>(pk);
		
		if(result == null){
			result = RetrieveByPKWithoutCache(pk, con);
			if(result != null){
				EntityCache.SetEntityForKey<EnemyCharacters>(result, pk);
			}
		}
		
		return result;
	}

	/**
	 * Retrieves a single EnemyCharacters record from the database, given its primary key,
	 * skipping the object cache.
	 *
	 * @param pk The unique id of the record to fetch.
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @return A EnemyCharacters for the given parameters or null if no rows are found.
	 */
	public static EnemyCharacters RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null){
		// A connection is closed here only when it was opened here; a caller's connection stays
		// open.
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		EnemyCharacters result = null;

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM enemy_characters WHERE id = ? LIMIT 1 ;" );
		qr.Bind(pk); 
		result = Fetch (qr);
        qr.Release();

		if(shouldClose){
			con.Close(false);
		}
		return result; 
	}

	/**
     * Retrieves EnemyCharacters records from the database matching the given pratameters.
     *
     * @param pks The unique ids of the records to fetch.
     * @param con An optional existing SQLite connection to execute this query on.
     *
     * @return A list of EnemyCharacters for the given parameters. Will be an empty list if no results are found.
     */
	public static List<EnemyCharacters> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null){
		// Null or empty input gives an empty list without any database work.
		if(pks == null || pks.Length <= 0){
			return new List<EnemyCharacters>();
		}
		List<EnemyCharacters> result = new List<EnemyCharacters>();
		List<ulong> remainingPks = new List<ulong>();
		// Cached rows are added first, so the result is not in the order of pks.
		foreach(ulong i in pks){
			EnemyCharacters cached = EntityCache.EntityForKey<EnemyCharacters>(i);
			if(cached != null){
				result.Add(cached);
			}
			else{
				remainingPks.Add(i);
			}
		}
		
		// An empty remaining list returns early in the uncached call, so no connection is opened.
		List<EnemyCharacters> enemyCharacterses = RetrieveByPKsWithoutCache(remainingPks.ToArray(), con);
		result.AddRange(enemyCharacterses);
		// Fresh rows are cached by their own id for later lookups.
		foreach(EnemyCharacters i in enemyCharacterses){
			EntityCache.SetEntityForKey<EnemyCharacters>(i, i.Id());
		}
		
		return result;
	}

	/**
	 * Retrieves EnemyCharacters records from the database matching the given pratameters,
	 * skipping the object cache.
	 *
	 * @param pks The unique ids of the records to fetch.
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @return A list of EnemyCharacters for the given parameters. Will be an empty list if no results are found.
	 */
	public static List<EnemyCharacters> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null){
		// Needed because an empty list would build "IN ()", which is not valid SQL.
		if(pks == null || pks.Length <= 0){
			return new List<EnemyCharacters>();
		}
		
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// For example {4, 9} becomes "id IN (4,9)"; duplicate ids come back only once.
		string[] inVariables = Array.ConvertAll<ulong, string>(pks, _genArrayToStrMapperForRetrieveByPKs);
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM enemy_characters WHERE id IN (" + string.Join(",", inVariables) + ") ;" );
		List<EnemyCharacters> result = FetchAll(qr);
		qr.Release();
		
		if(shouldClose){
			con.Close(false);
		}
		
		return result;
	}

	/**
	 * Retrieves all records from the database for this table.
	 *
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @return A list for all EnemyCharacters. Will be an empty list if no results are found.
	 */
	public static List<EnemyCharacters> RetrieveAll(SQLiteConnection con = null){
		// The cached id list does not change when rows are written through this class, so new rows
		// are missed until the cache is cleared.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EnemyCharacters>(RETRIEVE_ALL_CACHE_KEY);
		
		if(pks == null){
			bool shouldClose = false;
			if(con == null){
				con = DataBaseManager.Instance.GetConnection();
				shouldClose = true;
			} 
			List<ulong> pksList = new List<ulong>();

   			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM enemy_characters ;" );
			while(qr.Step()){
				pksList.Add((ulong)qr.GetLongInteger("id"));
			}
            qr.Release();

			// An empty table caches an empty array, which stops the id query from running again.
			pks = pksList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<EnemyCharacters>(pks, RETRIEVE_ALL_CACHE_KEY);
			if(shouldClose){
				con.Close(false);
				// Nulling the closed connection makes RetrieveByPKs open a fresh one.
				con = null;
			}
		}

		List<EnemyCharacters> result = RetrieveByPKs(pks, con);
		// Gives the same id order as RetrieveAllWithoutCache.
		result.Sort(_genPostCacheSortForRetrieveByPKs);
		return result;
	}

	/**
	 * Retrieves all records from the database for this table,
	 * skipping the object cache.
	 *
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @return A list for all EnemyCharacters. Will be an empty list if no results are found.
	 */
	public static List<EnemyCharacters> RetrieveAllWithoutCache(SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
        // Ordered in SQL; the cache is neither read nor filled.
        SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM enemy_characters ORDER BY id ;" );
		List<EnemyCharacters> result = FetchAll(qr);
        qr.Release();
		
		if(shouldClose){
			con.Close(false);
		}
		return result;
	}

	/**
	 * Inserts an object into the database.
	 *
	 * @param obj The object to insert - its state will be saved to the database.
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @throw Exception Will throw an exception if the insert fails.
     */
	public static void DoInsert(BaseEnemyCharacters obj, SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		// Each write runs in its own transaction, even on a caller's connection.
		con.BeginTransaction();
		
		try{
			// A duplicate id makes this plain INSERT fail, and the write rolls back.
			SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO enemy_characters (id, enemy_id, character_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.EnemyId());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();

			con.Commit();
		}
		catch(Exception e){
			// Rolls back, closes an owned connection with true, then rethrows.
			con.RollBack();
			if(shouldClose){
				con.Close(true);
			}
			throw e;
		}
		
		if(shouldClose){
			con.Close(false);
		}
	}

	/**
	 * Updates the database with the state of the given object. The object's id property
	 * will be used to determine which existing object to update.
	 *
	 * @param obj The object to update - its state will be saved to the database.
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @throw Exception Will throw an exception if the update fails.
     */
	public static void DoUpdate(BaseEnemyCharacters obj, SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		
		try{
			// The id placeholder is last because it belongs to the WHERE clause.
			SQLiteQuery qr = new SQLiteQuery(con, "UPDATE enemy_characters SET enemy_id = ?, character_id = ?, created_at = ?, updated_at = ? WHERE id = ?");
			qr.Bind(obj.EnemyId());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id()); 
            qr.Step();
            qr.Release();

			con.Commit();
		}
		catch(Exception e){
			con.RollBack();
			if(shouldClose){
				con.Close(true);
			}
			throw e;
		}
		
		if(shouldClose){
			con.Close(false);
		}
	}

	/**
	 * Inserts/replaces the given EnemyCharacters in the database.
	 *
	 * @param obj The object to save.
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @throw Exception Will throw an exception if the query fails.
	 */
	public static void DoUpsert(BaseEnemyCharacters obj, SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		
		try{
			// Replaces the whole row that has this id, or inserts it when no row matches.
			SQLiteQuery qr = new SQLiteQuery(con, 
				"INSERT OR REPLACE INTO enemy_characters (id, enemy_id, character_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.EnemyId());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();

			con.Commit();
			
		}
		catch(Exception e){
			con.RollBack();
			if(shouldClose){
				con.Close(true);
			}
			throw e;
		}
		
		if(shouldClose){
			con.Close(false);
		}
	}

	/**
	 * Bulk inserts/replaces the given EnemyCharacters objects in the database.
	 *
	 * @param objs The objects to save.
	 * @param con An optional existing SQLite connection to execute this query on.
	 * @param progless An optional action block to execute after each entity is saved. Used for notifying the user.
	 *
	 * @throw Exception Will throw an exception if the query fails.
	 */
	public static void DoUpsert(BaseEnemyCharacters[] objs, SQLiteConnection con = null, Action progless = null){
		// Empty input returns before opening a connection.
		if(objs == null || objs.Length <= 0){
			return;
		}
		
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// The whole batch is atomic: one failing object rolls back all of them.
		con.BeginTransaction();
		
		try{
            SQLiteQuery qrDelete = new SQLiteQuery(con, "DELETE FROM enemy_characters WHERE id = ?");
            SQLiteQuery qrInsert = new SQLiteQuery(con, "INSERT INTO enemy_characters (id, enemy_id, character_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");

			for(int index = 0; index < objs.Length; index++){
				BaseEnemyCharacters obj = objs[index];

				// Delete then insert gives replace semantics; a repeated id in objs ends with its
				// later entry.
				qrDelete.Bind(obj.Id());
                qrDelete.Step();
				// Reset and ClearBindings let the prepared statement be reused for the next
				// object.
				qrDelete.Reset();
				qrDelete.ClearBindings();

				qrInsert.Bind(obj.Id());
				qrInsert.Bind(obj.EnemyId());
				qrInsert.Bind(obj.CharacterId());
				qrInsert.Bind(obj.CreatedAt());
				qrInsert.Bind(obj.UpdatedAt());
                qrInsert.Step();
				qrInsert.Reset();
				qrInsert.ClearBindings();
				
				// Called once after each object is written.
				if(progless != null){
					progless();
				}
			}
			
			qrDelete.Release();
            qrInsert.Release();
			con.Commit();
		}
		catch(Exception e){
			con.RollBack();
			if(shouldClose){
				con.Close(true);
			}
			throw e;
		}
		
		if(shouldClose){
			con.Close(false);
		}
	}

	/**
     * Delete the database record associated with the passed in object.
     *
     * @param con An optional existing SQLite connection to execute this query on.
     */
	public static void DoDelete(BaseEnemyCharacters obj, SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		
		try{
			// Deleting a missing id does nothing and raises no error.
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM enemy_characters WHERE id = ?");
			qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
			
			con.Commit();
		}
		catch(Exception e){
			con.RollBack();
			if(shouldClose){
				con.Close(true);
			}
			throw e;
		}
		
		if(shouldClose){
			con.Close(false);
		}
	}
	
	/**
     * Removes all records from the db for this table.
     *
     * This method is generally not recommended to be used except for debug.
     *
     * @param con An optional existing SQLite connection to execute this query on.
     */
	public static void DoDeleteAll(SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		
		try{
			// Cached rows and the cached id list are left as they were.
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM enemy_characters");
            qr.Step();
            qr.Release();
			
			con.Commit();
		}
		catch(Exception e){
			con.RollBack();
			if(shouldClose){
				con.Close(true);
			}
			throw e;
		}
		
		if(shouldClose){
			con.Close(false);
		}
	}

}
