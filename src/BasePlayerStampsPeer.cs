/*
 * Provides static data access for the player_stamps table, typed to PlayerStamps through
 * EntityPeerBase. Reads without the WithoutCache suffix consult EntityCache first, return cached
 * instances as they are, and store rows fetched for the remaining keys back into the cache. Write
 * methods bind the entity's getters to positional parameters inside a transaction, and roll back
 * and rethrow on any exception. Every method takes an optional connection; when none is given, it
 * gets one from DataBaseManager and closes it itself, passing true to Close on failure and false
 * after success.
 */
using System;
using System.Collections.Generic;

public class BasePlayerStampsPeer : EntityPeerBase<PlayerStamps>
{

	/// <summary>
	/// Turns each key into its decimal text so that RetrieveByPKsWithoutCache can write the keys
	/// into an IN list.
	/// </summary>
	private static Converter<ulong, string> convertUint64ToString = delegate(ulong i) {
		return i.ToString ();
	};

	/// <summary>
	/// Ascending order by Id, used to sort the result of RetrieveAll.
	/// </summary>
	private static Comparison<PlayerStamps> comparteById = delegate(PlayerStamps a, PlayerStamps b) {
		return a.Id ().CompareTo (b.Id ());
	};


	/* Public Methods */
	public static PlayerStamps RetrieveByPK (ulong pk, SQLiteConnection con = null)
	{
		PlayerStamps ret = EntityCache.EntityForKey<PlayerStamps> (pk);
		if (ret == null) {
			ret = RetrieveByPKWithoutCache (pk, con);
			// A null result (no matching row) is not stored in the cache, so the next call queries
			// again.
			if (ret != null) {
				EntityCache.SetEntityForKey<PlayerStamps> (ret, pk);
			}
		}
		return ret;
	}

	public static PlayerStamps RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
	{
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
		
		PlayerStamps ret = null;
		
		SQLiteQuery qr = new SQLiteQuery (
			con, 
			"SELECT * FROM player_stamps WHERE id = ? LIMIT 1 ;"
		);
		qr.Bind (pk);
		ret = Fetch (qr);
		qr.Release ();
		
		if (commitOnClose) {
			con.Close (false);
		}
		
		return ret;
		
	}

	public static List<PlayerStamps> RetrieveByPKs (ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerStamps> ();
		}


		List<PlayerStamps> sortedList = new List<PlayerStamps> ();
		List<ulong> removedAlreadyLoadedEntityList = new List<ulong> ();

		// The result does not follow the order of pks: cached entities come first in pks order,
		// then the loaded rows. A cached id listed twice appears twice, while an uncached id
		// listed twice is loaded once, because the IN list matches each row once.
		foreach (ulong id in pks) {
			PlayerStamps entity = EntityCache.EntityForKey<PlayerStamps> (id);
			if (entity != null) {
				sortedList.Add (entity);
			} else {
				removedAlreadyLoadedEntityList.Add (id);
			}
		}

		// This array is empty when every key was cached, and RetrieveByPKsWithoutCache then
		// returns an empty list without taking a connection.
		List<PlayerStamps> retList = RetrieveByPKsWithoutCache (removedAlreadyLoadedEntityList.ToArray (), con);
		sortedList.AddRange (retList);

		foreach (PlayerStamps obj in retList) {
			EntityCache.SetEntityForKey<PlayerStamps> (obj, obj.Id ());
		}

		return sortedList;
	}

	public static List<PlayerStamps> RetrieveByPKsWithoutCache (ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerStamps> ();
		}
		
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
		
		
		
		// Keys are written into the SQL text rather than bound. For pks {4, 9} the statement reads
		// WHERE id IN (4,9).
		string[] str_pks = Array.ConvertAll (pks, convertUint64ToString);
		
		
		SQLiteQuery qr = new SQLiteQuery (
			con, 
			"SELECT * FROM player_stamps WHERE id IN (" + string.Join (",", str_pks) + ") ;"
		);
		
		List<PlayerStamps> ret = FetchAll (qr);
		qr.Release ();
		qr = null;
		

		if (commitOnClose) {
			con.Close (false);
		}
		
		return ret;
	}

	public static List<PlayerStamps> RetrieveAll (SQLiteConnection con = null)
	{
		// When EntityCache returns a key array for RETRIEVE_ALL_CACHE_KEY, no query runs and the
		// result is built from those keys alone.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerStamps> (RETRIEVE_ALL_CACHE_KEY);

		if (pks == null) {
			bool commitOnClose = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				commitOnClose = true;
			}

			List<ulong> primaryKeys = new List<ulong> ();


			// Only ids are read here. Full rows come through RetrieveByPKs, so cached instances
			// are reused.
			SQLiteQuery qr = new SQLiteQuery ( con, "SELECT id FROM player_stamps ;");
			while (qr.Step ()) {
				primaryKeys.Add ((ulong)qr.GetLongInteger ("id"));
			}
			qr.Release ();
			qr = null;


			pks = primaryKeys.ToArray ();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerStamps> (pks, RETRIEVE_ALL_CACHE_KEY);

			if (commitOnClose) {
				con.Close (false);
				// Nulled after closing so that RetrieveByPKs below takes its own connection
				// instead of receiving a closed one.
				con = null;
			}
		}

		List<PlayerStamps> ret = RetrieveByPKs (pks, con);
		// Sorting restores id order, because RetrieveByPKs puts cached entities ahead of freshly
		// loaded ones.
		ret.Sort (comparteById);
		return ret;
	}

	public static List<PlayerStamps> RetrieveAllWithoutCache (SQLiteConnection con = null)
	{
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
	

		// ORDER BY id gives the order that RetrieveAll gets by sorting. No cache is read or
		// written.
		SQLiteQuery qr = new SQLiteQuery (
			con,
			"SELECT * FROM player_stamps ORDER BY id ;"
		);
		List<PlayerStamps> ret = FetchAll (qr);
		qr.Release ();
		qr = null;

		if (commitOnClose) {
			con.Close (false);
		}
	
		return ret;
	}



	/* Database Methods */
	public static void DoInsert (BasePlayerStamps obj, SQLiteConnection con = null)
	{
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
		

		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con, 
			                                  "INSERT INTO player_stamps (id, player_id, stamp_category_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)" );
			
			// The id is inserted explicitly, so it must be set before the first save; a fresh
			// instance still holds 0.
			qr.Bind (obj.Id ());
			qr.Bind (obj.PlayerId ());
			qr.Bind (obj.StampCategoryId ());
			qr.Bind (obj.CreatedAt ());
			qr.Bind (obj.UpdatedAt ());

			// Step runs the statement, and its return value is not checked.
			qr.Step ();
			qr.Release ();
			
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (commitOnClose) {
				con.Close (true);
			}
			throw e;
		}

		if (commitOnClose) {
			con.Close (false);
		}
	}

	public static void DoUpdate (BasePlayerStamps obj, SQLiteConnection con = null)
	{
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
		
		
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con, 
				"UPDATE player_stamps SET player_id = ?, stamp_category_id = ?, created_at = ?, updated_at = ? WHERE id = ?" );
			

			qr.Bind (obj.PlayerId ());
			qr.Bind (obj.StampCategoryId ());
			qr.Bind (obj.CreatedAt ());
			qr.Bind (obj.UpdatedAt ());
			// Id is bound last because it fills the WHERE placeholder after the four SET values.
			qr.Bind (obj.Id ());

			qr.Step ();
			qr.Release ();
			
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (commitOnClose) {
				con.Close (true);
			}
			throw e;
		}
		
		if (commitOnClose) {
			con.Close (false);
		}
	}

	public static void DoUpsert (BasePlayerStamps obj, SQLiteConnection con = null)
	{
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
		
		
		con.BeginTransaction ();
		try {
			// INSERT OR REPLACE swaps out any row with the same id, so all five columns come from
			// obj.
			SQLiteQuery qr = new SQLiteQuery (con, 
			                                  "INSERT OR REPLACE INTO player_stamps (id, player_id, stamp_category_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)" );
			
			qr.Bind (obj.Id ());
			qr.Bind (obj.PlayerId ());
			qr.Bind (obj.StampCategoryId ());
			qr.Bind (obj.CreatedAt ());
			qr.Bind (obj.UpdatedAt ());


			qr.Step ();
			qr.Release ();
			
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (commitOnClose) {
				con.Close (true);
			}
			throw e;
		}
		
		if (commitOnClose) {
			con.Close (false);
		}
	}

	/// <summary>
	/// Writes a batch in one transaction: each object's row is deleted by id and then inserted, so
	/// an exception on any object rolls back the whole batch.
	/// </summary>
	public static void DoUpsert (BasePlayerStamps[] objs, SQLiteConnection con = null, Action progless = null)
	{
		if (objs == null || objs.Length <= 0) {
			return;
		}

		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}

		con.BeginTransaction ();
		try {
			SQLiteQuery del_qr = new SQLiteQuery (
				con,
				"DELETE FROM player_stamps WHERE id = ?"
				);

			SQLiteQuery ins_qr = new SQLiteQuery (
				con, 
				"INSERT INTO player_stamps (id, player_id, stamp_category_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)" 
				);

			// Both statements are prepared once and reused. Reset and ClearBindings after each
			// Step let the next object bind from the first placeholder again.
			int i=0;
			BasePlayerStamps obj;
			for (i=0; i<objs.Length; i++) {
				obj = objs [i];

				del_qr.Bind (obj.Id ());
				del_qr.Step ();
				del_qr.Reset ();
				del_qr.ClearBindings ();

				ins_qr.Bind (obj.Id ());
				ins_qr.Bind (obj.PlayerId ());
				ins_qr.Bind (obj.StampCategoryId ());
				ins_qr.Bind (obj.CreatedAt ());
				ins_qr.Bind (obj.UpdatedAt ());
				ins_qr.Step ();
				ins_qr.Reset ();
				ins_qr.ClearBindings ();

				// progless runs once per object, after its insert; 50 objects give 50 calls.
				if (progless != null) {
					progless ();
				}
			}
			
			del_qr.Release ();
			ins_qr.Release ();
			
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (commitOnClose) {
				con.Close (true);
			}
			throw e;
		}
		
		if (commitOnClose) {
			con.Close (false);
		}
	}

	public static void DoDelete (BasePlayerStamps obj, SQLiteConnection con = null)
	{
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
			
		con.BeginTransaction ();
		try {
			SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_stamps WHERE id = ?" );
			
			// Removes only the table row; EntityCache is updated by the entity's Delete.
			qr.Bind (obj.Id ());
			qr.Step ();
			qr.Release ();
				
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (commitOnClose) {
				con.Close (true);
			}
			throw e;
		}
			
		if (commitOnClose) {
			con.Close (false);
		}
	}
	
	public static void DoDeleteAll (SQLiteConnection con = null)
	{
		bool commitOnClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			commitOnClose = true;
		}
			
		con.BeginTransaction ();
		try {
			// No WHERE clause, so every row goes, and no EntityCache call is made.
			SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_stamps");
			qr.Step ();
			qr.Release ();
				
			con.Commit ();
		} catch (Exception e) {
			con.RollBack ();
			if (commitOnClose) {
				con.Close (true);
			}
			throw e;
		}
			
		if (commitOnClose) {
			con.Close (false);
		}
	}
}
