/*
 * Holds one row of the gacha_group_rates table as fields plus four state flags, and moves it to
 * and from SQLite through BaseGachaGroupRatesPeer. Hydrate fills the fields from a query row and
 * marks the object as stored and unchanged. The setters mark it modified only when a value
 * actually changes. Save, Replace and Delete wrap the peer calls in a transaction, either on a
 * connection they are given or on one they open and close themselves. The four timestamps are kept
 * as milliseconds since 1970-01-01 UTC, and each has a DateTime getter and setter that converts to
 * and from that count.
 */
using System;

/// <summary>
/// 静的マスタデータのEntityを定義します
/// </summary>
public class BaseGachaGroupRates : IEntityBase
{
		/// <summary>
		/// isInDB chooses between insert and update in DoSave, and isModified decides whether an
		/// update is needed at all. isDeleted blocks Save and a second Delete. isAlreadyInSave
		/// stops a write from starting again while one is under way.
		/// </summary>
		protected bool isInDB;
		protected bool isModified;
		protected bool isDeleted;
		protected bool isAlreadyInSave;

		protected ulong id;
		protected ulong gacha_id;
		protected ulong gacha_group;
		protected ulong rate;
		/// <summary>
		/// Timestamps are signed millisecond counts from the Unix epoch; for example 86400000 reads
		/// back as 1970-01-02 00:00 UTC.
		/// </summary>
		protected long starts_at;
		protected long ends_at;
		protected long created_at;
		protected long updated_at;
		public BaseGachaGroupRates ()
		{

		}

		public ulong Id ()
		{
				return id;
		}

		public ulong GachaId ()
		{
				return gacha_id;
		}

		public ulong GachaGroup ()
		{
				return gacha_group;
		}

		public ulong Rate ()
		{
				return rate;
		}

		public long StartsAt ()
		{
				return starts_at;
		}

		public DateTime StartsAtDateTime ()
		{
				// Converts back to a UTC DateTime; a negative count gives a time before 1970.
				return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (starts_at);		}

		public long EndsAt ()
		{
				return ends_at;
		}

		public DateTime EndsAtDateTime ()
		{
				return new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds (ends_at);		}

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
				// Setting the same value leaves isModified as it was, so a setter never clears the
				// flag; only Hydrate, DoSave and Replace do that.
				if (this.id != v) {
						this.isModified = true;
				}
				this.id = v;
		}

		public void SetGachaId (ulong v)
		{
				if (this.gacha_id != v) {
						this.isModified = true;
				}
				this.gacha_id = v;
		}

		public void SetGachaGroup (ulong v)
		{
				if (this.gacha_group != v) {
						this.isModified = true;
				}
				this.gacha_group = v;
		}

		public void SetRate (ulong v)
		{
				if (this.rate != v) {
						this.isModified = true;
				}
				this.rate = v;
		}

		public void SetStartsAt (long v)
		{
				if (this.starts_at != v) {
						this.isModified = true;
				}
				this.starts_at = v;
		}

		public void SetStartsAt (DateTime v)
		{
				var baseDate = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				// A DateTime of Kind Unspecified is not converted and is read as if it were UTC.
				var span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - baseDate;
				// The cast truncates toward zero, so sub-millisecond parts are dropped; a Local
				// DateTime is converted to UTC first.
				SetStartsAt ((long)span.TotalMilliseconds);
		}

		public void SetEndsAt (long v)
		{
				if (this.ends_at != v) {
						this.isModified = true;
				}
				this.ends_at = v;
		}

		public void SetEndsAt (DateTime v)
		{
				var baseDate = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				var span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - baseDate;
				SetEndsAt ((long)span.TotalMilliseconds);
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
				var span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - baseDate;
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
			// isDeleted is set only after DoDelete returns, so calling Delete twice on the same
			// object throws here before any connection is opened.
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
					// isDeleted is set and the cache entry for this id is removed before Commit,
					// so a later RetrieveByPK reads the table instead of returning this object.
					BaseGachaGroupRatesPeer.DoDelete (this, con);
					this.isDeleted = true;
					EntityCache.RemoveEntityForKey<GachaGroupRates>(this.id);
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
				
				// The flags are reset only after a successful upsert; after a failure
				// only isAlreadyInSave is cleared, so a later call can retry the write.
				if (!this.isAlreadyInSave) {
						this.isAlreadyInSave = true;
						
						con.BeginTransaction ();
						
						try {
								BaseGachaGroupRatesPeer.DoUpsert (this, con);
								con.Commit ();
						} catch (Exception e) {
								this.isAlreadyInSave = false;
								con.RollBack ();
								if (ownConnection) {
										con.Close (true);
								}
								throw e;
						}
						
						// After the upsert commits, the object counts as stored and unchanged, and
						// isDeleted is cleared, so an object that went through Delete can be
						// written again.
						this.isInDB = true;
						this.isDeleted = false;
						this.isModified = false;
						this.isAlreadyInSave = false;
				}
				
				// When Replace is entered with isAlreadyInSave already true, no write happens and
				// only an owned connection is closed.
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

			// The flags are kept because DoSave sets isInDB after an insert. If Commit then fails,
			// restoring them lets the next Save insert again instead of updating a row that was
			// rolled back.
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
			// With isInDB true and isModified false, no statement is run at all.
			if (!this.isAlreadyInSave) {
					this.isAlreadyInSave = true;
					try {
							if (this.isInDB) {
									if (this.isModified) {
											BaseGachaGroupRatesPeer.DoUpdate (this, con);
									}
							} else {
									BaseGachaGroupRatesPeer.DoInsert (this, con);
									this.isInDB = true;
							}
					} catch {
							this.isAlreadyInSave = false;
							throw;
					}
					
					// isModified clears only after the peer call returns; an exception clears
					// only isAlreadyInSave, so a later save can retry.
					this.isModified = false;
					this.isAlreadyInSave = false;
			}
	}

	public void Hydrate (SQLiteQuery qr)
	{
			// Columns are read as signed 64-bit integers and cast to ulong, so a stored -1 becomes
			// 18446744073709551615.
			this.id = (ulong)qr.GetLongInteger ("id"); 
			this.gacha_id = (ulong)qr.GetLongInteger ("gacha_id"); 
			this.gacha_group = (ulong)qr.GetLongInteger ("gacha_group"); 
			this.rate = (ulong)qr.GetLongInteger ("rate"); 
			this.starts_at = qr.GetLongInteger ("starts_at"); 
			this.ends_at = qr.GetLongInteger ("ends_at"); 
			this.created_at = qr.GetLongInteger ("created_at"); 
			this.updated_at = qr.GetLongInteger ("updated_at"); 
			// Marking the row as stored and unchanged means a Save right after loading writes
			// nothing; isDeleted is left as it was.
			this.isInDB = true;
			this.isModified = false;
	}

	public override string ToString ()
	{
			// Timestamps are printed as raw millisecond counts, not as dates.
			return string.Format ("id: {0}, gacha_id: {1}, gacha_group: {2}, rate: {3}, starts_at: {4}, ends_at: {5}, created_at: {6}, updated_at: {7}", id, gacha_id, gacha_group, rate, starts_at, ends_at, created_at, updated_at);
	}
}
