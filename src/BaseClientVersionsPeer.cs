/*
 * Static data access for the client_versions table, returning ClientVersions entities built by the
 * inherited Fetch and FetchAll helpers. Primary-key lookups check EntityCache first, query SQLite
 * only for keys not cached, and store what they load back into the cache; the WithoutCache
 * variants always query and never touch the cache. RetrieveAll also caches the list of ids under
 * RETRIEVE_ALL_CACHE_KEY and reads it from the table only when that entry is empty. Every write
 * runs its statement inside a transaction and, like the reads, opens and closes its own connection
 * when none is passed in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseClientVersionsPeer : EntityPeerBase<ClientVersions> {
	public static ClientVersions RetrieveByPK(ulong pk, SQLiteConnection con = null) {

		// Check entity cache
		ClientVersions entity = EntityCache.EntityForKey<ClientVersions>(pk);
		if (entity == null) {
			// A miss is loaded from the database and cached; a key with no row returns null and
			// nothing is cached, so each later call for it queries again.
			entity = BaseClientVersionsPeer.RetrieveByPKWithoutCache(pk, con);
			if (entity != null) {
				EntityCache.SetEntityForKey<ClientVersions>(entity, pk);
			}
		}
		return entity;
	}

	public static ClientVersions RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null) {

		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		ClientVersions result = null;
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM client_versions WHERE id = ? LIMIT 1 ;");
		qr.Bind (pk);
		result = BaseClientVersionsPeer.Fetch (qr);
		qr.Release ();

		if (implicitConnection) {
			con.Close(false);
		}

		return result;
	}

	public static List<ClientVersions> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null) {
		if (pks == null || pks.Length <= 0) {
			return new List<ClientVersions> ();
		}

		// Check entity cache
		List<ClientVersions> rt = new List<ClientVersions>();
		List<ulong> missedKeys = new List<ulong>();
		// The result lists cached entities first, in the order of pks, then the ones loaded from
		// the database, so it does not follow the input order; keys with no row are simply absent.
		foreach (ulong pk in pks) {
			ClientVersions cached = EntityCache.EntityForKey<ClientVersions>(pk);
			if (cached != null) {
				rt.Add(cached);
			}
			else {
				missedKeys.Add(pk);
			}
		}
		
		// When every key was cached, missedKeys is empty and this call returns an empty list
		// without opening a connection.
		List<ClientVersions> entities = BaseClientVersionsPeer.RetrieveByPKsWithoutCache (missedKeys.ToArray (), con);
		rt.AddRange(entities);
		
		foreach (ClientVersions entity in entities) {
			EntityCache.SetEntityForKey<ClientVersions>(entity, entity.Id());
		}
		
		return rt;
	}

	public static List<ClientVersions> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null) {
		if (pks == null || pks.Length <= 0) {
			return new List<ClientVersions> ();
		}

		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		// Each key is formatted as decimal text and joined with commas into the IN list; for keys
		// 3 and 7 the statement reads WHERE id IN (3,7).
		string[] keys_strings = Array.ConvertAll (pks, i => i.ToString());
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM client_versions WHERE id IN (" + String.Join(",", keys_strings) + ") ;");
		List<ClientVersions> rt = BaseClientVersionsPeer.FetchAll (qr);
		qr.Release ();
		qr = null;

		if (implicitConnection) {
			con.Close(false);
		}

		return rt;
	}

	public static List<ClientVersions> RetrieveAll(SQLiteConnection con = null) {
		// On a cache hit the stored id list is used as is; only on a miss is it read from the
		// table and stored under RETRIEVE_ALL_CACHE_KEY.
		ulong[] pkList = EntityCache.PrimaryKeyArrayForKey<ClientVersions>(RETRIEVE_ALL_CACHE_KEY);
		if (pkList == null) {
			bool closeCon = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				closeCon = true;
			}

			List<ulong> rtKeys = new List<ulong> ();
			SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM client_versions ;");
			while (qr.Step()) {
				rtKeys.Add((ulong)qr.GetLongInteger("id"));
			}
			qr.Release ();
			qr = null;
			pkList = rtKeys.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<ClientVersions>(pkList, RETRIEVE_ALL_CACHE_KEY);

			if (closeCon) {
				con.Close (false);
				// Set to null after closing so RetrieveByPKs below opens its own connection
				// instead of receiving a closed one.
				con = null;
			}
		}
		
		List<ClientVersions> rt = BaseClientVersionsPeer.RetrieveByPKs(pkList, con);
		// RetrieveByPKs puts cached entities ahead of loaded ones, so the list is sorted here to
		// give ascending id order.
		rt.Sort ((ClientVersions a, ClientVersions b) =>
		    {
			return a.Id().CompareTo(b.Id());
		});
		return rt;
	}

	public static List<ClientVersions> RetrieveAllWithoutCache(SQLiteConnection con = null) {
		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		// Ordering is done in SQL here, matching the ascending id order RetrieveAll produces by
		// sorting.
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM client_versions ORDER BY id ;");
		List<ClientVersions> rt = BaseClientVersionsPeer.FetchAll (qr);
		qr.Release ();
		qr = null;

		if (implicitConnection) {
			con.Close(false);
		}

		return rt;
	}

	public static void DoInsert(BaseClientVersions obj, SQLiteConnection con = null) {
		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		con.BeginTransaction ();
		try {
			// The Bind calls must follow the order of the placeholders: id comes first here, but
			// last in DoUpdate where it fills the WHERE clause.
			SQLiteQuery qr = new SQLiteQuery(con,"INSERT INTO client_versions (id, version, platform, is_in_review, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.Version());
			qr.Bind(obj.Platform());
			qr.Bind(obj.IsInReview());
			qr.Bind(obj.Memo());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (implicitConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (implicitConnection) {
			con.Close(false);
		}
	}

	public static void DoUpdate(BaseClientVersions obj, SQLiteConnection con = null) {
		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		con.BeginTransaction ();
		try {
			// Every column except id is rewritten whether or not it changed; id is bound last to
			// match the WHERE placeholder.
			SQLiteQuery qr = new SQLiteQuery(con,"UPDATE client_versions SET version = ?, platform = ?, is_in_review = ?, memo = ?, created_at = ?, updated_at = ? WHERE id = ?");
			qr.Bind(obj.Version());
			qr.Bind(obj.Platform());
			qr.Bind(obj.IsInReview());
			qr.Bind(obj.Memo());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (implicitConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (implicitConnection) {
			con.Close(false);
		}
	}

	public static void DoUpsert(BaseClientVersions obj, SQLiteConnection con = null) {
		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		con.BeginTransaction ();
		try {
			// INSERT OR REPLACE deletes any existing row with a conflicting key before inserting,
			// so one call covers both a new and a stored object.
			SQLiteQuery qr = new SQLiteQuery(con,"INSERT OR REPLACE INTO client_versions (id, version, platform, is_in_review, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.Version());
			qr.Bind(obj.Platform());
			qr.Bind(obj.IsInReview());
			qr.Bind(obj.Memo());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (Exception e) {
			con.RollBack ();
			if (implicitConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (implicitConnection) {
			con.Close(false);
		}
	}

	public static void DoUpsert(BaseClientVersions[] objs, SQLiteConnection con = null, System.Action progless = null) {
		if (objs == null || objs.Length <= 0) {
			return;
		}

		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		con.BeginTransaction ();
		try {
			// There isn't really an upsert operator in Sqlite so
			// we have to do this manually.
			SQLiteQuery clean = new SQLiteQuery(con,"DELETE FROM client_versions WHERE id = ?");
			SQLiteQuery qr = new SQLiteQuery(con,"INSERT INTO client_versions (id, version, platform, is_in_review, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
			// Both statements are prepared once and reused; Reset and ClearBindings after each
			// Step clear the previous object's values before the next Bind calls.
			for (int i = 0; i < objs.Length; ++i) {
				BaseClientVersions obj = objs[i];
				clean.Bind(obj.Id());
				clean.Step();
				clean.Reset();
				clean.ClearBindings();

				qr.Bind(obj.Id());
				qr.Bind(obj.Version());
				qr.Bind(obj.Platform());
				qr.Bind(obj.IsInReview());
				qr.Bind(obj.Memo());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();

				// The callback runs once per object after its row is inserted, so a caller can
				// count progress up to objs.Length.
				if (progless != null) {
					progless();
				}
			}
			clean.Release();
			qr.Release();
			// All deletes and inserts commit together, so a failure on any object rolls back the
			// whole batch.
			con.Commit();
		} catch (Exception e) {
			con.RollBack ();
			if (implicitConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (implicitConnection) {
			con.Close(false);
		}
	}

	public static void DoDelete(BaseClientVersions obj, SQLiteConnection con = null) {
		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery(con,"DELETE FROM client_versions WHERE id = ?");
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (implicitConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (implicitConnection) {
			con.Close(false);
		}
	}

	public static void DoDeleteAll(SQLiteConnection con = null) {
		bool implicitConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			implicitConnection = true;
		}

		con.BeginTransaction ();
		try {
			// With no WHERE clause, this one statement removes every row of client_versions.
			SQLiteQuery qr = new SQLiteQuery(con,"DELETE FROM client_versions");
			qr.Step();
			qr.Release();
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (implicitConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (implicitConnection) {
			con.Close(false);
		}
	}

}
