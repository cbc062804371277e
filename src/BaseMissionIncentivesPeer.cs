/*
 * Static data access for the mission_incentives table. BaseMissionIncentives calls it from Save,
 * Replace and Delete, passing its own connection. Lookups go to EntityCache first; rows read on a
 * miss are hydrated by the inherited Fetch and FetchAll and then cached. Each method opens and
 * closes its own connection only when none is supplied. Each write wraps its statements in a
 * transaction, rolls back and rethrows on failure, and leaves EntityCache unchanged.
 */
using System;
using System.Collections.Generic;

public class BaseMissionIncentivesPeer : EntityPeerBase<MissionIncentives>{


	public BaseMissionIncentivesPeer()
	{
	}

	public static MissionIncentives RetrieveByPK( ulong pk, SQLiteConnection con = null )
	{
		// A cache hit returns the same instance every time, so changes made to it are visible to
		// every caller holding it.
		MissionIncentives obj = EntityCache.EntityForKey<MissionIncentives>( pk );
		if( obj == null )
		{
			obj = RetrieveByPKWithoutCache( pk, con );

			// Only found rows are cached, so an id with no row reaches the database on each call.
			if (obj != null) {
				EntityCache.SetEntityForKey<MissionIncentives>(obj, pk);
			}
		}

		return obj;
	}

	public static MissionIncentives RetrieveByPKWithoutCache( ulong pk, SQLiteConnection con = null )
	{
		// When this method opens the connection it also closes it, while a connection passed in is
		// left open for the caller.
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}
		
		MissionIncentives obj = null;
		// The single placeholder takes pk. Because of LIMIT 1, at most one row is hydrated.
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM mission_incentives WHERE id = ? LIMIT 1 ;" );
		qr.Bind(pk);



		obj = Fetch( qr );
		qr.Release();
		
		if( isLocalConnection ) {
			con.Close(false);
		}


		return obj;
	}

	public static List<MissionIncentives> RetrieveByPKs( ulong[] pks, SQLiteConnection con = null )
	{
		// A null or empty array yields an empty list and never opens a connection.
		if (pks == null || pks.Length <= 0) {
			return new List<MissionIncentives>();
		}

		List<MissionIncentives> results = new List<MissionIncentives>();

		List<ulong> missingPKeys = new List<ulong>();

		// Cache hits are appended immediately and misses are collected for a single IN query. For
		// example, keys {7,2} with only 2 cached give [2] and then the row for 7, so the output
		// does not keep the input order.
		foreach( ulong pk in pks )
		{
			MissionIncentives obj = EntityCache.EntityForKey<MissionIncentives>( pk );
			if( obj == null )
			{
				missingPKeys.Add( pk );
			}
			else
			{
				results.Add( obj );
			}
		}

		// The caller's connection is passed through, so cached and uncached lookups can share one
		// connection.
		List<MissionIncentives> missingObjs = RetrieveByPKsWithoutCache( missingPKeys.ToArray(), con );

		results.AddRange( missingObjs );

		// Loaded rows are cached under the Id read from the row rather than the requested key.
		foreach( MissionIncentives obj in missingObjs )
		{
			EntityCache.SetEntityForKey<MissionIncentives>( obj, obj.Id() );
		}


		return results;

	}

	public static List<MissionIncentives> RetrieveByPKsWithoutCache( ulong[] pks, SQLiteConnection con = null )
	{
		if (pks == null || pks.Length <= 0) {
			return new List<MissionIncentives>();
		}

		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}
		
		// The keys are written into the SQL as decimal text; for example {10,11} produces "WHERE
		// id IN (10,11)". Rows are returned without any guaranteed order.
		string[] pkStrs = Array.ConvertAll( pks, (i)=> {return i.ToString(); });
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM mission_incentives WHERE id IN (" + String.Join(",", pkStrs) + ") ;" );


		List<MissionIncentives> results = FetchAll(qr );
		qr.Release();
		qr = null;


		
		if( isLocalConnection ) {
			con.Close(false);
		}
		
		return results;
	}

	/// <summary>
	/// The cached id array is reused until RETRIEVE_ALL_CACHE_KEY is cleared, so rows added
	/// after the first call are missed.
	/// </summary>
	public static List<MissionIncentives> RetrieveAll(SQLiteConnection con = null) 
	{
		// When the id array is not cached, only ids are read here, and the full rows are then
		// fetched through RetrieveByPKs.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<MissionIncentives>(RETRIEVE_ALL_CACHE_KEY);

		if( pks == null )
		{
			bool isLocalConnection = false;
			if( con == null ) {
				con = DataBaseManager.Instance.GetConnection();
				isLocalConnection = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery( con, "SELECT id FROM mission_incentives ;" );
			
			while (qr.Step()) {
				pkList.Add((ulong)qr.GetLongInteger("id"));
			}
			
			qr.Release();
			qr = null;

			pks = pkList.ToArray();

			EntityCache.SetPrimaryKeyArrayForKey<MissionIncentives>(pks, RETRIEVE_ALL_CACHE_KEY );

			if( isLocalConnection ) {
				con.Close(false);
				// Clearing con after closing ensures that RetrieveByPKs opens a fresh connection
				// instead of reusing the closed one.
				con = null;
			}
		}

		List< MissionIncentives > objs = RetrieveByPKs( pks, con );

		// Sorting ascending by Id gives a fixed order regardless of which rows were already
		// cached.
		objs.Sort( (MissionIncentives a, MissionIncentives b)=>{ return a.Id().CompareTo(b.Id()); });		

		return objs;

	}

	public static List<MissionIncentives> RetrieveAllWithoutCache(SQLiteConnection con = null) 
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		// Reads full rows ordered by id and caches none of them.
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM mission_incentives ORDER BY id ;" );

		List<MissionIncentives> objs = FetchAll(qr);
		qr.Release();
		qr = null;

		if( isLocalConnection ) {
			con.Close(false);
		}

		return objs;
	}


	public static void DoInsert(BaseMissionIncentives obj, SQLiteConnection con = null)
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		con.BeginTransaction();

		try
		{

			// The values are bound in the same order as the eight columns listed.
			string sqlstring1 = "INSERT INTO mission_incentives (id, mission_id, incentive_type, incentive_id, count, description, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery( con,sqlstring1 );

			qr.Bind( obj.Id());
			qr.Bind( obj.MissionId());
			qr.Bind( obj.IncentiveType());
			qr.Bind( obj.IncentiveId());
			qr.Bind( obj.Count());
			qr.Bind( obj.Description());
			qr.Bind( obj.CreatedAt());
			qr.Bind( obj.UpdatedAt());
			qr.Step();
			qr.Release();

			con.Commit();

		}
		catch (Exception e) {
			// Rolling back and rethrowing means a failed insert leaves no row, and a local
			// connection is still closed.
			con.RollBack();

			if( isLocalConnection ) {
				con.Close(true);
			}

			throw e;
		}

		
		if( isLocalConnection ) {
			con.Close(false);
		}
	}
	
	
	public static void DoUpdate(BaseMissionIncentives obj, SQLiteConnection con = null)
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		
		con.BeginTransaction();
		
		try
		{
			string sqlstring1 = "UPDATE mission_incentives SET mission_id = ?, incentive_type = ?, incentive_id = ?, count = ?, description = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery( con, sqlstring1 );

			qr.Bind( obj.MissionId());
			qr.Bind( obj.IncentiveType());
			qr.Bind( obj.IncentiveId());
			qr.Bind( obj.Count());
			qr.Bind( obj.Description());
			qr.Bind( obj.CreatedAt());
			qr.Bind( obj.UpdatedAt());
			// Id fills the WHERE placeholder, so it is bound after the seven SET values.
			qr.Bind( obj.Id());
			qr.Step();
			qr.Release();


			con.Commit();

		}
		catch (Exception e) {
			con.RollBack();
			if( isLocalConnection ) {
				con.Close(true);
			}

			throw e;
		}
		
		
		if( isLocalConnection ) {
			con.Close(false);
		}
	}

	public static void DoUpsert(BaseMissionIncentives obj, SQLiteConnection con = null)
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		con.BeginTransaction();

		try
		{
			// A row with the same id is overwritten, and one is created if it does not exist.
			string sqlstring1 = "INSERT OR REPLACE INTO mission_incentives (id, mission_id, incentive_type, incentive_id, count, description, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery( con,sqlstring1 );

			qr.Bind( obj.Id());
			qr.Bind( obj.MissionId());
			qr.Bind( obj.IncentiveType());
			qr.Bind( obj.IncentiveId());
			qr.Bind( obj.Count());
			qr.Bind( obj.Description());
			qr.Bind( obj.CreatedAt());
			qr.Bind( obj.UpdatedAt());
			qr.Step();
			qr.Release();

			con.Commit();

		}
		catch (Exception e) {
			con.RollBack();

			if( isLocalConnection ) {
				con.Close(true);
			}

			throw e;
		}

		
		if( isLocalConnection ) {
			con.Close(false);
		}
	}

	public static void DoUpsert( BaseMissionIncentives[] objs, SQLiteConnection con = null, Action progless = null )
	{
		// A null or empty array returns without any database work.
		if ( objs == null || objs.Length <= 0) {
			return;
		}

		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		// A single transaction covers every element, so one failure rolls back the whole batch.
		con.BeginTransaction();

		try
		{
			string sqlstring1 = "DELETE FROM mission_incentives WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery( con,sqlstring1 );


			string sqlstring2 = "INSERT INTO mission_incentives (id, mission_id, incentive_type, incentive_id, count, description, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
			SQLiteQuery qr2 = new SQLiteQuery( con,sqlstring2 );

			for (int i = 0; i < objs.Length; i++)  
			{
				BaseMissionIncentives obj = objs[i];

				// The delete by id runs first, so the insert that follows does not collide with an
				// existing row.
				qr.Bind( obj.Id());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();

				qr2.Bind( obj.Id());
				qr2.Bind( obj.MissionId());
				qr2.Bind( obj.IncentiveType());
				qr2.Bind( obj.IncentiveId());
				qr2.Bind( obj.Count());
				qr2.Bind( obj.Description());
				qr2.Bind( obj.CreatedAt());
				qr2.Bind( obj.UpdatedAt());
				qr2.Step();
				qr2.Reset();
				// Reset and ClearBindings prepare both reused statements for the next element's
				// values.
				qr2.ClearBindings();

				// The optional progless callback runs once per element, after that element has
				// been written.
				if( progless != null ) {
					progless();
				}
			}
			qr.Release();
			qr2.Release();

			con.Commit();

		}
		catch (Exception e) {
			con.RollBack();

			if( isLocalConnection ) {
				con.Close(true);
			}

			throw e;
		}

		
		if( isLocalConnection ) {
			con.Close(false);
		}
	}
	
	public static void DoDelete(BaseMissionIncentives obj, SQLiteConnection con = null)
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}
		
		con.BeginTransaction();
		
		try 
		{
			string sqlstring1 = "DELETE FROM mission_incentives WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery( con,sqlstring1 );
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();

			con.Commit();
		}
		catch (Exception e) {
			con.RollBack();
			if( isLocalConnection ) {
				con.Close(true);
			}
			
			throw e;
		}
		
		if( isLocalConnection ) {
			con.Close(false);
		}
	}

	public static void DoDeleteAll( SQLiteConnection con = null)
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}
		
		con.BeginTransaction();
		
		try
		{
			
			// Deletes every row in the table without evicting anything from EntityCache.
			string sqlstring = "DELETE FROM mission_incentives";
			SQLiteQuery qr = new SQLiteQuery( con, sqlstring );		
			qr.Step();
			qr.Release();						

			con.Commit();
			
		}
		catch (Exception e) {
			con.RollBack();
			
			if( isLocalConnection ) {
				con.Close(true);
			}
			
			throw e;
		}
		
		if( isLocalConnection ) {
			con.Close(false);
		}
		
	}

}
