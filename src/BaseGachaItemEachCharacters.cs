/*
 * Holds one row of the gacha_item_each_characters table and writes it through
 * BaseGachaItemEachCharactersPeer, using the same flags and connection handling as the group rate
 * entity. Hydrate loads the fields and marks the object stored and unchanged, and setters mark it
 * modified only on a real change. Save inserts or updates inside a transaction, Replace upserts,
 * and Delete removes the row and its cache entry. The two timestamps are milliseconds since
 * 1970-01-01 UTC, with DateTime conversions both ways.
 */
using System;

/// <summary>
/// 静的マスタデータのEntityを定義します
/// </summary>
public class BaseGachaItemEachCharacters : IEntityBase
{
		/// <summary>
		/// isInDB picks insert or update, and isModified decides whether an update runs. isDeleted
		/// blocks Save and a repeated Delete. isAlreadyInSave prevents a write from starting while
		/// one is running.
		/// </summary>
		protected bool isInDB;
		protected bool isModified;
		protected bool isDeleted;
		protected bool isAlreadyInSave;

		protected ulong id;
		protected ulong character_id;
		protected ulong item_id;
		protected ulong count;
		protected ulong rate;
		/// <summary>
		/// For example, a created_at of 1000 reads back as 1970-01-01 00:00:01 UTC.
		/// </summary>
		protected long created_at;
		protected long updated_at;
		public BaseGachaItemEachCharacters ()
		{

		}

		public ulong Id ()
		{
				return id;
		}

		public ulong CharacterId ()
		{
				return character_id;
		}

		public ulong ItemId ()
		{
				return item_id;
		}

		public ulong Count ()
		{
				return count;
		}

		public ulong Rate ()
		{
				return rate;
		}

		public long CreatedAt ()
		{
				return created_at;
		}

		public DateTime CreatedAtDateTime ()
		{
				return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (created_at);		}

		public long UpdatedAt ()
		{
				return updated_at;
		}

		public DateTime UpdatedAtDateTime ()
		{
				return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (updated_at);		}
		

		public void SetId (ulong v)
		{
				// An unchanged value leaves isModified untouched; setters never clear it.
				if (this.id != v) {
						this.isModified = true;
				}
				this.id = v;
		}

		public void SetCharacterId (ulong v)
		{
				if (this.character_id != v) {
						this.isModified = true;
				}
				this.character_id = v;
		}

		public void SetItemId (ulong v)
		{
				if (this.item_id != v) {
						this.isModified = true;
				}
				this.item_id = v;
		}

		public void SetCount (ulong v)
		{
				if (this.count != v) {
						this.isModified = true;
				}
				this.count = v;
		}

		public void SetRate (ulong v)
		{
				if (this.rate != v) {
						this.isModified = true;
				}
				this.rate = v;
		}

		public void SetCreatedAt (long v)
		{
				if (this.created_at != v) {
						this.isModified = true;
				}
				this.created_at = v;
		}

		public void SetCreatedAt (DateTime v)
		{
				var baseDate = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				// Kind Unspecified is not converted and is taken as UTC.
				var span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - baseDate;
				// Fractions of a millisecond are truncated; a Local DateTime is converted to UTC
				// first.
				SetCreatedAt ((long)span.TotalMilliseconds);
		}

		public void SetUpdatedAt (long v)
		{
				if (this.updated_at != v) {
						this.isModified = true;
				}
				this.updated_at = v;
		}

		public void SetUpdatedAt (DateTime v)
		{
				var baseDate = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				var span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - baseDate;
				SetUpdatedAt ((long)span.TotalMilliseconds);
		}

	public void Delete (SQLiteConnection con = null)
	{
			// Deleting twice throws before any connection is opened.
			if (this.isDeleted) {
					throw new Exception ("This object has already been deleted.");
			}
			
			var ownConnection = false;
			if (con == null) {
					con = DataBaseManager.Instance.GetConnection ();
					ownConnection = true;
			}

			con.BeginTransaction ();
			
			try {
					BaseGachaItemEachCharactersPeer.DoDelete (this, con);
					// The cache entry is dropped before Commit, so later lookups by id go to the
					// table.
					this.isDeleted = true;
					EntityCache.RemoveEntityForKey<GachaItemEachCharacters>(this.id);
					con.Commit ();
			} catch (Exception e) {
					con.RollBack ();
					if (ownConnection) {
							con.Close (true);
					}
					throw e;
			}
			
			if (ownConnection) {
					con.Close (false);
			}
	}

		public void Replace (SQLiteConnection con = null)
		{
				var ownConnection = false;
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						ownConnection = true;
				}
				
				// isAlreadyInSave blocks nested writes while the upsert runs and is cleared on
				// failure.
				if (!this.isAlreadyInSave) {
						this.isAlreadyInSave = true;
						
						con.BeginTransaction ();
						
						try {
								BaseGachaItemEachCharactersPeer.DoUpsert (this, con);
								con.Commit ();
						} catch (Exception e) {
								this.isAlreadyInSave = false;
								con.RollBack ();
								if (ownConnection) {
										con.Close (true);
								}
								throw e;
						}
						
						// A successful upsert clears isDeleted, so a deleted object can be written
						// again through Replace.
						this.isInDB = true;
						this.isDeleted = false;
						this.isModified = false;
						this.isAlreadyInSave = false;
				}
				
				if (ownConnection) {
						con.Close (false);
				}
		}

	public void Save (SQLiteConnection con = null)
	{
			if (this.isDeleted) {
					throw new Exception ("You cannot save an object that has been deleted.");
			}
			
			var ownConnection = false;
			if (con == null) {
					con = DataBaseManager.Instance.GetConnection ();
					ownConnection = true;
			}

			// Flags are restored on failure because DoSave may already have set isInDB after an
			// insert that the rollback then undoes. Without this, the next Save would update a row
			// that is not there.
			bool wasInDB = this.isInDB;
			bool wasModified = this.isModified;
			con.BeginTransaction ();
			
			try {
					DoSave (con);
					con.Commit ();
			} catch (Exception e) {
					con.RollBack ();
					this.isInDB = wasInDB;
					this.isModified = wasModified;
					if (ownConnection) {
							con.Close (true);
					}
					throw e;
			}
			
			if (ownConnection) {
					con.Close (false);
			}
	}

	protected void DoSave (SQLiteConnection con)
	{
			// The finally below clears isAlreadyInSave on success and failure alike, while
			// isModified is cleared only when the peer call returns normally.
			if (!this.isAlreadyInSave) {
					this.isAlreadyInSave = true;
					try {
					// A stored and unchanged object runs no statement.
					if (this.isInDB) {
							if (this.isModified) {
									BaseGachaItemEachCharactersPeer.DoUpdate (this, con);
							}
					} else {
							BaseGachaItemEachCharactersPeer.DoInsert (this, con);
							this.isInDB = true;
					}
					
					this.isModified = false;
					} finally {
					this.isAlreadyInSave = false;
					}
			}
	}

	public void Hydrate (SQLiteQuery qr)
	{
			// Signed column values are cast to ulong, so a negative count or rate wraps to a very
			// large number.
			this.id = (ulong)qr.GetLongInteger ("id"); 
			this.character_id = (ulong)qr.GetLongInteger ("character_id"); 
			this.item_id = (ulong)qr.GetLongInteger ("item_id"); 
			this.count = (ulong)qr.GetLongInteger ("count"); 
			this.rate = (ulong)qr.GetLongInteger ("rate"); 
			this.created_at = qr.GetLongInteger ("created_at"); 
			this.updated_at = qr.GetLongInteger ("updated_at"); 
			// isDeleted is not reset by loading.
			this.isInDB = true;
			this.isModified = false;
	}

	public override string ToString ()
	{
			return string.Format ("id: {0}, character_id: {1}, item_id: {2}, count: {3}, rate: {4}, created_at: {5}, updated_at: {6}", id, character_id, item_id, count, rate, created_at, updated_at);
	}
}
