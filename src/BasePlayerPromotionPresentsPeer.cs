/*
 * Loads and writes rows of the player_promotion_presents table for PlayerPromotionPresents
 * objects, with a per-entity cache in front of the reads. The Retrieve methods without
 * WithoutCache in their name ask EntityCache by id first, query only for the rows it lacks, and
 * then store what they load. The WithoutCache variants skip the cache entirely. Every method takes
 * an optional connection: when none is passed it gets one from DataBaseManager and closes it
 * itself, and otherwise it leaves the caller's connection open. Each write method runs its SQL
 * inside a transaction that is rolled back and rethrown on any exception, and none of them changes
 * EntityCache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// XMLファイルから自動生成された抽象的なPeerクラスです。直接使わずに、PlayerPromotionPresentsPeerを利用して下さい。
/// </summary>
public class BasePlayerPromotionPresentsPeer : EntityPeerBase<PlayerPromotionPresents> {
	
	public BasePlayerPromotionPresentsPeer() {}
	
	// Static Retrieve Methods
	public static PlayerPromotionPresents RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// A cache hit returns the cached object without touching the database. On a miss the row
		// is loaded and cached. An id with no row returns null and caches nothing, so the next
		// call queries again.
		PlayerPromotionPresents obj = EntityCache.EntityForKey<PlayerPromotionPresents>(pk);
		if (obj == null) {
			obj = RetrieveByPKWithoutCache(pk, con);
			if (obj != null) {
				EntityCache.SetEntityForKey<PlayerPromotionPresents>(obj, pk);
			}
		}

		return obj;
	}
	public static PlayerPromotionPresents RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		// shouldClose records whether the connection was opened here, so that a caller's
		// connection is never closed under it.
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		PlayerPromotionPresents obj = null;

		// LIMIT 1 with Fetch gives a single object, and RetrieveByPK's null check covers the case
		// where no row has this id.
		SQLiteQuery qr = new SQLiteQuery(con,"SELECT * FROM player_promotion_presents WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		obj = Fetch(qr);
		qr.Release();
		if (shouldClose) {
			con.Close();
		}

		return obj;
	}
	
	public static List<PlayerPromotionPresents> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerPromotionPresents>();
		}

		List<PlayerPromotionPresents> objs = new List<PlayerPromotionPresents>();

		// Ids are split into cache hits and misses so that only the misses cost a query. An id
		// with no row is simply absent from the result.
		List<ulong> newPks = new List<ulong>();
		foreach (ulong pk in pks) {
			PlayerPromotionPresents obj = EntityCache.EntityForKey<PlayerPromotionPresents>(pk);
			if (obj != null) {
				objs.Add(obj);
			} else {
				newPks.Add(pk);
			}
		}

		// The result is not in input order. Cached objects come first, in the order their ids were
		// given, followed by the loaded ones in the order the query returns them. For ids [5, 2]
		// with only 2 cached, the list holds 2 and then 5.
		List<PlayerPromotionPresents> newObjs = RetrieveByPKsWithoutCache(newPks.ToArray(), con);
		objs.AddRange(newObjs);
		foreach (PlayerPromotionPresents newObj in newObjs) {
			// Each loaded object is cached under its own Id, so later RetrieveByPK calls find it.
			EntityCache.SetEntityForKey(newObj, newObj.Id());
		}
		return objs;
	}

	public static List<PlayerPromotionPresents> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		// A null or empty id array returns an empty list before any connection is opened.
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerPromotionPresents>();
		}

		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		List<PlayerPromotionPresents> objs;
		
		// Ids are written into the IN list as decimal text rather than bound as parameters; for
		// ids {3, 7} the query reads "WHERE id IN (3,7)".
		string[] sPKs = Array.ConvertAll(pks, new Converter<ulong, string>(delegate(ulong i) { return i.ToString(); }) );
		SQLiteQuery qr = new SQLiteQuery(con,"SELECT * FROM player_promotion_presents WHERE id IN (" + string.Join(",", sPKs) + ") ;");
		objs = FetchAll(qr);
		qr.Release();
		qr = null;

		if (shouldClose) {
			con.Close();
		}
		
		return objs;
	}

	public static List<PlayerPromotionPresents> RetrieveAll(SQLiteConnection con = null)
	{
		// The list of ids is cached separately from the rows, so rows inserted after
		// this list was stored do not show up until that cache entry is dropped.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerPromotionPresents>(RETRIEVE_ALL_CACHE_KEY);
		// On a cache miss the id list is read from the table and cached under
		// RETRIEVE_ALL_CACHE_KEY. The rows themselves are loaded by RetrieveByPKs below.
		if (pks == null) {
			bool shouldClose = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				shouldClose = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con,"SELECT id FROM player_promotion_presents ;");
			while(qr.Step()){
				pkList.Add((ulong)qr.GetLongInteger ("id"));
			}
			qr.Release();
			qr = null;
			
			pks = pkList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerPromotionPresents>(pks, RETRIEVE_ALL_CACHE_KEY);
			
			if (shouldClose) {
				con.Close();
				// Setting con to null after closing it makes RetrieveByPKs open and close its own
				// connection instead of receiving a closed one.
				con = null;
			}
		}
		List<PlayerPromotionPresents> objs = RetrieveByPKs(pks, con);
		// Sorting by Id restores ascending order, because RetrieveByPKs puts cached objects ahead
		// of freshly loaded ones.
		objs.Sort(delegate(PlayerPromotionPresents a, PlayerPromotionPresents b) { return a.Id().CompareTo(b.Id());  });
		return objs;
	}
	
	public static List<PlayerPromotionPresents> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// Reads every row directly in ascending id order, neither reading nor filling EntityCache.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_promotion_presents ORDER BY id ;");
		List<PlayerPromotionPresents> objs =  FetchAll(qr);
		qr.Release();
		qr = null;
		if (shouldClose) {
			con.Close();
		}

		return objs;
	}

	public static void DoInsert(BasePlayerPromotionPresents obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// Each write opens its own transaction on the connection, even when the caller has already
		// begun one.
		con.BeginTransaction();
		try {
			string sql = "INSERT INTO player_promotion_presents (id, player_id, promotion_present_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.PromotionPresentId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			
			con.Commit();
		
		} catch(Exception e) {
			// On failure the write is rolled back. If the connection was opened here, it is closed
			// with Close(true) before the exception is rethrown; a caller's connection stays open.
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}

		if (shouldClose) {
			con.Close();
		}
	}

	public static void DoUpdate(BasePlayerPromotionPresents obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try {
			string sql = "UPDATE player_promotion_presents SET player_id = ?, promotion_present_id = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.PromotionPresentId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// Id is bound last because placeholders are filled in order, and the one in WHERE id =
			// ? comes after the four SET values.
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			
			con.Commit();
		
		} catch(Exception e) {
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}

		if (shouldClose) {
			con.Close();
		}
	}
	
	public static void DoUpsert(BasePlayerPromotionPresents obj, SQLiteConnection con = null) 
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try {
			// INSERT OR REPLACE writes the row whether or not the id exists. On a unique conflict,
			// SQLite removes the clashing row and then inserts this one.
			string sql = "INSERT OR REPLACE INTO player_promotion_presents (id, player_id, promotion_present_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.PromotionPresentId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			
			con.Commit();

		} catch(Exception e) {
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}

		if (shouldClose) {
			con.Close();
		}
	}

	/// 配列のデータを更新する時に利用する
	public static void DoUpsert(BasePlayerPromotionPresents[] objs, SQLiteConnection con = null, Action progless = null ) 
	{
		if( objs == null || objs.Length <= 0 ){
			return ;
		}
		
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try {
			// 通常のReplaceだとINDEXが変更されて、インデックスが重複する場合はエラーになるので
			// 一度DELETEしてからINSERTする。
			string sqlD = "DELETE FROM player_promotion_presents WHERE id = ?";
			// The DELETE and INSERT statements are prepared once and reused for every element.
			SQLiteQuery qrD = new SQLiteQuery(con, sqlD);

			string sql = "INSERT INTO player_promotion_presents (id, player_id, promotion_present_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);

			for( int i = 0 ; i < objs.Length ; ++i ){

				BasePlayerPromotionPresents obj = objs[i];

				qrD.Bind(obj.Id());
				qrD.Step();
				// Reset and ClearBindings return the statement to its unbound start, so the next
				// element's values bind from the first placeholder again.
				qrD.Reset();
				qrD.ClearBindings();

				qr.Bind(obj.Id());
				qr.Bind(obj.PlayerId());
				qr.Bind(obj.PromotionPresentId());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();

				// progless runs once per element, after that element's row is written, so a full
				// run calls it objs.Length times. An exception thrown from it rolls back every
				// row.
				if( progless != null ){
					progless();
				}
			}
			
			qrD.Release();
			qr.Release();

			// All rows commit together; if any step throws, none of them is kept.
			con.Commit();

		} catch(Exception e) {
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}

		if (shouldClose) {
			con.Close();
		}
	}

	public static void DoDelete(BasePlayerPromotionPresents obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try {
			// Only the row is removed. The cached object stays in EntityCache unless the caller
			// drops it.
			string sql = "DELETE FROM player_promotion_presents WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			
			con.Commit();
		
		} catch(Exception e) {
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}

		if (shouldClose) {
			con.Close();
		}
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try {
			// Empties the table but leaves EntityCache as it is, including the id list used by
			// RetrieveAll.
			string sql = "DELETE FROM player_promotion_presents";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			
			con.Commit();
		
		} catch(Exception e) {
			con.RollBack();
			if (shouldClose) {
				con.Close(true);
			}
			throw e;
		}

		if (shouldClose) {
			con.Close();
		}
	}
}
