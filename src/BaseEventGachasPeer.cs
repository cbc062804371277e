/*
 * Reads and writes rows of the event_gachas SQLite table as EventGachas entities, with EntityCache
 * placed in front of the queries. The cached Retrieve methods look in the cache first, query only
 * the keys they miss, and store what they load. The WithoutCache variants query directly and leave
 * the cache alone. Each method uses the connection passed in, or opens one from DataBaseManager
 * and closes it itself. Write methods wrap their statement in a transaction that is rolled back
 * and rethrown on an exception, and their positional Bind calls must follow the placeholder order
 * of the SQL string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BaseEventGachasPeer : EntityPeerBase<EventGachas>
{
	// Retrieve

	public static EventGachas RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// A cache hit returns at once, so con is neither opened nor used.
		EventGachas instance = EntityCache.EntityForKey<EventGachas>(pk);
	
		if (instance == null)
		{
			// A null result, meaning no row with this id, is not cached, so a later call for the
			// same key queries again.
			instance = RetrieveByPKWithoutCache(pk, con);

			if (instance != null)
			{
				EntityCache.SetEntityForKey<EventGachas>(instance, pk);
			}	
		}
		
		return instance;
	}

	public static EventGachas RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		// shouldClose marks a connection this method opened itself; a connection passed in by the
		// caller stays open for the caller.
		bool shouldClose = false;		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
	
		EventGachas retVal = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM event_gachas WHERE id = ? LIMIT 1 ;");
		// The single placeholder is bound to pk, and LIMIT 1 lets at most one row reach Fetch.
		qr.Bind(pk);
		retVal = Fetch(qr);
		qr.Release();
		
		if (shouldClose)
			con.Close();
		
		return retVal;
	}

	public static List<EventGachas> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
			return new List<EventGachas>();

		List<EventGachas> retVal = new List<EventGachas>();

		// Cached instances are added to retVal first, in the order of pks, and only missing keys
		// are queried. For pks {3, 1, 2} with only 1 cached, retVal starts as [1] and the rows for
		// 3 and 2 follow in the order the query returns them. Keys with no row are simply absent.
		List<ulong> newPks = new List<ulong>();
		foreach (ulong pk in pks)
		{
			EventGachas instance = EntityCache.EntityForKey<EventGachas>(pk);

			if (instance != null)
				retVal.Add(instance);
			else
				newPks.Add(pk);
		}

		// When every key is cached, newPks is empty and the WithoutCache call returns an empty
		// list without opening a connection.
		List<EventGachas> insertVals = RetrieveByPKsWithoutCache(newPks.ToArray(), con);
		retVal.AddRange(insertVals);

		foreach (EventGachas instance in insertVals)
			EntityCache.SetEntityForKey<EventGachas>(instance, instance.Id());

		return retVal;
	}

	public static List<EventGachas> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0)
			return new List<EventGachas>();

		bool shouldClose = false;		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		// Keys are written into the IN list as decimal text rather than bound. A key repeated in
		// pks still matches its row only once here.
		string[] pkStrings = Array.ConvertAll<ulong, string>(pks, i => i.ToString());

		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM event_gachas WHERE id IN (" + string.Join(",", pkStrings) + ") ;");
		List<EventGachas> retVal = FetchAll(qr);
		qr.Release();
		qr = null;

		if (shouldClose)
			con.Close();

		return retVal;
	}

	public static List<EventGachas> RetrieveAll(SQLiteConnection con = null) {
		// The id list is cached under RETRIEVE_ALL_CACHE_KEY apart from the entities, so later
		// calls skip the id query and go straight to RetrieveByPKs.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<EventGachas>(RETRIEVE_ALL_CACHE_KEY);
		
		if (pks == null)
		{
			bool shouldClose = false;		
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				shouldClose = true;
			}
			
			List<ulong> primaryKeys = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM event_gachas ;");
			while (qr.Step())
			{
				// Ids are read as signed longs and cast to ulong.
				primaryKeys.Add((ulong)qr.GetLongInteger("id"));
			}
			
			qr.Release();
			qr = null;

			pks = primaryKeys.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<EventGachas>(pks, RETRIEVE_ALL_CACHE_KEY);
		
			if (shouldClose)
			{
				con.Close();
				// Setting con to null after closing it makes RetrieveByPKs open a fresh connection
				// instead of receiving the closed one.
				con = null;
			}
		}

		List<EventGachas> retVal = RetrieveByPKs(pks, con);
		// RetrieveByPKs returns cached entities ahead of newly loaded ones, so this sort restores
		// ascending id order.
		retVal.Sort(delegate (EventGachas a, EventGachas b) {
			return a.Id().CompareTo(b.Id());
		});

		return retVal;
	}

	public static List<EventGachas> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool shouldClose = false;		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// ORDER BY id gives the same ascending order as RetrieveAll, and nothing loaded here goes
		// into EntityCache.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM event_gachas ORDER BY id ;");
		List<EventGachas> retVal = FetchAll(qr);
		
		qr.Release();
		qr = null;

		if (shouldClose)
			con.Close();
			
		return retVal;
	}

	public static void DoInsert(BaseEventGachas obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// There are eleven placeholders, bound below in this same column order starting with
			// the id.
			string sql = "INSERT INTO event_gachas (id, gacha_id, gacha_detail_id, event_type, image_id, value1, value2, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.GachaId());
			qr.Bind(obj.GachaDetailId());
			qr.Bind(obj.EventType());
			qr.Bind(obj.ImageId());
			qr.Bind(obj.Value1());
			qr.Bind(obj.Value2());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			// Only a connection this method opened is closed, with Close(true), before the
			// exception is rethrown.
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}

	public static void DoUpdate(BaseEventGachas obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// The id is bound last because it fills the WHERE placeholder after the ten SET
			// values.
			string sql = "UPDATE event_gachas SET gacha_id = ?, gacha_detail_id = ?, event_type = ?, image_id = ?, value1 = ?, value2 = ?, starts_at = ?, ends_at = ?, created_at = ?, updated_at = ? WHERE id = ?";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.GachaId());
			qr.Bind(obj.GachaDetailId());
			qr.Bind(obj.EventType());
			qr.Bind(obj.ImageId());
			qr.Bind(obj.Value1());
			qr.Bind(obj.Value2());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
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

			if (shouldClose)
				con.Close(true);

			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}

	public static void DoUpsert(BaseEventGachas obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// INSERT OR REPLACE overwrites an existing row with the same id, or inserts a new one,
			// in a single statement.
			string sql = "INSERT OR REPLACE INTO event_gachas (id, gacha_id, gacha_detail_id, event_type, image_id, value1, value2, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.GachaId());
			qr.Bind(obj.GachaDetailId());
			qr.Bind(obj.EventType());
			qr.Bind(obj.ImageId());
			qr.Bind(obj.Value1());
			qr.Bind(obj.Value2());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}

	public static void DoUpsert(BaseEventGachas[] objs, SQLiteConnection con = null, Action progless = null)
	{
		// A null or empty array returns before any connection or transaction is opened.
		if (objs == null || objs.Length <= 0)
			return;

		bool shouldClose = false;
		
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// Both statements are prepared once and reused for every object. All deletes and
			// inserts share one transaction, so a failure on any object rolls back the whole
			// batch.
			string delSQL = "DELETE FROM event_gachas WHERE id = ?";
			SQLiteQuery delQR = new SQLiteQuery(con, delSQL);

			string upSQL = "INSERT INTO event_gachas (id, gacha_id, gacha_detail_id, event_type, image_id, value1, value2, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery upQR = new SQLiteQuery(con, upSQL);

			for (int i = 0; i < objs.Length; ++i)
			{
				BaseEventGachas obj = objs[i];
				// Each row is first deleted by id and then inserted with a plain INSERT, so an
				// existing row is replaced and a missing one is created.
				delQR.Bind(obj.Id());
				delQR.Step();
				// Reset and ClearBindings return the statement to its start with no values bound,
				// so the next object's binds fill the placeholders from the first again.
				delQR.Reset();
				delQR.ClearBindings();
				upQR.Bind(obj.Id());
				upQR.Bind(obj.GachaId());
				upQR.Bind(obj.GachaDetailId());
				upQR.Bind(obj.EventType());
				upQR.Bind(obj.ImageId());
				upQR.Bind(obj.Value1());
				upQR.Bind(obj.Value2());
				upQR.Bind(obj.StartsAt());
				upQR.Bind(obj.EndsAt());
				upQR.Bind(obj.CreatedAt());
				upQR.Bind(obj.UpdatedAt());

				upQR.Step();
				upQR.Reset();
				upQR.ClearBindings();
				
				// progless runs once per object after its insert, for example ten times for a
				// ten-object array that completes.
				if (progless != null)
					progless();
			}
			
			delQR.Release();

			upQR.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}
		
		if (shouldClose)
			con.Close();
	}	

	public static void DoDelete(BaseEventGachas obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			string sql = "DELETE FROM event_gachas WHERE id = ?";

			SQLiteQuery qr = new SQLiteQuery(con, sql);
			// Deleting an id with no matching row changes nothing and is not treated as an error
			// here.
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}

		if (shouldClose)
			con.Close();
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool shouldClose = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		con.BeginTransaction();

		try
		{
			// Removes every row of event_gachas; this method does not touch EntityCache.
			string sql = "DELETE FROM event_gachas";

			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e)
		{
			con.RollBack();

			if (shouldClose)
				con.Close(true);

			throw e;
		}

		if (shouldClose)
			con.Close();
	}
}
