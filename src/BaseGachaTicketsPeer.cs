/*
 * Reads and writes gacha_tickets rows as GachaTickets objects through static methods. Lookups by
 * id check EntityCache first and add the rows they load from the table to it. The WithoutCache
 * variants always query the table and leave the cache alone. RetrieveAll caches only the list of
 * ids and then gets the objects through RetrieveByPKs. Each write runs in a transaction on the
 * passed connection, or on one opened and closed here when none is passed, and on any exception it
 * rolls back and rethrows.
 */
using System;
using System.Collections.Generic;

public class BaseGachaTicketsPeer: EntityPeerBase<GachaTickets>
{
	
	// Retrieve methods
	
	public static GachaTickets RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
	{
		// Only rows that are found get cached, so an id with no row queries the table on every
		// call.
		GachaTickets obj = EntityCache.EntityForKey<GachaTickets>(pk);
		if (obj == null)
		{
			obj = RetrieveByPKWithoutCache(pk, con);
			if (obj != null)
			{
				EntityCache.SetEntityForKey<GachaTickets>(obj, pk);
			}
		}
		return obj;
	}


	public static GachaTickets RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
	{
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		GachaTickets obj = null;

		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM gacha_tickets WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		obj = Fetch(qr);
		qr.Release();

		if (doClose)
		{
			con.Close(false);
		}
		return obj;
	}

	public static List<GachaTickets> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
	{
		// Null or empty input returns a new empty list and opens no connection.
		if (pks == null || pks.Length <= 0)
		{
			return new List<GachaTickets>();
		}

		List<GachaTickets> objList = new List<GachaTickets>();
		List<UInt64> pksNoCache = new List<UInt64>();
		// Cached objects come first, in input order, and then table rows in the order the query
		// returns them. Ids with no row are left out, so the list can be shorter than pks.
		foreach (UInt64 pk in pks)
		{
			GachaTickets obj = EntityCache.EntityForKey<GachaTickets>(pk);
			if (obj != null)
			{
				objList.Add(obj);
			}
			else
			{
				// An uncached id listed twice is sent twice in the IN list but matches one row, so
				// it appears once; a cached id listed twice appears twice.
				pksNoCache.Add(pk);
			}
		}
		// When every id was cached, this gets an empty array and returns without opening a
		// connection.
		List<GachaTickets> objListFromDB = RetrieveByPKsWithoutCache(pksNoCache.ToArray(), con);
		objList.AddRange(objListFromDB);
		foreach (GachaTickets obj in objListFromDB)
		{
			EntityCache.SetEntityForKey<GachaTickets>(obj, obj.Id());
		}
		return objList;
	}

	public static List<GachaTickets> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
		{
			return new List<GachaTickets>();
		}

		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		string[] pksStr = Array.ConvertAll(pks, delegate(UInt64 i) { return i.ToString(); });
		// Ids are written as decimal text, e.g. pks {3, 7} gives id IN (3,7). There is no ORDER
		// BY, so row order is not fixed here.
		string sql = "SELECT * FROM gacha_tickets WHERE id IN (" + String.Join(",", pksStr) + ") ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);

		List<GachaTickets> objList = FetchAll(qr);
		qr.Release();
		qr = null;

		if (doClose)
		{
			con.Close(false);
		}
		return objList;
	}



	public static List<GachaTickets> RetrieveAll(SQLiteConnection con = null)
	{
		// Null means no id list is cached yet. An empty array is a cached list with no rows, and
		// it skips the query.
		UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<GachaTickets>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null)
		{
			bool doClose = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				doClose = true;
			}
			List<UInt64> pksNoCache = new List<UInt64>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM gacha_tickets ;");
			while (qr.Step())
			{
				pksNoCache.Add((UInt64)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			pks = pksNoCache.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<GachaTickets>(pks, RETRIEVE_ALL_CACHE_KEY);
			if (doClose)
			{
				con.Close(false);
				// Setting con to null after closing it makes RetrieveByPKs open its own connection
				// instead of using the closed one.
				con = null;
			}
		}
		List<GachaTickets> objList = RetrieveByPKs(pks, con);
		// The sort is needed because RetrieveByPKs puts cached objects before loaded ones; it
		// gives the same order as the ORDER BY in RetrieveAllWithoutCache.
		objList.Sort(delegate (GachaTickets a, GachaTickets b) { return a.Id().CompareTo(b.Id()); });
		return objList;
	}

	public static List<GachaTickets> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		string sql = "SELECT * FROM gacha_tickets ORDER BY id ;";
		SQLiteQuery qr = new SQLiteQuery(con, sql);

		List<GachaTickets> objList = FetchAll(qr);
		qr.Release();
		qr = null;

		if (doClose)
		{
			con.Close(false);
		}
		return objList;
	}


	// Insert, Update, Upsert, Delete methods
	
	public static void DoInsert(BaseGachaTickets obj, SQLiteConnection con = null)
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
			// Values are bound by position, so the Bind calls must follow the column order of the
			// statement.
			SQLiteQuery insertQr = new SQLiteQuery(con, "INSERT INTO gacha_tickets (id, item_id, gacha_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
			insertQr.Bind(obj.Id());
			insertQr.Bind(obj.ItemId());
			insertQr.Bind(obj.GachaId());
			insertQr.Bind(obj.CreatedAt());
			insertQr.Bind(obj.UpdatedAt());
			insertQr.Step();
			insertQr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (doClose)
		{
			con.Close(false);
		}
	}


	public static void DoUpdate(BaseGachaTickets obj, SQLiteConnection con = null)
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
			// Id is bound last because its placeholder is in the WHERE clause; an id with no row
			// updates nothing.
			SQLiteQuery updateQr = new SQLiteQuery(con, "UPDATE gacha_tickets SET item_id = ?, gacha_id = ?, created_at = ?, updated_at = ? WHERE id = ?");
			updateQr.Bind(obj.ItemId());
			updateQr.Bind(obj.GachaId());
			updateQr.Bind(obj.CreatedAt());
			updateQr.Bind(obj.UpdatedAt());
			updateQr.Bind(obj.Id());
			updateQr.Step();
			updateQr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (doClose)
		{
			con.Close(false);
		}
	}


	public static void DoUpsert(BaseGachaTickets obj, SQLiteConnection con = null)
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
			// INSERT OR REPLACE makes SQLite remove a row with a conflicting key before inserting,
			// so this works whether or not the id exists.
			SQLiteQuery insertQr = new SQLiteQuery(con, "INSERT OR REPLACE INTO gacha_tickets (id, item_id, gacha_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");
			insertQr.Bind(obj.Id());
			insertQr.Bind(obj.ItemId());
			insertQr.Bind(obj.GachaId());
			insertQr.Bind(obj.CreatedAt());
			insertQr.Bind(obj.UpdatedAt());
			insertQr.Step();
			insertQr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (doClose)
		{
			con.Close(false);
		}
	}


	public static void DoUpsert(BaseGachaTickets[] objs, SQLiteConnection con = null, Action progless = null)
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

		// All rows share one transaction, so an exception on any object rolls back the rows
		// written before it too.
		con.BeginTransaction();
		try
		{
			SQLiteQuery delQr = new SQLiteQuery(con, "DELETE FROM gacha_tickets WHERE id = ?");

			SQLiteQuery insertQr = new SQLiteQuery(con, "INSERT INTO gacha_tickets (id, item_id, gacha_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)");

			foreach (BaseGachaTickets obj in objs)
			{
				// Each object's row is deleted by id and then inserted; if the array holds the
				// same id twice, the later object's values remain.
				delQr.Bind(obj.Id());
				delQr.Step();
				// Reset and ClearBindings let the same prepared statement be reused, with the next
				// Bind starting again at the first placeholder.
				delQr.Reset();
				delQr.ClearBindings();

				insertQr.Bind(obj.Id());
				insertQr.Bind(obj.ItemId());
				insertQr.Bind(obj.GachaId());
				insertQr.Bind(obj.CreatedAt());
				insertQr.Bind(obj.UpdatedAt());
				insertQr.Step();
				insertQr.Reset();
				insertQr.ClearBindings();
				if (progless != null)
				{
					// Called once per object after its row is written, e.g. three objects give
					// three calls.
					progless();
				}
			}
			delQr.Release();
			insertQr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (doClose)
		{
			con.Close(false);
		}
	}


	public static void DoDelete(BaseGachaTickets obj, SQLiteConnection con = null)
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
			SQLiteQuery delQr = new SQLiteQuery(con, "DELETE FROM gacha_tickets WHERE id = ?");
			// Only the table row is removed; dropping the cache entry is left to the caller, as
			// BaseGachaTickets.Delete does.
			delQr.Bind(obj.Id());
			delQr.Step();
			delQr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (doClose)
		{
			con.Close(false);
		}
	}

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
			// Removes every row in the table; EntityCache is not touched here.
			SQLiteQuery delQr = new SQLiteQuery(con, "DELETE FROM gacha_tickets");
			delQr.Step();
			delQr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (doClose)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (doClose)
		{
			con.Close(false);
		}
	}
}
