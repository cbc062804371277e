/*
 * Static data access for the player_mission_results table. It returns PlayerMissionResults
 * entities and writes BasePlayerMissionResults objects. Reads come in pairs. The plain variant
 * looks in EntityCache by id first and caches what it loads, while the WithoutCache variant always
 * queries and leaves the cache alone. Every method takes an optional connection. When none is
 * given, it borrows one from DataBaseManager.Instance and closes it before returning, while a
 * caller's connection is left open. Each write runs in its own transaction on that connection,
 * rolls back and rethrows on any exception, and does not update EntityCache.
 */
using System;
using System.Collections.Generic;

public class BasePlayerMissionResultsPeer : EntityPeerBase<PlayerMissionResults>
{
   public static PlayerMissionResults RetrieveByPK(ulong pk, SQLiteConnection con = null)
   {
      // A cache hit returns the shared cached instance and skips the database. A row changed
      // through the WithoutCache or write methods is therefore not seen here until the cache entry
      // is replaced or removed.
      PlayerMissionResults ret = EntityCache.EntityForKey<PlayerMissionResults>(pk);
      if (ret == null) {
         ret = RetrieveByPKWithoutCache( pk, con );
         // Only a found row is cached, so an id with no row is queried again on every call.
         if (ret != null) {
            EntityCache.SetEntityForKey<PlayerMissionResults>( ret, pk );
         }
      }
      return ret;
   }

   public static PlayerMissionResults RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
   {
      // shouldClose records whether this method opened the connection, so only a borrowed
      // connection is closed and a caller's never is.
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }

      PlayerMissionResults ret = null;
      // The id is bound as a parameter and LIMIT 1 caps the result at one row. Whatever Fetch
      // returns, null included, goes back unchanged, and RetrieveByPK treats null as nothing to
      // cache.
      SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM player_mission_results WHERE id = ? LIMIT 1 ;"  );
      qr.Bind( pk );
      ret = PlayerMissionResultsPeer.Fetch(qr);
      qr.Release();

      if (shouldClose) {
         con.Close(false);
      }
      return ret;
   }

   public static List<PlayerMissionResults> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
   {
      // Null or empty input returns a fresh empty list without touching the cache or opening a
      // connection.
      if (pks == null || pks.Length <= 0) { return new List<PlayerMissionResults>(); }
      List<PlayerMissionResults> ret = new List<PlayerMissionResults>();
      List<ulong> nonCachedPKs = new List<ulong>();

      // Cached hits come first, in input order, followed by database rows in the order the query
      // yields them. Example: pks {3, 1, 2} with only 1 cached gives 1, then 3 and 2 as read. A
      // cached id listed twice appears twice, and ids with no row are simply absent.
      foreach (ulong pk in pks) {
         PlayerMissionResults rec = EntityCache.EntityForKey<PlayerMissionResults>( pk );
         if (rec != null) {
            ret.Add( rec );
         } else {
            nonCachedPKs.Add( pk );
         }
      }

      // When every id was cached, nonCachedPKs is empty, and the call returns an empty list
      // without opening a connection.
      List<PlayerMissionResults> retList = RetrieveByPKsWithoutCache( nonCachedPKs.ToArray(), con );
      ret.AddRange( retList );
      foreach (PlayerMissionResults rec in retList) {
         // Rows are cached under their own Id(), so later single or batch lookups for these ids
         // hit the cache.
         EntityCache.SetEntityForKey<PlayerMissionResults>( rec, rec.Id() );
      }

      return ret;
   }

   public static List<PlayerMissionResults> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
   {
      if (pks == null || pks.Length <= 0) { return new List<PlayerMissionResults>(); }
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }

      // Each ulong is formatted as decimal text and spliced into the statement, so only digits and
      // commas enter the SQL. Example: {5, 9} yields WHERE id IN (5,9).
      string[] strPKs = Array.ConvertAll<ulong, string>( pks, delegate(ulong i) { return i.ToString(); } );
      SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_mission_results WHERE id IN (" + string.Join(",", strPKs) + ") ;" );
      List<PlayerMissionResults> ret = PlayerMissionResultsPeer.FetchAll(qr);
      qr.Release();
      qr = null;

      if (shouldClose) {
         con.Close(false);
      }
      return ret;
   }


   public static new List<PlayerMissionResults> RetrieveAll( SQLiteConnection con = null )
   {
      // The table's id list is cached under RETRIEVE_ALL_CACHE_KEY. While that entry exists, the
      // table is not queried again, and none of this class's write methods changes that entry.
      ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerMissionResults>( RETRIEVE_ALL_CACHE_KEY );
      if( pks == null )
      {
         bool shouldClose = false;
         if( con == null )
         {
            con = DataBaseManager.Instance.GetConnection();
            shouldClose = true;
         }

         List<ulong> pkList = new List<ulong>();
         // Only ids are read here. Rows are loaded below through RetrieveByPKs so that cached
         // entities are reused.
         SQLiteQuery qr = new SQLiteQuery( con, "SELECT id FROM player_mission_results ;" );
         while( qr.Step() )
         {
            pkList.Add( (ulong)qr.GetLongInteger( "id" ) );
         }
         qr.Release();
         qr = null;

         pks = pkList.ToArray();
         EntityCache.SetPrimaryKeyArrayForKey<PlayerMissionResults>( pks, RETRIEVE_ALL_CACHE_KEY );

         if( shouldClose )
         {
            con.Close( false );
            // Resetting con to null matters: RetrieveByPKs must not receive the connection just
            // closed, and given null it borrows its own.
            con = null;
         }
      }

      List<PlayerMissionResults> ret = RetrieveByPKs( pks, con );

      // RetrieveByPKs puts cached entities ahead of fetched ones, so this sort restores ascending
      // id order.
      ret.Sort( delegate( PlayerMissionResults a, PlayerMissionResults b) { return a.Id().CompareTo( b.Id() ); } );

      return ret;
   }

   public static List<PlayerMissionResults> RetrieveAllWithoutCache(SQLiteConnection con = null)
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }

      // ORDER BY id matches the order RetrieveAll returns, but the cache is neither read nor
      // filled.
      SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM player_mission_results ORDER BY id ;"  );
      List<PlayerMissionResults> ret = PlayerMissionResultsPeer.FetchAll(qr);
      qr.Release();
      qr = null;
      
      if (shouldClose) {
         con.Close(false);
      }
      return ret;
   }

   public static void DoInsert( BasePlayerMissionResults obj, SQLiteConnection con = null )
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         // Bind is positional, so the seven calls must follow the column list exactly; reordering
         // either puts values in the wrong columns.
         SQLiteQuery qr = new SQLiteQuery( con, "INSERT INTO player_mission_results (id, player_id, mission_id, achieved_count, mission_status, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)" );
         qr.Bind( obj.Id() );
         qr.Bind( obj.PlayerId() );
         qr.Bind( obj.MissionId() );
         qr.Bind( obj.AchievedCount() );
         qr.Bind( obj.MissionStatus() );
         qr.Bind( obj.CreatedAt() );
         qr.Bind( obj.UpdatedAt() );
         qr.Step();
         qr.Release();
         
         con.Commit();
      }
      catch (Exception ex)
      {
         // The transaction is rolled back, and a borrowed connection is closed with Close(true)
         // before the rethrow. A caller's connection stays open for the caller to handle.
         con.RollBack();
         if ( shouldClose ) { con.Close(true); }
         throw ex;
      }
      
      if (shouldClose) {
         con.Close(false);
      }
   }
   
   public static void DoUpdate( BasePlayerMissionResults obj, SQLiteConnection con = null )
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         // Id is bound last because it fills the WHERE placeholder. An id with no row updates
         // nothing.
         SQLiteQuery qr = new SQLiteQuery( con, "UPDATE player_mission_results SET player_id = ?, mission_id = ?, achieved_count = ?, mission_status = ?, created_at = ?, updated_at = ? WHERE id = ?" );
         qr.Bind( obj.PlayerId() );
         qr.Bind( obj.MissionId() );
         qr.Bind( obj.AchievedCount() );
         qr.Bind( obj.MissionStatus() );
         qr.Bind( obj.CreatedAt() );
         qr.Bind( obj.UpdatedAt() );
         qr.Bind( obj.Id() );
         qr.Step();
         qr.Release();
         
         con.Commit();
      }
      catch (Exception ex)
      {
         con.RollBack();
         if ( shouldClose ) { con.Close(true); }
         throw ex;
      }
      
      if (shouldClose) {
         con.Close(false);
      }
   }
   
   public static void DoUpsert( BasePlayerMissionResults obj, SQLiteConnection con = null )
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         // INSERT OR REPLACE makes SQLite remove any existing row that violates a uniqueness
         // constraint before inserting, so the object is written whether or not its row existed.
         SQLiteQuery qr = new SQLiteQuery( con, "INSERT OR REPLACE INTO player_mission_results (id, player_id, mission_id, achieved_count, mission_status, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)" );
         qr.Bind( obj.Id() );
         qr.Bind( obj.PlayerId() );
         qr.Bind( obj.MissionId() );
         qr.Bind( obj.AchievedCount() );
         qr.Bind( obj.MissionStatus() );
         qr.Bind( obj.CreatedAt() );
         qr.Bind( obj.UpdatedAt() );
         qr.Step();
         qr.Release();
         
         con.Commit();
      }
      catch (Exception ex)
      {
         con.RollBack();
         if ( shouldClose ) { con.Close(true); }
         throw ex;
      }
      
      if (shouldClose) {
         con.Close(false);
      }
   }

   public static void DoUpsert( BasePlayerMissionResults[] objs, SQLiteConnection con = null, Action progless = null )
   {
      if( objs == null || objs.Length <= 0 ) { return; }
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         // Both statements are prepared once and reused. Reset and ClearBindings after each Step
         // ready them for the next object's binds.
         SQLiteQuery deleteQr = new SQLiteQuery( con, "DELETE FROM player_mission_results WHERE id = ?" );
         SQLiteQuery upsertQr = new SQLiteQuery( con, "INSERT INTO player_mission_results (id, player_id, mission_id, achieved_count, mission_status, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)" );
         for( int i = 0; i < objs.Length; ++i )
         {
            BasePlayerMissionResults obj = objs[ i ];
            
            // Deleting by id before a plain INSERT gives replace semantics. If the same id appears
            // twice in the array, the later object is the one stored.
            deleteQr.Bind( obj.Id() );
            deleteQr.Step();
            deleteQr.Reset();
            deleteQr.ClearBindings();
            
            upsertQr.Bind( obj.Id() );
            upsertQr.Bind( obj.PlayerId() );
            upsertQr.Bind( obj.MissionId() );
            upsertQr.Bind( obj.AchievedCount() );
            upsertQr.Bind( obj.MissionStatus() );
            upsertQr.Bind( obj.CreatedAt() );
            upsertQr.Bind( obj.UpdatedAt() );
            upsertQr.Step();
            upsertQr.Reset();
            upsertQr.ClearBindings();

            // The callback runs once per object, before the commit, so progress can reach the end
            // even if the commit later fails.
            if( progless != null ) { progless(); }
         }
         deleteQr.Release();
         upsertQr.Release();
         
         // A single commit covers the whole array, so on an exception no object from it is kept.
         con.Commit();
      }
      catch (Exception ex)
      {
         con.RollBack();
         if ( shouldClose ) { con.Close(true); }
         throw ex;
      }
      
      if (shouldClose) {
         con.Close(false);
      }
   }

   public static void DoDelete( BasePlayerMissionResults obj, SQLiteConnection con = null )
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         // Only the row is removed. Any cached instance with this id stays in EntityCache.
         SQLiteQuery qr = new SQLiteQuery( con, "DELETE FROM player_mission_results WHERE id = ?" );
         qr.Bind( obj.Id() );
         qr.Step();
         qr.Release();

         con.Commit();
      }
      catch (Exception ex)
      {
         con.RollBack();
         if ( shouldClose ) { con.Close(true); }
         throw ex;
      }
      
      if (shouldClose) {
         con.Close(false);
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
      
      try
      {
         // This empties the whole table in one statement, leaving cached entities and the cached
         // id list in place.
         SQLiteQuery qr = new SQLiteQuery( con, "DELETE FROM player_mission_results" );
         qr.Step();
         qr.Release();

         con.Commit();
      }
      catch (Exception ex)
      {
         con.RollBack();
         if ( shouldClose ) { con.Close(true); }
         throw ex;
      }
      
      if (shouldClose) {
         con.Close(false);
      }
   }
}
