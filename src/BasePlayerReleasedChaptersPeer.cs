/*
 * Reads and writes player_released_chapters rows as PlayerReleasedChapters objects. Single-key and
 * multi-key reads look in EntityCache before querying and cache what they load, while the
 * WithoutCache variants go straight to SQL. A connection passed in is never closed here; one
 * obtained from DataBaseManager.Instance is closed after the work. Writes run in a transaction
 * that is committed on success, or rolled back before the exception is rethrown.
 */
using System;
using System.Collections.Generic;

// Row to object representation
public class BasePlayerReleasedChaptersPeer : EntityPeerBase<PlayerReleasedChapters>
{
    /// <summary>
    /// Renders a key as decimal text for the IN list; key 12 becomes "12".
    /// </summary>
    private static Converter<ulong, string> conv = (ulong i) => i.ToString();
    /// <summary>
    /// Ascending Id order. RetrieveAll applies it because the lists RetrieveByPKs builds are not in
    /// key order.
    /// </summary>
    private static Comparison<PlayerReleasedChapters> sorter = (PlayerReleasedChapters a, PlayerReleasedChapters b) => { return a.Id().CompareTo(b.Id()); };
		
    /// <summary>
    /// Only found rows are cached, so an absent key is queried again on every call.
    /// </summary>
    public static PlayerReleasedChapters RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        PlayerReleasedChapters ret = EntityCache.EntityForKey<PlayerReleasedChapters>(pk);
        if (ret == null)
        {
            ret = RetrieveByPKWithoutCache(pk, con);
            if (ret != null)
            {
                EntityCache.SetEntityForKey<PlayerReleasedChapters>(ret, pk);
            }
        }
        return ret;
    }

    /// <summary>
    /// Whether the row exists or not, the query is released before a self-opened connection is
    /// closed.
    /// </summary>
    public static PlayerReleasedChapters RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool readClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            readClose = true;
        }
				
        PlayerReleasedChapters ret = null;
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_released_chapters WHERE id = ? LIMIT 1 ;");
        qr.Bind (pk);
        ret = Fetch (qr);
        qr.Release ();
				
        if (readClose)
        {
            con.Close();
        }
				
        return ret;
    }


    /// <summary>
    /// With pks {2, 6, 8} and only 6 cached, the result starts with 6, followed by 2 and 8 in the
    /// order the query returns them. Every loaded row is then cached under its own Id. Keys with no
    /// row are omitted, and a key listed twice but loaded appears once.
    /// </summary>
    public static List<PlayerReleasedChapters> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<PlayerReleasedChapters>();
        }
        List<PlayerReleasedChapters> ret = new List<PlayerReleasedChapters>();
        List<ulong> missingIds = new List<ulong>();
		
        foreach (ulong pk in pks)
        {
            PlayerReleasedChapters o = EntityCache.EntityForKey<PlayerReleasedChapters>(pk);
            if (o != null)
            {
                ret.Add(o);
            }
            else
            {
                missingIds.Add(pk);
            }
        }
		
        List<PlayerReleasedChapters> others = RetrieveByPKsWithoutCache(missingIds.ToArray(), con);
        ret.AddRange(others);
        foreach (PlayerReleasedChapters o in others)
        {
            EntityCache.SetEntityForKey<PlayerReleasedChapters>(o, o.Id());
        }
		
        return ret;
    }

    /// <summary>
    /// An empty key array returns before a connection is opened, which lets RetrieveByPKs pass an
    /// empty miss list when every key was cached.
    /// </summary>
    public static List<PlayerReleasedChapters> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<PlayerReleasedChapters>();
        }
        bool readClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            readClose = true;
        }
				
        string[] whereArr = Array.ConvertAll<ulong, string>(pks, conv);
			
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_released_chapters WHERE id IN (" + String.Join(",", whereArr) + ") ;");
				
        List<PlayerReleasedChapters> ret = FetchAll(qr);
				
        qr.Release();
        qr = null;
				
        if (readClose)
        {
            con.Close();
        }
        return ret;
    }

    /// <summary>
    /// The first call stores the full id list; later calls reuse it and only fetch entities for ids
    /// missing from EntityCache.
    /// </summary>
    public static List<PlayerReleasedChapters> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] v = EntityCache.PrimaryKeyArrayForKey<PlayerReleasedChapters>(RETRIEVE_ALL_CACHE_KEY);
        if (v == null)
        {
            bool readClose = false;
            if (con == null) 
            {
                con = DataBaseManager.Instance.GetConnection();
                readClose = true;
            }
            List<ulong> idholder = new List<ulong>();
				
            SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM player_released_chapters ;");
            while(qr.Step())
            {
                idholder.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;
            v = idholder.ToArray();
				
            EntityCache.SetPrimaryKeyArrayForKey<PlayerReleasedChapters>(v, RETRIEVE_ALL_CACHE_KEY);
            if (readClose) {
                con.Close ();
                // Nulling the closed connection lets RetrieveByPKs obtain a fresh one for its
                // misses.
                con = null;
            }
        }
			
        List<PlayerReleasedChapters> ret = RetrieveByPKs(v, con);
        ret.Sort(sorter);

        return ret;
    }

    /// <summary>
    /// One query returns every row sorted by id; the cache is neither read nor filled.
    /// </summary>
    public static List<PlayerReleasedChapters> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool readClose = false;
        if (con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            readClose = true;
        }
            
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_released_chapters ORDER BY id ;");
        List<PlayerReleasedChapters> ret = FetchAll(qr);
        qr.Release();
        qr = null;
        if (readClose) 
        {
            con.Close();
        }
			
        return ret;
    }

    /// <summary>
    /// Placeholders and Bind calls run in the same column order, id first.
    /// </summary>
    public static void DoInsert(BasePlayerReleasedChapters obj, SQLiteConnection con = null)
    {
        bool writeClose = false;
        if (con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            writeClose = true;
        }

        con.BeginTransaction();
        try 
        {
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO player_released_chapters (id, player_id, chapter_id, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id()) ;
            qr.Bind(obj.PlayerId()) ;
            qr.Bind(obj.ChapterId()) ;
            qr.Bind(obj.StartsAt()) ;
            // Timestamps are bound as raw millisecond counts.
            qr.Bind(obj.EndsAt()) ;
            qr.Bind(obj.CreatedAt()) ;
            qr.Bind(obj.UpdatedAt()) ;

            qr.Step();
            qr.Release();
				
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if (writeClose)
            {
                con.Close(true);
            }
            throw e;
        }
        if (writeClose) 
        {
            con.Close();
        }
    }

        
    /// <summary>
    /// The six SET values are bound first and id last, to match the WHERE placeholder. If no row
    /// matches, nothing changes.
    /// </summary>
    public static void DoUpdate(BasePlayerReleasedChapters obj, SQLiteConnection con = null)
    {
        bool writeClose = false;
        if (con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            writeClose = true;
        }

        con.BeginTransaction();
        try 
        {
            SQLiteQuery qr = new SQLiteQuery (con, "UPDATE player_released_chapters SET player_id = ?, chapter_id = ?, starts_at = ?, ends_at = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.PlayerId()) ;
            qr.Bind(obj.ChapterId()) ;
            qr.Bind(obj.StartsAt()) ;
            qr.Bind(obj.EndsAt()) ;
            qr.Bind(obj.CreatedAt()) ;
            qr.Bind(obj.UpdatedAt()) ;
            qr.Bind(obj.Id()) ;

            qr.Step();
            qr.Release();

            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if (writeClose)
            {
                con.Close(true);
            }
            throw e;
        }
        if (writeClose)
        {
            con.Close();
        }
    }

    /// <summary>
    /// INSERT OR REPLACE overwrites a row with the same id, or adds one if none exists.
    /// </summary>
    public static void DoUpsert(BasePlayerReleasedChapters obj, SQLiteConnection con = null)
    {
        bool writeClose = false;
        if (con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            writeClose = true;
        }

        con.BeginTransaction();
        try 
        {
            SQLiteQuery qr = new SQLiteQuery (con, 
            "INSERT OR REPLACE INTO player_released_chapters (id, player_id, chapter_id, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.ChapterId());
            qr.Bind(obj.StartsAt());
            qr.Bind(obj.EndsAt());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());

            qr.Step();
            qr.Release();

            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if (writeClose)
            {
                con.Close(true);
            }
            throw e;
        }
        if (writeClose)
        {
            con.Close();
        }
    }
    // This method is slow because it deletes and inserts each row;
    // Don't use when the list is too big
    public static void DoUpsert(BasePlayerReleasedChapters [] objs, SQLiteConnection con = null, Action progless = null)
    {
        // Nothing to write: returns before opening a connection or beginning a transaction.
        if (objs == null || objs.Length <= 0)
        {
            return;
        }
        bool writeClose = false;
        if (con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            writeClose = true;
        }

        con.BeginTransaction();
        try 
        {
            // The delete and insert statements are prepared once; each iteration resets them and
            // clears their bindings.
            SQLiteQuery delQ = new SQLiteQuery ( con, "DELETE FROM player_released_chapters WHERE id = ?" );

            SQLiteQuery upQ = new SQLiteQuery ( con, "INSERT INTO player_released_chapters (id, player_id, chapter_id, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)" );

            for (int i = 0; i < objs.Length; i++)
            {
                BasePlayerReleasedChapters obj = objs[i];
                // Each object's old row is deleted before its new row is inserted. If id 9 occurs
                // twice in objs, the later object's values remain.
                delQ.Bind(obj.Id()) ;
                delQ.Step();
                delQ.Reset();
                delQ.ClearBindings();

                upQ.Bind(obj.Id()) ;
                upQ.Bind(obj.PlayerId()) ;
                upQ.Bind(obj.ChapterId()) ;
                upQ.Bind(obj.StartsAt()) ;
                upQ.Bind(obj.EndsAt()) ;
                upQ.Bind(obj.CreatedAt()) ;
                upQ.Bind(obj.UpdatedAt()) ;

                upQ.Step();
                upQ.Reset();
                upQ.ClearBindings();

                // Called after every written row, so it runs objs.Length times on success; a later
                // failure still rolls back all rows.
                if (progless != null) {
                    progless();
                }
            }

            delQ.Release();
            upQ.Release();
				
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if (writeClose) 
            {
                con.Close(true);
            }
            throw e;
        }
        if (writeClose) 
        {
            con.Close();
        }
    }

    /// <summary>
    /// Deletes the row with obj.Id(); the object's own flags and EntityCache are untouched here.
    /// </summary>
    public static void DoDelete(BasePlayerReleasedChapters obj, SQLiteConnection con = null)
    {
        bool writeClose = false;
        if (con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            writeClose = true;
        }

        con.BeginTransaction();
        try 
        {
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_released_chapters WHERE id = ?" );
            qr.Bind(obj.Id()) ;

            qr.Step();
            qr.Release();
				
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if (writeClose)
            {
                con.Close(true);
            }
            throw e;
        }
        if (writeClose)
        {
            con.Close();
        }
    }

    /// <summary>
    /// Clears every row in one statement. Cached entities and the cached id list are not cleared
    /// here.
    /// </summary>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool writeClose = false;
        if (con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            writeClose = true;
        }
        
        con.BeginTransaction();
        try 
        {
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_released_chapters");

            qr.Step();
            qr.Release();
				
            con.Commit();
        }
        catch(Exception e)
        {
            con.RollBack();
            if (writeClose) 
            {
                con.Close(true);
            }
            throw e;
        }
        if (writeClose)
        {
            con.Close();
        }
    }
}
