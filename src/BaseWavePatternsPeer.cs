/*
 * Reads and writes the wave_patterns table for WavePatterns entities, with EntityCache in front of
 * the reads. The single and multi-key lookups check the cache, query only the uncached ids through
 * the WithoutCache methods, and cache the results. RetrieveAll also caches the list of all ids,
 * while RetrieveAllWithoutCache skips the cache. Every write method wraps its statements in a
 * transaction, rolls back and rethrows on error, and closes only a connection it opened itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BaseWavePatternsPeer : EntityPeerBase<WavePatterns> {
	/// <summary>
	/// get by PK
	/// </summary>
	public static WavePatterns RetrieveByPK( ulong pk, SQLiteConnection con = null ) {
		// A cached instance is returned as is. Otherwise the row is queried and cached under pk
		// only when found, so an absent id is queried again on every call.
		WavePatterns ret = EntityCache.EntityForKey<WavePatterns>( pk );
		if (ret == null) {
			ret = RetrieveByPKWithoutCache (pk, con);
			if (ret != null)
				EntityCache.SetEntityForKey<WavePatterns> (ret, pk);
		}
		return ret;
	}

	/// <summary>
	/// get by PK by query only
	/// </summary>
	public static WavePatterns RetrieveByPKWithoutCache( ulong pk, SQLiteConnection con = null ) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		

		WavePatterns ret = null;
		// At most one row is read. RetrieveByPK treats a null result as not found.
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM wave_patterns WHERE id = ? LIMIT 1 ;");
		qr.Bind (pk);
		ret = Fetch( qr );
		qr.Release ();

		if (bCon)
			con.Close (false);

		return ret;
	}
	/// <summary>
	/// Retrieve by pks
	/// </summary>
	public static List<WavePatterns> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null ) {
		// Cached objects come first, in input order, followed by the freshly loaded rows, and ids
		// with no row are left out. For example, pks {8, 1} with only 1 cached gives [1] followed
		// by the row for 8.
		if (pks != null && pks.Length > 0) {
			List<WavePatterns> items = new List<WavePatterns> ();
			List<ulong> idsNeedRetrieve = new List<ulong> ();

			foreach (ulong pk in pks) {
				WavePatterns c = EntityCache.EntityForKey<WavePatterns> (pk);
				if (c != null) {
					items.Add (c);
				} else {
					idsNeedRetrieve.Add (pk);
				}
			}
			List<WavePatterns> newItems = RetrieveByPKsWithoutCache (idsNeedRetrieve.ToArray (), con);
			items.AddRange (newItems);
			// Each fetched object is cached under its own Id, so repeat lookups avoid the query.
			foreach (WavePatterns b in newItems) {
				EntityCache.SetEntityForKey<WavePatterns> (b, b.Id ());
			}
			return items;
		}
		return new List<WavePatterns>();
	}
	/// <summary>
	/// Retrieve by pks
	/// </summary>
	public static List<WavePatterns> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null ) {		
		bool bCon = false;
		// With no ids there is nothing to query, so an empty list is returned before a connection
		// is taken.
		if (pks == null || pks.Length <= 0) {
			return new List<WavePatterns>();
		}

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		

		// The ids are joined as decimal text into the IN list, so {4, 6} produces WHERE id IN
		// (4,6).
		string[] upks = Array.ConvertAll (pks, new Converter<ulong, string> ((ulong i) => {
			return i.ToString ();
		}));
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM wave_patterns WHERE id IN (" + string.Join (",", upks) + ") ;");
		List<WavePatterns> items = FetchAll (qr);
		qr.Release ();
		qr = null;

		if (bCon)
			con.Close (false);

		return items;
	}

	/// <summary>
	/// retrieve all data from db
	/// </summary>
	public static List<WavePatterns> RetrieveAll(SQLiteConnection con = null) {		
		// While the id list stays cached under RETRIEVE_ALL_CACHE_KEY, calls skip the id query and
		// load rows through RetrieveByPKs.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<WavePatterns>( BaseWavePatternsPeer.RETRIEVE_ALL_CACHE_KEY);
		if (pks == null) {
			bool bCon = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				bCon = true;
			}
			List<ulong> ids = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM wave_patterns ;");
			while (qr.Step ()) {
				ids.Add ((ulong)qr.GetLongInteger ("id"));
			}
			qr.Release ();
			qr = null;

			pks = ids.ToArray ();
			EntityCache.SetPrimaryKeyArrayForKey<WavePatterns> (pks, BaseWavePatternsPeer.RETRIEVE_ALL_CACHE_KEY);
			// The connection opened here is closed, and con is cleared so that RetrieveByPKs takes
			// a fresh connection rather than the closed one.
			if (bCon) {
				con.Close (false);
				con = null;
			}
		}
		List<WavePatterns> items = RetrieveByPKs (pks, con);
		// RetrieveByPKs returns cached objects first, so sorting restores ascending id order; [8,
		// 1, 3] becomes [1, 3, 8].
		items.Sort ((WavePatterns a, WavePatterns b) => {
			return a.Id().CompareTo(b.Id());
		});
		return items;
	}

	/// <summary>
	/// retrieve all data from db without caching.
	/// </summary>
	public static List<WavePatterns> RetrieveAllWithoutCache(SQLiteConnection con = null) {		
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			bCon = true;
		}

		// Rows are read straight from the table and are not added to EntityCache. ORDER BY matches
		// the order RetrieveAll gets by sorting.
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM wave_patterns ORDER BY id ;");
		List<WavePatterns> items = FetchAll (qr);
		qr.Release ();
		qr = null;

		if (bCon)
			con.Close (false);

		return items;
	}

	public static void DoInsert(BaseWavePatterns obj, SQLiteConnection con = null) {	
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		
		
		con.BeginTransaction ();
		try {
			// Six values are bound in the order of the column list.
			string uiQuery = "INSERT INTO wave_patterns (id, wave_id, pattern, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			uiQr.Bind (obj.Id ());
			uiQr.Bind (obj.WaveId ());
			uiQr.Bind (obj.Pattern ());
			uiQr.Bind (obj.Rate ());
			uiQr.Bind (obj.CreatedAt ());
			uiQr.Bind (obj.UpdatedAt ());
			uiQr.Step ();
			uiQr.Release ();

			con.Commit ();
		} catch(Exception e) {
			con.RollBack ();
			if (bCon) con.Close (true);
			throw e;
		}

		if (bCon)
			con.Close (false);
	}


	public static void DoUpdate(BaseWavePatterns obj, SQLiteConnection con = null) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		
		
		con.BeginTransaction ();
		try {
			// The id is bound last because it fills the WHERE placeholder after the five SET
			// values. A missing row means nothing is changed.
			string uiQuery = "UPDATE wave_patterns SET wave_id = ?, pattern = ?, rate = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			uiQr.Bind (obj.WaveId ());
			uiQr.Bind (obj.Pattern ());
			uiQr.Bind (obj.Rate ());
			uiQr.Bind (obj.CreatedAt ());
			uiQr.Bind (obj.UpdatedAt ());
			uiQr.Bind (obj.Id ());
			uiQr.Step ();
			uiQr.Release ();

			con.Commit ();
		} catch(Exception e) {
			con.RollBack ();
			if (bCon) con.Close (true);
			throw e;
		}
		if (bCon)
			con.Close (false);
	}


	public static void DoUpsert(BaseWavePatterns obj, SQLiteConnection con = null) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		
		
		con.BeginTransaction ();
		try {
			// INSERT OR REPLACE lets SQLite remove any row that conflicts on a unique key before
			// inserting, so the object is written whether or not its row already exists.
			string uiQuery = "INSERT OR REPLACE INTO wave_patterns (id, wave_id, pattern, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			uiQr.Bind (obj.Id ());
			uiQr.Bind (obj.WaveId ());
			uiQr.Bind (obj.Pattern ());
			uiQr.Bind (obj.Rate ());
			uiQr.Bind (obj.CreatedAt ());
			uiQr.Bind (obj.UpdatedAt ());
			uiQr.Step ();
			uiQr.Release ();

			con.Commit ();
		} catch(Exception e) {
			con.RollBack ();
			if (bCon) con.Close (true);
			throw e;
		}
		if (bCon)
			con.Close (false);
	}
	/// <summary>
	/// Upsert any BaseWavePatterns in array
	/// </summary>
	public static void DoUpsert(BaseWavePatterns[] objs, SQLiteConnection con = null, System.Action progless = null) {
		// A null or empty array returns before any connection or transaction.
		if (objs == null || objs.Length <= 0) {
			return;
		}
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}
		
		// One transaction covers the whole array, so an error on any object undoes every row
		// written so far.
		con.BeginTransaction ();
		try {
			string uiQuery = "DELETE FROM wave_patterns WHERE id = ?";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			string upQuery = "INSERT INTO wave_patterns (id, wave_id, pattern, rate, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery upQr = new SQLiteQuery( con, upQuery );
			// For each object the row is deleted by id and then inserted, reusing both statements
			// with Reset and ClearBindings in between. If two objects share id 2, the later
			// object's values are what remain. progless is called once per object, after its
			// insert.
			foreach (BaseWavePatterns obj in objs){
				uiQr.Bind (obj.Id ());
				uiQr.Step ();
				uiQr.Reset ();
				uiQr.ClearBindings ();

				upQr.Bind (obj.Id ());
				upQr.Bind (obj.WaveId ());
				upQr.Bind (obj.Pattern ());
				upQr.Bind (obj.Rate ());
				upQr.Bind (obj.CreatedAt ());
				upQr.Bind (obj.UpdatedAt ());
				upQr.Step ();
				upQr.Reset ();
				upQr.ClearBindings ();
				if (progless != null){
					progless();
				}
			}
			uiQr.Release ();
			upQr.Release ();

			con.Commit ();
		} catch(Exception e) {
			con.RollBack ();
			if (bCon) con.Close (true);
			throw e;
		}
		
		if (bCon)
			con.Close (false);
	}

	public static void DoDelete(BaseWavePatterns obj, SQLiteConnection con = null) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}
		
		con.BeginTransaction ();
		try {
			// Only the row is removed here; dropping the object from EntityCache is done by
			// BaseWavePatterns.Delete.
			string uiQuery = "DELETE FROM wave_patterns WHERE id = ?";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			uiQr.Bind (obj.Id ());
			uiQr.Step ();
			uiQr.Release ();

			con.Commit ();
		} catch(Exception e) {
			con.RollBack ();
			if (bCon) con.Close (true);
			throw e;
		}
		
		if (bCon)
			con.Close (false);
	}

	public static void DoDeleteAll(SQLiteConnection con = null) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}
		
		con.BeginTransaction ();
		try {
			// All rows are deleted while EntityCache is left unchanged, so cached objects and
			// RetrieveAll's cached id list remain.
			string uiQuery = "DELETE FROM wave_patterns";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			uiQr.Step ();
			uiQr.Release ();

			con.Commit ();
		} catch(Exception e) {
			con.RollBack ();
			if (bCon) con.Close (true);
			throw e;
		}
		
		if (bCon)
			con.Close (false);
	}

}
