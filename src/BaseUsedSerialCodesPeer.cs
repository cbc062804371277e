/*
 * Reads and writes the used_serial_codes table for UsedSerialCodes entities, with EntityCache in
 * front of the reads. RetrieveByPK and RetrieveByPKs look in the cache first, query only the ids
 * that are missing through the WithoutCache methods, and cache what they load. RetrieveAll also
 * caches the full list of ids, while RetrieveAllWithoutCache bypasses the cache. Each write method
 * runs its statements in a transaction, rolls back and rethrows on failure, and closes only a
 * connection it opened itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BaseUsedSerialCodesPeer : EntityPeerBase<UsedSerialCodes> {
	/// <summary>
	/// get by PK
	/// </summary>
	public static UsedSerialCodes RetrieveByPK( ulong pk, SQLiteConnection con = null ) {
		// A cache hit returns the cached instance. On a miss the row is queried and cached under
		// pk only when one was found, so an id with no row is queried again on every call.
		UsedSerialCodes ret = EntityCache.EntityForKey<UsedSerialCodes>( pk );
		if (ret == null) {
			ret = RetrieveByPKWithoutCache (pk, con);
			if (ret != null)
				EntityCache.SetEntityForKey<UsedSerialCodes> (ret, pk);
		}
		return ret;
	}

	/// <summary>
	/// get by PK by query only
	/// </summary>
	public static UsedSerialCodes RetrieveByPKWithoutCache( ulong pk, SQLiteConnection con = null ) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		

		UsedSerialCodes ret = null;
		// At most one row is read. RetrieveByPK treats a null result as not found and caches
		// nothing in that case.
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM used_serial_codes WHERE id = ? LIMIT 1 ;");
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
	public static List<UsedSerialCodes> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null ) {
		// Cache hits come first, in input order, followed by the rows loaded from the database,
		// and ids with no row are simply absent. For example, pks {5, 2, 9} with only 5 cached
		// gives [5] followed by the rows for 2 and 9.
		if (pks != null && pks.Length > 0) {
			List<UsedSerialCodes> items = new List<UsedSerialCodes> ();
			List<ulong> idsNeedRetrieve = new List<ulong> ();

			foreach (ulong pk in pks) {
				UsedSerialCodes c = EntityCache.EntityForKey<UsedSerialCodes> (pk);
				if (c != null) {
					items.Add (c);
				} else {
					idsNeedRetrieve.Add (pk);
				}
			}
			List<UsedSerialCodes> newItems = RetrieveByPKsWithoutCache (idsNeedRetrieve.ToArray (), con);
			items.AddRange (newItems);
			// Each loaded row is cached under its own Id, so a later call for it skips the query.
			foreach (UsedSerialCodes b in newItems) {
				EntityCache.SetEntityForKey<UsedSerialCodes> (b, b.Id ());
			}
			return items;
		}
		return new List<UsedSerialCodes>();
	}
	/// <summary>
	/// Retrieve by pks
	/// </summary>
	public static List<UsedSerialCodes> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null ) {		
		bool bCon = false;
		// A null or empty array returns an empty list before any connection is opened.
		if (pks == null || pks.Length <= 0) {
			return new List<UsedSerialCodes>();
		}

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		

		// Each id becomes decimal text in the IN list, so {3, 7} produces WHERE id IN (3,7).
		string[] upks = Array.ConvertAll (pks, new Converter<ulong, string> ((ulong i) => {
			return i.ToString ();
		}));
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM used_serial_codes WHERE id IN (" + string.Join (",", upks) + ") ;");
		List<UsedSerialCodes> items = FetchAll (qr);
		qr.Release ();
		qr = null;

		if (bCon)
			con.Close (false);

		return items;
	}

	/// <summary>
	/// retrieve all data from db
	/// </summary>
	public static List<UsedSerialCodes> RetrieveAll(SQLiteConnection con = null) {		
		// Once the id list is cached under RETRIEVE_ALL_CACHE_KEY, later calls skip the id query
		// and load rows through RetrieveByPKs.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<UsedSerialCodes>( BaseUsedSerialCodesPeer.RETRIEVE_ALL_CACHE_KEY);
		if (pks == null) {
			bool bCon = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				bCon = true;
			}
			List<ulong> ids = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM used_serial_codes ;");
			while (qr.Step ()) {
				ids.Add ((ulong)qr.GetLongInteger ("id"));
			}
			qr.Release ();
			qr = null;

			pks = ids.ToArray ();
			EntityCache.SetPrimaryKeyArrayForKey<UsedSerialCodes> (pks, BaseUsedSerialCodesPeer.RETRIEVE_ALL_CACHE_KEY);
			// A connection opened here is closed, and con is reset to null so that RetrieveByPKs
			// opens its own rather than receiving a closed one.
			if (bCon) {
				con.Close (false);
				con = null;
			}
		}
		List<UsedSerialCodes> items = RetrieveByPKs (pks, con);
		// RetrieveByPKs puts cached rows first, so the list is sorted by Id ascending; [5, 2, 9]
		// becomes [2, 5, 9].
		items.Sort ((UsedSerialCodes a, UsedSerialCodes b) => {
			return a.Id().CompareTo(b.Id());
		});
		return items;
	}

	/// <summary>
	/// retrieve all data from db without caching.
	/// </summary>
	public static List<UsedSerialCodes> RetrieveAllWithoutCache(SQLiteConnection con = null) {		
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			bCon = true;
		}

		// Every row is read directly and nothing is put in EntityCache. ORDER BY gives the same
		// ascending-id order that RetrieveAll produces by sorting.
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM used_serial_codes ORDER BY id ;");
		List<UsedSerialCodes> items = FetchAll (qr);
		qr.Release ();
		qr = null;

		if (bCon)
			con.Close (false);

		return items;
	}

	public static void DoInsert(BaseUsedSerialCodes obj, SQLiteConnection con = null) {	
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		
		
		con.BeginTransaction ();
		try {
			// Values are bound in the order of the column list.
			string uiQuery = "INSERT INTO used_serial_codes (id, serial_code_id, player_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			uiQr.Bind (obj.Id ());
			uiQr.Bind (obj.SerialCodeId ());
			uiQr.Bind (obj.PlayerId ());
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


	public static void DoUpdate(BaseUsedSerialCodes obj, SQLiteConnection con = null) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		
		
		con.BeginTransaction ();
		try {
			// The id is bound last because it fills the WHERE placeholder after the four SET
			// values. An id with no matching row changes nothing.
			string uiQuery = "UPDATE used_serial_codes SET serial_code_id = ?, player_id = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			uiQr.Bind (obj.SerialCodeId ());
			uiQr.Bind (obj.PlayerId ());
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


	public static void DoUpsert(BaseUsedSerialCodes obj, SQLiteConnection con = null) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}		
		
		con.BeginTransaction ();
		try {
			// INSERT OR REPLACE has SQLite remove any row that conflicts on a unique key before
			// inserting, so the object is written whether or not its row already exists.
			string uiQuery = "INSERT OR REPLACE INTO used_serial_codes (id, serial_code_id, player_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			uiQr.Bind (obj.Id ());
			uiQr.Bind (obj.SerialCodeId ());
			uiQr.Bind (obj.PlayerId ());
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
	/// Upsert any BaseUsedSerialCodes in array
	/// </summary>
	public static void DoUpsert(BaseUsedSerialCodes[] objs, SQLiteConnection con = null, System.Action progless = null) {
		// A null or empty array returns before any connection or transaction is opened.
		if (objs == null || objs.Length <= 0) {
			return;
		}
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}
		
		// All objects share one transaction, so a failure on any object rolls back every row
		// already written.
		con.BeginTransaction ();
		try {
			string uiQuery = "DELETE FROM used_serial_codes WHERE id = ?";
			SQLiteQuery uiQr = new SQLiteQuery( con, uiQuery );
			string upQuery = "INSERT INTO used_serial_codes (id, serial_code_id, player_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery upQr = new SQLiteQuery( con, upQuery );
			// For each object the row is deleted by id and then inserted, and both statements are
			// reused with Reset and ClearBindings between objects. If two objects share id 4, the
			// second delete removes the first insert and the second object's values remain.
			// progless runs once per object, after its insert.
			foreach (BaseUsedSerialCodes obj in objs){
				uiQr.Bind (obj.Id ());
				uiQr.Step ();
				uiQr.Reset ();
				uiQr.ClearBindings ();

				upQr.Bind (obj.Id ());
				upQr.Bind (obj.SerialCodeId ());
				upQr.Bind (obj.PlayerId ());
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

	public static void DoDelete(BaseUsedSerialCodes obj, SQLiteConnection con = null) {
		bool bCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			bCon = true;
		}
		
		con.BeginTransaction ();
		try {
			// Only the row is removed here; evicting the object from EntityCache is done by
			// BaseUsedSerialCodes.Delete.
			string uiQuery = "DELETE FROM used_serial_codes WHERE id = ?";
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
			// Every row is removed without touching EntityCache, so cached entities and
			// RetrieveAll's cached id list stay in the cache.
			string uiQuery = "DELETE FROM used_serial_codes";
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
