/*
 * Reads and writes rows of the continue_logs table for ContinueLogs entities over SQLite
 * connections, with EntityCache in front of the reads. Single and multi-key lookups check the
 * cache first, query only the keys that miss, and store what they fetch back into the cache; the
 * WithoutCache variants go to the database directly. Every method takes an optional connection:
 * when none is passed it gets one from DataBaseManager and closes it before returning, otherwise
 * the caller's connection stays open. Each write runs between BeginTransaction and Commit on that
 * connection, rolls back on any exception and rethrows it.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static data access for continue_logs; Fetch, FetchAll and RETRIEVE_ALL_CACHE_KEY are not
/// declared here and come from EntityPeerBase.
/// </summary>
public class BaseContinueLogsPeer : EntityPeerBase<ContinueLogs>
{
	public BaseContinueLogsPeer() { }

	/// <summary>
	/// Returns the cached entity for pk when present. On a miss it queries through
	/// RetrieveByPKWithoutCache and caches only a non-null result, so a key with no row is queried
	/// again on every call and null is returned.
	/// </summary>
	public static ContinueLogs RetrieveByPK(UInt64 pk, SQLiteConnection con = null)
	{
		ContinueLogs entity = EntityCache.EntityForKey<ContinueLogs>( pk );
		if( entity == null ) {
			entity = RetrieveByPKWithoutCache( pk, con );
			
			if( entity != null ) {
				EntityCache.SetEntityForKey<ContinueLogs>( entity, pk );
			}
		}
		return (ContinueLogs)entity;
	}

	public static ContinueLogs RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null)
	{
		// localCon records whether this method obtained the connection, so only a connection it
		// obtained is closed.
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		ContinueLogs retEntity = null;

		// The key is bound as a parameter, and LIMIT 1 means at most one row reaches Fetch; with
		// no matching row the result is null.
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM continue_logs WHERE " + "id" + " = ? LIMIT 1 ;" );
		qr.Bind( pk );

		retEntity = Fetch( qr );
		qr.Release();

		if( localCon ) {
			con.Close();
		}

		return(ContinueLogs)retEntity;
	}

	/// <summary>
	/// Returns cached entities first, in the order of pks, followed by the rows fetched for all
	/// misses in one query. Example: pks {3, 5, 7} with only 5 cached gives ret [5], queries keys 3
	/// and 7, then appends whichever of those exist. Keys with no row are left out, so the result
	/// can be shorter than pks, and a cached key repeated in pks is added once per occurrence.
	/// </summary>
	public static List<ContinueLogs> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null)
	{
		if( pks == null || pks.Length <= 0 ) {
			return new List<ContinueLogs>();
		}

		List<ContinueLogs> ret = new List<ContinueLogs>();

		List<UInt64> notCachedPks = new List<UInt64>();
		foreach( UInt64 pk in pks ) {
			ContinueLogs entity = EntityCache.EntityForKey<ContinueLogs>( pk );
			if( entity != null ) {
				ret.Add( entity );
			} else {
				notCachedPks.Add( pk );
			}
		}
		
		// When every key hit the cache, notCachedPks is empty and the call below returns an empty
		// list without taking a connection.
		List<ContinueLogs> retEntities = RetrieveByPKsWithoutCache( notCachedPks.ToArray(), con );

		ret.AddRange( retEntities );
		
		// Fetched entities are cached under their own Id, so later lookups by the same key skip
		// the database.
		foreach( ContinueLogs entity in retEntities ) {
			EntityCache.SetEntityForKey<ContinueLogs>( entity, entity.Id() );
		}

		return ret;
	}

	/// <summary>
	/// Turns each key into its decimal text for the IN list.
	/// </summary>
	private static System.Converter<UInt64, string> strArrayConv = delegate(UInt64 i) { return i.ToString(); };

	public static List<ContinueLogs> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null)
	{
		if( pks == null || pks.Length <= 0 ) {
			return new List<ContinueLogs>();
		}

		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		string[] strArray = Array.ConvertAll(pks, strArrayConv);

		// The keys are written into the SQL as decimal numbers rather than bound, so the statement
		// grows with the array; for pks {3, 7} it reads SELECT * FROM continue_logs WHERE id IN (
		// 3,7 ) ;
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM continue_logs WHERE " + "id" + " IN ( " + String.Join( ",", strArray ) + " ) ;" );

		List<ContinueLogs> retEntity = FetchAll( qr );
		qr.Release();
		qr = null;

		if( localCon ) {
			con.Close();
		}

		return(List<ContinueLogs>)retEntity;
	}

	public static List<ContinueLogs> RetrieveAll(SQLiteConnection con = null)
	{
		// The array of all ids is cached apart from the entities under RETRIEVE_ALL_CACHE_KEY;
		// once it is set, the id column is not queried again here and the result holds only the
		// keys in that array.
		UInt64[] cachedPKs = EntityCache.PrimaryKeyArrayForKey<ContinueLogs>( RETRIEVE_ALL_CACHE_KEY );
		if( cachedPKs == null ) {
			
			bool localCon = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				localCon = true;
			}
			
			List<UInt64> pkList = new List<UInt64>();
			SQLiteQuery qr = new SQLiteQuery( con, "SELECT id FROM continue_logs ;" );
			while(qr.Step()) {
				pkList.Add((UInt64)qr.GetLongInteger( "id" ));
			}
			qr.Release();
			qr = null;
			
			cachedPKs = pkList.ToArray();
			
			EntityCache.SetPrimaryKeyArrayForKey<ContinueLogs>( cachedPKs, RETRIEVE_ALL_CACHE_KEY );
			
			if (localCon) {
				con.Close();
				// Nulling con makes RetrieveByPKs below obtain its own connection instead of
				// receiving the one just closed; a caller-supplied connection is passed on
				// unchanged.
				con = null;
			}
		}
		
		List<ContinueLogs> ret = RetrieveByPKs( cachedPKs, con );


		// Sorting by Id puts cached and fetched entities back into ascending key order, since
		// RetrieveByPKs returns cache hits ahead of fetched rows.
		ret.Sort( delegate( ContinueLogs a,  ContinueLogs b) {
			return a.Id().CompareTo(b.Id());
		});

		return ret;
	}

	public static List<ContinueLogs> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		// The database does the ordering with ORDER BY id here, and the cache is neither read nor
		// filled.
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * " + 
												"FROM continue_logs " + "ORDER BY " + "id" + "" + " ;" );

		List<ContinueLogs> retEntity = FetchAll( qr );
		qr.Release();
		qr = null;

		if( localCon ) {
			con.Close();
		}

		return(List<ContinueLogs>)retEntity;
	}

	public static void DoInsert(BaseContinueLogs obj, SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		con.BeginTransaction();
		try {
				
			// Values are bound by position, so the Bind calls must follow the column order of this
			// statement: id first, then player_id through updated_at.
			SQLiteQuery qr = new SQLiteQuery( con, "INSERT INTO continue_logs (" +
			"id" + ", " + "player_id" + ", " + "room_id" + ", " + "battle_id" + ", " + "wave_number" + ", " + "count" + ", " + "created_at" + ", " + "updated_at" +	") VALUES (?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ")" );
			
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.RoomId());
			qr.Bind(obj.BattleId());
			qr.Bind(obj.WaveNumber());
			qr.Bind(obj.Count());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();

			con.Commit();
		} catch(Exception ex) {
			// On failure the transaction is rolled back and a connection obtained here is closed
			// with Close(true) before the exception is rethrown; a caller's connection stays open.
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

	public static void DoUpdate(BaseContinueLogs obj, SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		con.BeginTransaction();
		try {
				
			SQLiteQuery qr = new SQLiteQuery( con, "UPDATE continue_logs SET " +
				"player_id" + " = ?, " +
				"room_id" + " = ?, " +
				"battle_id" + " = ?, " +
				"wave_number" + " = ?, " +
				"count" + " = ?, " +
				"created_at" + " = ?, " +
				"updated_at" + " = ? " + " WHERE id = ?" );
			
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.RoomId());
			qr.Bind(obj.BattleId());
			qr.Bind(obj.WaveNumber());
			qr.Bind(obj.Count());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// id is bound last because its placeholder sits in the WHERE clause after the seven
			// SET columns; if no row has that id the statement changes nothing.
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

	public static void DoUpsert(BaseContinueLogs obj, SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		con.BeginTransaction();
		try {

			// INSERT OR REPLACE writes the row whether or not the id already exists, replacing the
			// row that holds it.
			SQLiteQuery qr = new SQLiteQuery( con, "INSERT OR REPLACE INTO continue_logs (" +
			                                     "id" + ", " + "player_id" + ", " + "room_id" + ", " + "battle_id" + ", " + "wave_number" + ", " + "count" + ", " + "created_at" + ", " + "updated_at" +	") VALUES (?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ", ?" + ")" );

			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.RoomId());
			qr.Bind(obj.BattleId());
			qr.Bind(obj.WaveNumber());
			qr.Bind(obj.Count());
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
	/// Writes every object in one transaction, so on an exception none of this call's rows remain.
	/// A null or empty array returns before any connection is taken. progless, if given, is called
	/// once per object, objs.Length times in all.
	/// </summary>
	public static void DoUpsert(BaseContinueLogs[] objs, SQLiteConnection con = null, Action progless = null)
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

			SQLiteQuery dqr = new SQLiteQuery( con, "DELETE FROM continue_logs WHERE "+ "id" + " = ?" );

			SQLiteQuery qr = new SQLiteQuery( con, "INSERT INTO continue_logs (" +
				"id" + ", " +
				"player_id" + ", " +
				"room_id" + ", " +
				"battle_id" + ", " +
				"wave_number" + ", " +
				"count" + ", " +
				"created_at" + ", " +
				"updated_at" +
				") VALUES (?, ?, ?, ?, ?, ?, ?, ?);" );
			
			for( int i=0; i<objs.Length; ++i ) {
				
				BaseContinueLogs obj = objs[i];
				
				// Each object's row is deleted by id before the plain insert, so an id already in
				// the table is overwritten rather than failing the insert. Reset and ClearBindings
				// let both prepared statements be reused for the next object.
				dqr.Bind(obj.Id());
				dqr.Step();
				dqr.Reset();
				dqr.ClearBindings();

				qr.Bind(obj.Id());
				qr.Bind(obj.PlayerId());
				qr.Bind(obj.RoomId());
				qr.Bind(obj.BattleId());
				qr.Bind(obj.WaveNumber());
				qr.Bind(obj.Count());
				qr.Bind(obj.CreatedAt());
				qr.Bind(obj.UpdatedAt());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();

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


	/// <summary>
	/// Removes the row from the table only; the entity cache is not touched here.
	/// </summary>
	public static void DoDelete(BaseContinueLogs obj, SQLiteConnection con = null)
	{
		bool localCon = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		}

		con.BeginTransaction();
		try {
			
			SQLiteQuery qr = new SQLiteQuery( con, "DELETE FROM continue_logs WHERE " + "id" + " = ?" );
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
			
			// With no WHERE clause every row of continue_logs is removed.
			SQLiteQuery qr = new SQLiteQuery( con, "DELETE FROM continue_logs" );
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
