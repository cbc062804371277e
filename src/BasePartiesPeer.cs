/*
 * Loads and stores Parties entities in the parties table of the SQLite database. The retrieval
 * methods layer EntityCache over the queries: lookups by one or many ids check the cache before
 * the database, and RetrieveAll also caches the list of all ids. Each method accepts an optional
 * open connection; when given none, it opens one from DataBaseManager and closes it itself. Writes
 * bind the nine columns of BaseParties in a transaction that is rolled back on any exception
 * before the exception is rethrown, and BaseParties.Delete, Replace and DoSave call these writers
 * with their own connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DO = System.Diagnostics.Debug;

public class BasePartiesPeer
    : EntityPeerBase<Parties>
{
    // For C# Compatible.
    static Converter<ulong, string> convertInCondition = delegate(ulong i) {
        return i.ToString();
    };
    /// <summary>
    /// Gives ascending id order, used by RetrieveAll after cached and loaded entities are merged.
    /// </summary>
    static Comparison<Parties> sortById = delegate(
                                            Parties a,
                                            Parties b)
    {
        return a.Id().CompareTo(b.Id());
    };
    /// <summary>
    /// A cache hit returns the cached object itself. On a miss the row is loaded and, if found,
    /// cached under pk; absent ids return null and are not cached.
    /// </summary>
    public static Parties RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        Parties entity = EntityCache.EntityForKey<Parties>(pk);
        if (entity == null)
        {
            entity = RetrieveByPKWithoutCache(pk, con);
            if (entity != null)
            {
                EntityCache.SetEntityForKey(entity, pk);
            }
        }
        return entity;
    }
    public static Parties RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        Parties retval = null;
        // The id is passed as a bound parameter, not put into the SQL text.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM parties WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);
        retval = Fetch(qr);
        qr.Release();
        // Closed only when the connection was opened above; a caller's connection stays open.
        if (shouldCloseConnection)
            con.Close(false);
        return retval;
    }
    /// <summary>
    /// Splits pks into cached hits and misses, fetches all misses with one query and caches each
    /// loaded entity. The list holds the hits in pks order, followed by the loaded rows, and ids
    /// without a row are dropped. Example: pks {4, 8} with 8 cached returns [8, 4].
    /// </summary>
    public static List<Parties> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<Parties>();
        }
        List<Parties> buf = new List<Parties>();
        List<ulong> uncachedPks = new List<ulong>();
        // Before connecting to DB, match entity caches.
        foreach (ulong pk in pks)
        {
            Parties entity = EntityCache.EntityForKey<Parties>(pk);
            if (entity != null)
            {
                buf.Add(entity);
            }
            else
            {
                uncachedPks.Add(pk);
            }
        }
        // Passing the caller's con through keeps the whole lookup on one connection when one is
        // given.
        List<Parties> newEntities = RetrieveByPKsWithoutCache(uncachedPks.ToArray(), con);
        buf.AddRange(newEntities);
        foreach (Parties buf_entity in newEntities)
        {
            EntityCache.SetEntityForKey(buf_entity, buf_entity.Id());
        }
        return buf;
    }
    /// <summary>
    /// Null or empty pks return an empty list without touching the connection. Otherwise all ids go
    /// into one IN clause, and the cache is neither read nor written.
    /// </summary>
    public static List<Parties> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null  ||  pks.Length <= 0)
        {
            return new List<Parties>();
        }

        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        string[] ids = Array.ConvertAll(pks, convertInCondition);
        // An IN list matches each row once, so duplicate ids in pks load that row only once.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM parties WHERE id IN (" + string.Join(",",ids) + ") ;");

        List<Parties> buf = FetchAll(qr);
        qr.Release();
        qr = null;
        if (shouldCloseConnection)
            con.Close(false);
        return buf;
    }
    /// <summary>
    /// Returns a sorted list of every party. The id list is read from the table only when no array
    /// is stored under RETRIEVE_ALL_CACHE_KEY. Entities then come through RetrieveByPKs, so cached
    /// objects are reused and missing ones are loaded in one query.
    /// </summary>
    public static List<Parties> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<Parties>(
                RETRIEVE_ALL_CACHE_KEY);
        if (pks == null)
        {
            bool shouldCloseConnection = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                shouldCloseConnection = true;
            }
            List<ulong> pksList = new List<ulong>();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM parties ;");
            while (qr.Step())
            {
                pksList.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;
            // An empty table gives an empty array, and RetrieveByPKs then returns an empty list.
            pks = pksList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<Parties>(
                    pks,
                    RETRIEVE_ALL_CACHE_KEY);
            if (shouldCloseConnection)
            {
                con.Close(false);
                // Set to null so that RetrieveByPKs does not receive the closed connection and
                // opens a fresh one when it has ids to load.
                con = null;
            }
        }
        List<Parties> buf = RetrieveByPKs(pks, con);
        buf.Sort(sortById);
        return buf;
    }
    public static List<Parties> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }

        // The ordering is done in SQL here, so no sort step follows.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM parties ORDER BY id ;");

        List<Parties> buf = FetchAll(qr);
        qr.Release();
        qr = null;
        if (shouldCloseConnection)
            con.Close(false);
        return buf;
    }

    /// <summary>
    /// Inserts obj as a new row with all nine columns, taking the id from obj.
    /// </summary>
    public static void DoInsert(BaseParties obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try
        {
            string debugSqlStatement;
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO parties (id, player_id, number, name, player_unit1_id, player_unit2_id, player_unit3_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.Number());
            // Name() is bound instead of the field, so a null name is stored as an empty string.
            qr.Bind(obj.Name());
            qr.Bind(obj.PlayerUnit1Id());
            qr.Bind(obj.PlayerUnit2Id());
            qr.Bind(obj.PlayerUnit3Id());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();;
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();

            if (shouldCloseConnection)
                con.Close(true);
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    /// <summary>
    /// Overwrites the eight non-key columns of the row matching obj.Id(); created_at is written
    /// too, taken from obj.
    /// </summary>
    public static void DoUpdate(BaseParties obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try
        {
            string debugSqlStatement;
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE parties SET player_id = ?, number = ?, name = ?, player_unit1_id = ?, player_unit2_id = ?, player_unit3_id = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.Number());
            qr.Bind(obj.Name());
            qr.Bind(obj.PlayerUnit1Id());
            qr.Bind(obj.PlayerUnit2Id());
            qr.Bind(obj.PlayerUnit3Id());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            // The id goes last to fill the WHERE placeholder that follows the eight SET values.
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();;
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();

            if (shouldCloseConnection)
                con.Close(true);
            // The caught exception is rethrown after the rollback and the optional close.
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    /// <summary>
    /// INSERT OR REPLACE lets this succeed whether or not a row with obj.Id() exists.
    /// </summary>
    public static void DoUpsert(BaseParties obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try
        {
            string debugSqlStatement;
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO parties (id, player_id, number, name, player_unit1_id, player_unit2_id, player_unit3_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.Number());
            qr.Bind(obj.Name());
            qr.Bind(obj.PlayerUnit1Id());
            qr.Bind(obj.PlayerUnit2Id());
            qr.Bind(obj.PlayerUnit3Id());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();;
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();

            if (shouldCloseConnection)
                con.Close(true);
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    // For reduce the prepare statements.
    public static void DoUpsert(BaseParties[] objs, SQLiteConnection con = null, Action progless = null)
    {
        if (objs == null || objs.Length <= 0)
        {
            return;
        }
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try
        {
            string debugSqlStatement;
            SQLiteQuery qrDel = new SQLiteQuery(con,
                "DELETE FROM parties WHERE id = ?"
            );
            string debugInsertSqlStatement;
            SQLiteQuery qrIst = new SQLiteQuery(con,
                "INSERT INTO parties (id, player_id, number, name, player_unit1_id, player_unit2_id, player_unit3_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)"
            );
            foreach (BaseParties obj in objs)
            {
                qrDel.Bind(obj.Id());
                qrDel.Step();
                // Reset and ClearBindings let the same prepared statement run again with fresh
                // values for the next object.
                qrDel.Reset();
                qrDel.ClearBindings();
                qrIst.Bind(obj.Id());
                qrIst.Bind(obj.PlayerId());
                qrIst.Bind(obj.Number());
                qrIst.Bind(obj.Name());
                qrIst.Bind(obj.PlayerUnit1Id());
                qrIst.Bind(obj.PlayerUnit2Id());
                qrIst.Bind(obj.PlayerUnit3Id());
                qrIst.Bind(obj.CreatedAt());
                qrIst.Bind(obj.UpdatedAt());
                qrIst.Step();
                qrIst.Reset();
                qrIst.ClearBindings();
                if (progless != null)
                {
                    // Invoked after each object's insert, so for three objects it runs three
                    // times.
                    progless();
                }
            }
            // The statements are released only after the loop, so one pair serves every object.
            qrDel.Release();
            qrIst.Release();;
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();

            if (shouldCloseConnection)
                con.Close(true);
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    /// <summary>
    /// Deletes the row with obj.Id(). BaseParties.Delete calls this and then removes the cache
    /// entry itself.
    /// </summary>
    public static void DoDelete(BaseParties obj, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try
        {
            string debugSqlStatement;
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM parties WHERE id = ?");
            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();

            if (shouldCloseConnection)
                con.Close(true);
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    /// <summary>
    /// Empties the parties table in one statement; cached entities and the cached id list are not
    /// touched here.
    /// </summary>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        con.BeginTransaction();
        try
        {
            string debugSqlStatement;
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM parties");
            qr.Step();
            qr.Release();
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();

            if (shouldCloseConnection)
                con.Close(true);
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
}
