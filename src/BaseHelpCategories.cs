/*
 * Holds one help_categories row in memory and tracks its persistence state. isInDB picks insert or
 * update, isModified is raised by a setter only when the value changes, isDeleted blocks further
 * saves, and isAlreadyInSave stops a write on this object from re-entering itself. Save and
 * Replace wrap a BaseHelpCategoriesPeer call in a transaction and roll back and rethrow on
 * failure; Save also restores the flags it started with. Hydrate fills the fields from a query row
 * and marks the object as stored and unmodified. Timestamps are Int64 milliseconds since the Unix
 * epoch, with DateTime views and setters on top.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;

using MainDBTableKeyValue = System.UInt64;

public class BaseHelpCategories : IEntityBase
{

		protected bool isInDB;
		protected bool isModified;
		protected bool isDeleted;
		protected bool isAlreadyInSave;
		protected MainDBTableKeyValue id;
		protected String title;
		protected Int64 created_at;
		protected Int64 updated_at;

		public MainDBTableKeyValue Id ()
		{
				return this.id;
		}

		public String Title ()
		{
				// A null title reads back as String.Empty, so callers and the peer's binds get an
				// empty string here instead of null.
				return (String)this.title != null ? this.title : String.Empty;
		}

		public Int64 CreatedAt ()
		{
				return this.created_at;
		}

		public DateTime CreatedAtDateTime ()
		{
				// created_at counts milliseconds from 1970-01-01 UTC; e.g. 86,400,000 gives
				// 1970-01-02 00:00 UTC.
				System.DateTime dtDateTime = new System.DateTime (1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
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
				// Changing the id of a stored object makes the next Save update the row that has
				// the new id, because DoUpdate matches on the current Id.
				if (this.id != v) {
						this.isModified = true;
				}
				this.id = v;
		}

		public void SetTitle (String v)
		{
				if (this.title != v) {
						this.isModified = true;
				}
				this.title = v;
		}

		public void SetCreatedAt (Int64 v)
		{
				if (this.created_at != v) {
						this.isModified = true;
				}
				this.created_at = v;
		}

		/// <summary>
		/// v is subtracted from a UTC epoch, a local-time DateTime converted to UTC first.
		/// Fractional milliseconds are truncated by the cast.
		/// </summary>
		public void SetCreatedAt (DateTime v)
		{
				// A DateTime of Unspecified kind is used as if it were UTC; e.g. 1970-01-01
				// 00:00:01.5 gives 1500.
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
				
				// The row delete and the cache removal share one transaction. The RetrieveAll id
				// list is not changed, so a later RetrieveAll still holds this id, finds no row
				// for it and leaves it out.
				try {
						 BaseHelpCategoriesPeer.DoDelete(this,  con);
						this.isDeleted = true;
						EntityCache.RemoveEntityForKey<HelpCategories>(this.id);
						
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
		
		/// <summary>
		/// Upserts regardless of isInDB and isModified and clears isDeleted on success, so it can
		/// restore a deleted object. If a write on this object is already in progress, it writes
		/// nothing and only closes an owned connection.
		/// </summary>
		public void Replace (SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
				
				if (isAlreadyInSave == false) {
						isAlreadyInSave = true;
						con.BeginTransaction ();
						
						try {
								BaseHelpCategoriesPeer.DoUpsert(this,  con);
								con.Commit ();
								isInDB = true;
								isDeleted = false;
								isModified = false;
								isAlreadyInSave = false;
						} catch (Exception e) {
								con.RollBack ();
								isAlreadyInSave = false;
						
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

				// The flags are saved so that a rolled-back write leaves the object as it was;
				// e.g. an object that was not in the DB stays that way, and the next Save inserts
				// again.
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
				// A stored, unmodified object causes no write. isModified is cleared only after
				// the peer call returns without throwing.
				if (isAlreadyInSave == false) {
						isAlreadyInSave = true;
						try {
								if (isInDB) {
										if (isModified) {
												 BaseHelpCategoriesPeer.DoUpdate(this,  con);
										}
								} else {
										 BaseHelpCategoriesPeer.DoInsert(this,  con);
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
				// id is read as a signed 64-bit value and cast to ulong; isDeleted is left
				// unchanged.
				this.id = (ulong)qr.GetLongInteger ("id");
				this.title = qr.GetString ("title");
				this.created_at = qr.GetLongInteger ("created_at");
				this.updated_at = qr.GetLongInteger ("updated_at");
				this.isInDB = true;
				this.isModified = false;
		}
	
		public override String ToString ()
		{
				return string.Format ("id: {0}, title: {1}, created_at: {2}, updated_at: {3}", this.id, this.title, this.created_at, this.updated_at);
		}

}
