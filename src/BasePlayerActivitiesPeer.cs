/*
 * Static data access for the player_activities table, called by BasePlayerActivities. Reads check
 * EntityCache first: single and batch lookups return cached objects, query only the misses and
 * cache what they load, while the WithoutCache variants always query. Writes cover INSERT, UPDATE,
 * INSERT OR REPLACE, a batched delete-then-insert, and DELETE of one row or all rows. Each write
 * runs in a transaction on the caller's connection or on one taken from DataBaseManager. A
 * connection passed in is left open for the caller, and one opened here is closed on success and
 * on failure, after a rollback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
public class BasePlayerActivitiesPeer : EntityPeerBase<PlayerActivities>
{
	// retrieve methods by primary key(s)
	public static PlayerActivities RetrieveByPK ( ulong pk, SQLiteConnection con = null )
	{
		// A cache hit returns what the cache holds without touching the database.
		PlayerActivities PlayerActivities = EntityCache.EntityForKey<PlayerActivities>(pk);
		if (PlayerActivities == null) {
			PlayerActivities = RetrieveByPKWithoutCache(pk, con);
			// An absent row is not cached, so repeated lookups of a missing id query the database
			// each time.
			if (PlayerActivities != null) {
				EntityCache.SetEntityForKey<PlayerActivities>(PlayerActivities, pk);
			}
		}
		return PlayerActivities;
	}

	public static PlayerActivities RetrieveByPKWithoutCache ( ulong pk, SQLiteConnection con = null )
	{
		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		PlayerActivities retVal = null;
		
		// The id is bound as a parameter, and LIMIT 1 keeps the result to at most one row.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_activities WHERE id = ? LIMIT 1 ;" );
		
		qr.Bind(pk);

		retVal = BasePlayerActivitiesPeer.Fetch(qr);
		
		qr.Release();

		if ( doClose ) {
			con.Close();
		}

		return retVal;
	}

	public static List<PlayerActivities> RetrieveByPKs ( ulong[] pks, SQLiteConnection con = null )
	{
		// Null or empty input returns an empty list without opening a connection.
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerActivities>();
		}

		List<PlayerActivities> retVal = new List<PlayerActivities>();
		
		List<ulong> notCached = new List<ulong>();
		// The result lists all cache hits in input order, then the database rows, and ids with no
		// row are dropped. For example, pks {5, 9, 12} with only 9 cached and no row for 12 gives
		// [9, 5]. A cached id given twice appears twice, but an uncached one appears once.
		foreach ( ulong pk in pks)
		{
			PlayerActivities player_activities = EntityCache.EntityForKey<PlayerActivities>(pk);
			if (player_activities != null) {
				retVal.Add(player_activities);
			} else {
				notCached.Add(pk);
			}
		}
		
		// If every id was a cache hit, notCached is empty and the call returns at once without a
		// query.
		List<PlayerActivities> dbResult = RetrieveByPKsWithoutCache(notCached.ToArray(), con);
		retVal.AddRange(dbResult);
		foreach (PlayerActivities obj in dbResult) {
			EntityCache.SetEntityForKey<PlayerActivities>(obj, obj.Id());
		}

		return retVal;
	}

	public static List<PlayerActivities> RetrieveByPKsWithoutCache ( ulong[] pks, SQLiteConnection con = null )
	{
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerActivities>();
		}

		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		// The ids are written into the SQL text as decimal numbers rather than bound; for example,
		// {3, 7} gives "id IN (3,7)".
		var strPks = Array.ConvertAll<ulong, string>(pks, i => i.ToString());
		
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_activities WHERE id IN (" + string.Join(",", strPks) + ") ;");


		List<PlayerActivities> retVal = BasePlayerActivitiesPeer.FetchAll(qr);
		qr.Release();
		qr = null;

		if ( doClose ) {
			con.Close();
		}

		return retVal;
	}

	// all
	public static List<PlayerActivities> RetrieveAll ( SQLiteConnection con = null )
	{
		// The list of ids is cached once; rows added later do not show up here until
		// that cache entry is cleared.
		ulong[] PrimaryKeys = EntityCache.PrimaryKeyArrayForKey<PlayerActivities>(RETRIEVE_ALL_CACHE_KEY);
		// On the first call, or once the id list is gone from the cache, the list is rebuilt from
		// a scan of every id.
		if (PrimaryKeys == null) {
			bool doClose = false;

			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				doClose = true;
			}

			List<ulong> pkList = new List<ulong>();
			
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM player_activities ;" );
			
			while(qr.Step()) {
				pkList.Add((ulong)qr.GetLongInteger("id"));
			}
			
			qr.Release();
			qr=null;
			
			PrimaryKeys = pkList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerActivities>(PrimaryKeys, RETRIEVE_ALL_CACHE_KEY);

			if (doClose) {
				con.Close();
				// Resetting con to null makes RetrieveByPKs below open its own connection for any
				// uncached rows instead of reusing the closed one.
				con = null;
			}
		}
		List<PlayerActivities> retVal = RetrieveByPKs(PrimaryKeys, con);
		
		// RetrieveByPKs mixes cache hits with database rows, so sorting by id restores the
		// ascending order that RetrieveAllWithoutCache gets from ORDER BY.
		retVal.Sort(delegate(PlayerActivities a, PlayerActivities b) { return a.Id().CompareTo(b.Id()); } );
		
		return retVal;
	}
	
	public static List<PlayerActivities> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool doClose = false;
		
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		// Neither reads nor fills EntityCache.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_activities ORDER BY id ;" );
		
		List<PlayerActivities> retVal = BasePlayerActivitiesPeer.FetchAll(qr);
		qr.Release();
		qr = null;
		
		if ( doClose ) {
			con.Close();
		}
		
		return retVal;
	}

	// save
	public static void DoInsert ( BasePlayerActivities obj, SQLiteConnection con = null )
	{
		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		con.BeginTransaction();
		try {
			// All eight columns are bound in the listed order with id first; the Bind calls must
			// follow the placeholder order.
			string sql = @"INSERT INTO player_activities (id, player_id, player_unit_id, total_power, element, last_login_bonus_received_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);

			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.PlayerUnitId());
			qr.Bind(obj.TotalPower());
			qr.Bind(obj.Element());
			qr.Bind(obj.LastLoginBonusReceivedAt());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release();
			
			con.Commit();

		} catch (Exception e) {
			con.RollBack();
			if (doClose) {
				con.Close(true);
			}
			throw e;
		}

		if (doClose) {
			con.Close();
		}
	}

	public static void DoUpdate ( BasePlayerActivities obj, SQLiteConnection con = null )
	{
		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		con.BeginTransaction();
		try {
			
			// Id is bound last because it fills the WHERE placeholder after the seven SET columns.
			string sql = @"UPDATE player_activities SET player_id = ?, player_unit_id = ?, total_power = ?, element = ?, last_login_bonus_received_at = ?, created_at = ?, updated_at = ? WHERE id = ?";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.PlayerUnitId());
			qr.Bind(obj.TotalPower());
			qr.Bind(obj.Element());
			qr.Bind(obj.LastLoginBonusReceivedAt());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());
			
			qr.Step();
			qr.Release();

			con.Commit();

		} catch (Exception e) {
			con.RollBack();
			if (doClose) {
				con.Close(true);
			}
			throw e;
		}

		if (doClose) {
			con.Close();
		}
	}

	public static void DoUpsert ( BasePlayerActivities obj, SQLiteConnection con = null )
	{
		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		con.BeginTransaction();
		try {
			// SQLite's INSERT OR REPLACE deletes any row that conflicts on a unique key before
			// inserting, which lets Replace skip any isInDB check.
			string sql = @"INSERT OR REPLACE INTO player_activities (id, player_id, player_unit_id, total_power, element, last_login_bonus_received_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			
			SQLiteQuery qr = new SQLiteQuery(con, sql);

			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.PlayerUnitId());
			qr.Bind(obj.TotalPower());
			qr.Bind(obj.Element());
			qr.Bind(obj.LastLoginBonusReceivedAt());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			
			qr.Step();
			qr.Release();
			
			con.Commit();
			
		} catch (Exception e) {
			con.RollBack();
			if (doClose) {
				con.Close(true);
			}
			throw e;
		}
		
		if (doClose) {
			con.Close();
		}
	}
	
	public static void DoUpsert ( BasePlayerActivities[] objs, SQLiteConnection con = null, Action progless = null )
	{
		// Null or empty input returns before a connection is opened.
		if (objs == null || objs.Length <= 0) {
			return;
		}

		bool doClose = false;
	
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		con.BeginTransaction();
		try {
			
			// Each object's row is deleted by id and then inserted fresh, reusing two prepared
			// statements across the loop.
			string sqlDelete = @"DELETE FROM player_activities WHERE id = ?";
			string sqlInsert = @"INSERT INTO player_activities (id, player_id, player_unit_id, total_power, element, last_login_bonus_received_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";

			SQLiteQuery qrDel = new SQLiteQuery(con, sqlDelete);
			SQLiteQuery qrIns = new SQLiteQuery(con, sqlInsert);
			
			foreach (BasePlayerActivities obj in objs) {
			    qrDel.Bind(obj.Id());
			    qrDel.Step();
			    // Reset and ClearBindings after each Step let the next object bind again from the
			    // first placeholder.
			    qrDel.Reset();
			    qrDel.ClearBindings();
			
				qrIns.Bind(obj.Id());
				qrIns.Bind(obj.PlayerId());
				qrIns.Bind(obj.PlayerUnitId());
				qrIns.Bind(obj.TotalPower());
				qrIns.Bind(obj.Element());
				qrIns.Bind(obj.LastLoginBonusReceivedAt());
				qrIns.Bind(obj.CreatedAt());
				qrIns.Bind(obj.UpdatedAt());

				qrIns.Step();
				qrIns.Reset();
			    qrIns.ClearBindings();

				// progless runs once per object after its row is written, so three objects give
				// three calls, all inside the single transaction.
				if (progless != null) { progless(); }
			}

			qrDel.Release();
			qrIns.Release();

			// One commit covers the whole batch, so a failure on any object rolls back every row
			// written before it.
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (doClose) {
				con.Close(true);
			}
			throw e;
		}

		if (doClose) {
			con.Close();
		}
	}
	
	public static void DoDelete (BasePlayerActivities obj, SQLiteConnection con = null)
	{
		bool doClose = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		con.BeginTransaction();
		try {
			// Only the row is removed; this method leaves the object's flags and its EntityCache
			// entry as they were.
			string sql = "DELETE FROM player_activities WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			
			qr.Bind(obj.Id());

			qr.Step();
			qr.Release();

			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (doClose) {
				con.Close(true);
			}
			throw e;
		}

		if (doClose) {
			con.Close();
		}
	}
	
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool doClose = false;
	
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}
		
		con.BeginTransaction();
		
		try {
			// No EntityCache entry is touched here.
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM player_activities" );
			qr.Step();
			qr.Release();

			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (doClose) {
				con.Close(true);
			}
			throw e;
		}
		
		if (doClose) {
			con.Close();
		}
	}
}
