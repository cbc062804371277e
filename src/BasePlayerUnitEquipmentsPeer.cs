/*
 * Reads and writes rows of the player_unit_equipments table as PlayerUnitEquipments objects. Keyed
 * reads check EntityCache first, query SQL only for misses and cache whatever rows come back. The
 * WithoutCache variants skip the cache entirely. RetrieveAll caches the full id list under
 * RETRIEVE_ALL_CACHE_KEY, then loads rows through the keyed path. Each write method runs its SQL
 * in a transaction on the connection, rolls back and rethrows on failure, and none of them updates
 * or evicts cache entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BasePlayerUnitEquipmentsPeer : EntityPeerBase<PlayerUnitEquipments>
{
    public BasePlayerUnitEquipmentsPeer()
    {

    }

    public static PlayerUnitEquipments RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
    {
        // A cache hit is returned without using the connection, so con may be null or go unused
        // here.
        PlayerUnitEquipments obj = EntityCache.EntityForKey<PlayerUnitEquipments>(pk);
        
        if (obj == null)
        {
            obj = RetrieveByPKWithoutCache(pk, con);
            
            // Only found rows are cached, so a missing id is looked up in the database again on
            // every call.
            if (obj != null)
            {
                EntityCache.SetEntityForKey<PlayerUnitEquipments>(obj, pk);
            }
        }
        
        return obj;
    }
    
    public static PlayerUnitEquipments RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
    {
        // When the caller passes no connection, one is opened here and closed before returning. A
        // caller's connection is left open so it can be shared across calls and transactions. The
        // same pattern recurs in every method below.
        bool shouldCloseCon = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseCon = true;
        }
        
        PlayerUnitEquipments __result = null;

        // The key is bound as a parameter, and LIMIT 1 caps the result at one row.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_unit_equipments WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);

        __result = Fetch(qr);
        qr.Release();

        if (shouldCloseCon)
        {
            con.Close();
        }
        
        return __result;
    }
    
    public static List<PlayerUnitEquipments> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
    {
        // Null or empty input returns a new empty list without touching the cache or the database.
        if (pks == null || pks.Length <= 0)
        {
            return new List<PlayerUnitEquipments>();
        }
        
        List<PlayerUnitEquipments> results = new List<PlayerUnitEquipments>();
        List<UInt64> unCachedPKs = new List<UInt64>();
        // Ids are split into cache hits and misses, and only the misses go to the database in one
        // batched query. A cached id listed twice appears twice in the result, while an uncached
        // duplicate comes back once because IN matches each row only once.
        foreach (UInt64 id in pks)
        {
            PlayerUnitEquipments obj = EntityCache.EntityForKey<PlayerUnitEquipments>(id);
            if (obj != null)
            {
            	results.Add(obj);
            }
            else
            {
            	unCachedPKs.Add(id);
            }
        }
        
        // The result holds cache hits in input order followed by database rows in query order, so
        // callers that need an order must sort, as RetrieveAll does. Ids with no row are simply
        // absent.
        List<PlayerUnitEquipments> unCachedResults = RetrieveByPKsWithoutCache(unCachedPKs.ToArray(), con);
        
        results.AddRange(unCachedResults);
        
        foreach (PlayerUnitEquipments obj in unCachedResults)
        {
           EntityCache.SetEntityForKey<PlayerUnitEquipments>(obj, obj.Id());
        }
        
        return results;
    }
    
    public static List<PlayerUnitEquipments> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
    {
        if(pks == null || pks.Length <= 0)
        {
            return new List<PlayerUnitEquipments>();
        }
        
        bool shouldCloseCon = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseCon = true;
        }
        
        // Each key is written as decimal digits and joined into the IN list; for example {5, 9}
        // becomes IN (5,9).
        string[] strPKs = Array.ConvertAll<UInt64, string>(pks, delegate(UInt64 i) { return i.ToString(); });
        
        string __sql = "SELECT * FROM player_unit_equipments WHERE id IN (" + string.Join(",", strPKs) + ") ;";

        SQLiteQuery qr = new SQLiteQuery(con, __sql);

        // With no ORDER BY, SQLite returns the matching rows in no guaranteed order.
        List<PlayerUnitEquipments> __result = FetchAll(qr);
        qr.Release();
        qr = null;

        if (shouldCloseCon)
        {
            con.Close();
        }
        
        return __result;
    }
 
    public static List<PlayerUnitEquipments> RetrieveAll(SQLiteConnection con = null)
    {
        // The id list is cached as one array under a shared key, separately from the per-row
        // entity entries.
        UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerUnitEquipments>(RETRIEVE_ALL_CACHE_KEY);
        // Once the id list is cached the table is not read again here, so rows inserted
        // later are not seen until that cache entry is replaced.
        if (pks == null)
        {
            bool shouldCloseCon = false;
            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                shouldCloseCon = true;
            }
            
            List<UInt64> pkList = new List<UInt64>();
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM player_unit_equipments ;");
            while (qr.Step())
            {
                // Ids are read as signed 64-bit values and cast to UInt64.
                pkList.Add((UInt64)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;
            
            pks = pkList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<PlayerUnitEquipments>(pks, RETRIEVE_ALL_CACHE_KEY);
            
            if (shouldCloseCon)
            {
                con.Close();
                // The variable is cleared because this connection is now closed. RetrieveByPKs
                // then receives null and opens its own connection for rows not already cached.
                con = null;
            }
        }
        
        // Example: ids {3, 1, 2} with only 1 cached come back as 1, then 3 and 2 from the query,
        // and the sort yields 1, 2, 3. A listed id whose row is gone and is not cached is dropped
        // from the result.
        List<PlayerUnitEquipments> ret = RetrieveByPKs(pks, con);
        ret.Sort((PlayerUnitEquipments a, PlayerUnitEquipments b) => { return a.Id().CompareTo(b.Id()); } );
        
        return ret;
    }
    
    public static List<PlayerUnitEquipments> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool shouldCloseCon = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseCon = true;
        }
        
        // Ordering happens in SQL, and the cache is neither read nor filled. The result therefore
        // includes rows added after RetrieveAll cached its id list.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_unit_equipments ORDER BY id ;");
        List<PlayerUnitEquipments> ret = FetchAll(qr);
        qr.Release();
        qr = null;

        if (shouldCloseCon)
        {
            con.Close();
        }
        
        return ret;
    }
 
	public static void DoInsert(BasePlayerUnitEquipments obj, SQLiteConnection con = null)
	{
        bool shouldCloseCon = false;
	    if (con == null)
	    {
	        con = DataBaseManager.Instance.GetConnection();
	        shouldCloseCon = true;
	    }
	    
		// The write runs in its own transaction on this connection. A failure rolls back, closes a
		// connection opened here with Close(true) and rethrows.
		con.BeginTransaction();
		
		try
		{
			// The seven values are bound in placeholder order, so the Bind calls must follow the
			// column list.
			SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO player_unit_equipments (id, player_unit_id, equipment_type, number, stock_equipment_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerUnitId());
			qr.Bind(obj.EquipmentType());
			qr.Bind(obj.Number());
			qr.Bind(obj.StockEquipmentId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());


			qr.Step();
			qr.Release();

			con.Commit();
        }
		catch (Exception e)
		{
			con.RollBack();
            
            if (shouldCloseCon)
            {
                con.Close(true);
            }
            
			throw e;
		}

        if (shouldCloseCon)
        {
            con.Close();
        }
	}
	
	public static void DoUpdate(BasePlayerUnitEquipments obj, SQLiteConnection con = null)
	{
        bool shouldCloseCon = false;
	    if (con == null)
	    {
	        con = DataBaseManager.Instance.GetConnection();
	        shouldCloseCon = true;
	    }
	    
		con.BeginTransaction();
		
		try
		{
			// The six SET values are bound first and id last, because id fills the seventh
			// placeholder in the WHERE clause. An id with no row changes nothing.
			SQLiteQuery qr = new SQLiteQuery(con, "UPDATE player_unit_equipments SET player_unit_id = ?, equipment_type = ?, number = ?, stock_equipment_id = ?, created_at = ?, updated_at = ? WHERE id = ?");

			qr.Bind(obj.PlayerUnitId());
			qr.Bind(obj.EquipmentType());
			qr.Bind(obj.Number());
			qr.Bind(obj.StockEquipmentId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());


			qr.Step();
			qr.Release();

			con.Commit();
        }
		catch (Exception e)
		{
			con.RollBack();
            
            if (shouldCloseCon)
            {
                con.Close(true);
            }
            
			throw e;
		}

        if (shouldCloseCon)
        {
            con.Close();
        }
	}
	
	public static void DoUpsert(BasePlayerUnitEquipments obj, SQLiteConnection con = null)
	{
        bool shouldCloseCon = false;
	    if (con == null)
	    {
	        con = DataBaseManager.Instance.GetConnection();
	        shouldCloseCon = true;
	    }
	    
		con.BeginTransaction();
		
		try
		{
			// INSERT OR REPLACE removes any existing row with a conflicting key before inserting
			// this one, so it works whether or not the id is already stored.
			SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO player_unit_equipments (id, player_unit_id, equipment_type, number, stock_equipment_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerUnitId());
			qr.Bind(obj.EquipmentType());
			qr.Bind(obj.Number());
			qr.Bind(obj.StockEquipmentId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());


			qr.Step();
			qr.Release();

			con.Commit();
        }
		catch (Exception e)
		{
			con.RollBack();
            
            if (shouldCloseCon)
            {
                con.Close(true);
            }
            
			throw e;
		}

        if (shouldCloseCon)
        {
            con.Close();
        }
	}
	
	public static void DoUpsert(BasePlayerUnitEquipments[] objs, SQLiteConnection con = null, Action progless = null)
	{
	    // A null or empty array returns before any connection is opened.
	    if (objs == null || objs.Length <= 0)
	    {
	        return;
	    }
	    
        bool shouldCloseCon = false;
	    if (con == null)
	    {
	        con = DataBaseManager.Instance.GetConnection();
	        shouldCloseCon = true;
	    }
	    
		con.BeginTransaction();
		
		try
		{
			// Both statements are prepared once and reused for every object. Reset and
			// ClearBindings after each Step let the next object's values bind from the first
			// placeholder again.
			SQLiteQuery qr_del = new SQLiteQuery(con, "DELETE FROM player_unit_equipments WHERE id = ?");
			SQLiteQuery qr_ins = new SQLiteQuery(con, "INSERT INTO player_unit_equipments (id, player_unit_id, equipment_type, number, stock_equipment_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
			// Each object's row is deleted by id and then inserted, all in one transaction, so a
			// failure on any object rolls back the earlier ones too. When two objects share an id,
			// the later one is the row that remains.
			foreach (BasePlayerUnitEquipments obj in objs)
			{
				qr_del.Bind(obj.Id());
				qr_del.Step();
				qr_del.Reset();
				qr_del.ClearBindings();
				
				qr_ins.Bind(obj.Id());
				qr_ins.Bind(obj.PlayerUnitId());
				qr_ins.Bind(obj.EquipmentType());
				qr_ins.Bind(obj.Number());
				qr_ins.Bind(obj.StockEquipmentId());
				qr_ins.Bind(obj.CreatedAt());
				qr_ins.Bind(obj.UpdatedAt());

				qr_ins.Step();
				qr_ins.Reset();
				qr_ins.ClearBindings();

				// The callback runs once per object after its row is written, for example five
				// times for five objects.
				if (progless != null)
				{
				    progless();
				}
			}
			qr_del.Release();
			qr_ins.Release();

			con.Commit();
        }
		catch (Exception e)
		{
			con.RollBack();
            
            if (shouldCloseCon)
            {
                con.Close(true);
            }
            
			throw e;
		}

        if (shouldCloseCon)
        {
            con.Close();
        }
	}
	
	public static void DoDelete(BasePlayerUnitEquipments obj, SQLiteConnection con = null)
	{
        bool shouldCloseCon = false;
	    if (con == null)
	    {
	        con = DataBaseManager.Instance.GetConnection();
	        shouldCloseCon = true;
	    }
	    
		con.BeginTransaction();
		
		try
		{
			// Deleting an id that has no row succeeds and changes nothing.
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM player_unit_equipments WHERE id = ?");
			
			qr.Bind(obj.Id());
			
			qr.Step();
			qr.Release();

			con.Commit();
        }
		catch (Exception e)
		{
			con.RollBack();
            
            if (shouldCloseCon)
            {
                con.Close(true);
            }
            
			throw e;
		}

        if (shouldCloseCon)
        {
            con.Close();
        }
	}
	
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
        bool shouldCloseCon = false;
	    if (con == null)
	    {
	        con = DataBaseManager.Instance.GetConnection();
	        shouldCloseCon = true;
	    }
	    
		con.BeginTransaction();
		
		try
		{
			SQLiteQuery qr;
			// Every row in the table is removed, but cached entities and the cached RetrieveAll id
			// list stay in place, so RetrieveByPK and RetrieveAll can still return cached objects
			// afterwards.
			qr = new SQLiteQuery(con, "DELETE FROM player_unit_equipments");
			qr.Step();
			qr.Release();
            
			con.Commit();
        }
		catch (Exception e)
		{
			con.RollBack();

            if (shouldCloseCon)
            {
                con.Close(true);
            }
                        		
			throw e;
		}

        if (shouldCloseCon)
        {
            con.Close();
        }
	}
	
}
