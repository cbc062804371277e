/*
 * Static data access for the player_gacha_counts table, covering reads by one key, by many keys
 * and of the whole table, plus insert, update, upsert and delete. Keyed reads look in EntityCache
 * first and query the database only for the keys it misses, then store the fetched entities back;
 * the WithoutCache variants always query the database. Each method takes an optional connection,
 * and when none is given the method that runs the SQL opens one from DataBaseManager and closes it
 * when finished, so a caller's own connection stays open. Each write runs inside its own
 * transaction and rolls back and rethrows on any exception.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

public class BasePlayerGachaCountsPeer : EntityPeerBase<PlayerGachaCounts>
{
	public BasePlayerGachaCountsPeer ()
	{
	}

	/// <summary>
	/// A cache miss falls through to RetrieveByPKWithoutCache, and only a found row is cached, so
	/// an id with no row returns null and is queried again on every call.
	/// </summary>
	public static PlayerGachaCounts RetrieveByPK (ulong pk, SQLiteConnection con = null)
	{
		PlayerGachaCounts obj = EntityCache.EntityForKey<PlayerGachaCounts> (pk);
		if (obj == null) {
			obj = RetrieveByPKWithoutCache (pk, con);
			if (obj != null) {
				EntityCache.SetEntityForKey<PlayerGachaCounts> (obj, pk); 
			}
		}
		return obj;
	}
	
	public static PlayerGachaCounts RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
	{
		// The flag records whether this method opened the connection, so only that connection is
		// closed here and a connection passed in by the caller stays open.
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
	
		PlayerGachaCounts obj = null;
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_gacha_counts WHERE id = ? LIMIT 1 ;");
		qr.Bind (pk);
		// Fetch maps the first result row, if there is one, into an entity, and obj stays null
		// when no row has this id.
		obj = EntityPeerBase<PlayerGachaCounts>.Fetch (qr);
		qr.Release ();
	
		if (shouldCloseConnection) {
			con.Close (false);
		}
		return obj;
	}
	
	/// <summary>
	/// The result holds the cache hits in pks order followed by the fetched misses, so output order
	/// can differ from input order. Ids with no row are simply absent, and a cached id repeated in
	/// pks is added once per occurrence.
	/// </summary>
	public static List<PlayerGachaCounts> RetrieveByPKs (ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerGachaCounts> ();
		}
		List <PlayerGachaCounts> list = new List <PlayerGachaCounts> ();
		List<ulong> uncachedIds = new List<ulong>();
		foreach (ulong i in pks) {
		 	PlayerGachaCounts entity = EntityCache.EntityForKey<PlayerGachaCounts>(i);
		 	if (entity != null) {
		 		list.Add(entity);
		 	}
		 	else {
		 		uncachedIds.Add(i);
		 	}
		}
		    
		// All misses are fetched in one IN query, and each fetched entity is then cached under its
		// own Id.
		List<PlayerGachaCounts> todo = RetrieveByPKsWithoutCache(uncachedIds.ToArray(), con);
		list.AddRange(todo);
		foreach (PlayerGachaCounts o in todo) {
			EntityCache.SetEntityForKey<PlayerGachaCounts>(o, o.Id());
		}

		return list;
	}
	
	public static List<PlayerGachaCounts> RetrieveByPKsWithoutCache (ulong[] pks, SQLiteConnection con = null)
	{	
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerGachaCounts> ();
		}

		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		// The ids are written into the SQL text as decimal numbers, so {3, 7} becomes "id IN
		// (3,7)", and a repeated id still matches its row only once.
		string[] pks2 = Array.ConvertAll(pks, i => i.ToString());
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_gacha_counts WHERE id IN (" + string.Join(",", pks2) + ") ;");
		List<PlayerGachaCounts> list = EntityPeerBase<PlayerGachaCounts>.FetchAll (qr);
		qr.Release ();
		qr = null;

		if (shouldCloseConnection) {
			con.Close (false);
		}

		return list;
	}
		
	/// <summary>
	/// Only the list of ids is cached, under RETRIEVE_ALL_CACHE_KEY. The entities come through
	/// RetrieveByPKs, so cached entities are reused, and the result is sorted by Id.
	/// </summary>
	public static List<PlayerGachaCounts> RetrieveAll (SQLiteConnection con = null)
	{
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerGachaCounts> (RETRIEVE_ALL_CACHE_KEY);
		if (pks == null) {
			bool shouldCloseConnection = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				shouldCloseConnection = true;
			}

			List<ulong> list = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM player_gacha_counts ;");
			while (qr.Step()) {
			    list.Add((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			pks = list.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerGachaCounts> (pks, RETRIEVE_ALL_CACHE_KEY);

			if (shouldCloseConnection) {
				con.Close(false);		
				// Clearing con after closing it makes RetrieveByPKs open its own connection rather
				// than receive the closed one.
				con = null;	
			}
		}

		List<PlayerGachaCounts> res = RetrieveByPKs (pks, con);
		// The sort is needed because RetrieveByPKs places cache hits ahead of the rows it fetched.
		res.Sort (delegate (PlayerGachaCounts a, PlayerGachaCounts b) {
			return a.Id().CompareTo(b.Id());
		});

		return res; 
	}
	
	public static List<PlayerGachaCounts> RetrieveAllWithoutCache (SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		// SQL does the ordering here, giving the same id order as RetrieveAll without reading or
		// filling the cache.
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_gacha_counts ORDER BY id ;");
		List<PlayerGachaCounts> list = EntityPeerBase<PlayerGachaCounts>.FetchAll (qr);
		qr.Release ();
		qr = null;
		
		if (shouldCloseConnection) {
			con.Close (false);
		}

		return list;
	}

	/// <summary>
	/// The entity's own id is inserted as the primary key, and the Bind calls must follow the
	/// column order of the statement.
	/// </summary>
	public static void DoInsert (BasePlayerGachaCounts obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		con.BeginTransaction ();
		
		try {
		    SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO player_gacha_counts (id, player_id, gacha_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.GachaId());
			qr.Bind(obj.Count());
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

	public static void DoUpdate (BasePlayerGachaCounts obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		con.BeginTransaction ();
		
		try {
		    // The id is bound last because it fills the WHERE placeholder that comes after the
		    // five SET columns.
		    SQLiteQuery qr = new SQLiteQuery (con, "UPDATE player_gacha_counts SET player_id = ?, gacha_id = ?, count = ?, created_at = ?, updated_at = ? WHERE id = ?");
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.GachaId());
			qr.Bind(obj.Count());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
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

	public static void DoUpsert (BasePlayerGachaCounts obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}

		con.BeginTransaction ();
		
		try {
		    // INSERT OR REPLACE overwrites any existing row with the same id instead of failing on
		    // the duplicate key.
		    SQLiteQuery qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO player_gacha_counts (id, player_id, gacha_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.GachaId());
			qr.Bind(obj.Count());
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
	/// Null or empty input returns before any connection is opened. Otherwise every object is
	/// written inside one transaction, so a failure on any object rolls back the whole batch.
	/// </summary>
	public static void DoUpsert (BasePlayerGachaCounts[] objs, SQLiteConnection con = null, Action progless = null)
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
		    SQLiteQuery delete_qr = new SQLiteQuery (con, "DELETE FROM player_gacha_counts WHERE id = ?");
		    SQLiteQuery upsert_qr = new SQLiteQuery (con, "INSERT INTO player_gacha_counts (id, player_id, gacha_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
			for (int i = 0; i < objs.Length; ++i) {
			    BasePlayerGachaCounts obj = objs [i];
				// For each object, any existing row with its id is deleted and a fresh row
				// inserted, giving replace behaviour with two statements built once. Reset and
				// ClearBindings prepare each statement for the next object's Bind calls.
				delete_qr.Bind(obj.Id());
				delete_qr.Step();
				delete_qr.Reset();
				delete_qr.ClearBindings();
				upsert_qr.Bind(obj.Id());
				upsert_qr.Bind(obj.PlayerId());
				upsert_qr.Bind(obj.GachaId());
				upsert_qr.Bind(obj.Count());
				upsert_qr.Bind(obj.CreatedAt());
				upsert_qr.Bind(obj.UpdatedAt());
				upsert_qr.Step();
				upsert_qr.Reset();
				upsert_qr.ClearBindings();
				// The callback runs once per object written and before the commit, so a batch of
				// five objects calls it five times.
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
	
	public static void DoDelete (BasePlayerGachaCounts obj, SQLiteConnection con = null)
	{
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			shouldCloseConnection = true;
		}
		
		con.BeginTransaction ();
		try {
		    SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_gacha_counts WHERE id = ?");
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
	/// Removes every row in the table, and no cache entries are changed here.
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
		    SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_gacha_counts");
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
