/*
 * Reads and writes rows of the optional_equipments table as OptionalEquipments entities through
 * SQLite. The read methods come in pairs: the cached variants check EntityCache first and store
 * what they load, and the WithoutCache variants always query. Every method takes an optional
 * connection. When none is passed, the method opens one from DataBaseManager and closes it before
 * returning, so a caller that passes a connection keeps it and can group several calls on it. Each
 * write method runs its statement in a transaction, rolls back on any exception and rethrows it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DO = System.Diagnostics.Debug;

public class BaseOptionalEquipmentsPeer
    : EntityPeerBase<OptionalEquipments>
{
    // For C# Compatible.
    static Converter<ulong, string> convertInCondition = delegate(ulong i) {
        return i.ToString();
    };
    /// <summary>
    /// Orders entities by ascending Id. RetrieveAll needs it because RetrieveByPKs returns cached
    /// entities ahead of freshly loaded ones.
    /// </summary>
    static Comparison<OptionalEquipments> sortById = delegate(
                                            OptionalEquipments a,
                                            OptionalEquipments b)
    {
        return a.Id().CompareTo(b.Id());
    };
    /// <summary>
    /// Returns the cached entity for pk, or loads the row and caches it. A missing row yields null,
    /// and null is never cached, so every lookup of an absent id goes to the database again.
    /// </summary>
    public static OptionalEquipments RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        OptionalEquipments entity = EntityCache.EntityForKey<OptionalEquipments>(pk);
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
    public static OptionalEquipments RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        OptionalEquipments retval = null;
        // LIMIT 1 stops after the first match on id, so at most one row comes back.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM optional_equipments WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);
        // Fetch builds the entity from the query's row; RetrieveByPK treats a null result as no
        // row.
        retval = Fetch(qr);
        qr.Release();
        // The connection is closed only when this method opened it.
        if (shouldCloseConnection)
            con.Close(false);
        return retval;
    }
    /// <summary>
    /// Returns cached entities first, in the order of pks, followed by the rest in the order the
    /// query returns them. Ids with no row are left out. A cached duplicate id appears twice, but
    /// an uncached duplicate appears once because the IN query returns each row once. Example: pks
    /// {5, 2, 9} with only 2 cached gives [2], followed by 5 and 9 from a single query.
    /// </summary>
    public static List<OptionalEquipments> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0)
        {
            return new List<OptionalEquipments>();
        }
        List<OptionalEquipments> buf = new List<OptionalEquipments>();
        List<ulong> uncachedPks = new List<ulong>();
        // Before connecting to DB, match entity caches.
        foreach (ulong pk in pks)
        {
            OptionalEquipments entity = EntityCache.EntityForKey<OptionalEquipments>(pk);
            if (entity != null)
            {
                buf.Add(entity);
            }
            else
            {
                uncachedPks.Add(pk);
            }
        }
        // When every id was cached, uncachedPks is empty and RetrieveByPKsWithoutCache returns an
        // empty list without opening a connection.
        List<OptionalEquipments> newEntities = RetrieveByPKsWithoutCache(uncachedPks.ToArray(), con);
        buf.AddRange(newEntities);
        foreach (OptionalEquipments buf_entity in newEntities)
        {
            // Cached under the id read back from the row, so later RetrieveByPK calls for that id
            // hit the cache.
            EntityCache.SetEntityForKey(buf_entity, buf_entity.Id());
        }
        return buf;
    }
    /// <summary>
    /// Loads all listed ids in one query and neither reads nor fills the cache. Null or empty input
    /// returns an empty list before any connection is opened.
    /// </summary>
    public static List<OptionalEquipments> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null  ||  pks.Length <= 0)
        {
            return new List<OptionalEquipments>();
        }

        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        // The ids are ulong values, so each converted string holds only digits; {3, 10} becomes
        // "IN (3,10)".
        string[] ids = Array.ConvertAll(pks, convertInCondition);
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM optional_equipments WHERE id IN (" + string.Join(",",ids) + ") ;");

        List<OptionalEquipments> buf = FetchAll(qr);
        qr.Release();
        qr = null;
        if (shouldCloseConnection)
            con.Close(false);
        return buf;
    }
    /// <summary>
    /// Returns every row sorted by id. The first call reads the id column, stores that id array
    /// under RETRIEVE_ALL_CACHE_KEY, and loads entities through RetrieveByPKs. Later calls reuse
    /// the stored array and do not read the id list from the table again.
    /// </summary>
    public static List<OptionalEquipments> RetrieveAll(SQLiteConnection con = null)
    {
        ulong[] pks = EntityCache.PrimaryKeyArrayForKey<OptionalEquipments>(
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
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM optional_equipments ;");
            while (qr.Step())
            {
                // The column is read as a signed long and cast to ulong.
                pksList.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;
            pks = pksList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<OptionalEquipments>(
                    pks,
                    RETRIEVE_ALL_CACHE_KEY);
            if (shouldCloseConnection)
            {
                con.Close(false);
                // Set to null after closing so that RetrieveByPKs below opens its own connection
                // instead of receiving the closed one.
                con = null;
            }
        }
        List<OptionalEquipments> buf = RetrieveByPKs(pks, con);
        // Sorting is needed because RetrieveByPKs places cached entities ahead of newly loaded
        // ones.
        buf.Sort(sortById);
        return buf;
    }
    /// <summary>
    /// Reads every row in one query ordered by id, and bypasses the cache for both reading and
    /// writing.
    /// </summary>
    public static List<OptionalEquipments> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM optional_equipments ORDER BY id ;");

        List<OptionalEquipments> buf = FetchAll(qr);
        qr.Release();
        qr = null;
        if (shouldCloseConnection)
            con.Close(false);
        return buf;
    }

    /// <summary>
    /// Inserts a new row holding every column of obj, in a transaction on the given connection or a
    /// fresh one.
    /// </summary>
    public static void DoInsert(BaseOptionalEquipments obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO optional_equipments (id, player_id, stock_equipment_id, equipment_type, number, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            // The binds follow the column list, id first, so each value lands on its matching
            // placeholder.
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.StockEquipmentId());
            qr.Bind(obj.EquipmentType());
            qr.Bind(obj.Number());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Step();
            qr.Release();;
            con.Commit();
        }
        catch (Exception e)
        {
            // After the rollback, a connection this method opened is closed with true before the
            // exception is rethrown; the success path closes with false.
            con.RollBack();

            if (shouldCloseConnection)
                con.Close(true);
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    /// <summary>
    /// Writes every column except id to the row whose id equals obj.Id(). SQLite's UPDATE changes
    /// no rows when that id is absent.
    /// </summary>
    public static void DoUpdate(BaseOptionalEquipments obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE optional_equipments SET player_id = ?, stock_equipment_id = ?, equipment_type = ?, number = ?, created_at = ?, updated_at = ? WHERE id = ?");
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.StockEquipmentId());
            qr.Bind(obj.EquipmentType());
            qr.Bind(obj.Number());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            // Id is bound last because the WHERE placeholder comes after the six SET placeholders.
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
            throw e;
        }
        if (shouldCloseConnection)
            con.Close(false);
    }
    /// <summary>
    /// INSERT OR REPLACE writes the row whether or not the id exists; on a key conflict SQLite
    /// removes the old row and inserts this one.
    /// </summary>
    public static void DoUpsert(BaseOptionalEquipments obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO optional_equipments (id, player_id, stock_equipment_id, equipment_type, number, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            qr.Bind(obj.Id());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.StockEquipmentId());
            qr.Bind(obj.EquipmentType());
            qr.Bind(obj.Number());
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
    public static void DoUpsert(BaseOptionalEquipments[] objs, SQLiteConnection con = null, Action progless = null)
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
                "DELETE FROM optional_equipments WHERE id = ?"
            );
            string debugInsertSqlStatement;
            SQLiteQuery qrIst = new SQLiteQuery(con,
                "INSERT INTO optional_equipments (id, player_id, stock_equipment_id, equipment_type, number, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)"
            );
            foreach (BaseOptionalEquipments obj in objs)
            {
                // Deleting by id and then inserting gives each object the same effect as INSERT OR
                // REPLACE.
                qrDel.Bind(obj.Id());
                qrDel.Step();
                // Reset and ClearBindings return the statement to an unbound state, so the next
                // object's binds start again from the first placeholder.
                qrDel.Reset();
                qrDel.ClearBindings();
                qrIst.Bind(obj.Id());
                qrIst.Bind(obj.PlayerId());
                qrIst.Bind(obj.StockEquipmentId());
                qrIst.Bind(obj.EquipmentType());
                qrIst.Bind(obj.Number());
                qrIst.Bind(obj.CreatedAt());
                qrIst.Bind(obj.UpdatedAt());
                qrIst.Step();
                qrIst.Reset();
                qrIst.ClearBindings();
                if (progless != null)
                {
                    // Called once per object after its insert, so with n objects it runs n times.
                    progless();
                }
            }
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
    /// Removes the row whose id equals obj.Id(); no other field of obj is used.
    /// </summary>
    public static void DoDelete(BaseOptionalEquipments obj, SQLiteConnection con = null)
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
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM optional_equipments WHERE id = ?");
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
    /// Removes every row of optional_equipments in one statement; this method clears no EntityCache
    /// entries.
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
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM optional_equipments");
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
