/*
 * Static data access for the equipment_parameters table, returning EquipmentParameters objects.
 * Lookups by id check EntityCache first and store what they load, while the WithoutCache variants
 * query the table directly. RetrieveAll also caches the full list of ids under
 * RETRIEVE_ALL_CACHE_KEY. Every method uses the caller's connection or opens its own from
 * DataBaseManager and closes only its own. The write methods bind values by position, run inside
 * BeginTransaction/Commit, roll back when an exception is thrown, and use Close(true) on that path
 * instead of Close(false).
 */
using System;
using System.Collections.Generic;

public class BaseEquipmentParametersPeer : EntityPeerBase<EquipmentParameters>
{

	/// <summary>
	/// Cache-first lookup. A miss returned as null is not cached, so asking for an id that has no
	/// row queries the table every time.
	/// </summary>
	public static EquipmentParameters RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		EquipmentParameters inst = EntityCache.EntityForKey<EquipmentParameters>(pk);
		if (inst == null)
		{
			inst = RetrieveByPKWithoutCache(pk, con); 
			if (inst != null) 
				EntityCache.SetEntityForKey<EquipmentParameters>(inst, pk);
		}
		return inst;
	}

	/// <summary>
	/// Reads at most one row by id and never touches EntityCache. The result is whatever Fetch
	/// returns for the query, so it stays null when Fetch yields nothing.
	/// </summary>
	public static EquipmentParameters RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		EquipmentParameters ret = null;

		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM equipment_parameters WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		
		ret = Fetch(qr);
		
		qr.Release();
		
		if (doClose)
		{
			con.Close(false);
		}
		
		return ret;
	}
	
	/// <summary>
	/// Serves cached ids first and loads the rest in one query. The result holds the cached hits in
	/// input order, followed by the fetched rows in database order, so callers needing an order
	/// must sort. For example, with [5, 7, 9] and only 7 cached, 7 comes first. A cached id
	/// repeated in the input appears once per repeat.
	/// </summary>
	public static List<EquipmentParameters> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
		{
			return new List<EquipmentParameters>();
		}
		
		List<EquipmentParameters> ret = new List<EquipmentParameters>();
		List<ulong> unCachedPKs = new List<ulong>();
		
		foreach (ulong pk in pks)
		{
			EquipmentParameters inst = EntityCache.EntityForKey<EquipmentParameters>(pk);
			if (inst != null)
			{
				ret.Add(inst);
			}
			else
			{
				unCachedPKs.Add(pk);
			}
		}
		
		// When every id was cached, this list is empty and the call returns without opening a
		// connection.
		List<EquipmentParameters> uncached = RetrieveByPKsWithoutCache(unCachedPKs.ToArray(), con);
		ret.AddRange(uncached);
		foreach (EquipmentParameters inst in uncached)
		{
			EntityCache.SetEntityForKey<EquipmentParameters>(inst, inst.Id());
		}
		
		return ret;
	}
	
	/// <summary>
	/// Ids that have no row are simply absent from the result. The query has no ORDER BY, so rows
	/// come back in the order the database returns them.
	/// </summary>
	public static List<EquipmentParameters> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{   
		if (pks == null || pks.Length <= 0)
		{
			return new List<EquipmentParameters>();
		}
		
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		// The ids are ulong values, so they are written into the SQL as plain decimal text instead
		// of bound parameters. For example, [3, 8] becomes "WHERE id IN (3,8)".
		string[] strPks = Array.ConvertAll<ulong, string>(pks, delegate(ulong i){return i.ToString();});
		string sql = "SELECT * FROM equipment_parameters WHERE id IN (" + string.Join(",", strPks) + ") ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		List<EquipmentParameters> ret = FetchAll(qr);
		qr.Release(); qr = null;
		
		if (doClose)
		{
			con.Close(false);
		}
		
		return ret;
	}
	
	public static List<EquipmentParameters> RetrieveAll(SQLiteConnection con = null) 
	{
		// The list of all ids is cached under RETRIEVE_ALL_CACHE_KEY and is not refreshed here, so
		// rows inserted after the first call are not reflected until that cache entry
		// is cleared elsewhere.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EquipmentParameters>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null)
		{
			bool doClose = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection(); 
				doClose = true;
			}
			
			List<ulong> newPks = new List<ulong>();
			SQLiteQuery pkQr = new SQLiteQuery(con, "SELECT id FROM equipment_parameters ;");
			while (pkQr.Step())
			{
				newPks.Add((ulong) pkQr.GetLongInteger("id"));
			}
			pkQr.Release(); pkQr = null;
			
			pks = newPks.ToArray();
			
			EntityCache.SetPrimaryKeyArrayForKey<EquipmentParameters>(pks, RETRIEVE_ALL_CACHE_KEY);
			
			if (doClose)
			{
				con.Close(false);
				// Setting con to null makes RetrieveByPKs open its own connection instead of
				// reusing the closed one. A connection passed in by the caller is kept and reused.
				con = null;
			}		
		}
		
		// Loads the rows through the entity cache. Sorting is needed because RetrieveByPKs puts
		// cached entries ahead of fetched ones, whereas this method returns the list in ascending
		// id order.
		List<EquipmentParameters> ret = RetrieveByPKs(pks, con);
		ret.Sort(delegate(EquipmentParameters a, EquipmentParameters b){return a.Id().CompareTo(b.Id());});
		
		return ret;
  }

	/// <summary>
	/// Reads every row in id order straight from the table. Neither the rows nor the id list are
	/// stored in EntityCache.
	/// </summary>
	public static List<EquipmentParameters> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		string sql = "SELECT * FROM equipment_parameters ORDER BY id ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		List<EquipmentParameters> ret = FetchAll(qr);
		qr.Release(); qr = null;
		
		if (doClose)
		{
			con.Close(false);
		}
		
		return ret;
	}

	/// <summary>
	/// Plain INSERT of all 32 columns. The Bind calls fill the ? placeholders in order, so they
	/// must follow the column list exactly, starting with id.
	/// </summary>
	public static void DoInsert(BaseEquipmentParameters obj, SQLiteConnection con = null)
	{
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
			
		con.BeginTransaction();
		try
		{
			string sql = "INSERT INTO equipment_parameters (id, equipment_id, max_level, total_exp, min_hp, min_attack, min_defense, min_magic_attack, min_magic_defense, min_dexterity, min_critical, min_agility, min_element_fire, min_element_water, min_element_wood, min_element_light, min_element_dark, max_hp, max_attack, max_defense, max_magic_attack, max_magic_defense, max_dexterity, max_critical, max_agility, max_element_fire, max_element_water, max_element_wood, max_element_light, max_element_dark, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.EquipmentId());
			qr.Bind(obj.MaxLevel());
			qr.Bind(obj.TotalExp());
			qr.Bind(obj.MinHp());
			qr.Bind(obj.MinAttack());
			qr.Bind(obj.MinDefense());
			qr.Bind(obj.MinMagicAttack());
			qr.Bind(obj.MinMagicDefense());
			qr.Bind(obj.MinDexterity());
			qr.Bind(obj.MinCritical());
			qr.Bind(obj.MinAgility());
			qr.Bind(obj.MinElementFire());
			qr.Bind(obj.MinElementWater());
			qr.Bind(obj.MinElementWood());
			qr.Bind(obj.MinElementLight());
			qr.Bind(obj.MinElementDark());
			qr.Bind(obj.MaxHp());
			qr.Bind(obj.MaxAttack());
			qr.Bind(obj.MaxDefense());
			qr.Bind(obj.MaxMagicAttack());
			qr.Bind(obj.MaxMagicDefense());
			qr.Bind(obj.MaxDexterity());
			qr.Bind(obj.MaxCritical());
			qr.Bind(obj.MaxAgility());
			qr.Bind(obj.MaxElementFire());
			qr.Bind(obj.MaxElementWater());
			qr.Bind(obj.MaxElementWood());
			qr.Bind(obj.MaxElementLight());
			qr.Bind(obj.MaxElementDark());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// The value returned by Step is not checked here, so only an exception counts as
			// failure.
			qr.Step();
			qr.Release();
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (doClose)
            {
                    con.Close(true);
            }
			throw e;
		}
		
		if (doClose)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Rewrites the other 31 columns of the row with the given id. id is bound last because its
	/// placeholder is the one in the WHERE clause. If no row has that id, nothing changes and no
	/// exception comes from this code.
	/// </summary>
	public static void DoUpdate(BaseEquipmentParameters obj, SQLiteConnection con = null)
	{
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			string sql = "UPDATE equipment_parameters SET equipment_id = ?, max_level = ?, total_exp = ?, min_hp = ?, min_attack = ?, min_defense = ?, min_magic_attack = ?, min_magic_defense = ?, min_dexterity = ?, min_critical = ?, min_agility = ?, min_element_fire = ?, min_element_water = ?, min_element_wood = ?, min_element_light = ?, min_element_dark = ?, max_hp = ?, max_attack = ?, max_defense = ?, max_magic_attack = ?, max_magic_defense = ?, max_dexterity = ?, max_critical = ?, max_agility = ?, max_element_fire = ?, max_element_water = ?, max_element_wood = ?, max_element_light = ?, max_element_dark = ?, created_at = ?, updated_at = ? WHERE id = ?";
	
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.EquipmentId());
			qr.Bind(obj.MaxLevel());
			qr.Bind(obj.TotalExp());
			qr.Bind(obj.MinHp());
			qr.Bind(obj.MinAttack());
			qr.Bind(obj.MinDefense());
			qr.Bind(obj.MinMagicAttack());
			qr.Bind(obj.MinMagicDefense());
			qr.Bind(obj.MinDexterity());
			qr.Bind(obj.MinCritical());
			qr.Bind(obj.MinAgility());
			qr.Bind(obj.MinElementFire());
			qr.Bind(obj.MinElementWater());
			qr.Bind(obj.MinElementWood());
			qr.Bind(obj.MinElementLight());
			qr.Bind(obj.MinElementDark());
			qr.Bind(obj.MaxHp());
			qr.Bind(obj.MaxAttack());
			qr.Bind(obj.MaxDefense());
			qr.Bind(obj.MaxMagicAttack());
			qr.Bind(obj.MaxMagicDefense());
			qr.Bind(obj.MaxDexterity());
			qr.Bind(obj.MaxCritical());
			qr.Bind(obj.MaxAgility());
			qr.Bind(obj.MaxElementFire());
			qr.Bind(obj.MaxElementWater());
			qr.Bind(obj.MaxElementWood());
			qr.Bind(obj.MaxElementLight());
			qr.Bind(obj.MaxElementDark());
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
			if (doClose)
            {
                    con.Close(true);
            }
			throw e;
		}
		
		if (doClose)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Uses SQLite's INSERT OR REPLACE, which removes a row with a conflicting key and inserts the
	/// new one, so the same call both creates and overwrites. Binding order matches DoInsert.
	/// </summary>
	public static void DoUpsert(BaseEquipmentParameters obj, SQLiteConnection con = null)
	{
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			string sql = "INSERT OR REPLACE INTO equipment_parameters (id, equipment_id, max_level, total_exp, min_hp, min_attack, min_defense, min_magic_attack, min_magic_defense, min_dexterity, min_critical, min_agility, min_element_fire, min_element_water, min_element_wood, min_element_light, min_element_dark, max_hp, max_attack, max_defense, max_magic_attack, max_magic_defense, max_dexterity, max_critical, max_agility, max_element_fire, max_element_water, max_element_wood, max_element_light, max_element_dark, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
	
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.EquipmentId());
			qr.Bind(obj.MaxLevel());
			qr.Bind(obj.TotalExp());
			qr.Bind(obj.MinHp());
			qr.Bind(obj.MinAttack());
			qr.Bind(obj.MinDefense());
			qr.Bind(obj.MinMagicAttack());
			qr.Bind(obj.MinMagicDefense());
			qr.Bind(obj.MinDexterity());
			qr.Bind(obj.MinCritical());
			qr.Bind(obj.MinAgility());
			qr.Bind(obj.MinElementFire());
			qr.Bind(obj.MinElementWater());
			qr.Bind(obj.MinElementWood());
			qr.Bind(obj.MinElementLight());
			qr.Bind(obj.MinElementDark());
			qr.Bind(obj.MaxHp());
			qr.Bind(obj.MaxAttack());
			qr.Bind(obj.MaxDefense());
			qr.Bind(obj.MaxMagicAttack());
			qr.Bind(obj.MaxMagicDefense());
			qr.Bind(obj.MaxDexterity());
			qr.Bind(obj.MaxCritical());
			qr.Bind(obj.MaxAgility());
			qr.Bind(obj.MaxElementFire());
			qr.Bind(obj.MaxElementWater());
			qr.Bind(obj.MaxElementWood());
			qr.Bind(obj.MaxElementLight());
			qr.Bind(obj.MaxElementDark());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (doClose)
            {
                    con.Close(true);
            }
			throw e;
		}
		
		if (doClose)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Writes many objects in one transaction, so an exception rolls back every row written so far.
	/// For each object it deletes any row with the same id and then inserts fresh values. A null or
	/// empty array returns before any connection is opened.
	/// </summary>
	public static void DoUpsert(BaseEquipmentParameters[] objs, SQLiteConnection con = null, System.Action progless = null)
	{ 
		if (objs == null || objs.Length <= 0)
		{
			return;
		}
		
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			string delsql = "DELETE FROM equipment_parameters WHERE id = ?";
			// Both statements are prepared once before the loop. Reset and ClearBindings make them
			// reusable for the next object without preparing them again.
			SQLiteQuery delqr = new SQLiteQuery(con, delsql);

			string sql = "INSERT INTO equipment_parameters (id, equipment_id, max_level, total_exp, min_hp, min_attack, min_defense, min_magic_attack, min_magic_defense, min_dexterity, min_critical, min_agility, min_element_fire, min_element_water, min_element_wood, min_element_light, min_element_dark, max_hp, max_attack, max_defense, max_magic_attack, max_magic_defense, max_dexterity, max_critical, max_agility, max_element_fire, max_element_water, max_element_wood, max_element_light, max_element_dark, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			
			for (int i = 0; i < objs.Length; ++i)
			{
				BaseEquipmentParameters obj = objs[i];
				
				// Because the delete runs before each insert, an id repeated in the array ends
				// with the values of its last occurrence.
				delqr.Bind(obj.Id());
				delqr.Step();
				delqr.Reset();
				delqr.ClearBindings();
				
				qr.Bind(obj.Id());
				qr.Bind(obj.EquipmentId());
				qr.Bind(obj.MaxLevel());
				qr.Bind(obj.TotalExp());
				qr.Bind(obj.MinHp());
				qr.Bind(obj.MinAttack());
				qr.Bind(obj.MinDefense());
				qr.Bind(obj.MinMagicAttack());
				qr.Bind(obj.MinMagicDefense());
				qr.Bind(obj.MinDexterity());
				qr.Bind(obj.MinCritical());
				qr.Bind(obj.MinAgility());
				qr.Bind(obj.MinElementFire());
				qr.Bind(obj.MinElementWater());
				qr.Bind(obj.MinElementWood());
				qr.Bind(obj.MinElementLight());
				qr.Bind(obj.MinElementDark());
				qr.Bind(obj.MaxHp());
				qr.Bind(obj.MaxAttack());
				qr.Bind(obj.MaxDefense());
				qr.Bind(obj.MaxMagicAttack());
				qr.Bind(obj.MaxMagicDefense());
				qr.Bind(obj.MaxDexterity());
				qr.Bind(obj.MaxCritical());
				qr.Bind(obj.MaxAgility());
				qr.Bind(obj.MaxElementFire());
				qr.Bind(obj.MaxElementWater());
				qr.Bind(obj.MaxElementWood());
				qr.Bind(obj.MaxElementLight());
				qr.Bind(obj.MaxElementDark());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();
				
				// progless is called once per object after that object's insert, for example three
				// times for three objects. It runs before the final Commit, so a call does not
				// mean the row is committed yet.
				if (progless != null)
				{
					progless();
				}
			}
			
			delqr.Release();
			qr.Release();
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw e;
		}
		
		if (doClose)
		{
			con.Close(false);
		}
	}

	// Deletes are always done by PK
	public static void DoDelete(BaseEquipmentParameters obj, SQLiteConnection con = null)
	{	
		// Deletes the row with obj's id. EntityCache is not updated here;
		// BaseEquipmentParameters.Delete does that. An id with no row deletes nothing without
		// error.
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			string sql = "DELETE FROM equipment_parameters WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw e;
		}
		
		if (doClose)
		{
			con.Close(false);
		}
	}
	
	/// <summary>
	/// Empties the whole table within one transaction. EntityCache is not touched here, so cached
	/// entities and the cached id list of RetrieveAll stay as they were.
	/// </summary>
	public static void DoDeleteAll(SQLiteConnection con = null)
	{	
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		con.BeginTransaction();
		try
		{
			string sql = "DELETE FROM equipment_parameters";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw e;
		}
		
		if (doClose)
		{
			con.Close(false);
		}
	}
}
