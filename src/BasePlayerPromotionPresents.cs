/*
 * In-memory player_promotion_presents row that saves, replaces and deletes itself through
 * PlayerPromotionPresentsPeer while tracking its persistence state in four flags. Setters mark the
 * object modified on any change. Save inserts it if it was never stored, or updates it if stored
 * and modified. Replace upserts without looking at the flags, and Delete removes the row and the
 * EntityCache entry. Every write runs in a transaction on the given connection or on one borrowed
 * from DataBaseManager.
 */
using System;

public class BasePlayerPromotionPresents : IEntityBase
{
   /// <summary>
   /// isInDB chooses insert or update, and isModified gates the update. isDeleted blocks Save and a
   /// repeat Delete. isAlreadyInSave keeps a write from restarting while one is in progress on this
   /// object.
   /// </summary>
   protected bool isInDB;
   protected bool isModified;
   protected bool isDeleted;
   protected bool isAlreadyInSave;

   protected ulong id;
   protected ulong player_id;
   protected ulong promotion_present_id;
   /// <summary>
   /// Timestamps are milliseconds since the Unix epoch in UTC.
   /// </summary>
   protected long created_at;
   protected long updated_at;

   public BasePlayerPromotionPresents()
   {
   }
   
   public ulong Id()
   {
      return this.id;
   }
   public ulong PlayerId()
   {
      return this.player_id;
   }
   public ulong PromotionPresentId()
   {
      return this.promotion_present_id;
   }
   public long CreatedAt()
   {
      return this.created_at;
   }

   public DateTime CreatedAtDateTime()
   {
      // Example: created_at 60000 gives the epoch plus one minute, with Kind Utc.
      return new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddMilliseconds( this.created_at );
   }
   public long UpdatedAt()
   {
      return this.updated_at;
   }

   public DateTime UpdatedAtDateTime()
   {
      return new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddMilliseconds( this.updated_at );
   }
   
   public void SetId( ulong v )
   {
      // isModified is only ever set here, never cleared, so restoring an earlier value does not
      // unmark the object. A new id on a stored object redirects the next update to that id.
      if (this.id != v) { this.isModified = true; }
      this.id = v;
   }
   
   public void SetPlayerId( ulong v )
   {
      if (this.player_id != v) { this.isModified = true; }
      this.player_id = v;
   }
   
   public void SetPromotionPresentId( ulong v )
   {
      if (this.promotion_present_id != v) { this.isModified = true; }
      this.promotion_present_id = v;
   }
   
   public void SetCreatedAt( long v )
   {
      if (this.created_at != v) { this.isModified = true; }
      this.created_at = v;
   }

   public void SetCreatedAt( DateTime v )
   {
      // A local time is converted to UTC first. Sub-millisecond parts are truncated.
      TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
      SetCreatedAt( (long)ts.TotalMilliseconds );
   }
   
   public void SetUpdatedAt( long v )
   {
      if (this.updated_at != v) { this.isModified = true; }
      this.updated_at = v;
   }

   public void SetUpdatedAt( DateTime v )
   {
      // Only Local values are converted, while Utc and Unspecified values are taken as they are.
      TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
      SetUpdatedAt( (long)ts.TotalMilliseconds );
   }
   

   public void Delete( SQLiteConnection con = null )
   {
      if( this.isDeleted ) { throw new Exception( "This object has already been deleted." ); }

      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      con.BeginTransaction();

      try
      {
         PlayerPromotionPresentsPeer.DoDelete( this, con );
         // The flag and cache removal happen before the commit, so RetrieveByPK no longer hands
         // out this instance.
         this.isDeleted = true;
         EntityCache.RemoveEntityForKey<PlayerPromotionPresents>(this.id);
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

   public void Replace( SQLiteConnection con = null )
   {
      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }

      // When a write of this object is already under way, the upsert is skipped, and only a
      // borrowed connection is closed.
      if (!this.isAlreadyInSave) {
         this.isAlreadyInSave = true;

         con.BeginTransaction();

         try {
            PlayerPromotionPresentsPeer.DoUpsert( this, con );
            con.Commit();
         }
         catch (Exception ex)
         {
            this.isAlreadyInSave = false;
            con.RollBack();
            if ( shouldClose ) { con.Close(true); }
            throw ex;
         }

         // A successful upsert marks the object stored and unmodified and clears isDeleted, so a
         // deleted object can be written back through Replace.
         this.isInDB = true;
         this.isDeleted = false;
         this.isModified = false;
         this.isAlreadyInSave = false;         
      }

      if (shouldClose) {
         con.Close(false);
      }
   }
   

   public void Save( SQLiteConnection con = null )
   {
      if( this.isDeleted ) { throw new Exception( "You cannot save an object that has been deleted." ); }

      bool shouldClose = false;
      if (con == null) {
         con = DataBaseManager.Instance.GetConnection();
         shouldClose = true;
      }
      // These snapshots are needed because DoSave can set isInDB and clear isModified before a
      // failing commit. Restoring them makes a retry repeat the same insert or update.
      bool wasInDB = this.isInDB;
      bool wasModified = this.isModified;
      con.BeginTransaction();
      
      try
      {
         DoSave( con );
         con.Commit();
      }
      catch (Exception ex)
      {
         con.RollBack();
         this.isInDB = wasInDB;
         this.isModified = wasModified;
         if ( shouldClose ) { con.Close(true); }
         throw ex;
      }
      
      if (shouldClose) {
         con.Close(false);
      }
   }
   
   protected void DoSave( SQLiteConnection con )
   {
      if (!this.isAlreadyInSave) {
         this.isAlreadyInSave = true;

         try {
            // A stored, unmodified object writes nothing.
            if( this.isInDB ) {        
               if( this.isModified ) {
                  PlayerPromotionPresentsPeer.DoUpdate( this, con );
               }
            } else {
               PlayerPromotionPresentsPeer.DoInsert( this, con );
               this.isInDB = true;
            }
         }
         catch
         {
            // Resetting the guard before rethrowing lets later writes proceed. Otherwise the
            // object could never be saved again.
            this.isAlreadyInSave = false;
            throw;
         }

         this.isModified = false;
         this.isAlreadyInSave = false;
      }
   }

   public void Hydrate(SQLiteQuery qr)
   {
      this.id = (ulong)qr.GetLongInteger("id");
      this.player_id = (ulong)qr.GetLongInteger("player_id");
      this.promotion_present_id = (ulong)qr.GetLongInteger("promotion_present_id");
      this.created_at = qr.GetLongInteger("created_at");
      this.updated_at = qr.GetLongInteger("updated_at");
      // Only isInDB and isModified are reset, while isDeleted and isAlreadyInSave keep their
      // values.
      this.isInDB = true;
      this.isModified = false;
   }

   public override string ToString()
   {
      return 
		string.Format("id: {0}, player_id: {1}, promotion_present_id: {2}, created_at: {3}, updated_at: {4}",
			id,
			player_id,
			promotion_present_id,
			created_at,
			updated_at);
   }
}
