/*
 * Reads and writes daily_missions rows for DailyMissions entities, with EntityCache in front of
 * key lookups and of the list of all ids. The cached paths call the WithoutCache queries only for
 * keys the cache lacks and store the results. Each write method wraps its statement in a
 * transaction on the given or a newly obtained connection and closes only a connection it obtained
 * itself. BaseDailyMissions calls DoInsert, DoUpdate, DoUpsert and DoDelete from Save, Replace and
 * Delete, passing the connection on which it has already begun a transaction.
 */
using System;
using System.Collections.Generic;

public class BaseDailyMissionsPeer : EntityPeerBase<DailyMissions>
{
	public BaseDailyMissionsPeer() { }

	/// <summary>
	/// A cache hit returns without touching con; only a miss that finds a row adds to the cache.
	/// </summary>
	public static DailyMissions RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
	{
		DailyMissions entity = EntityCache.EntityForKey<DailyMissions>( pk );
		if( entity == null ) {
			entity = RetrieveByPKWithoutCache( pk, con );
			
			if( entity != null ) {
				EntityCache.SetEntityForKey<DailyMissions>( entity, pk );
			}
		}
		return (DailyMissions)entity;
	}

	public static DailyMissions RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		DailyMissions retEntity = null;

		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM daily_missions WHERE " + "id" + " = ? LIMIT 1 ;" );
		qr.Bind( pk );

		// Fetch sees at most one row because of LIMIT 1; the entity is null when no daily_missions
		// row has that id.
		retEntity = Fetch( qr );
		qr.Release();

		if( localCon ) {
			con.Close();
		}

		return(DailyMissions)retEntity;
	}

	/// <summary>
	/// Result order is cache hits in pks order, then fetched rows; callers that need key order sort
	/// afterwards, as RetrieveAll does.
	/// </summary>
	public static List<DailyMissions> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
	{
		if( pks == null || pks.Length <= 0 ) {
			return new List<DailyMissions>();
		}

		List<DailyMissions> ret = new List<DailyMissions>();

		List<UInt64> notCachedPks = new List<UInt64>();
		foreach( UInt64 pk in pks ) {
			DailyMissions entity = EntityCache.EntityForKey<DailyMissions>( pk );
			if( entity != null ) {
				ret.Add( entity );
			} else {
				notCachedPks.Add( pk );
			}
		}
		
		// One IN query covers all misses, so five uncached keys cost one round trip rather than
		// five.
		List<DailyMissions> retEntities = RetrieveByPKsWithoutCache( notCachedPks.ToArray(), con );

		ret.AddRange( retEntities );
		
		// Only rows actually found are cached; a key with no row stays uncached and is queried
		// again on the next call.
		foreach( DailyMissions entity in retEntities ) {
			EntityCache.SetEntityForKey<DailyMissions>( entity, entity.Id() );
		}

		return ret;
	}

	private static System.Converter<UInt64, string> strArrayConv = delegate(UInt64 i) { return i.ToString(); };

	public static List<DailyMissions> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
	{
		// An empty key array returns early, before any connection is taken and before an empty IN
		// ( ) list could be built.
		if( pks == null || pks.Length <= 0 ) {
			return new List<DailyMissions>();
		}

		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		string[] strArray = Array.ConvertAll(pks, strArrayConv);

		// For keys {12, 40} the text becomes SELECT * FROM daily_missions WHERE id IN ( 12,40 ) ;
		// with no bound parameters.
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM daily_missions WHERE " + "id" + " IN ( " + String.Join( ",", strArray ) + " ) ;" );

		List<DailyMissions> retEntity = FetchAll( qr );
		qr.Release();
		qr = null;

		if( localCon ) {
			con.Close();
		}

		return(List<DailyMissions>)retEntity;
	}

	public static List<DailyMissions> RetrieveAll(SQLiteConnection con = null)
	{
		// When the id array is already cached, only RetrieveByPKs runs, and it queries just the
		// ids whose entities are missing from the cache.
		UInt64[] cachedPKs = EntityCache.PrimaryKeyArrayForKey<DailyMissions>( RETRIEVE_ALL_CACHE_KEY );
		if( cachedPKs == null ) {
			
			bool localCon = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				localCon = true;
			}
			
			List<UInt64> pkList = new List<UInt64>();
			SQLiteQuery qr = new SQLiteQuery( con, "SELECT id FROM daily_missions ;" );
			while(qr.Step()) {
				pkList.Add((UInt64)qr.GetLongInteger( "id" ));
			}
			qr.Release();
			qr = null;
			
			cachedPKs = pkList.ToArray();
			
			EntityCache.SetPrimaryKeyArrayForKey<DailyMissions>( cachedPKs, RETRIEVE_ALL_CACHE_KEY );
			
			if (localCon) {
				con.Close();
				// Setting con to null after closing it makes RetrieveByPKs obtain a new
				// connection.
				con = null;
			}
		}
		
		List<DailyMissions> ret = RetrieveByPKs( cachedPKs, con );


		// Ascending Id order is restored here because cached entities come before fetched ones.
		ret.Sort( delegate( DailyMissions a,  DailyMissions b) {
			return a.Id().CompareTo(b.Id());
		});

		return ret;
	}

	public static List<DailyMissions> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		// Ordering comes from ORDER BY id in SQL, and the result neither reads nor fills the
		// cache.
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * " + 
												"FROM daily_missions " + "ORDER BY " + "id" + "" + " ;" );

		List<DailyMissions> retEntity = FetchAll( qr );
		qr.Release();
		qr = null;

		if( localCon ) {
			con.Close();
		}

		return(List<DailyMissions>)retEntity;
	}

	public static void DoInsert(BaseDailyMissions obj, SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		con.BeginTransaction();
		try {
				
			SQLiteQuery qr = new SQLiteQuery( con, "INSERT INTO daily_missions (" +
			"id" + ", " + "mission_id" + ", " + "starts_at" + ", " + "ends_at" + ", " + "weekday" + ", " + "created_at" + ", " + "updated_at" +	") VALUES (?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ")" );
			
			// Seven columns, seven placeholders and seven Bind calls in the same order; adding a
			// column means changing all three together.
			qr.Bind(obj.Id());
			qr.Bind(obj.MissionId());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
			qr.Bind(obj.Weekday());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();

			con.Commit();
		} catch(Exception ex) {
			con.RollBack();
			if (localCon) {
				con.Close(true);
			}
			
			throw ex;
		}

		if (localCon) {
			con.Close();
		}
	}

	public static void DoUpdate(BaseDailyMissions obj, SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		con.BeginTransaction();
		try {
				
			SQLiteQuery qr = new SQLiteQuery( con, "UPDATE daily_missions SET " +
				"mission_id" + " = ?, " +
				"starts_at" + " = ?, " +
				"ends_at" + " = ?, " +
				"weekday" + " = ?, " +
				"created_at" + " = ?, " +
				"updated_at" + " = ? " + " WHERE id = ?" );
			
			qr.Bind(obj.MissionId());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
			qr.Bind(obj.Weekday());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// The six SET values are bound first and id last, matching the placeholder order; a
			// missing id updates no row and raises no error.
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();

			con.Commit();
		} catch(Exception ex) {
			con.RollBack();
			if (localCon) {
				con.Close(true);
			}
			
			throw ex;
		}

		if (localCon) {
			con.Close();
		}
	}

	public static void DoUpsert(BaseDailyMissions obj, SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		con.BeginTransaction();
		try {

			// INSERT OR REPLACE needs no earlier check for the id: an existing row with it is
			// replaced, otherwise a new row is added.
			SQLiteQuery qr = new SQLiteQuery( con, "INSERT OR REPLACE INTO daily_missions (" +
			                                     "id" + ", " + "mission_id" + ", " + "starts_at" + ", " + "ends_at" + ", " + "weekday" + ", " + "created_at" + ", " + "updated_at" +	") VALUES (?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ")" );

			qr.Bind(obj.Id());
			qr.Bind(obj.MissionId());
			qr.Bind(obj.StartsAt());
			qr.Bind(obj.EndsAt());
			qr.Bind(obj.Weekday());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			
			con.Commit();
		} catch(Exception ex) {
			con.RollBack();
			if (localCon) {
				con.Close(true);
			}
			
			throw ex;
		}
		
		if (localCon) {
			con.Close();
		}
	}

	/// <summary>
	/// The whole batch shares one transaction, so an exception part way through rolls back rows
	/// already written in this call. The delete and insert statements are prepared once before the
	/// loop and reused for every object.
	/// </summary>
	public static void DoUpsert(BaseDailyMissions[] objs, SQLiteConnection con = null, Action progless = null)
	{
		if (objs == null || objs.Length <= 0) {
			return;
		}
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}
		
		con.BeginTransaction();
		try {

			SQLiteQuery dqr = new SQLiteQuery( con, "DELETE FROM daily_missions WHERE "+ "id" + " = ?" );

			SQLiteQuery qr = new SQLiteQuery( con, "INSERT INTO daily_missions (" +
				"id" + ", " +
				"mission_id" + ", " +
				"starts_at" + ", " +
				"ends_at" + ", " +
				"weekday" + ", " +
				"created_at" + ", " +
				"updated_at" +
				") VALUES (?, ?, ?, ?, ?, ?, ?);" );
			
			for( int i=0; i<objs.Length; ++i ) {
				
				BaseDailyMissions obj = objs[i];
				
				// Deleting by id first lets the plain INSERT below succeed for ids already in the
				// table.
				dqr.Bind(obj.Id());
				dqr.Step();
				dqr.Reset();
				dqr.ClearBindings();

				qr.Bind(obj.Id());
				qr.Bind(obj.MissionId());
				qr.Bind(obj.StartsAt());
				qr.Bind(obj.EndsAt());
				qr.Bind(obj.Weekday());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();

				// progless runs after both statements for this object, so a count kept by it
				// equals the number of objects written so far.
				if (progless != null) {
					progless();
				}
			}



			dqr.Release();
			qr.Release();
			
			con.Commit();
		} catch(Exception ex) {
			con.RollBack();
			if (localCon) {
				con.Close(true);
			}
			
			throw ex;
		}
		
		if (localCon) {
			con.Close();
		}
	}


	public static void DoDelete(BaseDailyMissions obj, SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		con.BeginTransaction();
		try {
			
			// Only obj's id is used; its other fields do not affect which row is removed.
			SQLiteQuery qr = new SQLiteQuery( con, "DELETE FROM daily_missions WHERE " + "id" + " = ?" );
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();

			con.Commit();
		} catch(Exception ex) {
			con.RollBack();
			if (localCon) {
				con.Close(true);
			}
			
			throw ex;
		}

		if (localCon) {
			con.Close();
		}
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}
		
		con.BeginTransaction();
		try {
			
			// With no WHERE clause every daily_missions row is removed, while cached entities and
			// the cached id array are left as they are.
			SQLiteQuery qr = new SQLiteQuery( con, "DELETE FROM daily_missions" );
			qr.Step();
			qr.Release();
			
			con.Commit();
		} catch(Exception ex) {
			con.RollBack();
			if (localCon) {
				con.Close(true);
			}
			
			throw ex;
		}
		
		if (localCon) {
			con.Close();
		}
	}
	
}
