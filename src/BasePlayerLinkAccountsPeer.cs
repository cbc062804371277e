/*
 * Static data access for the player_link_accounts table, matching the entity's token, password,
 * platform and timestamp columns. Keyed reads go through EntityCache and query only for the ids it
 * lacks, caching what they fetch, while the WithoutCache reads always use SQL. The writes take a
 * BasePlayerLinkAccounts, read values only through its getters and run in their own transaction,
 * rolling back and rethrowing on error. A connection passed in stays open for the caller, and a
 * missing one is opened from DataBaseManager by the method running the SQL and closed by that same
 * method.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

public class BasePlayerLinkAccountsPeer : EntityPeerBase<PlayerLinkAccounts>
{
	public BasePlayerLinkAccountsPeer ()
	{
	}

	/// <summary>
	/// Looks in EntityCache first. On a miss it reads the row and caches it under pk, while an id
	/// with no row returns null without being cached, so later calls query again.
	/// </summary>
	public static PlayerLinkAccounts RetrieveByPK (ulong pk, SQLiteConnection con = null)
	{
		PlayerLinkAccounts obj = EntityCache.EntityForKey<PlayerLinkAccounts> (pk);
		if (obj == null) {
			obj = RetrieveByPKWithoutCache (pk, con);
			if (obj != null) {
				EntityCache.SetEntityForKey<PlayerLinkAccounts> (obj, pk); 
			}
		}
		return obj;
	}
	
	public static PlayerLinkAccounts RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
	{
		// Only a connection this method opened is closed here, and a passed-in connection stays
		// open for the caller.
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
	
		PlayerLinkAccounts obj = null;
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_link_accounts WHERE id = ? LIMIT 1 ;");
		qr.Bind (pk);
		// Fetch turns the first result row into an entity, leaving obj null when the id matches
		// nothing.
		obj = EntityPeerBase<PlayerLinkAccounts>.Fetch (qr);
		qr.Release ();
	
		if (shouldCloseConnection) {
			con.Close (false);
		}
		return obj;
	}
	
	/// <summary>
	/// The result lists cached entities in pks order, then the rows fetched for the misses. Unknown
	/// ids drop out, and a repeated cached id is added once per occurrence.
	/// </summary>
	public static List<PlayerLinkAccounts> RetrieveByPKs (ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerLinkAccounts> ();
		}
		List <PlayerLinkAccounts> list = new List <PlayerLinkAccounts> ();
		List<ulong> uncachedIds = new List<ulong>();
		foreach (ulong i in pks) {
		 	PlayerLinkAccounts entity = EntityCache.EntityForKey<PlayerLinkAccounts>(i);
		 	if (entity != null) {
		 		list.Add(entity);
		 	}
		 	else {
		 		uncachedIds.Add(i);
		 	}
		}
		    
		// Only the misses go to the database, in a single query, and each fetched entity is cached
		// by its own Id.
		List<PlayerLinkAccounts> todo = RetrieveByPKsWithoutCache(uncachedIds.ToArray(), con);
		list.AddRange(todo);
		foreach (PlayerLinkAccounts o in todo) {
			EntityCache.SetEntityForKey<PlayerLinkAccounts>(o, o.Id());
		}

		return list;
	}
	
	public static List<PlayerLinkAccounts> RetrieveByPKsWithoutCache (ulong[] pks, SQLiteConnection con = null)
	{	
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerLinkAccounts> ();
		}

		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		// Each ulong id becomes its decimal text, joined by commas, so {12, 40} gives "IN
		// (12,40)".
		string[] pks2 = Array.ConvertAll(pks, i => i.ToString());
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_link_accounts WHERE id IN (" + string.Join(",", pks2) + ") ;");
		List<PlayerLinkAccounts> list = EntityPeerBase<PlayerLinkAccounts>.FetchAll (qr);
		qr.Release ();
		qr = null;

		if (shouldCloseConnection) {
			con.Close (false);
		}

		return list;
	}
		
	/// <summary>
	/// The full id list is cached under RETRIEVE_ALL_CACHE_KEY on the first call. After that no id
	/// query runs, and the entities are served through RetrieveByPKs and its cache.
	/// </summary>
	public static List<PlayerLinkAccounts> RetrieveAll (SQLiteConnection con = null)
	{
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerLinkAccounts> (RETRIEVE_ALL_CACHE_KEY);
		if (pks == null) {
			bool shouldCloseConnection = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				shouldCloseConnection = true;
			}

			List<ulong> list = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM player_link_accounts ;");
			while (qr.Step()) {
			    list.Add((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			pks = list.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerLinkAccounts> (pks, RETRIEVE_ALL_CACHE_KEY);

			if (shouldCloseConnection) {
				con.Close(false);		
				// Nulling con after closing it means RetrieveByPKs opens a fresh connection rather
				// than receiving the closed one.
				con = null;	
			}
		}

		List<PlayerLinkAccounts> res = RetrieveByPKs (pks, con);
		// Restores ascending Id order, which RetrieveByPKs does not keep when cache hits and
		// fetched rows are mixed.
		res.Sort (delegate (PlayerLinkAccounts a, PlayerLinkAccounts b) {
			return a.Id().CompareTo(b.Id());
		});

		return res; 
	}
	
	public static List<PlayerLinkAccounts> RetrieveAllWithoutCache (SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		// Reads straight from the table in id order, without reading or filling the cache.
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_link_accounts ORDER BY id ;");
		List<PlayerLinkAccounts> list = EntityPeerBase<PlayerLinkAccounts>.FetchAll (qr);
		qr.Release ();
		qr = null;
		
		if (shouldCloseConnection) {
			con.Close (false);
		}

		return list;
	}

	public static void DoInsert (BasePlayerLinkAccounts obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		con.BeginTransaction ();
		
		try {
		    SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO player_link_accounts (id, player_id, link_type, token, password, player_platform, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.LinkType());
			// Token and Password never return null, so these two columns always receive a string;
			// the id column takes the entity's own value.
			qr.Bind(obj.Token());
			qr.Bind(obj.Password());
			qr.Bind(obj.PlayerPlatform());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
		    qr.Step();
			qr.Release();

		    con.Commit();
		} catch (Exception e) {
		    con.RollBack();
		    if (shouldCloseConnection) {
		    	con.Close (true);
		    }
		    throw e;
		}

		if (shouldCloseConnection) {
			con.Close (false);
		}
	}

	public static void DoUpdate (BasePlayerLinkAccounts obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		con.BeginTransaction ();
		
		try {
		    SQLiteQuery qr = new SQLiteQuery (con, "UPDATE player_link_accounts SET player_id = ?, link_type = ?, token = ?, password = ?, player_platform = ?, created_at = ?, updated_at = ? WHERE id = ?");
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.LinkType());
			qr.Bind(obj.Token());
			qr.Bind(obj.Password());
			qr.Bind(obj.PlayerPlatform());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// Bound last to fill the WHERE id placeholder that follows the seven SET columns.
			qr.Bind(obj.Id());
		    qr.Step();
			qr.Release();

		    con.Commit();
		} catch (Exception e) {
		    con.RollBack();
		    if (shouldCloseConnection) {
		    	con.Close (true);
		    }
		    throw e;
		}

		if (shouldCloseConnection) {
			con.Close (false);
		}
	}

	public static void DoUpsert (BasePlayerLinkAccounts obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		con.BeginTransaction ();
		
		try {
		    // An existing row with the same id is replaced rather than making the insert fail.
		    SQLiteQuery qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO player_link_accounts (id, player_id, link_type, token, password, player_platform, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.LinkType());
			qr.Bind(obj.Token());
			qr.Bind(obj.Password());
			qr.Bind(obj.PlayerPlatform());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
		    qr.Step();
			qr.Release();

		    con.Commit();
		} catch (Exception e) {
		    con.RollBack();
		    if (shouldCloseConnection) {
		    	con.Close (true);
		    }
		    throw e;
		}

		if (shouldCloseConnection) {
			con.Close (false);
		}
	}

	/// <summary>
	/// Returns before opening a connection when objs is null or empty. Otherwise all objects share
	/// one transaction, so a single failure undoes every earlier row in the batch.
	/// </summary>
	public static void DoUpsert (BasePlayerLinkAccounts[] objs, SQLiteConnection con = null, Action progless = null)
	{
		if (objs == null || objs.Length <= 0) {
			return;
		}
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		
		con.BeginTransaction ();
		try {
		    SQLiteQuery delete_qr = new SQLiteQuery (con, "DELETE FROM player_link_accounts WHERE id = ?");
		    SQLiteQuery upsert_qr = new SQLiteQuery (con, "INSERT INTO player_link_accounts (id, player_id, link_type, token, password, player_platform, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
			for (int i = 0; i < objs.Length; ++i) {
			    BasePlayerLinkAccounts obj = objs [i];
				// Deleting and then inserting each object gives replace behaviour with two
				// statements built once. Reset and ClearBindings let each statement run again with
				// the next object's values.
				delete_qr.Bind(obj.Id());
				delete_qr.Step();
				delete_qr.Reset();
				delete_qr.ClearBindings();
				upsert_qr.Bind(obj.Id());
				upsert_qr.Bind(obj.PlayerId());
				upsert_qr.Bind(obj.LinkType());
				upsert_qr.Bind(obj.Token());
				upsert_qr.Bind(obj.Password());
				upsert_qr.Bind(obj.PlayerPlatform());
				upsert_qr.Bind(obj.CreatedAt());
				upsert_qr.Bind(obj.UpdatedAt());
				upsert_qr.Step();
				upsert_qr.Reset();
				upsert_qr.ClearBindings();
				// Invoked after each object's write and before the commit, so a batch of three
				// makes three calls.
				if (progless != null) {
				    progless();
				}
			}
			delete_qr.Release();
			upsert_qr.Release();
			
			con.Commit();
		} catch (Exception e) {
			con.RollBack ();
			if (shouldCloseConnection) {
			    con.Close (true);
			}
			throw e;
		}
		
		if (shouldCloseConnection) {
			con.Close (false);
		}
	}
	
	/// <summary>
	/// Deletes only the row; BasePlayerLinkAccounts.Delete handles the cache removal and the
	/// isDeleted flag around this call.
	/// </summary>
	public static void DoDelete (BasePlayerLinkAccounts obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		
		con.BeginTransaction ();
		try {
		    SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_link_accounts WHERE id = ?");
		    qr.Bind (obj.Id());
		    qr.Step ();
		    qr.Release ();
		    
		    con.Commit ();
		} catch (Exception e) {
		    con.RollBack ();
		    if (shouldCloseConnection) {
			    con.Close (true);
		    }
		    throw e;
		}
		
		if (shouldCloseConnection) {
			con.Close (false);
		}
	}
	
	/// <summary>
	/// Empties the table without touching any cache entries.
	/// </summary>
	public static void DoDeleteAll (SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		
		con.BeginTransaction ();
		try {
		    SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_link_accounts");
		    qr.Step ();
		    qr.Release ();
		    
		    con.Commit ();
		} catch (Exception e) {
		    con.RollBack ();
		    if (shouldCloseConnection) {
			    con.Close (true);
		    }
		    throw e;
		}
		
		if (shouldCloseConnection) {
			con.Close (false);
		}
	}
}
