using System;
using System.Collections.Generic;

/// <summary>
/// The Peer class for the Chapters entity.
/// This class is based upon the Torque design pattern. Through it,
/// you can retrieve existing Chapterss as well as utilize other utility functions.
/// </summary>
public class BaseChaptersPeer : EntityPeerBase<Chapters>
{
	/// <summary>
	/// Stateless; every member used here is static and works through EntityCache or the SQLite
	/// connection.
	/// </summary>
	public BaseChaptersPeer() {}
	
	
	/// <summary>
	/// \brief Retrieve a single object by pk (caching)
	/// </summary>
	/// <param name='pk'>
	/// The key of the entity.
	/// </param>
	public static Chapters	RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// Cache hit returns the shared instance, so changes to it are seen by every later caller
		// of the cached lookups.
		Chapters entity = EntityCache.EntityForKey<Chapters>(pk);
		if (entity == null) {
			entity = RetrieveByPKWithoutCache(pk, con);
			// Only found rows are cached; a missing id goes to the database again on every call.
			if (entity != null) {
				EntityCache.SetEntityForKey<Chapters>(entity, pk);
			}
		}
		return entity;
	}

	/// <summary>
	/// \brief Retrieve a single object by pk (non caching)
	/// </summary>
	/// <param name='pk'>
	/// The key of the entity.
	/// </param>
	public static Chapters RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		// isOpen records that this method opened the connection and so must close it; a connection
		// passed in is left open for the caller.
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}
		Chapters retVal = null;
		// LIMIT 1 with Fetch gives one entity, or null when no row has this id.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM chapters WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		retVal = Fetch(qr);
		qr.Release();
		if (isOpen) {
			con.Close(false);
		}
		return retVal;
	}

	/// <summary>
	/// \brief Retrieve a multiple object by pk
	/// </summary>
	/// <param name='pks'>
	/// an array of the keys to retrieve.
	/// </param>
	public static List<Chapters> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		// Null or empty input returns a new empty list without touching the cache or opening a
		// connection.
		if (pks == null || pks.Length <= 0) {
			return new List<Chapters>();
		}
		// The result holds cached entities first, then database rows, so it does not follow the
		// order of pks.
		List<Chapters> result = new List<Chapters> ();
		List<ulong> fetchKeys = new List<ulong> ();
		
		// Step1. fetch from cache
		foreach (ulong pk in pks) {
			Chapters entity = EntityCache.EntityForKey<Chapters>(pk);
			if (entity != null) {
				result.Add(entity);
			} else {
				// A key missing from the database is not returned; the list can be shorter than
				// pks.
				fetchKeys.Add(pk);
			}
		}
		
		// Step2. fetch from db
		List<Chapters> retrieveResult = RetrieveByPKsWithoutCache(fetchKeys.ToArray(), con);
		result.AddRange(retrieveResult);
		
		// Step3. add cache
		foreach (Chapters entity in retrieveResult) {
			// Entities are cached by their own Id, which matches the requested key because the
			// query filtered on id.
			EntityCache.SetEntityForKey<Chapters>(entity, entity.Id());
		}
		
		return result;
	}

	/// <summary>
	/// \brief Retrieve a multiple object by pk
	/// </summary>
	/// <param name='pks'>
	/// an array of the keys to retrieve.
	/// </param>
	public static List<Chapters> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<Chapters>();
		}

		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		// The keys are unsigned integers, so their decimal text can go straight into the IN list
		// without quoting.
		string[] c = Array.ConvertAll<ulong, string> (pks, delegate (ulong i) {
			return i.ToString();
		}) ;
		// A duplicate key in pks still yields only one row, because IN matches each row once.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM chapters WHERE id IN (" + string.Join(",", c) + ") ;");
		List<Chapters> retVal = FetchAll(qr);
		qr.Release(); qr = null;

		if (isOpen) {
			con.Close(false);
		}
			
		return retVal;

	}

	/// <summary>
	/// \breif Retrieve all obejecjt (caching)
	/// </summary>
	public static List<Chapters> RetrieveAll(SQLiteConnection con = null)
	{
		// The full id list is cached once under RETRIEVE_ALL_CACHE_KEY; later calls reuse it and
		// fetch only entities missing from the entity cache.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<Chapters>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null) {
			bool isOpen = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				isOpen = true;
			}
			List<ulong> tmpPks = new List<ulong> ();
			SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM chapters ;");
			while (qr.Step()) {
				tmpPks.Add ((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			pks = tmpPks.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Chapters>(pks, RETRIEVE_ALL_CACHE_KEY);
			if (isOpen) {
				con.Close(false);
				// Cleared so RetrieveByPKs below opens and closes its own connection instead of
				// using the one just closed.
				con = null;
			}
		}
		List<Chapters> retVal = RetrieveByPKs(pks, con);
		// RetrieveByPKs returns cached entities before fetched ones, so the list is sorted by id
		// to match RetrieveAllWithoutCache.
		retVal.Sort(delegate(Chapters a, Chapters b) {
			return a.Id().CompareTo (b.Id ());
		});
		return retVal;
	}

	/// <summary>
	/// \breif Retrieve all obejecjt (non caching)
	/// </summary>
	/// <returns>
	/// The all obejecjt.
	/// </returns>
	public static List<Chapters> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}
		// ORDER BY id gives the same ordering as the cached RetrieveAll.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM chapters ORDER BY id ;");
		List<Chapters> retVal = FetchAll(qr);
		qr.Release(); qr = null;
		if (isOpen) {
			con.Close(false);
		}
		return retVal;
	}

	/// <summary>
	/// Inserts the into database.
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public static void DoInsert(BaseChapters obj, SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		// Write, commit and rollback all happen on one connection; on failure the rollback runs
		// before the exception is rethrown to the caller.
		con.BeginTransaction();
		try {
			SQLiteQuery qr = new SQLiteQuery (	con, 
			                                 	"INSERT INTO chapters (id, world_id, name, obtained_rank, background, bgm, created_at, updated_at) " +
			                                 	"VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
			// Bind order must match the column list: id, world_id, name, obtained_rank,
			// background, bgm, created_at, updated_at.
			qr.Bind(obj.Id());
			// Nullable values are bound as they are; how a null is written is left to the query's
			// Bind.
			qr.Bind(obj.WorldId());
			qr.Bind(obj.Name());
			qr.Bind(obj.ObtainedRank());
			qr.Bind(obj.Background());
			qr.Bind(obj.Bgm());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e) {
			con.RollBack();
			if (isOpen) {
				con.Close(true);
			}
			throw e;
		}
		if (isOpen) {
			con.Close(false);
		}
	}


	/// <summary>
	/// Updates to database.
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public static void DoUpdate(BaseChapters obj, SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		con.BeginTransaction();
		try {
			// Id is bound last because it fills the WHERE placeholder after the seven SET values.
			SQLiteQuery qr = new SQLiteQuery (	con, "UPDATE chapters SET world_id = ?, name = ?, obtained_rank = ?, background = ?, bgm = ?, created_at = ?, updated_at = ? " +
			                                 	"WHERE id = ?");
			qr.Bind(obj.WorldId());
			qr.Bind(obj.Name());
			qr.Bind(obj.ObtainedRank());
			qr.Bind(obj.Background());
			qr.Bind(obj.Bgm());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// An id with no row matches nothing, and no error is raised.
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e) {
			con.RollBack();
			if (isOpen) {
				con.Close(true);
			}
			throw e;
		}
		if (isOpen) {
			con.Close(false);
		}
	}

	/// <summary>
	/// Upserts to database.
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public static void DoUpsert(BaseChapters obj, SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		con.BeginTransaction();
		try {
			SQLiteQuery qr = new SQLiteQuery (	
											con, 
			                              	"INSERT OR REPLACE INTO chapters (id, world_id, name, obtained_rank, background, bgm, created_at, updated_at) " +
			                              	"VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.WorldId());
			qr.Bind(obj.Name());
			qr.Bind(obj.ObtainedRank());
			qr.Bind(obj.Background());
			qr.Bind(obj.Bgm());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e) {
			con.RollBack();
			if (isOpen) {
				con.Close(true);
			}
			throw e;
		}
		if (isOpen) {
			con.Close(false);
		}
	}


	/// <summary>
	/// Upserts to database.
	/// </summary>
	/// <param name='objs'>
	/// Objects.
	/// </param>
	public static void DoUpsert(BaseChapters[] objs, SQLiteConnection con = null, Action progless = null)
	{
		// Null or empty input returns before a connection is opened.
		if (objs == null || objs.Length <= 0) {
			return ;
		}

		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		con.BeginTransaction();
		try {
			// Both statements are prepared once and reused for every object, inside a single
			// transaction.
			SQLiteQuery qrDel = new SQLiteQuery (	
											con, 
			                              	"DELETE FROM chapters WHERE id = ?");
			SQLiteQuery qrIns = new SQLiteQuery (	
											con, 
			                              	"INSERT INTO chapters (id, world_id, name, obtained_rank, background, bgm, created_at, updated_at) " +
			                              	"VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
            for (int i = 0; i < objs.Length; ++i) {
				BaseChapters obj = objs[i];
				// delete
				qrDel.Bind(obj.Id());
				qrDel.Step();
				// Reset and ClearBindings let the next object bind from the first placeholder
				// again.
				qrDel.Reset();
				qrDel.ClearBindings();
				
				// insert
				qrIns.Bind(obj.Id());
				qrIns.Bind(obj.WorldId());
				qrIns.Bind(obj.Name());
				qrIns.Bind(obj.ObtainedRank());
				qrIns.Bind(obj.Background());
				qrIns.Bind(obj.Bgm());
				qrIns.Bind(obj.CreatedAt());
				qrIns.Bind(obj.UpdatedAt());
				
				qrIns.Step();
				qrIns.Reset();
				qrIns.ClearBindings();
				// Called once per object after its row is written, so a caller can count progress
				// up to objs.Length.
				if (progless != null) {
					progless();
				}
			}
			qrDel.Release();
			qrIns.Release();
			con.Commit();
		}
		catch (Exception e) {
			// Any failure rolls back every object in the batch, not just the one that failed.
			con.RollBack();
			if (isOpen) {
				con.Close(true);
			}
			throw e;
		}
		if (isOpen) {
			con.Close(false);
		}
	}
	
	/// <summary>
	/// Deletes from the database.
	/// </summary>
	/// <param name='obj'>
	/// Object.
	/// </param>
	public static void DoDelete(BaseChapters obj, SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		con.BeginTransaction();
		try {
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM chapters WHERE id = ?");
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e) {
			con.RollBack();
			if (isOpen) {
				con.Close(true);
			}
			throw e;
		}
		if (isOpen) {
			con.Close(false);
		}
	}

	/// <summary>
	/// Deletes table.
	/// </summary>
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		con.BeginTransaction();
		try {
			// Removes every row but leaves the table; the entity cache is not touched here.
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM chapters");
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception e) {
			con.RollBack();
			if (isOpen) {
				con.Close(true);
			}
			throw e;
		}
		if (isOpen) {
			con.Close(false);
		}
	}

}
