using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
/// <summary>
/// Static data-access helpers for the players table. Every method takes an optional connection:
/// when null it opens its own and closes it before returning, and when one is passed it is left
/// open for the caller.
/// </summary>
public class BasePlayersPeer : EntityPeerBase<Players> {
	/// <summary>
	/// Retrieve a single object by pk with using cache.
	/// </summary>
	/// <param name="pk">pk.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static Players RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
	{
		// A cache hit returns the shared cached instance without touching the database, so changes
		// made to it are seen by every later caller.
		Players ret = (Players)EntityCache.EntityForKey<Players>(pk);
		if (ret == null)
		{
			// Only a cache miss reaches the database, and only a non-null result is cached, so a
			// missing id is looked up again on every call.
			ret = RetrieveByPKWithoutCache(pk, con);
			if (ret != null)
			{
				EntityCache.SetEntityForKey<Players>(ret, pk);
			}
		}
		return ret;
	}
	
	/// <summary>
	/// Retrieve a single object by pk without using cache.
	/// </summary>
	/// <param name="pk">pk.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static Players RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
	{
		bool dbClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			dbClose = true;
		}
		Players ret = null;
		// The id is bound as a parameter, and LIMIT 1 means at most one row is hydrated even if
		// the table held duplicates.
		string sql = "SELECT * FROM players" + " WHERE id = ? LIMIT 1 ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		qr.Bind(pk);
		ret = Fetch(qr);
		qr.Release();
		// The connection is closed only when this method opened it.
		if (dbClose) { con.Close(); }
		return ret;
	}
	
	/// <summary>
	/// Retrieve a multiple objects by pks with using cache.
	/// </summary>
	/// <param name="pks">pks.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static List<Players> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
	{
		// A null or empty array returns an empty list without opening a connection.
		if(pks == null || pks.Length <= 0)
		{
			return new List<Players>();
		}
		
		List<Players> retList = new List<Players>();
		List<UInt64> missed = new List<UInt64>();
		
		// Cached objects are added first and fetched ones after, so the result is not in the order
		// of pks. Ids found in neither place are left out without error, so the result can be
		// shorter than pks.
		foreach(UInt64 pk in pks)
		{
			Players ret = (Players)EntityCache.EntityForKey<Players>(pk);
			if(ret != null)	{ retList.Add(ret); }else{ missed.Add(pk); }
		}
		
		// When every key was cached, missed is empty and the call below returns at once without
		// opening a connection.
		List<Players> fetched = (List<Players>)RetrieveByPKsWithoutCache(missed.ToArray(), con);
		retList.AddRange(fetched);
		foreach(Players obj in fetched)
		{
			// Each row from the database is cached under its own Id, so the next lookup of the
			// same key is served from memory.
			EntityCache.SetEntityForKey<Players>(obj, obj.Id());
		}
		return retList;
	}
	
	/// <summary>
	/// Retrieve a multiple objects by pks without using cache.
	/// </summary>
	/// <param name="pks">pks.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static List<Players> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
	{
		if(pks == null || pks.Length <= 0)
		{
			return new List<Players>();
		}
		
		bool dbClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			dbClose = true;
		}
		// The ids are written into the SQL text rather than bound. This works because they are
		// unsigned integers, so for example {3, 7} gives "WHERE id IN (3,7)".
		string[] idsStr = Array.ConvertAll<UInt64,string> (pks, delegate(UInt64 i) { return i.ToString(); });
		string sql = "SELECT * FROM players" + " WHERE id IN (" + String.Join (",", idsStr) + ") ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		List<Players> ret = FetchAll(qr);
		qr.Release();
		qr = null;
		if (dbClose) { con.Close(); }
		return ret;
	}
	
	/// <summary>
	/// Retrieves all objects from the database with using cache.
	/// Must be careful as it can use a lot of memory if the table is large.
	/// </summary>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static List<Players> RetrieveAll(SQLiteConnection con = null)
	{
		// The id list is cached under RETRIEVE_ALL_CACHE_KEY. Once that is set, rows inserted
		// later do not appear until the key array is replaced.
		UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<Players>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null)
		{
			bool DbClose = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				DbClose = true;
			}
			List<UInt64> pksList = new List<UInt64>();
			
			string sql = "SELECT id FROM players ;";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			while (qr.Step())
			{
				// The column is read as a signed long and cast to UInt64.
				pksList.Add ((UInt64)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			
			pks = pksList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Players>(pks, RETRIEVE_ALL_CACHE_KEY);
			// The connection is reset to null after closing, so the RetrieveByPKs call below opens
			// a fresh connection instead of reusing a closed one.
			if (DbClose) { con.Close(); con = null; }
		}
		
		List<Players> ret = RetrieveByPKs(pks, con);
		
		// RetrieveByPKs returns cached items first, so the list is sorted here by ascending Id to
		// give a stable order.
		ret.Sort( delegate(Players e1, Players e2) {
			return e1.Id().CompareTo (e2.Id());
		});
		
		return ret;
	}
	
	/// <summary>
	/// Retrieves all objects from the database without using cache.
	/// Must be careful as it can use a lot of memory if the table is large.
	/// </summary>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static List<Players> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool dbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			dbClose = true;
		}
		// ORDER BY id gives the same ascending order that RetrieveAll produces by sorting.
		string sql = "SELECT * FROM players ORDER BY id ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);
		List<Players> ret = FetchAll(qr);
		qr.Release();
		qr = null;
		if (dbClose) { con.Close(); }
		return ret;
	}
	
	/// <summary>
	/// Do Insert.
	/// </summary>
	/// <param name="obj">object.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoInsert(BasePlayers obj, SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		// Each write opens its own transaction even when the caller passed a connection with one
		// already open. The nested behaviour depends on SQLiteConnection.
		con.BeginTransaction();
		try
		{
			// The columns are bound in the order listed. Changing the column list without changing
			// the Bind calls shifts every value into the wrong column.
			string sql = "INSERT INTO players (id, account_id, invite_code, player_code, name, birthday, purchased_coin_apple, purchased_coin_google, purchased_coin_service, gold, rank, tutorial, description, skill_point, selected_party_id, leader_unit_id, additional_equipment_inventory, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)" ;
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.AccountId());
			qr.Bind(obj.InviteCode());
			qr.Bind(obj.PlayerCode());
			qr.Bind(obj.Name());
			qr.Bind(obj.Birthday());
			qr.Bind(obj.PurchasedCoinApple());
			qr.Bind(obj.PurchasedCoinGoogle());
			qr.Bind(obj.PurchasedCoinService());
			qr.Bind(obj.Gold());
			qr.Bind(obj.Rank());
			qr.Bind(obj.Tutorial());
			qr.Bind(obj.Description());
			qr.Bind(obj.SkillPoint());
			qr.Bind(obj.SelectedPartyId());
			qr.Bind(obj.LeaderUnitId());
			qr.Bind(obj.AdditionalEquipmentInventory());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			// Close(true) is used only on the failure path, after rollback, and the exception is
			// then rethrown.
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do Update.
	/// </summary>
	/// <param name="obj">object.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoUpdate(BasePlayers obj, SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			// Id is bound last because it fills the WHERE placeholder that follows all the SET
			// columns. An id with no row updates nothing and raises no error.
			string sql = "UPDATE players SET account_id = ?, invite_code = ?, player_code = ?, name = ?, birthday = ?, purchased_coin_apple = ?, purchased_coin_google = ?, purchased_coin_service = ?, gold = ?, rank = ?, tutorial = ?, description = ?, skill_point = ?, selected_party_id = ?, leader_unit_id = ?, additional_equipment_inventory = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.AccountId());
			qr.Bind(obj.InviteCode());
			qr.Bind(obj.PlayerCode());
			qr.Bind(obj.Name());
			qr.Bind(obj.Birthday());
			qr.Bind(obj.PurchasedCoinApple());
			qr.Bind(obj.PurchasedCoinGoogle());
			qr.Bind(obj.PurchasedCoinService());
			qr.Bind(obj.Gold());
			qr.Bind(obj.Rank());
			qr.Bind(obj.Tutorial());
			qr.Bind(obj.Description());
			qr.Bind(obj.SkillPoint());
			qr.Bind(obj.SelectedPartyId());
			qr.Bind(obj.LeaderUnitId());
			qr.Bind(obj.AdditionalEquipmentInventory());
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
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do Upsert.
	/// </summary>
	/// <param name="obj">object.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoUpsert(BasePlayers obj, SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			// INSERT OR REPLACE removes any existing row with a conflicting key and inserts a new
			// one.
			string sql = "INSERT OR REPLACE INTO players (id, account_id, invite_code, player_code, name, birthday, purchased_coin_apple, purchased_coin_google, purchased_coin_service, gold, rank, tutorial, description, skill_point, selected_party_id, leader_unit_id, additional_equipment_inventory, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)" ;
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.AccountId());
			qr.Bind(obj.InviteCode());
			qr.Bind(obj.PlayerCode());
			qr.Bind(obj.Name());
			qr.Bind(obj.Birthday());
			qr.Bind(obj.PurchasedCoinApple());
			qr.Bind(obj.PurchasedCoinGoogle());
			qr.Bind(obj.PurchasedCoinService());
			qr.Bind(obj.Gold());
			qr.Bind(obj.Rank());
			qr.Bind(obj.Tutorial());
			qr.Bind(obj.Description());
			qr.Bind(obj.SkillPoint());
			qr.Bind(obj.SelectedPartyId());
			qr.Bind(obj.LeaderUnitId());
			qr.Bind(obj.AdditionalEquipmentInventory());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do bulk Upsert of the arrayed object.
	/// </summary>
	/// <param name="objs">objects.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	/// <param name="progless">Called after each object is saved.</param>
	public static void DoUpsert(BasePlayers[] objs, SQLiteConnection con = null, System.Action progless = null)
	{
		// A null or empty array returns at once, before any connection or transaction is opened.
		if(objs == null || objs.Length <= 0)
		{
			return;
		}
		
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			// Both statements are prepared once and reused for every object. Each pass resets the
			// statement and clears its bindings so that values from the previous row are not
			// carried over.
			string deletesql = "DELETE FROM players WHERE id = ?";
			SQLiteQuery delqr = new SQLiteQuery(con, deletesql);
			
			string upsertsql = "INSERT INTO players (id, account_id, invite_code, player_code, name, birthday, purchased_coin_apple, purchased_coin_google, purchased_coin_service, gold, rank, tutorial, description, skill_point, selected_party_id, leader_unit_id, additional_equipment_inventory, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery upqr = new SQLiteQuery(con, upsertsql);
			
			for(int i = 0 ; i < objs.Length ; i++)
			{
				BasePlayers obj = objs[i];
				
				// The row is deleted first and then inserted, so an existing id is replaced and a
				// new id is added. If two objects share an id, the later one wins.
				delqr.Bind(obj.Id());
				delqr.Step();
				delqr.Reset();
				delqr.ClearBindings();
				
				upqr.Bind(obj.Id());
				upqr.Bind(obj.AccountId());
				upqr.Bind(obj.InviteCode());
				upqr.Bind(obj.PlayerCode());
				upqr.Bind(obj.Name());
				upqr.Bind(obj.Birthday());
				upqr.Bind(obj.PurchasedCoinApple());
				upqr.Bind(obj.PurchasedCoinGoogle());
				upqr.Bind(obj.PurchasedCoinService());
				upqr.Bind(obj.Gold());
				upqr.Bind(obj.Rank());
				upqr.Bind(obj.Tutorial());
				upqr.Bind(obj.Description());
				upqr.Bind(obj.SkillPoint());
				upqr.Bind(obj.SelectedPartyId());
				upqr.Bind(obj.LeaderUnitId());
				upqr.Bind(obj.AdditionalEquipmentInventory());
				upqr.Bind(obj.CreatedAt());
				upqr.Bind(obj.UpdatedAt());
				upqr.Step();
				upqr.Reset();
				upqr.ClearBindings();
				
				// The progress callback runs once per object while still inside the transaction.
				// Nothing is committed until every object has been written, and any exception
				// rolls all of them back.
				if(progless != null) { progless(); }
			}
			
			delqr.Release();
			upqr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do Delete.
	/// </summary>
	/// <param name="obj">object.</param>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoDelete(BasePlayers obj, SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			string sql = "DELETE FROM players WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
	
	/// <summary>
	/// Do DeleteAll.
	/// </summary>
	/// <param name="con">If the TransactionManager is not used, pass null. It is a database connection object.</param>
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool DbClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			DbClose = true;
		}
		con.BeginTransaction();
		try
		{
			// Removes every row but leaves the EntityCache untouched, so cached objects and the
			// RETRIEVE_ALL id list may still be returned afterwards.
			string sql = "DELETE FROM players";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();
			if (DbClose) { con.Close(true); }
			throw e;
		}
		if (DbClose) { con.Close(); }
	}
}
