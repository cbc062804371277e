/*
 * Loads and stores QuestIncentiveConditions entities in the quest_incentive_conditions table.
 * Reads come in cached pairs: RetrieveByPK, RetrieveByPKs and RetrieveAll consult EntityCache and
 * fall back to their WithoutCache counterparts, which query SQLite and build entities through the
 * inherited Fetch and FetchAll. Save, Replace and Delete on BaseQuestIncentiveConditions call
 * DoInsert, DoUpdate, DoUpsert and DoDelete here, passing the connection they already opened. Each
 * method closes only a connection it opened itself, and each write runs inside its own
 * BeginTransaction/Commit pair. The writers never update EntityCache.
 */
using System;
using System.Collections.Generic;

public class BaseQuestIncentiveConditionsPeer : EntityPeerBase<QuestIncentiveConditions> {

	public BaseQuestIncentiveConditionsPeer()
	{
	}
	
	/*
	 * RetrieveByPK
     * 
     * proxy function
     * 
     * there is cache layer
     */
    public static QuestIncentiveConditions RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        // The cache is checked first. Only a row that was actually found gets cached, so a missing
        // id reaches the database on every call.
        QuestIncentiveConditions ret = EntityCache.EntityForKey<QuestIncentiveConditions>(pk);
        if (ret == null) {
            ret = RetrieveByPKWithoutCache(pk, con);
            if (ret != null) {
                EntityCache.SetEntityForKey<QuestIncentiveConditions>(ret, pk);
            }
        }
        return ret;
    }
	
	/*
	 * RetrieveByPKWithoutCache
	 * 
	 * return matching entry as QuestIncentiveConditions
	 */
	public static QuestIncentiveConditions RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		// The connection is closed at the end only when this method obtained it, so a caller's
		// connection stays usable afterwards.
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldCloseConnection = true;
		}
		QuestIncentiveConditions result = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM quest_incentive_conditions WHERE id = ? LIMIT 1 ;");
		// The key fills the single placeholder, and LIMIT 1 caps the result at one row.
		qr.Bind(pk);
		result = Fetch(qr);
		qr.Release();
		if (shouldCloseConnection) {
			con.Close(false);
		}
		return result;
	}
	
	/*
     * RetrieveByPKs
     * 
     * there is cache layer, use this if you frequently use
     */
    public static List<QuestIncentiveConditions> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0) {
            return new List<QuestIncentiveConditions>();
        }
        // Cached hits are added first, in pks order, and then the fetched rows in query order. For
        // pks {2, 4, 6} with 6 cached, the list is 6 first and then 2 and 4. Ids with no row are
        // missing from the result. A duplicated id appears twice if it is cached but once if it is
        // fetched.
        List<QuestIncentiveConditions> result = new List<QuestIncentiveConditions>();
        List<ulong> idsToFetch = new List<ulong>();
        foreach(ulong pk in pks) {
            QuestIncentiveConditions cached = EntityCache.EntityForKey<QuestIncentiveConditions>(pk);
            if (cached != null) {
                result.Add(cached);
            } else {
                idsToFetch.Add(pk);
            }
        }
        // If nothing was missing, the empty array makes RetrieveByPKsWithoutCache return an empty
        // list without opening a connection.
        List<QuestIncentiveConditions> fetched = RetrieveByPKsWithoutCache(idsToFetch.ToArray(), con);
        result.AddRange(fetched);
        foreach (QuestIncentiveConditions itm in fetched) {
            // Each fetched row is cached under its Id(), the key RetrieveByPK uses.
            EntityCache.SetEntityForKey<QuestIncentiveConditions>(itm, itm.Id());
        }
        return result;
    }
	
	/*
	 * RetrieveByPKsWithoutCache
	 * 
	 * return matching entries as List<QuestIncentiveConditions>
	 * 
	 * if you would like more flexble query, please write custom query and Fetch function
	 */
	public static List<QuestIncentiveConditions> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
            return new List<QuestIncentiveConditions>();
        }
        bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldCloseConnection = true;
		}
		// The ids are joined into the SQL as digits, so {10, 11, 12} gives "WHERE id IN
		// (10,11,12)".
		string[] quotedStrPks = Array.ConvertAll<ulong, string>(pks, delegate(ulong i) { return i.ToString(); });
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM quest_incentive_conditions WHERE id IN (" + String.Join(",", quotedStrPks) + ") ;");
		List<QuestIncentiveConditions> results = FetchAll(qr);
		qr.Release();
        qr = null;
		if (shouldCloseConnection) {
			con.Close(false);
		}
		return results;
	}
    
    /*
     * RetrieveAll
     * 
     * there is cache layer, use this if you frequently use
     */
    public static List<QuestIncentiveConditions> RetrieveAll(SQLiteConnection con = null)
    {
        // Once cached, the id list is reused, so rows inserted afterwards do not show
        // here until that entry is replaced.
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<QuestIncentiveConditions>(RETRIEVE_ALL_CACHE_KEY);
        // A miss reads just the id column. The full entities come from RetrieveByPKs, which reuses
        // any that are already cached.
        if (pks == null) {
            bool shouldCloseConnection = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                shouldCloseConnection = true;
            }
            List<ulong> innerPks = new List<ulong>();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM quest_incentive_conditions ;");
            while (qr.Step()) {
                // A negative stored id would wrap to a large value when cast to ulong.
                innerPks.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;
            
            pks = innerPks.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<QuestIncentiveConditions>(pks, RETRIEVE_ALL_CACHE_KEY);
            if (shouldCloseConnection) {
                con.Close(false);
                // Nulling con after closing makes RetrieveByPKs open a fresh connection instead of
                // being handed the closed one.
                con = null;
            }
        }
        List<QuestIncentiveConditions> ret = RetrieveByPKs(pks, con);
        // The sort is required because RetrieveByPKs lists cached entries before fetched ones.
        ret.Sort(delegate(QuestIncentiveConditions a, QuestIncentiveConditions b) { return a.Id().CompareTo(b.Id()); }); // order by id ASC
        return ret;
    }
	
	/*
	 * RetrieveAllWithoutCache
	 * 
	 * return all entries as List<QuestIncentiveConditions>
	 * 
	 * if you would like more flexble query, please write custom query and Fetch function
	 */
	public static List<QuestIncentiveConditions> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldCloseConnection = true;
		}
		// This always goes to the database, returns rows ordered by id, and does not fill the
		// cache.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM quest_incentive_conditions ORDER BY id ;");
		List<QuestIncentiveConditions> result = FetchAll(qr);
		qr.Release();
        qr = null;
		if (shouldCloseConnection) {
			con.Close(false);
		}
		return result;
	}
	
    public static void DoInsert(BaseQuestIncentiveConditions obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO quest_incentive_conditions (id, incentive_category, condition_type, condition_value, title, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
            // The Bind calls fill placeholders in order, so they must follow the column list of
            // the INSERT. Title() and Memo() give empty strings for null fields.
            qr.Bind(obj.Id());
            qr.Bind(obj.IncentiveCategory());
            qr.Bind(obj.ConditionType());
            qr.Bind(obj.ConditionValue());
            qr.Bind(obj.Title());
            qr.Bind(obj.Memo());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			// A failed write is rolled back, a connection this method opened is closed with true,
			// and the exception is rethrown.
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
    
    public static void DoUpdate(BaseQuestIncentiveConditions obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            // The seven SET values are bound first and the id last, matching the placeholder
            // order. An id with no matching row updates nothing.
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE quest_incentive_conditions SET incentive_category = ?, condition_type = ?, condition_value = ?, title = ?, memo = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.IncentiveCategory());
            qr.Bind(obj.ConditionType());
            qr.Bind(obj.ConditionValue());
            qr.Bind(obj.Title());
            qr.Bind(obj.Memo());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
    
	public static void DoUpsert(BaseQuestIncentiveConditions obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            // INSERT OR REPLACE makes SQLite drop an existing row that conflicts on a primary or
            // unique key and then insert, so Replace works for both new and stored objects.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO quest_incentive_conditions (id, incentive_category, condition_type, condition_value, title, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.IncentiveCategory());
            qr.Bind(obj.ConditionType());
            qr.Bind(obj.ConditionValue());
            qr.Bind(obj.Title());
            qr.Bind(obj.Memo());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
    
    public static void DoUpsert(BaseQuestIncentiveConditions[] objs, SQLiteConnection con = null, Action progless = null)
    {
        // Returns before opening a connection when there is nothing to write.
        if (objs == null || objs.Length <= 0) {
            return ;
        }
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            // Both statements are prepared once for the whole batch, and the single transaction
            // means one failing object rolls back the whole call.
            SQLiteQuery qrDel = new SQLiteQuery(con, "DELETE FROM quest_incentive_conditions WHERE id = ?");
            SQLiteQuery qrUpsert = new SQLiteQuery(con, "INSERT INTO quest_incentive_conditions (id, incentive_category, condition_type, condition_value, title, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
            for (int i = 0; i < objs.Length; ++i) {
                BaseQuestIncentiveConditions obj = objs[i];
                // Delete
                qrDel.Bind(obj.Id());
                qrDel.Step();
                // Resetting and clearing the bindings lets the same statement run again for the
                // next object.
                qrDel.Reset();
                qrDel.ClearBindings();
                // (Re)Insert
                qrUpsert.Bind(obj.Id());
                qrUpsert.Bind(obj.IncentiveCategory());
                qrUpsert.Bind(obj.ConditionType());
                qrUpsert.Bind(obj.ConditionValue());
                qrUpsert.Bind(obj.Title());
                qrUpsert.Bind(obj.Memo());
                qrUpsert.Bind(obj.CreatedAt());
                qrUpsert.Bind(obj.UpdatedAt());
                qrUpsert.Step();
                qrUpsert.Reset();
                qrUpsert.ClearBindings();
                // The callback fires once after each object's row is written, before the commit.
                if (progless != null) {
                    progless();
                }
            }
            qrDel.Release();
            qrUpsert.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
	
	public static void DoDelete(BaseQuestIncentiveConditions obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM quest_incentive_conditions WHERE id = ?");
            // The delete is keyed by id alone.
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
    
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try {
            // Every row is deleted, but cached entities and the cached RetrieveAll id list are
            // left in EntityCache.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM quest_incentive_conditions");
            qr.Step();
            qr.Release();
            con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
	
}
