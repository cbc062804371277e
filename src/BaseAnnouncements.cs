/*
 * Holds one announcement row in memory, covering its text, display period, priority, platform,
 * display and image switches, scene and timestamps, together with flags for whether it is stored,
 * modified or deleted. Setters mark the object modified only on a real change, and Hydrate loads
 * all columns from a query row. Save chooses between insert and update through DoSave, Replace
 * upserts, and Delete removes the row and its cache entry. Each runs in a transaction on a
 * supplied connection or one it obtains and closes, and hands the SQL to BaseAnnouncementsPeer.
 */
using System;

public class BaseAnnouncements : IEntityBase
{
	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	/// <summary>
	/// While isAlreadyInSave is set, DoSave and Replace do no writing for this object.
	/// </summary>
	protected bool isAlreadyInSave;
	
	protected UInt64 id;
	protected UInt64 category;
	protected string title;
	protected string content;
	/// <summary>
	/// starts_at and ends_at are milliseconds since 1970-01-01 UTC; for example 3600000 gives
	/// 1970-01-01 01:00 UTC.
	/// </summary>
	protected Int64 starts_at;
	protected Int64 ends_at;
	/// <summary>
	/// priority starts at 1 for a new object while the other numeric fields start at 0; Hydrate
	/// overwrites it with the stored value.
	/// </summary>
	protected UInt64 priority = 1;
	protected UInt64 platform;
	protected bool is_display_home;
	protected bool is_display_multi;
	protected bool is_list_image;
	protected bool is_detail_image;
	protected UInt64 scene_id;
	protected bool disabled_in_review;
	protected Int64 created_at;
	protected Int64 updated_at;
	
	public BaseAnnouncements()
	{
	}
	
	public UInt64 Id(){return id;}
	public UInt64 Category(){return category;}
	/// <summary>
	/// A null title or content is returned as an empty string, so callers need no null check,
	/// though the field itself stays null.
	/// </summary>
	public string Title(){return title != null ? title : string.Empty;}
	public string Content(){return content != null ? content : string.Empty;}
	public Int64 StartsAt(){return starts_at;}
	public DateTime StartsAtDateTime(){return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(starts_at);}
	public Int64 EndsAt(){return ends_at;}
	public DateTime EndsAtDateTime(){return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(ends_at);}
	public UInt64 Priority(){return priority;}
	public UInt64 Platform(){return platform;}
	public bool IsDisplayHome(){return is_display_home;}
	public bool IsDisplayMulti(){return is_display_multi;}
	public bool IsListImage(){return is_list_image;}
	public bool IsDetailImage(){return is_detail_image;}
	public UInt64 SceneId(){return scene_id;}
	public bool DisabledInReview(){return disabled_in_review;}
	public Int64 CreatedAt(){return created_at;}
	public DateTime CreatedAtDateTime(){return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);}
	public Int64 UpdatedAt(){return updated_at;}
	public DateTime UpdatedAtDateTime(){return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);}
	
	public void SetId (UInt64 v){if (this.id != v) {isModified = true; this.id = v;}}
	public void SetCategory (UInt64 v){if (this.category != v) {isModified = true; this.category = v;}}
	/// <summary>
	/// String != compares contents, so assigning an equal string leaves isModified unchanged, while
	/// changing null to an empty string sets it.
	/// </summary>
	public void SetTitle (string v){if (this.title != v) {isModified = true; this.title = v;}}
	public void SetContent (string v){if (this.content != v) {isModified = true; this.content = v;}}
	public void SetStartsAt (Int64 v){if (this.starts_at != v) {isModified = true; this.starts_at = v;}}
	/// <summary>
	/// Local times are converted to UTC first and Unspecified ones are taken as UTC; 1970-01-01
	/// 00:00:01 UTC becomes 1000, and fractions of a millisecond are dropped.
	/// </summary>
	public void SetStartsAt(DateTime v){TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetStartsAt((Int64)span.TotalMilliseconds);}
	public void SetEndsAt (Int64 v){if (this.ends_at != v) {isModified = true; this.ends_at = v;}}
	public void SetEndsAt(DateTime v){TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetEndsAt((Int64)span.TotalMilliseconds);}
	public void SetPriority (UInt64 v){if (this.priority != v) {isModified = true; this.priority = v;}}
	public void SetPlatform (UInt64 v){if (this.platform != v) {isModified = true; this.platform = v;}}
	public void SetIsDisplayHome (bool v){if (this.is_display_home != v) {isModified = true; this.is_display_home = v;}}
	public void SetIsDisplayMulti (bool v){if (this.is_display_multi != v) {isModified = true; this.is_display_multi = v;}}
	public void SetIsListImage (bool v){if (this.is_list_image != v) {isModified = true; this.is_list_image = v;}}
	public void SetIsDetailImage (bool v){if (this.is_detail_image != v) {isModified = true; this.is_detail_image = v;}}
	public void SetSceneId (UInt64 v){if (this.scene_id != v) {isModified = true; this.scene_id = v;}}
	public void SetDisabledInReview (bool v){if (this.disabled_in_review != v) {isModified = true; this.disabled_in_review = v;}}
	public void SetCreatedAt (Int64 v){if (this.created_at != v) {isModified = true; this.created_at = v;}}
	public void SetCreatedAt(DateTime v){TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetCreatedAt((Int64)span.TotalMilliseconds);}
	public void SetUpdatedAt (Int64 v){if (this.updated_at != v) {isModified = true; this.updated_at = v;}}
	public void SetUpdatedAt(DateTime v){TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); SetUpdatedAt((Int64)span.TotalMilliseconds);}
	
	
	/**
	 * makes this object delete
	 */
	public void Delete (SQLiteConnection con = null)
	{
		// A second Delete throws here instead of issuing another DELETE.
		if (isDeleted) throw new System.Exception("This object has already been deleted.");

		bool isNeedClose = false;
		// Without a supplied connection, one is obtained here and closed at the end, with
		// Close(true) on failure and Close(false) on success; a caller's connection stays open.
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}


		con.BeginTransaction();
		try {
			BaseAnnouncementsPeer.DoDelete(this, con);
			isDeleted = true;
			// Removing the cached instance makes later lookups by this id read the table instead
			// of returning the deleted object.
			EntityCache.RemoveEntityForKey<Announcements>(id);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (isNeedClose)
				con.Close(true);
			throw e;
		}


		if (isNeedClose) {
			con.Close(false);
		}
	}
	
	/**
	 * makes this object replaces
	 */
	public void Replace (SQLiteConnection con = null)
	{
		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}


		// If isAlreadyInSave is already set, no upsert runs and only the connection handling below
		// takes place.
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				// Replace does not check isDeleted, so a deleted object can be written back this
				// way, and isDeleted is cleared afterwards.
				BaseAnnouncementsPeer.DoUpsert(this, con);
				con.Commit();
			} catch (Exception e) {
				isAlreadyInSave = false;
				con.RollBack();
				if (isNeedClose)
					con.Close(true);
				throw e;
			}
			// The flags are reset only after the commit succeeds. If an exception is thrown,
			// only isAlreadyInSave is cleared.
			isInDB = true;
			isDeleted = false;
			isModified = false;
			isAlreadyInSave = false;
		}


		if (isNeedClose) {
			con.Close(false);
		}
	}
	
	/**
	 * makes this object save
	 */
	public void Save (SQLiteConnection con = null)
	{
		if (isDeleted) throw new System.Exception("You cannot save an object that has been deleted.");

		bool isNeedClose = false;
		if(con == null){
			con = DataBaseManager.Instance.GetConnection();
			isNeedClose = true;
		}


		// The snapshots let a rollback undo what DoSave changed: a new object whose insert
		// succeeded but whose Commit threw gets isInDB back as false, so the next Save inserts
		// again.
		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction();
		try {
			DoSave(con);
			con.Commit();
		} catch (Exception e) {
			// DoSave clears isAlreadyInSave only when it finishes normally, so it is cleared here
			// too; otherwise every later Save on this object would skip its write.
			isAlreadyInSave = false;
			isInDB = wasInDB;
			isModified = wasModified;
			con.RollBack();
			if (isNeedClose)
				con.Close(true);
			throw e;
		}


		if (isNeedClose) {
			con.Close(false);
		}
	}

	protected void DoSave (SQLiteConnection con)
	{
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			// A stored object with no changes runs no SQL; only isModified is cleared below.
			if (isInDB) {
				if (isModified) {
					BaseAnnouncementsPeer.DoUpdate(this, con);
				}
			} else {
				BaseAnnouncementsPeer.DoInsert(this, con);
				// Setting isInDB right after the insert makes the next Save update this row
				// instead of inserting it again.
				isInDB = true;
			}
			isModified = false;
			isAlreadyInSave = false;
		}
	}
	
	public void Hydrate(SQLiteQuery qr)
	{
		id = (UInt64)qr.GetLongInteger("id");
		category = (UInt64)qr.GetLongInteger("category");
		title = qr.GetString("title");
		content = qr.GetString("content");
		starts_at = (Int64)qr.GetLongInteger("starts_at");
		ends_at = (Int64)qr.GetLongInteger("ends_at");
		priority = (UInt64)qr.GetLongInteger("priority");
		platform = (UInt64)qr.GetLongInteger("platform");
		// Booleans are stored as integers, and any nonzero value reads as true.
		is_display_home = qr.GetInteger("is_display_home") == 0 ? false : true;
		is_display_multi = qr.GetInteger("is_display_multi") == 0 ? false : true;
		is_list_image = qr.GetInteger("is_list_image") == 0 ? false : true;
		is_detail_image = qr.GetInteger("is_detail_image") == 0 ? false : true;
		scene_id = (UInt64)qr.GetLongInteger("scene_id");
		disabled_in_review = qr.GetInteger("disabled_in_review") == 0 ? false : true;
		created_at = (Int64)qr.GetLongInteger("created_at");
		updated_at = (Int64)qr.GetLongInteger("updated_at");
		// Marking the object as loaded makes a later Save update instead of insert, and only after
		// a setter changed a value.
		isInDB = true;
		isModified = false;
	}
	
	public override string ToString()
	{
		return string.Format("id: {0}, category: {1}, title: {2}, content: {3}, starts_at: {4}, ends_at: {5}, priority: {6}, platform: {7}, is_display_home: {8}, is_display_multi: {9}, is_list_image: {10}, is_detail_image: {11}, scene_id: {12}, disabled_in_review: {13}, created_at: {14}, updated_at: {15}",id,category,title,content,starts_at,ends_at,priority,platform,is_display_home,is_display_multi,is_list_image,is_detail_image,scene_id,disabled_in_review,created_at,updated_at);
	}
}
