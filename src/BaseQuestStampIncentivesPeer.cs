using System;
using System.Collections.Generic;




public class BaseQuestStampIncentivesPeer: EntityPeerBase<QuestStampIncentives> {

    /// <summary>
    /// Ids are unsigned integers, so their decimal strings can be joined into the IN list without
    /// quoting.
    /// </summary>
    static private Converter<ulong, string> idToString = delegate(ulong i) { return i.ToString(); };
    /// <summary>
    /// Despite its name, this sorts by Id in ascending order.
    /// </summary>
    static private Comparison<QuestStampIncentives> CreatedAtDescComparisonDelegate = delegate(QuestStampIncentives a, QuestStampIncentives b) { return a.Id().CompareTo(b.Id()); };

    public BaseQuestStampIncentivesPeer()
	{
        
	}
	
	/// <summary>
	/// Looks in the cache first. Only a row that is found is cached, so a missing id queries the
	/// database on every call.
	/// </summary>
	public static QuestStampIncentives RetrieveByPK( ulong pk, SQLiteConnection con = null ) {
		

		QuestStampIncentives objFromCache = EntityCache.EntityForKey<QuestStampIncentives>( pk );
		if ( null == objFromCache ) {
			objFromCache = BaseQuestStampIncentivesPeer.RetrieveByPKWithoutCache( pk, con );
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
	public static QuestStampIncentives RetrieveByPKWithoutCache( ulong pk, SQLiteConnection con = null ) {
		
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
			// we are only going to use this connection
            // so we can close it after
			isNew = true;
		}
		
		
		QuestStampIncentives r = null;
		
        // bind our pk
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM quest_stamp_incentives WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);

        // fetch a single row
        r = BaseQuestStampIncentivesPeer.Fetch( qr );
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
    /// occurrence. A duplicate id that is not cached is queried once and appears once.
    /// </summary>
    public static List<QuestStampIncentives> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
		
		if(null == pks || pks.Length <= 0) {
			return new List<QuestStampIncentives>();
		}

		List<QuestStampIncentives> listFromCache = new List<QuestStampIncentives>();
		List<ulong> pksWithoutCache = new List<ulong>();
		
		// check the cache
		for(int i = 0; i < pks.Length; i++) {
		
			QuestStampIncentives obj = EntityCache.EntityForKey<QuestStampIncentives>( pks[i] );
			if( null == obj ) {
				pksWithoutCache.Add( pks [i] );
			} else {
				listFromCache.Add( obj );	
			}
		}
		
		ulong[] pksToQuery = pksWithoutCache.ToArray();
		
		// An empty pksToQuery returns an empty list without opening a connection.
		List<QuestStampIncentives> listFromQuery = BaseQuestStampIncentivesPeer.RetrieveByPKsWithoutCache( pksToQuery, con );
		
		listFromCache.AddRange( listFromQuery );
		// now add the entities coming from the query
		// to the cache
		foreach( QuestStampIncentives obj in listFromQuery ) {
			EntityCache.SetEntityForKey<QuestStampIncentives>( obj, obj.Id() );
		}
		
		return listFromCache;
		
	}
	
	/// <summary>
	/// Null or empty pks returns an empty list before any connection is opened.
	/// </summary>
	public static List<QuestStampIncentives> RetrieveByPKsWithoutCache( ulong[] pks, SQLiteConnection con = null ) {
		
		if(null == pks || pks.Length <= 0) {
			return new List<QuestStampIncentives>();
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
		
		
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM quest_stamp_incentives WHERE id IN (" + String.Join(",", strIds) + ") ;");

        List<QuestStampIncentives> objs = BaseQuestStampIncentivesPeer.FetchAll( qr );
        qr.Release();

        qr = null;

        if (isNew)
        {
            con.Close(false);
        }

		return objs;
	}

    public static List<QuestStampIncentives> RetrieveAll(SQLiteConnection con = null)
    {
        // The id list is cached under RETRIEVE_ALL_CACHE_KEY. Once it is set, rows added later are
        // not returned until that entry is cleared, and nothing in this class clears it.
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<QuestStampIncentives>(RETRIEVE_ALL_CACHE_KEY);
		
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
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM quest_stamp_incentives ;");
			
			while ( qr.Step() ) { 
				pkArray.Add( (ulong)qr.GetLongInteger("id") );
			}

            qr.Release();
            qr = null;

			pks = pkArray.ToArray();

			// now cache our array of primary keys
			EntityCache.SetPrimaryKeyArrayForKey<QuestStampIncentives>( pks, RETRIEVE_ALL_CACHE_KEY );

			if ( isNew ) {
				con.Close(false);
				// The connection opened here is already closed, so con is reset to null.
				// RetrieveByPKs then opens its own connection.
				con = null;
			}
		}
		
		// Rows still come through the per-id cache, so a cached entity is returned as it is now in
		// memory.
		List<QuestStampIncentives> ret = BaseQuestStampIncentivesPeer.RetrieveByPKs(pks, con);

        ret.Sort(CreatedAtDescComparisonDelegate);
        
		return ret;
		
        
    }

	/// <summary>
	/// Reads every row ordered by id and writes nothing to the cache.
	/// </summary>
	public static List<QuestStampIncentives> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        
		bool isNew = false;
		
		// if a connection is not passed, then create one
		if ( null == con ) {
			con = DataBaseManager.Instance.GetConnection();
			// we are only going to use this connection
            // so we can close it after
			isNew = true;
		}

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM quest_stamp_incentives ORDER BY id ;");
        List<QuestStampIncentives> objs = BaseQuestStampIncentivesPeer.FetchAll( qr );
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
	public static void DoInsert(BaseQuestStampIncentives obj, SQLiteConnection con = null){
		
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
                                            "INSERT INTO quest_stamp_incentives (id, quest_id, count, present_id, created_at, updated_at) "
                                            +"VALUES (?, ?, ?, ?, ?, ?)"
                );

            qr.Bind(obj.Id());
            qr.Bind(obj.QuestId());
            qr.Bind(obj.Count());
            qr.Bind(obj.PresentId());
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
	public static void DoUpdate(BaseQuestStampIncentives obj, SQLiteConnection con = null){
		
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
		                               		"UPDATE quest_stamp_incentives SET quest_id = ?, count = ?, present_id = ?, created_at = ?, updated_at = ? WHERE id = ?"
		                               		);
            qr.Bind(obj.QuestId());
            qr.Bind(obj.Count());
            qr.Bind(obj.PresentId());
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
	public static void DoUpsert(BaseQuestStampIncentives obj, SQLiteConnection con = null){
		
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
                                          "INSERT OR REPLACE INTO quest_stamp_incentives (id, quest_id, count, present_id, created_at, updated_at) "
                                          + "VALUES (?, ?, ?, ?, ?, ?)"
                                          );

            qr.Bind(obj.Id());
            qr.Bind(obj.QuestId());
            qr.Bind(obj.Count());
            qr.Bind(obj.PresentId());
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
	/// Null or empty input returns without opening a connection. All rows share one transaction, so
	/// a failure on any row rolls back the whole batch.
	/// </summary>
	public static void DoUpsert(BaseQuestStampIncentives[] objs, SQLiteConnection con = null, System.Action progless = null ) {
		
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
            // Both statements are prepared once and reused. Reset and ClearBindings must run after
            // each Step so that the next Bind starts at the first placeholder again.
            SQLiteQuery deleteQr = new SQLiteQuery(con, "DELETE FROM quest_stamp_incentives WHERE id = ?");
			SQLiteQuery insertQr = new SQLiteQuery(con, 
                                            "INSERT INTO quest_stamp_incentives (id, quest_id, count, present_id, created_at, updated_at) "
                                            + "VALUES (?, ?, ?, ?, ?, ?)"
                                              );

			for(int i = 0; i < objs.Length; i++)
            {
				BaseQuestStampIncentives obj = objs[i];
				
				// delete
				deleteQr.Bind(obj.Id());
				deleteQr.Step();
				deleteQr.Reset();
				deleteQr.ClearBindings();
				
				// insert
				insertQr.Bind(obj.Id());
				insertQr.Bind(obj.QuestId());
				insertQr.Bind(obj.Count());
				insertQr.Bind(obj.PresentId());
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
	public static void DoDelete(BaseQuestStampIncentives obj, SQLiteConnection con = null){
		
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
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM quest_stamp_incentives WHERE id = ?");
            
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
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM quest_stamp_incentives");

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
