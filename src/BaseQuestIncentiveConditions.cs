/*
 * Holds one quest_incentive_conditions row in memory and tracks its persistence state with the
 * flags isInDB, isModified, isDeleted and isAlreadyInSave. Setters mark the object modified only
 * when a value actually changes. Hydrate fills the fields from a query row and marks the object as
 * stored and unmodified. Save runs DoSave in a transaction; DoSave inserts a new object or updates
 * a modified stored one through QuestIncentiveConditionsPeer. Replace always upserts, and Delete
 * removes both the row and its EntityCache entry. Times are kept as milliseconds since the Unix
 * epoch in UTC, and DateTime accessors convert in each direction.
 */
using System;

public class BaseQuestIncentiveConditions : IEntityBase {

	protected bool isInDB = false;
	protected bool isModified = false;
	protected bool isDeleted = false;
	/// <summary>
	/// isAlreadyInSave stops DoSave or Replace from writing again while one of them is already in
	/// progress on this object.
	/// </summary>
	protected bool isAlreadyInSave = false;
	
	protected ulong id;
	/// <summary>
	/// This is nullable, unlike the other numeric columns, and Hydrate reads it with
	/// GetNullableLongInteger.
	/// </summary>
	protected ulong? incentive_category;
	protected ulong condition_type;
	protected ulong condition_value;
	protected string title;
	protected string memo;
	protected long created_at;
	protected long updated_at;

	public BaseQuestIncentiveConditions()
    { }
    
    public ulong Id() { return id; }
	public ulong? IncentiveCategory() { return incentive_category; }
	public ulong ConditionType() { return condition_type; }
	public ulong ConditionValue() { return condition_value; }
	/// <summary>
	/// Title and Memo return an empty string for null, so the peer writes an empty string, not
	/// NULL, when the field was never set.
	/// </summary>
	public string Title() { return title != null ? title : string.Empty; }
	public string Memo() { return memo != null ? memo : string.Empty; }
	public long CreatedAt() { return created_at; }
	public DateTime CreatedAtDateTime()
	{
		DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// For created_at = 1500 this gives 1970-01-01 00:00:01.500 UTC.
		return baseTime.AddMilliseconds(created_at);
	}
	public long UpdatedAt() { return updated_at; }
	public DateTime UpdatedAtDateTime()
	{
		DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return baseTime.AddMilliseconds(updated_at);
	}
	
	/// <summary>
	/// Each setter compares before assigning, so setting a field to its current value leaves
	/// isModified as it was. Strings are compared by value.
	/// </summary>
	public void SetId(ulong v) { if (this.id != v) { this.isModified = true; } this.id = v; }
	public void SetIncentiveCategory(ulong? v) { if (this.incentive_category != v) { this.isModified = true; } this.incentive_category = v; }
	public void SetConditionType(ulong v) { if (this.condition_type != v) { this.isModified = true; } this.condition_type = v; }
	public void SetConditionValue(ulong v) { if (this.condition_value != v) { this.isModified = true; } this.condition_value = v; }
	public void SetTitle(string v) { if (this.title != v) { this.isModified = true; } this.title = v; }
	public void SetMemo(string v) { if (this.memo != v) { this.isModified = true; } this.memo = v; }
	public void SetCreatedAt(long v) { if (this.created_at != v) { this.isModified = true; } this.created_at = v; }
	public void SetCreatedAt(DateTime v)
	{
		DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// A DateTime with Kind Local is converted to UTC before the subtraction. Fractional
		// milliseconds are dropped by the cast.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - baseTime;
		// A value whose Kind is Unspecified is treated as UTC without conversion. For example,
		// 1970-01-01 00:00:02.5 is stored as 2500.
		SetCreatedAt((long)span.TotalMilliseconds);
	}
	public void SetUpdatedAt(long v) { if (this.updated_at != v) { this.isModified = true; } this.updated_at = v; }
	public void SetUpdatedAt(DateTime v)
	{
		DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - baseTime;
		SetUpdatedAt((long)span.TotalMilliseconds);
	}

    public void Delete(SQLiteConnection con = null)
    {
        // A second Delete on the same object throws before any database work is done.
        if (isDeleted) { throw new Exception("This object has already been deleted."); }
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
		con.BeginTransaction();
		try {
			// The peer call runs on this same connection, inside the transaction opened here.
			// Removing the cache entry makes RetrieveByPK reload the row from the database.
			QuestIncentiveConditionsPeer.DoDelete(this, con);
			isDeleted = true;
			EntityCache.RemoveEntityForKey<QuestIncentiveConditions>(id);
			con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
    
    public void Replace(SQLiteConnection con = null)
    {
        bool shouldCloseConnection = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseConnection = true;
        }
        // While a save is in progress the call is skipped but the connection is still closed. If
        // the upsert throws, the flag is cleared so later Replace and DoSave calls still run.
        if (!isAlreadyInSave) {
            isAlreadyInSave = true;
            // Replace
            con.BeginTransaction();
            try {
                QuestIncentiveConditionsPeer.DoUpsert(this, con);
                con.Commit();
            } catch (System.Exception e) {
                con.RollBack();
                isAlreadyInSave = false;
                if (shouldCloseConnection) {
                    con.Close(true);
                }
                throw e;
            }
            // After a successful upsert the object counts as stored and unmodified, and an object
            // that was deleted can be saved again.
            isInDB = true;
            isDeleted = false;
            isModified = false;
            isAlreadyInSave = false;
        }
        if (shouldCloseConnection) {
            con.Close(false);
        }
    }
    
	public void Save(SQLiteConnection con = null)
    {
		if (isDeleted) { throw new Exception("You cannot save an object that has been deleted."); }
		bool shouldCloseConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			shouldCloseConnection = true;
		}
		// The flags are captured before DoSave so that a rollback can restore them, keeping the
		// object's state in line with what the database holds.
		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction();
		try {
			DoSave(con);
			con.Commit();
		} catch (System.Exception e) {
			con.RollBack();
			isInDB = wasInDB;
			isModified = wasModified;
			if (shouldCloseConnection) {
				con.Close(true);
			}
			throw e;
		}
		if (shouldCloseConnection) {
			con.Close(false);
		}
    }
	
	protected void DoSave(SQLiteConnection con)
    {
        if (!isAlreadyInSave) {
            isAlreadyInSave = true;
            try {
            // A stored, unmodified object is not written at all, while a new object is inserted
            // whatever isModified says.
            if (isInDB) {
                if (isModified) {
                    QuestIncentiveConditionsPeer.DoUpdate(this, con);
                }
            } else {
                QuestIncentiveConditionsPeer.DoInsert(this, con);
				isInDB = true;
            }
			
			isModified = false;
            } finally {
			// finally clears the guard even when the peer call throws.
			isAlreadyInSave = false;
            }
        }
    }
	
	public void Hydrate(SQLiteQuery qr)
    {
        id = (ulong)qr.GetLongInteger("id");
        incentive_category = (ulong?)qr.GetNullableLongInteger("incentive_category");
        condition_type = (ulong)qr.GetLongInteger("condition_type");
        condition_value = (ulong)qr.GetLongInteger("condition_value");
        title = qr.GetString("title");
        memo = qr.GetString("memo");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");
        
        // Hydrate does not touch isDeleted or isAlreadyInSave. The unsigned fields are cast from
        // long, so a negative stored value wraps to a large number.
        isInDB = true;
        isModified = false;
    }
    
    // for debug
    public override string ToString() {
        // This prints the raw fields, so a null title or memo appears as empty text.
        return String.Format(
            "id: {0}, incentive_category: {1}, condition_type: {2}, condition_value: {3}, title: {4}, memo: {5}, created_at: {6}, updated_at: {7}",
            id, incentive_category, condition_type, condition_value, title, memo, created_at, updated_at
        );
    }
}
