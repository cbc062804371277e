using System;
using System.Collections.Generic;




public class BaseQuestResultsPeer: EntityPeerBase<QuestResults> {

    /// <summary>
    /// Ids are unsigned integers, so their decimal strings can be joined straight into the IN list
    /// without quoting.
    /// </summary>
    static private Converter<ulong, string> idToString = delegate(ulong i) { return i.ToString(); };
    /// <summary>
    /// Despite its name, this sorts by Id in ascending order, not by created_at.
    /// </summary>
    static private Comparison<QuestResults> CreatedAtDescComparisonDelegate = delegate(QuestResults a, QuestResults b) { return a.Id().CompareTo(b.Id()); };

    public BaseQuestResultsPeer()
	{
        
	}
	
	/// <summary>
	/// Looks in the cache first. Only a row that is found is cached, so a missing id queries the
	/// database on every call.
	/// </summary>
	public static QuestResults RetrieveByPK( ulong pk, SQLiteConnection con = null ) {
		

		QuestResults objFromCache = EntityCache.EntityForKey<QuestResults>( pk );
		if ( null == objFromCache ) {
			objFromCache = BaseQuestResultsPeer.RetrieveByPKWithoutCache( pk, con );
			if ( null != objFromCache ) {
				EntityCache.SetEntityForKey( objFromCache, pk );
			}
		}
		
		return objFromCache;
		
	}

	/// <summary>
	/// Always queries the database and never touches the cache. Returns null when no row has this
	/// id.
	/// </summary>
	public static QuestResults RetrieveByPKWithoutCache( ulong pk, SQLiteConnection con = null ) {
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
			// we are only going to use this connection
            // so we can close it after
			isNew = true;
		}
		
		
		QuestResults r = null;
		
        // bind our pk
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM quest_results WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);

        // fetch a single row
        r = BaseQuestResultsPeer.Fetch( qr );
        qr.Release();

        if (isNew)
        {
            con.Close(false);
        }
		return  r;
		
	}

    /// <summary>
    /// The result holds cached entities first, then the queried ones, so it does not follow the
    /// order of pks. Ids with no row are left out. A duplicate id that is cached appears once per
    /// occurrence. A duplicate id that is not cached is queried once through IN and appears once.
    /// </summary>
    public static List<QuestResults> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
		
		if(null == pks || pks.Length <= 0) {
			return new List<QuestResults>();
		}

		List<QuestResults> listFromCache = new List<QuestResults>();
		List<ulong> pksWithoutCache = new List<ulong>();
		
		// check the cache
		for(int i = 0; i < pks.Length; i++) {
		
			QuestResults obj = EntityCache.EntityForKey<QuestResults>( pks[i] );
			if( null == obj ) {
				pksWithoutCache.Add( pks [i] );
			} else {
				listFromCache.Add( obj );	
			}
		}
		
		ulong[] pksToQuery = pksWithoutCache.ToArray();
		
		// An empty pksToQuery returns an empty list without opening a connection.
		List<QuestResults> listFromQuery = BaseQuestResultsPeer.RetrieveByPKsWithoutCache( pksToQuery, con );
		
		listFromCache.AddRange( listFromQuery );
		// now add the entities coming from the query
		// to the cache
		foreach( QuestResults obj in listFromQuery ) {
			EntityCache.SetEntityForKey<QuestResults>( obj, obj.Id() );
		}
		
		return listFromCache;
		
	}
	
	/// <summary>
	/// Null or empty pks returns an empty list before any connection is opened.
	/// </summary>
	public static List<QuestResults> RetrieveByPKsWithoutCache( ulong[] pks, SQLiteConnection con = null ) {
		
		if(null == pks || pks.Length <= 0) {
			return new List<QuestResults>();
		}
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
			// we are only going to use this connection
            // so we can close it after
			isNew = true;
		}
		
		
		// convert the ids to a string representation
		string[] strIds = Array.ConvertAll<ulong, string>( pks, idToString );
		
		
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM quest_results WHERE id IN (" + String.Join(",", strIds) + ") ;");

        List<QuestResults> objs = BaseQuestResultsPeer.FetchAll( qr );
        qr.Release();

        qr = null;

        if (isNew)
        {
            con.Close(false);
        }

		return objs;
	}

    public static List<QuestResults> RetrieveAll(SQLiteConnection con = null)
    {
        // The id list is cached under RETRIEVE_ALL_CACHE_KEY. Once it is set, rows added later are
        // not returned until that entry is cleared, and nothing in this class clears it.
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<QuestResults>(RETRIEVE_ALL_CACHE_KEY);
		
		if(null == pks) {
			
			bool isNew = false;
			
			// if a connection is not passed, then create one
			if ( null == con ) {
				con = DataBaseManager.Instance.GetConnection();
				// we are only going to use this connection
            	// so we can close it after
				isNew = true;
			}
		
			List<ulong> pkArray = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM quest_results ;");
			
			while ( qr.Step() ) { 
				pkArray.Add( (ulong)qr.GetLongInteger("id") );
			}

            qr.Release();
            qr = null;

			pks = pkArray.ToArray();

			// now cache our array of primary keys
			EntityCache.SetPrimaryKeyArrayForKey<QuestResults>( pks, RETRIEVE_ALL_CACHE_KEY );

			if ( isNew ) {
				con.Close(false);
				// The connection opened here is already closed, so con is reset to null.
				// RetrieveByPKs then opens its own connection instead of using the closed one.
				con = null;
			}
		}
		
		// The rows themselves still come through the per-id cache, so a cached entity is returned
		// as it is now in memory.
		List<QuestResults> ret = BaseQuestResultsPeer.RetrieveByPKs(pks, con);

        ret.Sort(CreatedAtDescComparisonDelegate);
        
		return ret;
		
        
    }

	/// <summary>
	/// Reads every row ordered by id and writes nothing to the cache.
	/// </summary>
	public static List<QuestResults> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
			// we are only going to use this connection
            // so we can close it after
			isNew = true;
		}

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM quest_results ORDER BY id ;");
        List<QuestResults> objs = BaseQuestResultsPeer.FetchAll( qr );
        qr.Release();

        qr = null;

        if (isNew)
        {
            con.Close(false);
        }
		return objs;
    }

	
	
	/// <summary>
	/// Plain INSERT, so an existing row with the same id makes the statement fail. The bind order
	/// must match the column list.
	/// </summary>
	public static void DoInsert(BaseQuestResults obj, SQLiteConnection con = null){
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
            // we are only going to use this connection
            // so we can close it after
			isNew = true;
		}

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, 
                                            "INSERT INTO quest_results (id, player_id, quest_id, quest_incentive_condition_id, created_at, updated_at) "
                                            +"VALUES (?, ?, ?, ?, ?, ?)"
                );

            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.QuestId());
            qr.Bind(obj.QuestIncentiveConditionId());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());

            qr.Step();
            qr.Release();

            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (isNew)
            {
                con.Close(true);
            }

            throw ex;
        }

        if (isNew)
        {
            con.Close(false);
        }
		
		
	}

	/// <summary>
	/// id is bound last because it fills the WHERE placeholder after the five SET values.
	/// </summary>
	public static void DoUpdate(BaseQuestResults obj, SQLiteConnection con = null){
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
            // we are only going to use this connection
            // so we can close it after
			isNew = true;
		}

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con,
		                               		"UPDATE quest_results SET player_id = ?, quest_id = ?, quest_incentive_condition_id = ?, created_at = ?, updated_at = ? WHERE id = ?"
		                               		);
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.QuestId());
            qr.Bind(obj.QuestIncentiveConditionId());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Bind(obj.Id());

            qr.Step();
            qr.Release();

            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (isNew)
            {
                con.Close(true);
            }

            throw ex;
        }

        if (isNew)
        {
            con.Close(false);
        }
	}
	
	/// <summary>
	/// INSERT OR REPLACE removes any row with the same id and writes the whole new row.
	/// </summary>
	public static void DoUpsert(BaseQuestResults obj, SQLiteConnection con = null){
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
            // we are only going to use this connection
            // so we can close it after
			isNew = true;
		}

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, 
                                          "INSERT OR REPLACE INTO quest_results (id, player_id, quest_id, quest_incentive_condition_id, created_at, updated_at) "
                                          + "VALUES (?, ?, ?, ?, ?, ?)"
                                          );

            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.QuestId());
            qr.Bind(obj.QuestIncentiveConditionId());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());

            qr.Step();
            qr.Release();

            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (isNew)
            {
                con.Close(true);
            }

            throw ex;
        }

        if (isNew)
        {
            con.Close(false);
        }
	}
	
	/// <summary>
	/// Null or empty input returns without opening a connection. All rows go through one
	/// transaction, so a failure on any row rolls back the whole batch.
	/// </summary>
	public static void DoUpsert(BaseQuestResults[] objs, SQLiteConnection con = null, System.Action progless = null ) {
		
		if(null == objs || objs.Length <= 0) {
			return;
		}
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
            // we are only going to use this connection
            // so we can close it after
			isNew = true;
		}

        con.BeginTransaction();
        try
        {
            // Both statements are prepared once and reused for every row. Reset and ClearBindings
            // must run after each Step so that the next Bind starts at the first placeholder
            // again.
            SQLiteQuery deleteQr = new SQLiteQuery(con, "DELETE FROM quest_results WHERE id = ?");
			SQLiteQuery insertQr = new SQLiteQuery(con, 
                                            "INSERT INTO quest_results (id, player_id, quest_id, quest_incentive_condition_id, created_at, updated_at) "
                                            + "VALUES (?, ?, ?, ?, ?, ?)"
                                              );

			for(int i = 0; i < objs.Length; i++)
            {
				BaseQuestResults obj = objs[i];
				
				// delete
				deleteQr.Bind(obj.Id());
				deleteQr.Step();
				deleteQr.Reset();
				deleteQr.ClearBindings();
				
				// insert
				insertQr.Bind(obj.Id());
				insertQr.Bind(obj.PlayerId());
				insertQr.Bind(obj.QuestId());
				insertQr.Bind(obj.QuestIncentiveConditionId());
				insertQr.Bind(obj.CreatedAt());
				insertQr.Bind(obj.UpdatedAt());

                insertQr.Step();
				insertQr.Reset();
				insertQr.ClearBindings();

				// Called once per row, after that row has been written but before the commit.
				if(null != progless){ progless(); }
			}
				
		    deleteQr.Release();
		    insertQr.Release();

            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (isNew)
            {
                con.Close(true);
            }

            throw ex;
        }

        if (isNew)
        {
            con.Close(false);
        }
		
		
	}		
	
	/// <summary>
	/// Deleting an id that has no row affects nothing and does not throw here. The entity cache is
	/// not touched.
	/// </summary>
	public static void DoDelete(BaseQuestResults obj, SQLiteConnection con = null){
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
            // we are only going to use this connection
            // so we can close it after
			isNew = true;
		}

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM quest_results WHERE id = ?");
            
            qr.Bind( obj.Id() );
            qr.Step();
        	qr.Release();

            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (isNew)
            {
                con.Close(true);
            }
            throw ex;
        }

        if (isNew)
        {
            con.Close(false);
        }
		
	}

    /// <summary>
    /// Empties the whole table. Neither the per-id cache nor the cached id list is cleared here.
    /// </summary>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool isNew = false;

        // if a connection is not passed, then create one
        if (null == con)
        {
            con = DataBaseManager.Instance.GetConnection();
            // we are only going to use this connection
            // so we can close it after
            isNew = true;
        }

        con.BeginTransaction();
        try
        {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM quest_results");

            qr.Step();
            qr.Release();

            con.Commit();
        }
        catch (Exception ex)
        {
            con.RollBack();
            if (isNew)
            {
                con.Close(true);
            }
            throw ex;
        }

        if (isNew)
        {
            con.Close(false);
        }
    }
	
	
	
	}
