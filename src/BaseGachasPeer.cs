/*
 * Loads and stores Gachas entities in the gachas SQLite table, with EntityCache in front of reads.
 * Every method uses the connection passed in or opens one from DataBaseManager, and it closes only
 * a connection it opened, so several calls can share one connection. RetrieveByPK, RetrieveByPKs
 * and RetrieveAll check the cache first, fall back to the WithoutCache queries and cache what
 * those load. The write methods run their statements in a transaction, roll back and rethrow on
 * failure, and leave the cache untouched.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BaseGachasPeer : EntityPeerBase<Gachas> {

	/* PEER FUNCTIONS */

	public static Gachas RetrieveByPK(ulong pk, SQLiteConnection con = null) {
		// A hit returns the cached instance with no query. Only non-null loads are stored, so an
		// id with no row is queried again on each call.
		Gachas e = EntityCache.EntityForKey<Gachas>(pk);
		if(e == null) {
			// Load from db if not in cache
			e = RetrieveByPKWithoutCache(pk, con);
			if(e != null) EntityCache.SetEntityForKey<Gachas>(e, pk);
		}
		
		return e;
	}


	public static Gachas RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null) {
		// conIsMine marks a connection opened here; a connection passed in by the caller is left
		// open.
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		Gachas result = null;
		
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gachas WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		result = (Gachas)Fetch(qr);
		qr.Release();
		
		if(conIsMine) {
			con.Close();
		}
		
		return result;
	}


	public static List<Gachas> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		// Null or empty input returns an empty list with no cache or database access.
		if(pks == null || pks.Length <= 0) return new List<Gachas>();
		
		List<Gachas> fromCache = new List<Gachas>();
		List<ulong> fromDbPks = new List<ulong>();
		// Cache hits are listed first and the misses are fetched in one query, so output order is
		// not input order. Example: pks [3, 1, 3] with only 1 cached gives fromCache [1] and
		// fromDbPks [3, 3]; IN (3,3) returns row 3 once, so the result is [1, 3].
		foreach(ulong pk in pks) {
			Gachas e = EntityCache.EntityForKey<Gachas>(pk);
			if(e != null) {
				fromCache.Add(e);
			} else {
				fromDbPks.Add(pk);
			}
		}
		
		// If every key was cached, fromDbPks is empty and no connection is opened. Ids with no row
		// are simply absent from the result.
		List<Gachas> fromDb = RetrieveByPKsWithoutCache(fromDbPks.ToArray(), con);
		fromCache.AddRange(fromDb);
		foreach(Gachas e in fromDb) EntityCache.SetEntityForKey<Gachas>(e, e.Id());
		
		return fromCache;
	}


	public static List<Gachas> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null) {
		if(pks == null || pks.Length <= 0) return new List<Gachas>();
		
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}

		// The keys go into the SQL text as digits joined by commas, so [5, 12] gives id IN (5,12).
		string[] list = Array.ConvertAll<ulong, string>(pks, i => i.ToString() );
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gachas WHERE id IN (" + String.Join(",", list) + ") ;");
		List<Gachas> result = FetchAll(qr);
		qr.Release();
		qr = null;
		
		if(conIsMine) {
			con.Close();
		}
		
		return result;
	}

	public static List<Gachas> RetrieveAll(SQLiteConnection con = null) {
		// The id list has its own cache entry. Null means it was never loaded, and only then is
		// the id query run.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<Gachas>(RETRIEVE_ALL_CACHE_KEY);
		if(pks == null) { // Query for it
			bool conIsMine = false;
			if(con == null) {
				con = DataBaseManager.Instance.GetConnection();
				conIsMine = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM gachas ;");
			while(qr.Step()) {
				pkList.Add((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			
			pks = pkList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Gachas>(pks, RETRIEVE_ALL_CACHE_KEY);
			if(conIsMine) {
				con.Close();
				// Clearing con makes RetrieveByPKs open its own connection instead of receiving
				// this closed one.
				con = null;
			}
		}
		
		// Sorting by Id undoes the cache-first order that RetrieveByPKs returns.
		List<Gachas> list = RetrieveByPKs(pks, con);
		list.Sort(delegate(Gachas a, Gachas b) {
			return a.Id().CompareTo(b.Id());
		});
		return list;
	}

	
	
	public static List<Gachas> RetrieveAllWithoutCache(SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		List<Gachas> result = new List<Gachas>();
		
		// This neither reads nor fills the cache; ORDER BY id gives the same order as RetrieveAll.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gachas ORDER BY id ;");
		result = FetchAll(qr);
		qr.Release();
		qr = null;
		
		if(conIsMine) {
			con.Close();
		}
		
		return result;
	}

	public static void DoInsert(BaseGachas obj, SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		// On any exception the transaction is rolled back, an owned connection is closed with
		// Close(true), and the exception is rethrown.
		con.BeginTransaction();
		try {
			SQLiteQuery qr;
			qr = new SQLiteQuery(con, "INSERT INTO gachas (id, name, gacha_type, cost_type, cost, playable_type, starts_at, ends_at, priority, playable_count, is_display_banner, has_feature, created_at, updated_at) " +
									  "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			// Binding is positional, so the 14 Bind calls must follow the column list order, with
			// id first.
			qr.Bind(obj.Id());
			qr.Bind(obj.Name());
			qr.Bind(obj.GachaType());
			qr.Bind(obj.CostType());
			qr.Bind(obj.Cost());
			qr.Bind(obj.PlayableType());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
			qr.Bind(obj.Priority());
			qr.Bind(obj.PlayableCount());
			qr.Bind(obj.IsDisplayBanner());
			qr.Bind(obj.HasFeature());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if(conIsMine) {
				con.Close(true);
			}
			throw e;
		}
		if(conIsMine) {
			con.Close();
		}
	}

	
	public static void DoUpdate(BaseGachas obj, SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			SQLiteQuery qr;
			qr = new SQLiteQuery(con, "UPDATE gachas SET name = ?, gacha_type = ?, cost_type = ?, cost = ?, playable_type = ?, starts_at = ?, ends_at = ?, priority = ?, playable_count = ?, is_display_banner = ?, has_feature = ?, created_at = ?, updated_at = ? WHERE id = ?");
			// The SET values are bound in column order, then Id for the WHERE. If no row has that
			// id, the UPDATE changes nothing.
			qr.Bind(obj.Name());
			qr.Bind(obj.GachaType());
			qr.Bind(obj.CostType());
			qr.Bind(obj.Cost());
			qr.Bind(obj.PlayableType());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
			qr.Bind(obj.Priority());
			qr.Bind(obj.PlayableCount());
			qr.Bind(obj.IsDisplayBanner());
			qr.Bind(obj.HasFeature());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id()); // For where
			qr.Step();
			qr.Release();
			
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if(conIsMine) {
				con.Close(true);
			}
			throw e;
		}
		if(conIsMine) {
			con.Close();
		}
	}
	

	public static void DoUpsert(BaseGachas obj, SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			SQLiteQuery qr;
			// INSERT OR REPLACE removes a row that conflicts on a unique or primary key before
			// inserting, so this works whether or not the id already exists.
			qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO gachas (id, name, gacha_type, cost_type, cost, playable_type, starts_at, ends_at, priority, playable_count, is_display_banner, has_feature, created_at, updated_at) " +
									  "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.Name());
			qr.Bind(obj.GachaType());
			qr.Bind(obj.CostType());
			qr.Bind(obj.Cost());
			qr.Bind(obj.PlayableType());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
			qr.Bind(obj.Priority());
			qr.Bind(obj.PlayableCount());
			qr.Bind(obj.IsDisplayBanner());
			qr.Bind(obj.HasFeature());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if(conIsMine) {
				con.Close(true);
			}
			throw e;
		}
		if(conIsMine) {
			con.Close();
		}
	}
	
	public static void DoUpsert(BaseGachas[] objs, SQLiteConnection con = null, System.Action progless = null) {
		if(objs == null || objs.Length <= 0) return;
		
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			// Both statements are prepared once and reused for each object. Deleting by id and
			// then inserting has the same replace effect as INSERT OR REPLACE, and all rows share
			// one transaction, so one failure rolls back the whole batch.
			SQLiteQuery qr_1;
			qr_1 = new SQLiteQuery(con, "DELETE FROM gachas WHERE id = ?");
			
			SQLiteQuery qr_2;
			qr_2 = new SQLiteQuery(con, "INSERT INTO gachas (id, name, gacha_type, cost_type, cost, playable_type, starts_at, ends_at, priority, playable_count, is_display_banner, has_feature, created_at, updated_at) " +
				"VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			for(int i = 0; i < objs.Length; ++i) {
				BaseGachas obj = objs[i];
				// Delete
				qr_1.Bind(obj.Id()); // Where
				qr_1.Step();
				// Reset and ClearBindings return the statement to its start with no values bound,
				// ready for the next object.
				qr_1.Reset();
				qr_1.ClearBindings();

				// Insert
				qr_2.Bind(obj.Id());
				qr_2.Bind(obj.Name());
				qr_2.Bind(obj.GachaType());
				qr_2.Bind(obj.CostType());
				qr_2.Bind(obj.Cost());
				qr_2.Bind(obj.PlayableType());
				qr_2.Bind(obj.StartsAt());
				qr_2.Bind(obj.EndsAt());
				qr_2.Bind(obj.Priority());
				qr_2.Bind(obj.PlayableCount());
				qr_2.Bind(obj.IsDisplayBanner());
				qr_2.Bind(obj.HasFeature());
				qr_2.Bind(obj.CreatedAt());
				qr_2.Bind(obj.UpdatedAt());
				qr_2.Step();
				qr_2.Reset();
				qr_2.ClearBindings();

				// progless runs once per written object, so 50 objects give 50 calls.
				if(progless != null) progless();
			}

			qr_1.Release();
			qr_2.Release();
			
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if(conIsMine) {
				con.Close(true);
			}
			throw e;
		}
		if(conIsMine) {
			con.Close();
		}
	}

	
	public static void DoDelete(BaseGachas obj, SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			SQLiteQuery qr;
			qr = new SQLiteQuery(con, "DELETE FROM gachas WHERE id = ?");
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if(conIsMine) {
				con.Close(true);
			}
			throw e;
		}
		if(conIsMine) {
			con.Close();
		}
	}
	
	public static void DoDeleteAll(SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			SQLiteQuery qr;
			// Neither the cached entities nor the cached id list are cleared, so cached reads can
			// still return rows deleted here.
			qr = new SQLiteQuery(con, "DELETE FROM gachas");
			qr.Step();
			qr.Release();
			
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if(conIsMine) {
				con.Close(true);
			}
			throw e;
		}
		if(conIsMine) {
			con.Close();
		}
	}
}
