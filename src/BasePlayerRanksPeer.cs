/*
 * Maps the player_ranks table to PlayerRanks objects through static SQLite helpers. Reads come in
 * pairs: the cached forms consult EntityCache first and store what they load, while the
 * WithoutCache forms query the table directly. Every method takes an optional connection; when
 * none is given it opens one from DataBaseManager.Instance and closes it at the end of its normal
 * path, while a caller's connection is left open. Each write that runs a statement wraps it in
 * BeginTransaction and Commit, and on an exception rolls back, closes a connection it opened with
 * Close(true), and rethrows.
 */
using System;
using System.Collections.Generic;

// Row to object representation
public class BasePlayerRanksPeer : EntityPeerBase<PlayerRanks>
{
    /// <summary>
    /// Turns each key into its decimal text so the keys can be spliced into an IN list; keys {3, 7}
    /// become "3,7".
    /// </summary>
    private static Converter<ulong, string> conv = (ulong i) => i.ToString();
    /// <summary>
    /// Orders entities by ascending Id; RetrieveAll needs it because RetrieveByPKs places cache
    /// hits ahead of freshly loaded rows.
    /// </summary>
    private static Comparison<PlayerRanks> sorter = (PlayerRanks a, PlayerRanks b) => { return a.Id().CompareTo(b.Id()); };
		
    /// <summary>
    /// A missing row yields null and nothing is cached, so repeated lookups of an absent key query
    /// the table each time.
    /// </summary>
    public static PlayerRanks RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        PlayerRanks ret = EntityCache.EntityForKey<PlayerRanks>(pk);
        if (ret == null)
        {
            ret = RetrieveByPKWithoutCache(pk, con);
            if (ret != null)
            {
                EntityCache.SetEntityForKey<PlayerRanks>(ret, pk);
            }
        }
        return ret;
    }

    /// <summary>
    /// The connection is closed here only if this method opened it; LIMIT 1 keeps the query to at
    /// most one row.
    /// </summary>
    public static PlayerRanks RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool readClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            readClose = true;
        }
				
        PlayerRanks ret = null;
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_ranks WHERE id = ? LIMIT 1 ;");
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
    /// Cache hits are added in pks order and misses are loaded in one query, appended after them
    /// and then cached under their own Id, so with pks {4, 9} and only 9 cached, 9 comes first.
    /// Keys with no row are absent. A repeated key appears once per occurrence when cached but only
    /// once when loaded, and when every key is cached no query runs.
    /// </summary>
    public static List<PlayerRanks> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<PlayerRanks>();
        }
        List<PlayerRanks> ret = new List<PlayerRanks>();
        List<ulong> missingIds = new List<ulong>();
		
        foreach (ulong pk in pks)
        {
            PlayerRanks o = EntityCache.EntityForKey<PlayerRanks>(pk);
            if (o != null)
            {
                ret.Add(o);
            }
            else
            {
                missingIds.Add(pk);
            }
        }
		
        List<PlayerRanks> others = RetrieveByPKsWithoutCache(missingIds.ToArray(), con);
        ret.AddRange(others);
        foreach (PlayerRanks o in others)
        {
            EntityCache.SetEntityForKey<PlayerRanks>(o, o.Id());
        }
		
        return ret;
    }

    /// <summary>
    /// With pks {3, 7} the statement reads WHERE id IN (3,7). With no ORDER BY, rows come back in
    /// whatever order SQLite returns them.
    /// </summary>
    public static List<PlayerRanks> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<PlayerRanks>();
        }
        bool readClose = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            readClose = true;
        }
				
        string[] whereArr = Array.ConvertAll<ulong, string>(pks, conv);
			
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_ranks WHERE id IN (" + String.Join(",", whereArr) + ") ;");
				
        List<PlayerRanks> ret = FetchAll(qr);
				
        qr.Release();
        qr = null;
				
        if (readClose)
        {
            con.Close();
        }
        return ret;
    }

    /// <summary>
    /// Only the id list is cached, under RETRIEVE_ALL_CACHE_KEY. While that list is cached the
    /// table is not asked for ids again, so the result covers exactly those cached ids.
    /// </summary>
    public static List<PlayerRanks> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] v = EntityCache.PrimaryKeyArrayForKey<PlayerRanks>(RETRIEVE_ALL_CACHE_KEY);
        if (v == null)
        {
            bool readClose = false;
            if (con == null) 
            {
                con = DataBaseManager.Instance.GetConnection();
                readClose = true;
            }
            List<ulong> idholder = new List<ulong>();
				
            SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM player_ranks ;");
            while(qr.Step())
            {
                idholder.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;
            v = idholder.ToArray();
				
            EntityCache.SetPrimaryKeyArrayForKey<PlayerRanks>(v, RETRIEVE_ALL_CACHE_KEY);
            if (readClose) {
                con.Close ();
                // Cleared after closing so RetrieveByPKs below opens its own connection for cache
                // misses instead of receiving a closed one.
                con = null;
            }
        }
			
        List<PlayerRanks> ret = RetrieveByPKs(v, con);
        ret.Sort(sorter);

        return ret;
    }

    /// <summary>
    /// Bypasses EntityCache entirely: the SQL already orders rows by id, and nothing loaded here is
    /// cached.
    /// </summary>
    public static List<PlayerRanks> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool readClose = false;
        if (con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            readClose = true;
        }
            
        SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_ranks ORDER BY id ;");
        List<PlayerRanks> ret = FetchAll(qr);
        qr.Release();
        qr = null;
        if (readClose) 
        {
            con.Close();
        }
			
        return ret;
    }

    /// <summary>
    /// The Bind calls follow the column order of the INSERT. A caller's connection stays open
    /// whether the insert succeeds or fails.
    /// </summary>
    public static void DoInsert(BasePlayerRanks obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO player_ranks (id, rank, max_friend, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
            qr.Bind(obj.Id()) ;
            qr.Bind(obj.Rank()) ;
            qr.Bind(obj.MaxFriend()) ;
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
    /// Id is bound last because the WHERE placeholder follows the four SET placeholders. If no row
    /// has this id, the statement changes nothing.
    /// </summary>
    public static void DoUpdate(BasePlayerRanks obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery (con, "UPDATE player_ranks SET rank = ?, max_friend = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.Rank()) ;
            qr.Bind(obj.MaxFriend()) ;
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
    /// With INSERT OR REPLACE, SQLite first removes any existing row that conflicts on a unique
    /// constraint such as the primary key, so the row ends up holding exactly the object's values.
    /// </summary>
    public static void DoUpsert(BasePlayerRanks obj, SQLiteConnection con = null)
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
            "INSERT OR REPLACE INTO player_ranks (id, rank, max_friend, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.Rank());
            qr.Bind(obj.MaxFriend());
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
    public static void DoUpsert(BasePlayerRanks [] objs, SQLiteConnection con = null, Action progless = null)
    {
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
            // Both statements are built once and reused; Reset and ClearBindings after each Step
            // let the next object bind fresh values.
            SQLiteQuery delQ = new SQLiteQuery ( con, "DELETE FROM player_ranks WHERE id = ?" );

            SQLiteQuery upQ = new SQLiteQuery ( con, "INSERT INTO player_ranks (id, rank, max_friend, created_at, updated_at) VALUES (?, ?, ?, ?, ?)" );

            for (int i = 0; i < objs.Length; i++)
            {
                BasePlayerRanks obj = objs[i];
                // Delete-then-insert per object means that for two objects with id 5, the second
                // delete removes the first insert, so the later object wins.
                delQ.Bind(obj.Id()) ;
                delQ.Step();
                delQ.Reset();
                delQ.ClearBindings();

                upQ.Bind(obj.Id()) ;
                upQ.Bind(obj.Rank()) ;
                upQ.Bind(obj.MaxFriend()) ;
                upQ.Bind(obj.CreatedAt()) ;
                upQ.Bind(obj.UpdatedAt()) ;

                upQ.Step();
                upQ.Reset();
                upQ.ClearBindings();

                // Runs once per object after its row is written, objs.Length times in a full run;
                // an exception rolls back every row written so far.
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
    /// Removes only the row whose id equals obj.Id(); EntityCache is not touched here.
    /// </summary>
    public static void DoDelete(BasePlayerRanks obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_ranks WHERE id = ?" );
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
    /// Empties the whole table in one statement. Cached entities and id lists are left as they
    /// were.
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
            SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_ranks");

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
