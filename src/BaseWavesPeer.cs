/*
 * Runs the SQL for the waves table, reading rows into Waves objects with or without the shared
 * EntityCache and inserting, updating, upserting and deleting rows from BaseWaves values. Cached
 * lookups check EntityCache first, query only for misses and then store what they fetch. The
 * WithoutCache variants always query and never write the cache. Every method takes an optional
 * connection; when none is given, the method that runs the query opens one from DataBaseManager
 * and closes it afterwards. Every write runs inside a transaction that is rolled back, and the
 * exception rethrown, on failure.
 */
using System;
using System.Collections.Generic;

public class BaseWavesPeer : EntityPeerBase<Waves>
{
	public BaseWavesPeer()
	{

	}

	public static Waves RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
        // Only a cache miss reaches the database; a missing row is not cached, so the same absent
        // id is queried again on each call.
        var obj = EntityCache.EntityForKey<Waves>(pk);
        if(obj == null) 
        {
            obj = RetrieveByPKWithoutCache(pk, con);
            if(obj != null) 
            {
                EntityCache.SetEntityForKey<Waves>(obj, pk);
            }
        }
        return obj;
	}
	public static Waves RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
        bool conIsNull = false;
        if(con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            conIsNull = true;
        }
		Waves obj = null;
		// LIMIT 1 stops at the first match; the result of Fetch is returned as is, and
		// RetrieveByPK treats null as not found.
		var qr = new SQLiteQuery(con, "SELECT * FROM waves WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
        obj = Fetch(qr);
        qr.Release();
        if(conIsNull) con.Close();
		return obj;
	}

	public static List<Waves> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
        // Null or empty input returns an empty list without touching the cache or opening a
        // connection.
        if(pks == null || pks.Length <= 0) {
            return new List<Waves>();
        }
        var retItems = new List<Waves>();
        var noHitItem = new List<ulong>();
        // Cache hits are added first, in input order, and fetched rows follow them; for example,
        // pks {3, 1, 2} with only 1 cached gives 1 followed by 3 and 2 in query order. Ids with no
        // row are simply absent.
        foreach(ulong pk in pks) {
            var obj = EntityCache.EntityForKey<Waves>(pk);
            if(obj != null) {
                retItems.Add(obj);
                continue;
            }
            noHitItem.Add(pk);
        }
        // When every pk was cached, noHitItem is empty and the call returns at once without
        // opening a connection.
        var retItemsTmp = RetrieveByPKsWithoutCache(noHitItem.ToArray(), con);
        retItems.AddRange(retItemsTmp);

        foreach(var item in retItemsTmp) {
            EntityCache.SetEntityForKey<Waves>(item, item.Id());
        }
        return retItems;
	}

	public static List<Waves> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
        if(pks == null || pks.Length <= 0) {
            return new List<Waves>();
        }
        bool conIsNull = false;
        if(con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            conIsNull = true;
        }
        // The IN list is built from the decimal text of each key, so {4, 7} becomes IN (4,7);
        // there is no ORDER BY, so row order is left to SQLite, and a repeated key yields one row.
        string[] strPks = Array.ConvertAll<ulong, string>(pks, delegate(ulong i) { return i.ToString(); });
		var qr = new SQLiteQuery(con, "SELECT * FROM waves WHERE id IN (" + string.Join(",", strPks) + ") ;");
        var wavesList = FetchAll(qr);
        qr.Release();
        qr = null;

        if(conIsNull) con.Close();
        return wavesList;
	}

	public static List<Waves> RetrieveAll(SQLiteConnection con = null)
	{
		// The id list for RetrieveAll is cached under RETRIEVE_ALL_CACHE_KEY; once set, later
		// calls skip the id query, and DoInsert, DoDelete and DoDeleteAll here do not change it.
		var pks = EntityCache.PrimaryKeyArrayForKey<Waves>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null)
		{
			bool conIsNull = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				conIsNull = true;
			}
			var tmpList = new List<ulong>();
			var qr = new SQLiteQuery(con, "SELECT id FROM waves ;");
            while (qr.Step())
            {
				tmpList.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;

			pks = tmpList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<Waves>(pks, RETRIEVE_ALL_CACHE_KEY);
            if (conIsNull) {
                con.Close();
                // Nulling the closed connection makes RetrieveByPKs open a fresh one instead of
                // using the closed one.
                con = null;
            }
		}
		var list = RetrieveByPKs(pks, con);
        // Sorting is needed because RetrieveByPKs puts cache hits ahead of fetched rows rather
        // than in id order.
        list.Sort((Waves a, Waves b) =>{
            return a.Id().CompareTo(b.Id());
        });
		return list;
	}

	public static List<Waves> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
        bool conIsNull = false;
        if(con == null) 
        {
            con = DataBaseManager.Instance.GetConnection();
            conIsNull = true;
        }
		// Ordered in SQL, and the rows are not put into the cache.
		var qr = new SQLiteQuery(con, "SELECT * FROM waves ORDER BY id ;");
        var wavesList = FetchAll(qr);
        qr.Release();
        qr = null;
        if(conIsNull) con.Close();
        return wavesList;
	}

	public static void DoInsert(BaseWaves obj, SQLiteConnection con = null)
	{
		bool conIsNull = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			conIsNull = true;
		}
		con.BeginTransaction();
		try
		{
			// Bind calls fill the placeholders in order, so they must follow the column list
			// exactly.
			var qr = new SQLiteQuery(con, "INSERT INTO waves (id, quest_id, number, background, bgm, camera_pattern, position_pattern, wave_effect, wave_type, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)"); 
				qr.Bind(obj.Id());
				qr.Bind(obj.QuestId());
				qr.Bind(obj.Number());
				qr.Bind(obj.Background());
				qr.Bind(obj.Bgm());
				qr.Bind(obj.CameraPattern());
				qr.Bind(obj.PositionPattern());
				qr.Bind(obj.WaveEffect());
				qr.Bind(obj.WaveType());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (conIsNull) con.Close(true);
			throw ex;
		}
		if (conIsNull) con.Close();
	}

	public static void DoUpdate(BaseWaves obj, SQLiteConnection con = null)
	{
		bool conIsNull = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			conIsNull = true;
		}
		con.BeginTransaction();
		try
		{
			var qr = new SQLiteQuery(con, "UPDATE waves SET quest_id = ?, number = ?, background = ?, bgm = ?, camera_pattern = ?, position_pattern = ?, wave_effect = ?, wave_type = ?, created_at = ?, updated_at = ? WHERE id = ?"); 
				qr.Bind(obj.QuestId());
				qr.Bind(obj.Number());
				qr.Bind(obj.Background());
				qr.Bind(obj.Bgm());
				qr.Bind(obj.CameraPattern());
				qr.Bind(obj.PositionPattern());
				qr.Bind(obj.WaveEffect());
				qr.Bind(obj.WaveType());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
				// id is bound last because its placeholder sits in the WHERE clause after the ten
				// SET values.
				qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (conIsNull) con.Close(true);
			throw ex;
		}
		if (conIsNull) con.Close();
	}

	public static void DoUpsert(BaseWaves obj, SQLiteConnection con = null)
	{
		bool conIsNull = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			conIsNull = true;
		}
		con.BeginTransaction();
		try
		{
			// INSERT OR REPLACE makes SQLite delete a row that conflicts on a unique key before
			// inserting, so an existing id is overwritten rather than rejected.
			var qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO waves (id, quest_id, number, background, bgm, camera_pattern, position_pattern, wave_effect, wave_type, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)"); 
				qr.Bind(obj.Id());
				qr.Bind(obj.QuestId());
				qr.Bind(obj.Number());
				qr.Bind(obj.Background());
				qr.Bind(obj.Bgm());
				qr.Bind(obj.CameraPattern());
				qr.Bind(obj.PositionPattern());
				qr.Bind(obj.WaveEffect());
				qr.Bind(obj.WaveType());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (conIsNull) con.Close(true);
			throw ex;
		}
		if (conIsNull) con.Close();
	}

	public static void DoUpsert(BaseWaves[] objs, SQLiteConnection con = null, Action progless = null)
	{
        // Null or empty input returns before any connection is opened.
        if(objs == null || objs.Length <= 0) {
            return;
        }
		bool conIsNull = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			conIsNull = true;
		}
		// All objects share one transaction, so a failure on any of them rolls back the whole
		// batch.
		con.BeginTransaction();
		try
		{
			var deleteQr = new SQLiteQuery(con, "DELETE FROM waves WHERE id = ?"); 
			var insertQr = new SQLiteQuery(con, "INSERT INTO waves (id, quest_id, number, background, bgm, camera_pattern, position_pattern, wave_effect, wave_type, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)"); 
            // For each object the row with its id is deleted and then inserted again, which
            // replaces it; a repeated id in objs ends with the later object's values. Reset and
            // ClearBindings ready each prepared statement for the next object.
            for(int i = 0; i < objs.Length; ++i) {
                var obj = objs[i];
                deleteQr.Bind(obj.Id());
                deleteQr.Step();
                deleteQr.Reset();
                deleteQr.ClearBindings();

				insertQr.Bind(obj.Id());
				insertQr.Bind(obj.QuestId());
				insertQr.Bind(obj.Number());
				insertQr.Bind(obj.Background());
				insertQr.Bind(obj.Bgm());
				insertQr.Bind(obj.CameraPattern());
				insertQr.Bind(obj.PositionPattern());
				insertQr.Bind(obj.WaveEffect());
				insertQr.Bind(obj.WaveType());
				insertQr.Bind(obj.CreatedAt());
				insertQr.Bind(obj.UpdatedAt());
                insertQr.Step();
                insertQr.Reset();
                insertQr.ClearBindings();
                // The callback runs once per object after its insert, so 50 objects give 50 calls.
                if (progless != null)
                    progless();
            }
			deleteQr.Release();
			insertQr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (conIsNull) con.Close(true);
			throw ex;
		}
		if (conIsNull) con.Close();
	}

	public static void DoDelete(BaseWaves obj, SQLiteConnection con = null)
	{
		bool conIsNull = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			conIsNull = true;
		}
		con.BeginTransaction();
		try
		{
			// Deleting an id that has no row affects nothing and is not an error in SQL.
			var qr = new SQLiteQuery(con, "DELETE FROM waves WHERE id = ?"); 
				qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (conIsNull) con.Close(true);
			throw ex;
		}
		if (conIsNull) con.Close();
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool conIsNull = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			conIsNull = true;
		}
		con.BeginTransaction();
		try
		{
			// Removes every row in one statement; nothing here touches EntityCache, so cached
			// Waves objects and the cached id list stay as they were.
			var qr = new SQLiteQuery(con, "DELETE FROM waves"); 
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (conIsNull) con.Close(true);
			throw ex;
		}
		if (conIsNull) con.Close();
	}

}
