/*
 * Keeps one helps row in memory, including its help category id and display type, and tracks
 * whether it is stored, changed, deleted or being written. Setters raise isModified only on a real
 * change, and DoSave uses isInDB and isModified to choose between insert, update or no write.
 * Save, Replace and Delete each run one BaseHelpsPeer call inside a transaction and roll back and
 * rethrow on failure; Save also restores its flags, and Delete also drops the cached entity.
 * Hydrate loads a query row and marks the object stored and unmodified. Timestamps are stored as
 * Int64 milliseconds since the Unix epoch.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;

using MainDBTableKeyValue = System.UInt64;

public class BaseHelps : IEntityBase
{

		protected bool isInDB;
		protected bool isModified;
		protected bool isDeleted;
		protected bool isAlreadyInSave;
		protected MainDBTableKeyValue id;
		protected MainDBTableKeyValue help_category_id;
		protected String title;
		protected String description;
		protected MainDBTableKeyValue display_type;
		protected Int64 created_at;
		protected Int64 updated_at;

		public MainDBTableKeyValue Id ()
		{
				return this.id;
		}

		public MainDBTableKeyValue HelpCategoryId ()
		{
				return this.help_category_id;
		}

		public String Title ()
		{
				// Null title and description both read back as String.Empty, so the peer binds
				// empty strings rather than null.
				return (String)this.title != null ? this.title : String.Empty;
		}

		public String Description ()
		{
				return (String)this.description != null ? this.description : String.Empty;
		}

		public MainDBTableKeyValue DisplayType ()
		{
				return this.display_type;
		}

		public Int64 CreatedAt ()
		{
				return this.created_at;
		}

		public DateTime CreatedAtDateTime ()
		{
				System.DateTime dtDateTime = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				// Adds the stored milliseconds to the UTC epoch; e.g. 1,000 gives 1970-01-01
				// 00:00:01 UTC.
				return dtDateTime.AddMilliseconds (this.created_at);
		}
	

		public Int64 UpdatedAt ()
		{
				return this.updated_at;
		}

		public DateTime UpdatedAtDateTime ()
		{
				System.DateTime dtDateTime = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				return dtDateTime.AddMilliseconds (this.updated_at);
		}
	

		public void SetId (MainDBTableKeyValue v)
		{
				if (this.id != v) {
						this.isModified = true;
				}
				this.id = v;
		}

		/// <summary>
		/// Setting the same help category id again leaves isModified unchanged, so it causes no
		/// UPDATE on the next Save.
		/// </summary>
		public void SetHelpCategoryId (MainDBTableKeyValue v)
		{
				if (this.help_category_id != v) {
						this.isModified = true;
				}
				this.help_category_id = v;
		}

		public void SetTitle (String v)
		{
				if (this.title != v) {
						this.isModified = true;
				}
				this.title = v;
		}

		public void SetDescription (String v)
		{
				if (this.description != v) {
						this.isModified = true;
				}
				this.description = v;
		}

		public void SetDisplayType (MainDBTableKeyValue v)
		{
				if (this.display_type != v) {
						this.isModified = true;
				}
				this.display_type = v;
		}

		public void SetCreatedAt (Int64 v)
		{
				if (this.created_at != v) {
						this.isModified = true;
				}
				this.created_at = v;
		}

		public void SetCreatedAt (DateTime v)
		{
				// A local DateTime is converted to UTC first.
				// Sub-millisecond precision is lost in the cast.
				System.TimeSpan diff = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				this.SetCreatedAt ((Int64)diff.TotalMilliseconds);
		}

		public void SetUpdatedAt (Int64 v)
		{
				if (this.updated_at != v) {
						this.isModified = true;
				}
				this.updated_at = v;
		}

		public void SetUpdatedAt (DateTime v)
		{
				// Unspecified-kind values are taken as UTC; e.g. 1970-01-01 00:00:02 gives 2000.
				System.TimeSpan diff = (v.Kind == System.DateTimeKind.Local ? v.ToUniversalTime() : v) - new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
				this.SetUpdatedAt ((Int64)diff.TotalMilliseconds);
		}


		public void Delete (SQLiteConnection con = null)
		{
				
				if (isDeleted) {
						 throw new System.Exception ("This object has already been deleted.");
				}

				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}

				con.BeginTransaction ();
				
				// The row delete and the cache removal run in one transaction. The RetrieveAll id
				// list keeps this id, and a later RetrieveAll drops it only because no row is
				// found.
				try {
						 BaseHelpsPeer.DoDelete(this,  con);
						this.isDeleted = true;
						EntityCache.RemoveEntityForKey<Helps>(this.id);
						
						con.Commit ();
				} catch (Exception e) {
						con.RollBack ();
						
						if (shouldCloseCon) {
								con.Close (true);
						} 
						
						throw e;
				}
				
				if (shouldCloseCon) {
						con.Close (false);
				}		
		}
		
		public void Replace (SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
				
				// The guard blocks re-entry during a write. A failure clears it, so later Save and
				// Replace calls on this object still write.
				if (isAlreadyInSave == false) {
						isAlreadyInSave = true;
						con.BeginTransaction ();
						
						try {
								// The upsert ignores isInDB and isModified. On success the object
								// counts as stored and unmodified and is no longer marked deleted,
								// even if it was before.
								BaseHelpsPeer.DoUpsert(this,  con);
								con.Commit ();
								isInDB = true;
								isDeleted = false;
								isModified = false;
								isAlreadyInSave = false;
						} catch (Exception e) {
								isAlreadyInSave = false;
								con.RollBack ();
						
								if (shouldCloseCon) {
										con.Close (true);
								} 
						
								throw e;
						}
				}
				
				if (shouldCloseCon) {
						con.Close (false);
				}
		}
		
		public void Save (SQLiteConnection con = null)
		{
				if (isDeleted) {
						 throw new System.Exception ("You cannot save an object that has been deleted.");
				}
				
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}

				// The flags are captured so that a failed Save leaves the object as it was; e.g.
				// an unsaved object stays unsaved, and the next Save inserts again.
				bool wasInDB = isInDB;
				bool wasModified = isModified;
				con.BeginTransaction ();
				
				try {
						DoSave (con);
						
						con.Commit ();
				} catch (Exception e) {
						con.RollBack ();
						isInDB = wasInDB;
						isModified = wasModified;
						
						if (shouldCloseCon) {
								con.Close (true);
						} 
						
						throw e;
				}
				
				if (shouldCloseCon) {
						con.Close (false);
				}
		}
		
		protected void DoSave (SQLiteConnection con)
		{
				if (isAlreadyInSave == false) {
						isAlreadyInSave = true;
						try {
						// Not stored means insert; stored and modified means update; stored and
						// unmodified means no write at all.
						if (isInDB) {
								if (isModified) {
										 BaseHelpsPeer.DoUpdate(this,  con);
								}
						} else {
								 BaseHelpsPeer.DoInsert(this,  con);
								isInDB = true;
						}
						isModified = false;
						} finally {
						isAlreadyInSave = false;
						}
				}
		}


		public void Hydrate (SQLiteQuery qr)
		{
				this.id = (ulong)qr.GetLongInteger ("id");
				// Unsigned columns are read as signed 64-bit values and cast to ulong. Hydrate
				// also clears isModified, so any unsaved setter changes on this object are
				// overwritten.
				this.help_category_id = (ulong)qr.GetLongInteger ("help_category_id");
				this.title = qr.GetString ("title");
				this.description = qr.GetString ("description");
				this.display_type = (ulong)qr.GetLongInteger ("display_type");
				this.created_at = qr.GetLongInteger ("created_at");
				this.updated_at = qr.GetLongInteger ("updated_at");
				this.isInDB = true;
				this.isModified = false;
		}
	
		public override String ToString ()
		{
				// Formats the raw fields rather than the getters, so a null title or description
				// prints as empty.
				return string.Format ("id: {0}, help_category_id: {1}, title: {2}, description: {3}, display_type: {4}, created_at: {5}, updated_at: {6}", this.id, this.help_category_id, this.title, this.description, this.display_type, this.created_at, this.updated_at);
		}

}
