using System;
using System.Collections.Generic;

/// <summary>
/// The Peer class for the Campaigns entity.
/// This class is based upon the Torque design pattern. Through it,
/// you can retrieve existing Campaignss as well as utilize other utility functions.
/// </summary>
public class BaseCampaignsPeer : EntityPeerBase<Campaigns>
{
	/// <summary>
	/// Stateless; every member used here is static and works through EntityCache or the SQLite
	/// connection.
	/// </summary>
	public BaseCampaignsPeer() {}
	
	
	/// <summary>
	/// \brief Retrieve a single object by pk (caching)
	/// </summary>
	/// <param name='pk'>
	/// The key of the entity.
	/// </param>
	public static Campaigns	RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// Cache hit returns the shared instance, so changes to it are seen by every later caller
		// of the cached lookups.
		Campaigns entity = EntityCache.EntityForKey<Campaigns>(pk);
		if (entity == null) {
			entity = RetrieveByPKWithoutCache(pk, con);
			// Only found rows are cached; a missing id goes to the database again on every call.
			if (entity != null) {
				EntityCache.SetEntityForKey<Campaigns>(entity, pk);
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
	public static Campaigns RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		// isOpen records that this method opened the connection and so must close it; a connection
		// passed in is left open for the caller.
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}
		Campaigns retVal = null;
		// LIMIT 1 with Fetch gives one entity, or null when no row has this id.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM campaigns WHERE id = ? LIMIT 1 ;");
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
	public static List<Campaigns> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		// Null or empty input returns a new empty list without touching the cache or opening a
		// connection.
		if (pks == null || pks.Length <= 0) {
			return new List<Campaigns>();
		}
		// The result holds cached entities first, then database rows, so it does not follow the
		// order of pks.
		List<Campaigns> result = new List<Campaigns> ();
		List<ulong> fetchKeys = new List<ulong> ();
		
		// Step1. fetch from cache
		foreach (ulong pk in pks) {
			Campaigns entity = EntityCache.EntityForKey<Campaigns>(pk);
			if (entity != null) {
				result.Add(entity);
			} else {
				// A key missing from the database is not returned; the list can be shorter than
				// pks.
				fetchKeys.Add(pk);
			}
		}
		
		// Step2. fetch from db
		List<Campaigns> retrieveResult = RetrieveByPKsWithoutCache(fetchKeys.ToArray(), con);
		result.AddRange(retrieveResult);
		
		// Step3. add cache
		foreach (Campaigns entity in retrieveResult) {
			// Entities are cached by their own Id, which matches the requested key because the
			// query filtered on id.
			EntityCache.SetEntityForKey<Campaigns>(entity, entity.Id());
		}
		
		return result;
	}

	/// <summary>
	/// \brief Retrieve a multiple object by pk
	/// </summary>
	/// <param name='pks'>
	/// an array of the keys to retrieve.
	/// </param>
	public static List<Campaigns> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<Campaigns>();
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
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM campaigns WHERE id IN (" + string.Join(",", c) + ") ;");
		List<Campaigns> retVal = FetchAll(qr);
		qr.Release(); qr = null;

		if (isOpen) {
			con.Close(false);
		}
			
		return retVal;

	}

	/// <summary>
	/// \breif Retrieve all obejecjt (caching)
	/// </summary>
	public static List<Campaigns> RetrieveAll(SQLiteConnection con = null)
	{
		// The full id list is cached once under RETRIEVE_ALL_CACHE_KEY; later calls reuse it and
		// fetch only entities missing from the entity cache.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<Campaigns>(RETRIEVE_ALL_CACHE_KEY);
		if (pks == null) {
			bool isOpen = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				isOpen = true;
			}
			List<ulong> tmpPks = new List<ulong> ();
			SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM campaigns ;");
			while (qr.Step()) {
				tmpPks.Add ((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			pks = tmpPks.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<Campaigns>(pks, RETRIEVE_ALL_CACHE_KEY);
			if (isOpen) {
				con.Close(false);
				// Cleared so RetrieveByPKs below opens and closes its own connection instead of
				// using the one just closed.
				con = null;
			}
		}
		List<Campaigns> retVal = RetrieveByPKs(pks, con);
		// RetrieveByPKs returns cached entities before fetched ones, so the list is sorted by id
		// to match RetrieveAllWithoutCache.
		retVal.Sort(delegate(Campaigns a, Campaigns b) {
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
	public static List<Campaigns> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}
		// ORDER BY id gives the same ordering as the cached RetrieveAll.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM campaigns ORDER BY id ;");
		List<Campaigns> retVal = FetchAll(qr);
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
	public static void DoInsert(BaseCampaigns obj, SQLiteConnection con = null)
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
			                                 	"INSERT INTO campaigns (id, serial_code_type, description, starts_at, ends_at, created_at, updated_at) " +
			                                 	"VALUES (?, ?, ?, ?, ?, ?, ?)");
			// Bind order must match the column list: id, serial_code_type, description, starts_at,
			// ends_at, created_at, updated_at.
			qr.Bind(obj.Id());
			qr.Bind(obj.SerialCodeType());
			qr.Bind(obj.Description());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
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
	public static void DoUpdate(BaseCampaigns obj, SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		con.BeginTransaction();
		try {
			// Id is bound last because it fills the WHERE placeholder after the six SET values.
			SQLiteQuery qr = new SQLiteQuery (	con, "UPDATE campaigns SET serial_code_type = ?, description = ?, starts_at = ?, ends_at = ?, created_at = ?, updated_at = ? " +
			                                 	"WHERE id = ?");
			qr.Bind(obj.SerialCodeType());
			qr.Bind(obj.Description());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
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
	public static void DoUpsert(BaseCampaigns obj, SQLiteConnection con = null)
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
			                              	"INSERT OR REPLACE INTO campaigns (id, serial_code_type, description, starts_at, ends_at, created_at, updated_at) " +
			                              	"VALUES (?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.SerialCodeType());
			qr.Bind(obj.Description());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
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
	public static void DoUpsert(BaseCampaigns[] objs, SQLiteConnection con = null, Action progless = null)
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
			                              	"DELETE FROM campaigns WHERE id = ?");
			SQLiteQuery qrIns = new SQLiteQuery (	
											con, 
			                              	"INSERT INTO campaigns (id, serial_code_type, description, starts_at, ends_at, created_at, updated_at) " +
			                              	"VALUES (?, ?, ?, ?, ?, ?, ?)");
            for (int i = 0; i < objs.Length; ++i) {
				BaseCampaigns obj = objs[i];
				// delete
				qrDel.Bind(obj.Id());
				qrDel.Step();
				// Reset and ClearBindings let the next object bind from the first placeholder
				// again.
				qrDel.Reset();
				qrDel.ClearBindings();
				
				// insert
				qrIns.Bind(obj.Id());
				qrIns.Bind(obj.SerialCodeType());
				qrIns.Bind(obj.Description());
				qrIns.Bind(obj.StartsAt());
				qrIns.Bind(obj.EndsAt());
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
	public static void DoDelete(BaseCampaigns obj, SQLiteConnection con = null)
	{
		bool isOpen = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isOpen = true;
		}

		con.BeginTransaction();
		try {
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM campaigns WHERE id = ?");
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
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM campaigns");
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
