using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles fetching of Enemies objects from the database.
/// 
/// </summary>
public class BaseEnemiesPeer : EntityPeerBase<Enemies>{
	/// <summary>
	/// Ids are unsigned integers, so their decimal text cannot carry quotes or separators into the
	/// IN list built from it.
	/// </summary>
	private static Converter<ulong, String> _genArrayToStrMapperForRetrieveByPKs
		= delegate(ulong i){
				return i.ToString();
		  	};
	/// <summary>
	/// RetrieveByPKs returns cached hits before fresh rows, so callers that need id order sort with
	/// this afterwards.
	/// </summary>
	private static Comparison<Enemies> _genPostCacheSortForRetrieveByPKs
		= delegate(Enemies a, Enemies b) { return a.Id().CompareTo(b.Id()); };

	/**
     * Retrieves a single Enemies record from the database, given its primary key.
     *
     * @param pk The unique id of the record to fetch.
     * @param con An optional existing SQLite connection to execute this query on.
     *
     * @return A Enemies for the given parameters or null if no rows are found.
     */
	public static Enemies RetrieveByPK(ulong pk, SQLiteConnection con = null){
		// A null from the cache means a miss, so a missing row is queried again on every call;
		// only found rows get cached.
		Enemies result = EntityCache.EntityForKey<Enemies>(pk);
		
		if(result == null){
			// The caller's connection is passed through so the read can join a transaction that
			// connection already holds.
			result = RetrieveByPKWithoutCache(pk, con);
			if(result != null){
				EntityCache.SetEntityForKey<Enemies>(result, pk);
			}
		}
		
		return result;
	}

	/**
	 * Retrieves a single Enemies record from the database, given its primary key,
	 * skipping the object cache.
	 *
	 * @param pk The unique id of the record to fetch.
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @return A Enemies for the given parameters or null if no rows are found.
	 */
	public static Enemies RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null){
		// A connection is closed here only when it was opened here; a connection the caller passes
		// in stays open for them.
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		Enemies result = null;

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM enemies WHERE id = ? LIMIT 1 ;" );
		// Bound as a parameter, so no text is spliced into the query for the single-key path.
		qr.Bind(pk); 
		result = Fetch (qr);
        qr.Release();
		
		if(shouldClose){
			con.Close(false);
		}
		return result; 
	}

	/**
     * Retrieves Enemies records from the database matching the given pratameters.
     *
     * @param pks The unique ids of the records to fetch.
     * @param con An optional existing SQLite connection to execute this query on.
     *
     * @return A list of Enemies for the given parameters. Will be an empty list if no results are found.
     */
	public static List<Enemies> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null){
		// Null and empty input both give a fresh empty list and never touch the cache or the
		// database.
		if(pks == null || pks.Length <= 0){
			return new List<Enemies>();
		}
		List<Enemies> result = new List<Enemies>();
		List<ulong> remainingPks = new List<ulong>();
		// Cache hits go into the result first, so the result keeps neither the order of pks nor
		// the order of the database rows.
		foreach(ulong i in pks){
			Enemies cached = EntityCache.EntityForKey<Enemies>(i);
			if(cached != null){
				result.Add(cached);
			}
			else{
				remainingPks.Add(i);
			}
		}
		
		// When every key was cached, remainingPks is empty and the uncached call returns early
		// without opening a connection.
		List<Enemies> enemieses = RetrieveByPKsWithoutCache(remainingPks.ToArray(), con);
		result.AddRange(enemieses);
		// Newly read rows are cached under their own id, so later single or bulk lookups of these
		// keys skip the database.
		foreach(Enemies i in enemieses){
			EntityCache.SetEntityForKey<Enemies>(i, i.Id());
		}
		
		return result;
	}

	/**
	 * Retrieves Enemies records from the database matching the given pratameters,
	 * skipping the object cache.
	 *
	 * @param pks The unique ids of the records to fetch.
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @return A list of Enemies for the given parameters. Will be an empty list if no results are found.
	 */
	public static List<Enemies> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null){
		// The guard also matters for correctness: an empty list would build "IN ()", which SQLite
		// rejects.
		if(pks == null || pks.Length <= 0){
			return new List<Enemies>();
		}
		
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// Keys are inlined as literals rather than bound, for example {3, 7} gives "id IN (3,7)";
		// duplicate keys return each row only once.
		string[] inVariables = Array.ConvertAll<ulong, string>(pks, _genArrayToStrMapperForRetrieveByPKs);
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM enemies WHERE id IN (" + string.Join(",", inVariables) + ") ;" );
		List<Enemies> result = FetchAll(qr);
		qr.Release();
		qr = null;
		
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
	 * @return A list for all Enemies. Will be an empty list if no results are found.
	 */
	public static List<Enemies> RetrieveAll(SQLiteConnection con = null){
		// The id list for the whole table is cached apart from the rows, so a cached list hides
		// rows that other code inserts later.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<Enemies>(RETRIEVE_ALL_CACHE_KEY);
		
		if(pks == null){
			bool shouldClose = false;
			if(con == null){
				con = DataBaseManager.Instance.GetConnection();
				shouldClose = true;
			} 
			List<ulong> pksList = new List<ulong>();

   			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM enemies ;" );
			while(qr.Step()){
				pksList.Add((ulong)qr.GetLongInteger("id"));
			}
            qr.Release();
            qr = null;
			// An empty table caches an empty array rather than null, so later calls do not query
			// the id list again.
			pks = pksList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Enemies>(pks, RETRIEVE_ALL_CACHE_KEY);
			if(shouldClose){
				con.Close(false);
				// The connection is nulled after closing so RetrieveByPKs opens and closes its own
				// connection instead of using the closed one.
				con = null;
			}
		}

		List<Enemies> result = RetrieveByPKs(pks, con);
		// Sorting by id makes the order match RetrieveAllWithoutCache despite the hit-first order
		// of RetrieveByPKs.
		result.Sort(_genPostCacheSortForRetrieveByPKs);
		return result;
	}

	/**
	 * Retrieves all records from the database for this table,
	 * skipping the object cache.
	 *
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @return A list for all Enemies. Will be an empty list if no results are found.
	 */
	public static List<Enemies> RetrieveAllWithoutCache(SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
        // This path orders in SQL and neither reads nor fills the cache.
        SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM enemies ORDER BY id ;" );
		List<Enemies> result = FetchAll(qr);
        qr.Release();
        qr = null;
		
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
	public static void DoInsert(BaseEnemies obj, SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		// Each write opens its own transaction, even on a caller's connection, and commits it
		// before returning.
		con.BeginTransaction();
		
		try{
			// Plain INSERT, so an existing id makes the step fail and the whole insert rolls back.
			SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO enemies (id, name, description, element, tribe, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.Name());
			qr.Bind(obj.Description());
			qr.Bind(obj.Element());
			qr.Bind(obj.Tribe());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();
			
			con.Commit();
		}
		catch(Exception e){
			// On failure the work is rolled back and an owned connection is closed with true
			// before the exception is rethrown.
			con.RollBack();
			if(shouldClose){
				con.Close(true);
			}
			// "throw e" restarts the stack trace at this line.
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
	public static void DoUpdate(BaseEnemies obj, SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		
		try{
			// Id is bound last because its placeholder is the WHERE clause after the six SET
			// values; binding follows placeholder order.
			SQLiteQuery qr = new SQLiteQuery(con, "UPDATE enemies SET name = ?, description = ?, element = ?, tribe = ?, created_at = ?, updated_at = ? WHERE id = ?");
			qr.Bind(obj.Name());
			qr.Bind(obj.Description());
			qr.Bind(obj.Element());
			qr.Bind(obj.Tribe());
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
	 * Inserts/replaces the given Enemies in the database.
	 *
	 * @param obj The object to save.
	 * @param con An optional existing SQLite connection to execute this query on.
	 *
	 * @throw Exception Will throw an exception if the query fails.
	 */
	public static void DoUpsert(BaseEnemies obj, SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		
		try{
			// INSERT OR REPLACE removes any row with the same id and writes a new one, so every
			// column comes from obj.
			SQLiteQuery qr = new SQLiteQuery(con, 
				"INSERT OR REPLACE INTO enemies (id, name, description, element, tribe, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.Name());
			qr.Bind(obj.Description());
			qr.Bind(obj.Element());
			qr.Bind(obj.Tribe());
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
	 * Bulk inserts/replaces the given Enemies objects in the database.
	 *
	 * @param objs The objects to save.
	 * @param con An optional existing SQLite connection to execute this query on.
	 * @param progless An optional action block to execute after each entity is saved. Used for notifying the user.
	 *
	 * @throw Exception Will throw an exception if the query fails.
	 */
	public static void DoUpsert(BaseEnemies[] objs, SQLiteConnection con = null, Action progless = null){
		// Null or empty input returns before any connection or transaction is opened.
		if(objs == null || objs.Length <= 0){
			return;
		}
		
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// One transaction covers the whole batch, so a failure on any object undoes every object
		// written before it.
		con.BeginTransaction();
		
		try{
            // Both statements are prepared once and reused for every object, with Reset and
            // ClearBindings between uses.
            SQLiteQuery qrDelete = new SQLiteQuery(con, "DELETE FROM enemies WHERE id = ?");
            SQLiteQuery qrInsert = new SQLiteQuery(con, "INSERT INTO enemies (id, name, description, element, tribe, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");

			for(int index = 0; index < objs.Length; index++){
				BaseEnemies obj = objs[index];

				// Deleting then inserting gives replace semantics; if objs repeats an id, the
				// later entry wins.
				qrDelete.Bind(obj.Id());
                qrDelete.Step();
				qrDelete.Reset();
				qrDelete.ClearBindings();

				qrInsert.Bind(obj.Id());
				qrInsert.Bind(obj.Name());
				qrInsert.Bind(obj.Description());
				qrInsert.Bind(obj.Element());
				qrInsert.Bind(obj.Tribe());
				qrInsert.Bind(obj.CreatedAt());
				qrInsert.Bind(obj.UpdatedAt());
                qrInsert.Step();
				qrInsert.Reset();
				qrInsert.ClearBindings();
				
				// The callback runs once per object after its insert, so it is called objs.Length
				// times on success.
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
	public static void DoDelete(BaseEnemies obj, SQLiteConnection con = null){
		bool shouldClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		
		try{
			// Deleting an id with no row changes nothing and raises no error.
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM enemies WHERE id = ?");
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
			// Removes every row but leaves cached rows and the cached id list untouched.
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM enemies");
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
