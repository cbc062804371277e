/*
 * In-memory player_presents row that tracks its own persistence state and writes itself through
 * PlayerPresentsPeer. Setters flag isModified when a value changes. Save then inserts a new object
 * or updates a modified stored one, Replace upserts whatever the state, and Delete removes the row
 * and its EntityCache entry. Each runs in a transaction on the given connection, or on one
 * borrowed from DataBaseManager and closed afterwards. Hydrate loads the fields from a query row
 * and marks the object as stored and unmodified.
 */
using System;

public class BasePlayerPresents : IEntityBase
{
   /// <summary>
   /// isInDB picks insert or update in DoSave, and isModified decides whether an update runs.
   /// isDeleted blocks Save and a second Delete. isAlreadyInSave stops a new write from starting
   /// while one is under way on this object.
   /// </summary>
   protected bool isInDB;
   protected bool isModified;
   protected bool isDeleted;
   protected bool isAlreadyInSave;

   protected ulong id;
   protected ulong player_id;
   protected ulong present_id;
   protected ulong count;
   protected long status;
   /// <summary>
   /// Both timestamps hold milliseconds since the Unix epoch in UTC.
   /// </summary>
   protected long created_at;
   protected long updated_at;

   public BasePlayerPresents()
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
   public ulong PresentId()
   {
      return this.present_id;
   }
   public ulong Count()
   {
      return this.count;
   }
   public long Status()
   {
      return this.status;
   }
   public long CreatedAt()
   {
      return this.created_at;
   }

   public DateTime CreatedAtDateTime()
   {
      // Example: created_at 1500 gives the epoch plus 1.5 seconds, with Kind Utc.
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
      // The flag is set only on a real change, and no setter clears it, so assigning the old value
      // back still leaves the object marked. Changing a stored object's id makes the next update
      // target the new id.
      if (this.id != v) { this.isModified = true; }
      this.id = v;
   }
   
   public void SetPlayerId( ulong v )
   {
      if (this.player_id != v) { this.isModified = true; }
      this.player_id = v;
   }
   
   public void SetPresentId( ulong v )
   {
      if (this.present_id != v) { this.isModified = true; }
      this.present_id = v;
   }
   
   public void SetCount( ulong v )
   {
      if (this.count != v) { this.isModified = true; }
      this.count = v;
   }
   
   public void SetStatus( long v )
   {
      if (this.status != v) { this.isModified = true; }
      this.status = v;
   }
   
   public void SetCreatedAt( long v )
   {
      if (this.created_at != v) { this.isModified = true; }
      this.created_at = v;
   }

   public void SetCreatedAt( DateTime v )
   {
      // A local time is converted to UTC before the subtraction. The cast truncates fractions:
      // 1.9 ms is stored as 1.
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
      // Utc and Unspecified values are used as they are. Only a Local value is converted.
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
         PlayerPresentsPeer.DoDelete( this, con );
         // isDeleted is set and the cache entry removed before the commit, so RetrieveByPK stops
         // returning this instance.
         this.isDeleted = true;
         EntityCache.RemoveEntityForKey<PlayerPresents>(this.id);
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

      // If a save or replace of this object is already under way, nothing is written, and only a
      // borrowed connection is closed.
      if (!this.isAlreadyInSave) {
         this.isAlreadyInSave = true;

         con.BeginTransaction();

         try {
            PlayerPresentsPeer.DoUpsert( this, con );
            con.Commit();
         }
         catch (Exception ex)
         {
            this.isAlreadyInSave = false;
            con.RollBack();
            if ( shouldClose ) { con.Close(true); }
            throw ex;
         }

         // After a successful upsert, the object counts as stored and unmodified. isDeleted is
         // also cleared, so Replace, which never checks that flag, can write a deleted object
         // back.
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
      // The flags are captured because DoSave may set isInDB and clear isModified before the
      // commit fails. Restoring them lets a later Save retry the same insert or update.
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
            // A stored object with no changes issues no SQL.
            if( this.isInDB ) {        
               if( this.isModified ) {
                  PlayerPresentsPeer.DoUpdate( this, con );
               }
            } else {
               PlayerPresentsPeer.DoInsert( this, con );
               this.isInDB = true;
            }
         }
         catch
         {
            // Clearing the guard on failure keeps the object saveable. Without it, every later
            // Save or Replace would skip the write.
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
      this.present_id = (ulong)qr.GetLongInteger("present_id");
      this.count = (ulong)qr.GetLongInteger("count");
      this.status = qr.GetLongInteger("status");
      this.created_at = qr.GetLongInteger("created_at");
      this.updated_at = qr.GetLongInteger("updated_at");
      // isDeleted and isAlreadyInSave keep whatever values they had.
      this.isInDB = true;
      this.isModified = false;
   }

   public override string ToString()
   {
      return 
		string.Format("id: {0}, player_id: {1}, present_id: {2}, count: {3}, status: {4}, created_at: {5}, updated_at: {6}",
			id,
			player_id,
			present_id,
			count,
			status,
			created_at,
			updated_at);
   }
}
