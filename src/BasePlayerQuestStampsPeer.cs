/*
 * Maps PlayerQuestStamps objects to and from the player_quest_stamps table, and is the class
 * BasePlayerQuestStamps calls for its Save, Replace and Delete. Reads by id check EntityCache
 * before querying and cache what they load, while the WithoutCache methods query directly. A
 * connection that is passed in is used and left open. Without one, each method opens its own and
 * closes it when done, using Close(true) when a write fails. Writes run inside a transaction, are
 * rolled back on any exception, and leave EntityCache unchanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// XMLファイルから自動生成された抽象的なPeerクラスです。直接使わずに、PlayerQuestStampsPeerを利用して下さい。
/// </summary>
public class BasePlayerQuestStampsPeer : EntityPeerBase<PlayerQuestStamps> {
	
	public BasePlayerQuestStampsPeer() {}
	
	// Static Retrieve Methods
	public static PlayerQuestStamps RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// Returns the cached instance when present, so callers share the same object. A miss loads
		// the row and caches it, unless no row exists, in which case null is returned and nothing
		// is cached.
		PlayerQuestStamps obj = EntityCache.EntityForKey<PlayerQuestStamps>(pk);
		if (obj == null) {
			obj = RetrieveByPKWithoutCache(pk, con);
			if (obj != null) {
				EntityCache.SetEntityForKey<PlayerQuestStamps>(obj, pk);
			}
		}

		return obj;
	}
	public static PlayerQuestStamps RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}

		PlayerQuestStamps obj = null;

		// The id is bound to the single placeholder, and Fetch turns the matching row into an
		// object.
		SQLiteQuery qr = new SQLiteQuery(con,"SELECT * FROM player_quest_stamps WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		obj = Fetch(qr);
		qr.Release();
		if (shouldClose) {
			con.Close();
		}

		return obj;
	}
	
	public static List<PlayerQuestStamps> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerQuestStamps>();
		}

		List<PlayerQuestStamps> objs = new List<PlayerQuestStamps>();

		// Only ids missing from the cache are queried. An id with no row in the table is dropped
		// from the result without error.
		List<ulong> newPks = new List<ulong>();
		foreach (ulong pk in pks) {
			PlayerQuestStamps obj = EntityCache.EntityForKey<PlayerQuestStamps>(pk);
			if (obj != null) {
				objs.Add(obj);
			} else {
				newPks.Add(pk);
			}
		}

		// The returned order is cache hits in input order, then rows loaded here in query order;
		// this is why RetrieveAll sorts afterwards.
		List<PlayerQuestStamps> newObjs = RetrieveByPKsWithoutCache(newPks.ToArray(), con);
		objs.AddRange(newObjs);
		foreach (PlayerQuestStamps newObj in newObjs) {
			EntityCache.SetEntityForKey(newObj, newObj.Id());
		}
		return objs;
	}

	public static List<PlayerQuestStamps> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		// Null or empty input returns an empty list without touching the database.
		if (pks == null || pks.Length <= 0) {
			return new List<PlayerQuestStamps>();
		}

		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		List<PlayerQuestStamps> objs;
		
		// Each id becomes its decimal text, and the texts are joined with commas into the IN
		// clause, so ids {4, 9, 12} give "id IN (4,9,12)".
		string[] sPKs = Array.ConvertAll(pks, new Converter<ulong, string>(delegate(ulong i) { return i.ToString(); }) );
		SQLiteQuery qr = new SQLiteQuery(con,"SELECT * FROM player_quest_stamps WHERE id IN (" + string.Join(",", sPKs) + ") ;");
		objs = FetchAll(qr);
		qr.Release();
		qr = null;

		if (shouldClose) {
			con.Close();
		}
		
		return objs;
	}

	public static List<PlayerQuestStamps> RetrieveAll(SQLiteConnection con = null)
	{
		// The cached id list is not refreshed by writes in this class, so new rows are
		// not reflected until that entry is cleared.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerQuestStamps>(RETRIEVE_ALL_CACHE_KEY);
		// The id list comes from EntityCache when present. Otherwise all ids are read once and
		// stored there for later calls.
		if (pks == null) {
			bool shouldClose = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				shouldClose = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con,"SELECT id FROM player_quest_stamps ;");
			while(qr.Step()){
				pkList.Add((ulong)qr.GetLongInteger ("id"));
			}
			qr.Release();
			qr = null;
			
			pks = pkList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerQuestStamps>(pks, RETRIEVE_ALL_CACHE_KEY);
			
			if (shouldClose) {
				con.Close();
				// con is set to null after it is closed, so RetrieveByPKs below opens a fresh
				// connection for any rows not yet cached.
				con = null;
			}
		}
		List<PlayerQuestStamps> objs = RetrieveByPKs(pks, con);
		// Sorting by ascending Id makes the result order independent of which rows were cached.
		objs.Sort(delegate(PlayerQuestStamps a, PlayerQuestStamps b) { return a.Id().CompareTo(b.Id());  });
		return objs;
	}
	
	public static List<PlayerQuestStamps> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// Bypasses EntityCache in both directions; the ORDER BY clause gives ascending id order
		// directly.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_quest_stamps ORDER BY id ;");
		List<PlayerQuestStamps> objs =  FetchAll(qr);
		qr.Release();
		qr = null;
		if (shouldClose) {
			con.Close();
		}

		return objs;
	}

	public static void DoInsert(BasePlayerQuestStamps obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		// This transaction is begun even when Save, Replace or Delete in BasePlayerQuestStamps has
		// already begun one on the same connection.
		con.BeginTransaction();
		try {
			// Six placeholders are bound in column order: id, player_id, quest_id, count,
			// created_at, updated_at.
			string sql = "INSERT INTO player_quest_stamps (id, player_id, quest_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.QuestId());
			qr.Bind(obj.Count());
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

	public static void DoUpdate(BasePlayerQuestStamps obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try {
			string sql = "UPDATE player_quest_stamps SET player_id = ?, quest_id = ?, count = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.QuestId());
			qr.Bind(obj.Count());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// The id is bound sixth to fill the WHERE placeholder that follows the five SET
			// values.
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
	
	public static void DoUpsert(BasePlayerQuestStamps obj, SQLiteConnection con = null) 
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try {
			// This is the write Replace uses. SQLite's OR REPLACE deletes any row clashing on a
			// unique constraint before inserting, so the write succeeds for both new and existing
			// ids.
			string sql = "INSERT OR REPLACE INTO player_quest_stamps (id, player_id, quest_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.QuestId());
			qr.Bind(obj.Count());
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
	public static void DoUpsert(BasePlayerQuestStamps[] objs, SQLiteConnection con = null, Action progless = null ) 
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
			string sqlD = "DELETE FROM player_quest_stamps WHERE id = ?";
			SQLiteQuery qrD = new SQLiteQuery(con, sqlD);

			string sql = "INSERT INTO player_quest_stamps (id, player_id, quest_id, count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);

			// A single transaction covers the whole array; each element is deleted by id and then
			// inserted.
			for( int i = 0 ; i < objs.Length ; ++i ){

				BasePlayerQuestStamps obj = objs[i];

				qrD.Bind(obj.Id());
				qrD.Step();
				// Resetting the statement and clearing its bindings lets the same prepared DELETE
				// run again for the next element.
				qrD.Reset();
				qrD.ClearBindings();

				qr.Bind(obj.Id());
				qr.Bind(obj.PlayerId());
				qr.Bind(obj.QuestId());
				qr.Bind(obj.Count());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();

				// progless, if given, is called after each element, so it is called objs.Length
				// times in total when nothing fails.
				if( progless != null ){
					progless();
				}
			}
			
			qrD.Release();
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

	public static void DoDelete(BasePlayerQuestStamps obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		
		con.BeginTransaction();
		try {
			string sql = "DELETE FROM player_quest_stamps WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			// Removes only the row. BasePlayerQuestStamps.Delete is what also drops the cached
			// object and sets isDeleted.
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
			// Clears every row without touching EntityCache, so cached objects and the cached id
			// list remain as they were.
			string sql = "DELETE FROM player_quest_stamps";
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
