/*
 * Loads and stores Gambits entities in the gambits SQLite table. RetrieveByPK and RetrieveByPKs
 * check EntityCache, query only the misses and cache what they load. RetrieveAll caches the full
 * id list and resolves it through RetrieveByPKs. BaseGambits.Save, Replace and Delete call
 * DoInsert, DoUpdate, DoUpsert and DoDelete here, passing their own connection. Every method
 * closes only a connection it opened itself.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BaseGambitsPeer : EntityPeerBase<Gambits> {

	/* PEER FUNCTIONS */

	public static Gambits RetrieveByPK(ulong pk, SQLiteConnection con = null) {
		// Only a hit or a non-null load is returned; a missing id yields null.
		Gambits e = EntityCache.EntityForKey<Gambits>(pk);
		if(e == null) {
			// Load from db if not in cache
			e = RetrieveByPKWithoutCache(pk, con);
			if(e != null) EntityCache.SetEntityForKey<Gambits>(e, pk);
		}
		
		return e;
	}


	public static Gambits RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null) {
		bool conIsMine = false;
		// With no connection passed in, one is opened here and closed before returning; a
		// connection passed in stays open.
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		Gambits result = null;
		
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gambits WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		result = (Gambits)Fetch(qr);
		qr.Release();
		
		if(conIsMine) {
			con.Close();
		}
		
		return result;
	}


	public static List<Gambits> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if(pks == null || pks.Length <= 0) return new List<Gambits>();
		
		List<Gambits> fromCache = new List<Gambits>();
		List<ulong> fromDbPks = new List<ulong>();
		// Each key is looked up on its own, and the misses are collected for one batched query.
		// Example: pks [7, 2] with only 2 cached returns [2, 7], cached entries first.
		foreach(ulong pk in pks) {
			Gambits e = EntityCache.EntityForKey<Gambits>(pk);
			if(e != null) {
				fromCache.Add(e);
			} else {
				fromDbPks.Add(pk);
			}
		}
		
		List<Gambits> fromDb = RetrieveByPKsWithoutCache(fromDbPks.ToArray(), con);
		fromCache.AddRange(fromDb);
		// Loaded entities are cached under their own Id, so the next RetrieveByPK or RetrieveByPKs
		// for them skips the database.
		foreach(Gambits e in fromDb) EntityCache.SetEntityForKey<Gambits>(e, e.Id());
		
		return fromCache;
	}


	public static List<Gambits> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null) {
		if(pks == null || pks.Length <= 0) return new List<Gambits>();
		
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}

		string[] list = Array.ConvertAll<ulong, string>(pks, i => i.ToString() );
		// The keys are written into the SQL as a comma list, so [4, 9] gives IN (4,9). There is no
		// ORDER BY, so rows come back in whatever order SQLite returns.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gambits WHERE id IN (" + String.Join(",", list) + ") ;");
		List<Gambits> result = FetchAll(qr);
		qr.Release();
		qr = null;
		
		if(conIsMine) {
			con.Close();
		}
		
		return result;
	}

	public static List<Gambits> RetrieveAll(SQLiteConnection con = null) {
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<Gambits>(RETRIEVE_ALL_CACHE_KEY);
		// The id query runs only when no id list is cached. The new list is then cached and reused
		// by later calls, even after rows are added through this class's write methods, none of
		// which touch it.
		if(pks == null) { // Query for it
			bool conIsMine = false;
			if(con == null) {
				con = DataBaseManager.Instance.GetConnection();
				conIsMine = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM gambits ;");
			while(qr.Step()) {
				pkList.Add((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			
			pks = pkList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Gambits>(pks, RETRIEVE_ALL_CACHE_KEY);
			if(conIsMine) {
				con.Close();
				// Setting con to null lets RetrieveByPKs open and close its own connection.
				con = null;
			}
		}
		
		List<Gambits> list = RetrieveByPKs(pks, con);
		// Sorting by ascending Id matches the ORDER BY id of RetrieveAllWithoutCache.
		list.Sort(delegate(Gambits a, Gambits b) {
			return a.Id().CompareTo(b.Id());
		});
		return list;
	}

	
	
	public static List<Gambits> RetrieveAllWithoutCache(SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		List<Gambits> result = new List<Gambits>();
		
		// Results are loaded fresh and are not stored in EntityCache.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gambits ORDER BY id ;");
		result = FetchAll(qr);
		qr.Release();
		qr = null;
		
		if(conIsMine) {
			con.Close();
		}
		
		return result;
	}

	public static void DoInsert(BaseGambits obj, SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			SQLiteQuery qr;
			qr = new SQLiteQuery(con, "INSERT INTO gambits (id, category, priority, condition_id, condition_value, max_count, rate, skill_id, skill_level, created_at, updated_at) " +
									  "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			// Binding is positional: id first, then the other ten columns in the listed order, 11
			// values in all.
			qr.Bind(obj.Id());
			qr.Bind(obj.Category());
			qr.Bind(obj.Priority());
			qr.Bind(obj.ConditionId());
			qr.Bind(obj.ConditionValue());
			qr.Bind(obj.MaxCount());
			qr.Bind(obj.Rate());
			qr.Bind(obj.SkillId());
			qr.Bind(obj.SkillLevel());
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

	
	public static void DoUpdate(BaseGambits obj, SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			SQLiteQuery qr;
			qr = new SQLiteQuery(con, "UPDATE gambits SET category = ?, priority = ?, condition_id = ?, condition_value = ?, max_count = ?, rate = ?, skill_id = ?, skill_level = ?, created_at = ?, updated_at = ? WHERE id = ?");
			// Id is bound last to fill the WHERE placeholder after the ten SET values. Every
			// column except id is overwritten, created_at included.
			qr.Bind(obj.Category());
			qr.Bind(obj.Priority());
			qr.Bind(obj.ConditionId());
			qr.Bind(obj.ConditionValue());
			qr.Bind(obj.MaxCount());
			qr.Bind(obj.Rate());
			qr.Bind(obj.SkillId());
			qr.Bind(obj.SkillLevel());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id()); // For where
			qr.Step();
			qr.Release();
			
			con.Commit();
		} catch (Exception e) {
			// RollBack undoes the update, an owned connection is closed with Close(true), and the
			// exception is rethrown.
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
	

	public static void DoUpsert(BaseGambits obj, SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			SQLiteQuery qr;
			// INSERT OR REPLACE replaces any row that conflicts on a unique or primary key, so
			// this handles both new and existing ids; BaseGambits.Replace calls it.
			qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO gambits (id, category, priority, condition_id, condition_value, max_count, rate, skill_id, skill_level, created_at, updated_at) " +
									  "VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.Category());
			qr.Bind(obj.Priority());
			qr.Bind(obj.ConditionId());
			qr.Bind(obj.ConditionValue());
			qr.Bind(obj.MaxCount());
			qr.Bind(obj.Rate());
			qr.Bind(obj.SkillId());
			qr.Bind(obj.SkillLevel());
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
	
	public static void DoUpsert(BaseGambits[] objs, SQLiteConnection con = null, System.Action progless = null) {
		// A null or empty array returns before any connection or transaction is opened.
		if(objs == null || objs.Length <= 0) return;
		
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			SQLiteQuery qr_1;
			// qr_1 and qr_2 are prepared once and reused for each object: the row with that id is
			// deleted, then inserted again with the new values.
			qr_1 = new SQLiteQuery(con, "DELETE FROM gambits WHERE id = ?");
			
			SQLiteQuery qr_2;
			qr_2 = new SQLiteQuery(con, "INSERT INTO gambits (id, category, priority, condition_id, condition_value, max_count, rate, skill_id, skill_level, created_at, updated_at) " +
				"VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			for(int i = 0; i < objs.Length; ++i) {
				BaseGambits obj = objs[i];
				// Delete
				qr_1.Bind(obj.Id()); // Where
				qr_1.Step();
				// Reset and ClearBindings must run before the next object's Bind calls, which
				// start again from the first placeholder.
				qr_1.Reset();
				qr_1.ClearBindings();

				// Insert
				qr_2.Bind(obj.Id());
				qr_2.Bind(obj.Category());
				qr_2.Bind(obj.Priority());
				qr_2.Bind(obj.ConditionId());
				qr_2.Bind(obj.ConditionValue());
				qr_2.Bind(obj.MaxCount());
				qr_2.Bind(obj.Rate());
				qr_2.Bind(obj.SkillId());
				qr_2.Bind(obj.SkillLevel());
				qr_2.Bind(obj.CreatedAt());
				qr_2.Bind(obj.UpdatedAt());
				qr_2.Step();
				qr_2.Reset();
				qr_2.ClearBindings();

				// progless is called after each object's delete and insert, once per element of
				// objs.
				if(progless != null) progless();
			}

			qr_1.Release();
			qr_2.Release();
			
			// Commit makes the whole batch visible at once; an exception on any object rolls back
			// every row written so far.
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

	
	public static void DoDelete(BaseGambits obj, SQLiteConnection con = null) {
		bool conIsMine = false;
		if(con == null) {
			con = DataBaseManager.Instance.GetConnection();
			conIsMine = true;
		}
		
		con.BeginTransaction();
		try {
			SQLiteQuery qr;
			qr = new SQLiteQuery(con, "DELETE FROM gambits WHERE id = ?");
			qr.Bind(obj.Id());
			// An id with no row deletes nothing. EntityCache is updated by BaseGambits.Delete, not
			// here.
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
			// Empties the gambits table in one transaction without clearing EntityCache entries or
			// the cached id list.
			qr = new SQLiteQuery(con, "DELETE FROM gambits");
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
