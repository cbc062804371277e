/*
 * Static data access for the player_presents table. It reads PlayerPresents entities and writes
 * BasePlayerPresents objects. Each read has a cached form, which consults EntityCache by id and
 * caches loaded rows, and a WithoutCache form, which always queries and never touches the cache. A
 * connection may be passed in. Otherwise one is borrowed from DataBaseManager.Instance and closed
 * before return. Inserts, updates, upserts and deletes each open a transaction, roll back and
 * rethrow on failure, and leave EntityCache unchanged.
 */
using System;
using System.Collections.Generic;

public class BasePlayerPresentsPeer : EntityPeerBase<PlayerPresents>
{
   public static PlayerPresents RetrieveByPK(ulong pk, SQLiteConnection con = null)
   {
      // A cache hit returns the shared instance without a query, so changes made through the
      // uncached or write methods stay invisible here while the entry remains.
      PlayerPresents ret = EntityCache.EntityForKey<PlayerPresents>(pk);
      if (ret == null) {
         ret = RetrieveByPKWithoutCache( pk, con );
         // Only a found row is cached, so a missing id hits the database each time.
         if (ret != null) {
            EntityCache.SetEntityForKey<PlayerPresents>( ret, pk );
         }
      }
      return ret;
   }

   public static PlayerPresents RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
   {
      // The connection is closed at the end only when this method opened it.
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }

      PlayerPresents ret = null;
      // LIMIT 1 keeps the result to a single row. Fetch's result, null included, is returned as
      // is.
      SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM player_presents WHERE id = ? LIMIT 1 ;"  );
      qr.Bind( pk );
      ret = PlayerPresentsPeer.Fetch(qr);
      qr.Release();

      if (shouldClose) {
         con.Close(false);
      }
      return ret;
   }

   public static List<PlayerPresents> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
   {
      // Null or empty input yields a new empty list, with no cache lookup and no connection.
      if (pks == null || pks.Length <= 0) { return new List<PlayerPresents>(); }
      List<PlayerPresents> ret = new List<PlayerPresents>();
      List<ulong> nonCachedPKs = new List<ulong>();

      // The result holds cached hits in input order, followed by fetched rows in query order.
      // Example: pks {7, 4} with 4 cached gives 4, then 7. An id cached and listed twice is
      // returned twice, and an id with no row is left out.
      foreach (ulong pk in pks) {
         PlayerPresents rec = EntityCache.EntityForKey<PlayerPresents>( pk );
         if (rec != null) {
            ret.Add( rec );
         } else {
            nonCachedPKs.Add( pk );
         }
      }

      // If every id was cached, the empty array returns an empty list without opening a
      // connection.
      List<PlayerPresents> retList = RetrieveByPKsWithoutCache( nonCachedPKs.ToArray(), con );
      ret.AddRange( retList );
      foreach (PlayerPresents rec in retList) {
         // Rows are cached by their own Id(), so later lookups for these ids skip the database.
         EntityCache.SetEntityForKey<PlayerPresents>( rec, rec.Id() );
      }

      return ret;
   }

   public static List<PlayerPresents> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
   {
      if (pks == null || pks.Length <= 0) { return new List<PlayerPresents>(); }
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }

      // The unsigned ids become decimal text, so the IN list holds only digits and commas.
      // Example: {2, 8, 5} becomes IN (2,8,5).
      string[] strPKs = Array.ConvertAll<ulong, string>( pks, delegate(ulong i) { return i.ToString(); } );
      SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_presents WHERE id IN (" + string.Join(",", strPKs) + ") ;" );
      List<PlayerPresents> ret = PlayerPresentsPeer.FetchAll(qr);
      qr.Release();
      qr = null;

      if (shouldClose) {
         con.Close(false);
      }
      return ret;
   }


   public static new List<PlayerPresents> RetrieveAll( SQLiteConnection con = null )
   {
      // The full id list is cached under RETRIEVE_ALL_CACHE_KEY. While that entry exists, the
      // table is not queried again, and the write methods here never change it.
      ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerPresents>( RETRIEVE_ALL_CACHE_KEY );
      if( pks == null )
      {
         bool shouldClose = false;
         if( con == null )
         {
            con = DataBaseManager.Instance.GetConnection();
            shouldClose = true;
         }

         List<ulong> pkList = new List<ulong>();
         SQLiteQuery qr = new SQLiteQuery( con, "SELECT id FROM player_presents ;" );
         while( qr.Step() )
         {
            // The signed column value is cast to ulong, so a negative id wraps to a large unsigned
            // value.
            pkList.Add( (ulong)qr.GetLongInteger( "id" ) );
         }
         qr.Release();
         qr = null;

         pks = pkList.ToArray();
         EntityCache.SetPrimaryKeyArrayForKey<PlayerPresents>( pks, RETRIEVE_ALL_CACHE_KEY );

         if( shouldClose )
         {
            con.Close( false );
            // con goes back to null so that RetrieveByPKs does not get the closed connection and
            // instead borrows a fresh one.
            con = null;
         }
      }

      List<PlayerPresents> ret = RetrieveByPKs( pks, con );

      // This sort is needed because RetrieveByPKs lists cached entities before fetched ones; it
      // returns the list to ascending id order.
      ret.Sort( delegate( PlayerPresents a, PlayerPresents b) { return a.Id().CompareTo( b.Id() ); } );

      return ret;
   }

   public static List<PlayerPresents> RetrieveAllWithoutCache(SQLiteConnection con = null)
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }

      // This returns rows in the same ascending order as RetrieveAll, but bypasses EntityCache
      // both ways.
      SQLiteQuery qr = new SQLiteQuery( con, "SELECT * FROM player_presents ORDER BY id ;"  );
      List<PlayerPresents> ret = PlayerPresentsPeer.FetchAll(qr);
      qr.Release();
      qr = null;
      
      if (shouldClose) {
         con.Close(false);
      }
      return ret;
   }

   public static void DoInsert( BasePlayerPresents obj, SQLiteConnection con = null )
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         // Binds are positional, so their order has to match the column list.
         SQLiteQuery qr = new SQLiteQuery( con, "INSERT INTO player_presents (id, player_id, present_id, count, status, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)" );
         qr.Bind( obj.Id() );
         qr.Bind( obj.PlayerId() );
         qr.Bind( obj.PresentId() );
         qr.Bind( obj.Count() );
         qr.Bind( obj.Status() );
         qr.Bind( obj.CreatedAt() );
         qr.Bind( obj.UpdatedAt() );
         qr.Step();
         qr.Release();
         
         con.Commit();
      }
      catch (Exception ex)
      {
         // After rollback, a borrowed connection is closed with Close(true) and the exception
         // rethrown. A passed-in connection is left open.
         con.RollBack();
         if ( shouldClose ) { con.Close(true); }
         throw ex;
      }
      
      if (shouldClose) {
         con.Close(false);
      }
   }
   
   public static void DoUpdate( BasePlayerPresents obj, SQLiteConnection con = null )
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         SQLiteQuery qr = new SQLiteQuery( con, "UPDATE player_presents SET player_id = ?, present_id = ?, count = ?, status = ?, created_at = ?, updated_at = ? WHERE id = ?" );
         qr.Bind( obj.PlayerId() );
         qr.Bind( obj.PresentId() );
         qr.Bind( obj.Count() );
         qr.Bind( obj.Status() );
         qr.Bind( obj.CreatedAt() );
         qr.Bind( obj.UpdatedAt() );
         // The last bind fills WHERE id, so a missing id changes no row.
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
   
   public static void DoUpsert( BasePlayerPresents obj, SQLiteConnection con = null )
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         // INSERT OR REPLACE lets SQLite drop any existing row that conflicts on a uniqueness
         // constraint before inserting the new values.
         SQLiteQuery qr = new SQLiteQuery( con, "INSERT OR REPLACE INTO player_presents (id, player_id, present_id, count, status, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)" );
         qr.Bind( obj.Id() );
         qr.Bind( obj.PlayerId() );
         qr.Bind( obj.PresentId() );
         qr.Bind( obj.Count() );
         qr.Bind( obj.Status() );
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

   public static void DoUpsert( BasePlayerPresents[] objs, SQLiteConnection con = null, Action progless = null )
   {
      // Null or empty input returns before any connection or transaction is opened.
      if( objs == null || objs.Length <= 0 ) { return; }
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         // Each statement is prepared once for the batch. Reset and ClearBindings return it to a
         // fresh state after every Step.
         SQLiteQuery deleteQr = new SQLiteQuery( con, "DELETE FROM player_presents WHERE id = ?" );
         SQLiteQuery upsertQr = new SQLiteQuery( con, "INSERT INTO player_presents (id, player_id, present_id, count, status, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)" );
         for( int i = 0; i < objs.Length; ++i )
         {
            BasePlayerPresents obj = objs[ i ];
            
            // The delete-then-insert pair replaces any row with this id. A repeated id in the
            // array leaves the later object stored.
            deleteQr.Bind( obj.Id() );
            deleteQr.Step();
            deleteQr.Reset();
            deleteQr.ClearBindings();
            
            upsertQr.Bind( obj.Id() );
            upsertQr.Bind( obj.PlayerId() );
            upsertQr.Bind( obj.PresentId() );
            upsertQr.Bind( obj.Count() );
            upsertQr.Bind( obj.Status() );
            upsertQr.Bind( obj.CreatedAt() );
            upsertQr.Bind( obj.UpdatedAt() );
            upsertQr.Step();
            upsertQr.Reset();
            upsertQr.ClearBindings();

            // The callback fires once per object, before the commit.
            if( progless != null ) { progless(); }
         }
         deleteQr.Release();
         upsertQr.Release();
         
         // The whole batch commits together, so an exception on any object discards them all.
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

   public static void DoDelete( BasePlayerPresents obj, SQLiteConnection con = null )
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();
      
      try
      {
         // Only the row is deleted. EntityCache keeps any instance with this id.
         SQLiteQuery qr = new SQLiteQuery( con, "DELETE FROM player_presents WHERE id = ?" );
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
         // Every row goes, while EntityCache entries and the cached id list remain.
         SQLiteQuery qr = new SQLiteQuery( con, "DELETE FROM player_presents" );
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
