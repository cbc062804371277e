/*
 * Static data access for the master_data_versions table that puts an entity cache in front of
 * direct SQLite queries. The retrieval methods look in EntityCache by primary key first. On a miss
 * they fall back to the WithoutCache variants, which run the SQL and build entities through the
 * inherited Fetch and FetchAll, and loaded rows are then stored back in the cache. Every method
 * takes an optional connection: when none is passed it opens one from DataBaseManager and closes
 * it before returning, otherwise the caller keeps it open. Each write runs inside BeginTransaction
 * and Commit, rolls back and rethrows on any exception, and never touches EntityCache.
 */
using System;
using System.Collections.Generic;

public class BaseMasterDataVersionsPeer : EntityPeerBase<MasterDataVersions>{


	public BaseMasterDataVersionsPeer()
	{
	}

	/// <summary>
	/// Returns the cached instance when there is one. Otherwise it loads the row and caches it only
	/// if one was found, so an id with no row is queried again on every call.
	/// </summary>
	public static MasterDataVersions RetrieveByPK( ulong pk, SQLiteConnection con = null )
	{
		MasterDataVersions obj = EntityCache.EntityForKey<MasterDataVersions>( pk );
		if( obj == null )
		{
			obj = RetrieveByPKWithoutCache( pk, con );

			if (obj != null) {
				EntityCache.SetEntityForKey<MasterDataVersions>(obj, pk);
			}
		}

		return obj;
	}

	public static MasterDataVersions RetrieveByPKWithoutCache( ulong pk, SQLiteConnection con = null )
	{
		// Records whether this method opened the connection, so it closes only a connection it
		// opened and leaves a passed-in one open for the caller.
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}
		
		MasterDataVersions obj = null;
		// The key is bound to the single placeholder. RetrieveByPK treats a null result from this
		// method as not found.
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM master_data_versions WHERE id = ? LIMIT 1 ;" );
		qr.Bind(pk);



		obj = Fetch( qr );
		// The query is released before the connection is closed, because it was prepared on that
		// connection.
		qr.Release();
		
		if( isLocalConnection ) {
			con.Close(false);
		}


		return obj;
	}

	public static List<MasterDataVersions> RetrieveByPKs( ulong[] pks, SQLiteConnection con = null )
	{
		// A null or empty key array returns a new empty list without opening a connection.
		if (pks == null || pks.Length <= 0) {
			return new List<MasterDataVersions>();
		}

		List<MasterDataVersions> results = new List<MasterDataVersions>();

		List<ulong> missingPKeys = new List<ulong>();

		// Splits keys into cache hits, which are added at once, and misses, which are loaded
		// together in one query. For example, with keys {3,5,9} and only 5 cached, the result is
		// [5] followed by the rows for 3 and 9, so cache hits come first rather than in input
		// order. Keys with no row are simply absent from the result.
		foreach( ulong pk in pks )
		{
			MasterDataVersions obj = EntityCache.EntityForKey<MasterDataVersions>( pk );
			if( obj == null )
			{
				missingPKeys.Add( pk );
			}
			else
			{
				results.Add( obj );
			}
		}

		// When every key was a cache hit, the empty array makes RetrieveByPKsWithoutCache return
		// at once, so no connection is opened.
		List<MasterDataVersions> missingObjs = RetrieveByPKsWithoutCache( missingPKeys.ToArray(), con );

		results.AddRange( missingObjs );

		// Each freshly loaded row is cached under its own Id, so the next lookup for that key is
		// served from memory.
		foreach( MasterDataVersions obj in missingObjs )
		{
			EntityCache.SetEntityForKey<MasterDataVersions>( obj, obj.Id() );
		}


		return results;

	}

	public static List<MasterDataVersions> RetrieveByPKsWithoutCache( ulong[] pks, SQLiteConnection con = null )
	{
		if (pks == null || pks.Length <= 0) {
			return new List<MasterDataVersions>();
		}

		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}
		
		// Keys become decimal text joined into the IN list; for example {3,9} yields "id IN
		// (3,9)". There is no ORDER BY, so rows come back in the order SQLite returns them.
		string[] pkStrs = Array.ConvertAll( pks, (i)=> {return i.ToString(); });
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM master_data_versions WHERE id IN (" + String.Join(",", pkStrs) + ") ;" );


		List<MasterDataVersions> results = FetchAll(qr );
		qr.Release();
		qr = null;


		
		if( isLocalConnection ) {
			con.Close(false);
		}
		
		return results;
	}

	/// <summary>
	/// The id list is cached under RETRIEVE_ALL_CACHE_KEY on first use. Rows inserted
	/// later are not reflected until that key is cleared, because the cached id array is reused as
	/// is.
	/// </summary>
	public static List<MasterDataVersions> RetrieveAll(SQLiteConnection con = null) 
	{
		// On a miss only the id column is read. The rows themselves then go through RetrieveByPKs,
		// so entities already in the cache are reused.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<MasterDataVersions>(RETRIEVE_ALL_CACHE_KEY);

		if( pks == null )
		{
			bool isLocalConnection = false;
			if( con == null ) {
				con = DataBaseManager.Instance.GetConnection();
				isLocalConnection = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery( con, "SELECT id FROM master_data_versions ;" );
			
			while (qr.Step()) {
				pkList.Add((ulong)qr.GetLongInteger("id"));
			}
			
			qr.Release();
			qr = null;

			pks = pkList.ToArray();

			EntityCache.SetPrimaryKeyArrayForKey<MasterDataVersions>(pks, RETRIEVE_ALL_CACHE_KEY );

			if( isLocalConnection ) {
				con.Close(false);
				// Setting con to null after closing makes RetrieveByPKs open its own connection
				// rather than receive the closed one.
				con = null;
			}
		}

		List< MasterDataVersions > objs = RetrieveByPKs( pks, con );

		// Sorting by Id ascending restores a stable order, because RetrieveByPKs places cache hits
		// ahead of freshly loaded rows.
		objs.Sort( (MasterDataVersions a, MasterDataVersions b)=>{ return a.Id().CompareTo(b.Id()); });		

		return objs;

	}

	public static List<MasterDataVersions> RetrieveAllWithoutCache(SQLiteConnection con = null) 
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		// Skips EntityCache in both directions: ordering is done in SQL, and the loaded rows are
		// not cached.
		SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM master_data_versions ORDER BY id ;" );

		List<MasterDataVersions> objs = FetchAll(qr);
		qr.Release();
		qr = null;

		if( isLocalConnection ) {
			con.Close(false);
		}

		return objs;
	}


	public static void DoInsert(BaseMasterDataVersions obj, SQLiteConnection con = null)
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		con.BeginTransaction();

		try
		{

			string sqlstring1 = "INSERT INTO master_data_versions (id, version, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery( con,sqlstring1 );

			// The bind order must match the column list: id, version, memo, created_at,
			// updated_at.
			qr.Bind( obj.Id());
			qr.Bind( obj.Version());
			qr.Bind( obj.Memo());
			qr.Bind( obj.CreatedAt());
			qr.Bind( obj.UpdatedAt());
			qr.Step();
			qr.Release();

			con.Commit();

		}
		catch (Exception e) {
			// Rolls back, closes a locally opened connection, then rethrows, so no partial write
			// is committed and the caller still receives the exception.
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
	
	
	public static void DoUpdate(BaseMasterDataVersions obj, SQLiteConnection con = null)
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		
		con.BeginTransaction();
		
		try
		{
			string sqlstring1 = "UPDATE master_data_versions SET version = ?, memo = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery( con, sqlstring1 );

			qr.Bind( obj.Version());
			qr.Bind( obj.Memo());
			qr.Bind( obj.CreatedAt());
			qr.Bind( obj.UpdatedAt());
			// Id is bound last because it fills the WHERE placeholder that follows the four SET
			// values.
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

	public static void DoUpsert(BaseMasterDataVersions obj, SQLiteConnection con = null)
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		con.BeginTransaction();

		try
		{
			// INSERT OR REPLACE either creates the row or overwrites the existing row with the
			// same id.
			string sqlstring1 = "INSERT OR REPLACE INTO master_data_versions (id, version, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery( con,sqlstring1 );

			qr.Bind( obj.Id());
			qr.Bind( obj.Version());
			qr.Bind( obj.Memo());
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

	public static void DoUpsert( BaseMasterDataVersions[] objs, SQLiteConnection con = null, Action progless = null )
	{
		// A null or empty array returns without opening a connection or starting a transaction.
		if ( objs == null || objs.Length <= 0) {
			return;
		}

		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}

		// The whole array shares one transaction, so an exception on any element rolls back the
		// writes for every element.
		con.BeginTransaction();

		try
		{
			string sqlstring1 = "DELETE FROM master_data_versions WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery( con,sqlstring1 );


			string sqlstring2 = "INSERT INTO master_data_versions (id, version, memo, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr2 = new SQLiteQuery( con,sqlstring2 );

			for (int i = 0; i < objs.Length; i++)  
			{
				BaseMasterDataVersions obj = objs[i];

				// Each element is handled as a delete by id followed by a plain insert, reusing
				// two prepared statements. Reset and ClearBindings return each statement to an
				// unbound state before the next element.
				qr.Bind( obj.Id());
				qr.Step();
				qr.Reset();
				qr.ClearBindings();

				qr2.Bind( obj.Id());
				qr2.Bind( obj.Version());
				qr2.Bind( obj.Memo());
				qr2.Bind( obj.CreatedAt());
				qr2.Bind( obj.UpdatedAt());
				qr2.Step();
				qr2.Reset();
				qr2.ClearBindings();

				// progless, when given, runs once per element after both statements, so three
				// objects give three calls.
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
	
	public static void DoDelete(BaseMasterDataVersions obj, SQLiteConnection con = null)
	{
		bool isLocalConnection = false;
		if( con == null ) {
			con = DataBaseManager.Instance.GetConnection();
			isLocalConnection = true;
		}
		
		con.BeginTransaction();
		
		try 
		{
			string sqlstring1 = "DELETE FROM master_data_versions WHERE id = ?";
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
			
			// Removes every row in the table; nothing in this method touches EntityCache.
			string sqlstring = "DELETE FROM master_data_versions";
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
