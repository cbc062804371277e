using System;
using System.Security.Cryptography;
using System.Text;

// This is an auto generated class based off the SQLite table.
// The guts of this entity are what you expect to be common to all versions of this entity, generated or extended.
// Please do not attempt to modify any code in this file as any updates to your database schema will result in the
// loss of your changes. This functionality is meant to be customized through the extension class, Rooms.
//

public class BaseRooms: IEntityBase
{
    /// <summary>
    /// isInDB decides between insert and update in DoSave; it is set by Hydrate and after a
    /// successful save or replace.
    /// </summary>
    protected bool isInDB = false;
    protected bool isModified = false;
    protected bool isDeleted = false;
    /// <summary>
    /// Guards DoSave and Replace against running again for the same object while one is already in
    /// progress on it.
    /// </summary>
    protected bool isAlreadyInSave = false; // This is part of the circular save check

    protected ulong id = 0;
    protected string title = null;
    protected long player_id = 0;
    protected ulong room_target = 0;
    protected ulong player_target = 0;
    protected string server = null;
    /// <summary>
    /// Status starts at 1, matching the column default, so a new room that never calls SetStatus is
    /// stored with status 1.
    /// </summary>
    protected long status = 1;
    protected ulong quest_id = 0;
    protected long expires_at = 0;
    protected bool is_solo = false;
    protected ulong? friend_id = null;
    protected string pass_code = null;
    protected ulong? battle_id = null;
    protected long created_at = 0;
    protected long updated_at = 0;
    //==============================================================
    // Public Methods
    //==============================================================

    //------------------------------------------------------
    // Accessor Methods
    //------------------------------------------------------
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: True
	 * DataType: System.UInt64
	 * XPath: Id
     */   
    public ulong Id()
    {
        return id;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: TEXT
	 * primaryKey: False
	 * DataType: System.String
	 * XPath: Title
     */   
    public string Title()
    {
        // A null title reads back as an empty string, so the insert and update bind empty text
        // rather than NULL. Server and PassCode behave the same way.
        return title != null ? title : string.Empty;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: PlayerId
     */   
    public long PlayerId()
    {
        return player_id;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: RoomTarget
     */   
    public ulong RoomTarget()
    {
        return room_target;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: PlayerTarget
     */   
    public ulong PlayerTarget()
    {
        return player_target;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: TEXT
	 * primaryKey: False
	 * DataType: System.String
	 * XPath: Server
     */   
    public string Server()
    {
        return server != null ? server : string.Empty;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 1
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: Status
     */   
    public long Status()
    {
        return status;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: QuestId
     */   
    public ulong QuestId()
    {
        return quest_id;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: ExpiresAt
     */   
    public long ExpiresAt()
    {
        return expires_at;
    }

    public DateTime ExpiresAtDateTime()
    {
        // expires_at is milliseconds since the Unix epoch in UTC; 86400000 gives 1970-01-02 00:00
        // UTC.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(expires_at);
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BOOLEAN
	 * primaryKey: False
	 * DataType: System.Boolean
	 * XPath: IsSolo
     */   
    public bool IsSolo()
    {
        return is_solo;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: FriendId
     */   
    public ulong? FriendId()
    {
        return friend_id;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: TEXT
	 * primaryKey: False
	 * DataType: System.String
	 * XPath: PassCode
     */   
    public string PassCode()
    {
        return pass_code != null ? pass_code : string.Empty;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: BattleId
     */   
    public ulong? BattleId()
    {
        return battle_id;
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: CreatedAt
     */   
    public long CreatedAt()
    {
        return created_at;
    }

    public DateTime CreatedAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
    }
    
    
    /*
     * This is the accessor/getter for this column in the database.
     *
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: UpdatedAt
     */   
    public long UpdatedAt()
    {
        return updated_at;
    }

    public DateTime UpdatedAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
    }
    //------------------------------------------------------
    // Mutator Methods
    //------------------------------------------------------
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: True
	 * DataType: System.UInt64
	 * XPath: Id
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetId(ulong v)
    {
        // isModified is set only when the value really changes, so setting the same id again does
        // not force an update.
        if (this.id != v) {
            this.isModified = true;
        }

        this.id = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: TEXT
	 * primaryKey: False
	 * DataType: System.String
	 * XPath: Title
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetTitle(string v)
    {
        // String comparison here is by value, so assigning an equal string does not mark the
        // object modified.
        if (this.title != v) {
            this.isModified = true;
        }

        this.title = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: PlayerId
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetPlayerId(long v)
    {
        if (this.player_id != v) {
            this.isModified = true;
        }

        this.player_id = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: RoomTarget
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetRoomTarget(ulong v)
    {
        if (this.room_target != v) {
            this.isModified = true;
        }

        this.room_target = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: PlayerTarget
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetPlayerTarget(ulong v)
    {
        if (this.player_target != v) {
            this.isModified = true;
        }

        this.player_target = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: TEXT
	 * primaryKey: False
	 * DataType: System.String
	 * XPath: Server
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetServer(string v)
    {
        if (this.server != v) {
            this.isModified = true;
        }

        this.server = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 1
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: Status
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetStatus(long v)
    {
        if (this.status != v) {
            this.isModified = true;
        }

        this.status = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: QuestId
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetQuestId(ulong v)
    {
        if (this.quest_id != v) {
            this.isModified = true;
        }

        this.quest_id = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: ExpiresAt
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetExpiresAt(long v)
    {
        if (this.expires_at != v) {
            this.isModified = true;
        }

        this.expires_at = v;
    }

    public void SetExpiresAt(DateTime v)
    {
        // A local time is converted to UTC before the difference from the UTC epoch is taken.
        // Fractional milliseconds are cut off by the cast.
        TimeSpan timespan = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetExpiresAt((long)timespan.TotalMilliseconds);
    }    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BOOLEAN
	 * primaryKey: False
	 * DataType: System.Boolean
	 * XPath: IsSolo
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetIsSolo(bool v)
    {
        if (this.is_solo != v) {
            this.isModified = true;
        }

        this.is_solo = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: FriendId
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetFriendId(ulong? v)
    {
        // Nullable comparison treats null and a value as different, so clearing a set friend id
        // marks the object modified.
        if (this.friend_id != v) {
            this.isModified = true;
        }

        this.friend_id = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: TEXT
	 * primaryKey: False
	 * DataType: System.String
	 * XPath: PassCode
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetPassCode(string v)
    {
        if (this.pass_code != v) {
            this.isModified = true;
        }

        this.pass_code = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: False
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.UInt64
	 * XPath: BattleId
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetBattleId(ulong? v)
    {
        if (this.battle_id != v) {
            this.isModified = true;
        }

        this.battle_id = v;
    }
    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: CreatedAt
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetCreatedAt(long v)
    {
        if (this.created_at != v) {
            this.isModified = true;
        }

        this.created_at = v;
    }

    public void SetCreatedAt(DateTime v)
    {
        TimeSpan timespan = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetCreatedAt((long)timespan.TotalMilliseconds);
    }    
    
    /*
     * This is the mutator/setter for this database column.
     * 
     * Property information:
     * default: 
	 * notNull: True
	 * dataType: BIGINT
	 * primaryKey: False
	 * DataType: System.Int64
	 * XPath: UpdatedAt
     * 
     * <param name="v">The value to valid for the mutator rule.</param>
     */
    public void SetUpdatedAt(long v)
    {
        if (this.updated_at != v) {
            this.isModified = true;
        }

        this.updated_at = v;
    }

    public void SetUpdatedAt(DateTime v)
    {
        TimeSpan timespan = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        SetUpdatedAt((long)timespan.TotalMilliseconds);
    }    
    //------------------------------------------------------
    // Save()
    //------------------------------------------------------
    public void Delete(SQLiteConnection con = null)
    {
        // Deleting twice throws; the flag is set only after the row removal succeeds, so a failed
        // delete can be retried.
        if (isDeleted) {
            throw new Exception("This object has already been deleted.");
        }

        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        con.BeginTransaction();

        try {
            // The peer opens its own nested transaction on this connection; the outer Commit below
            // is what finishes the operation for a connection created here.
            RoomsPeer.DoDelete(this, con);

            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<Rooms>(this.id);

            con.Commit();
        } catch (Exception exc) {
            con.RollBack();

            if (conCreated) {
                con.Close(true);
            }

            throw exc;
        }


        if (conCreated) {
            con.Close();
        }
    }
    
    /// <summary>
    /// Replace writes every column through an upsert whether or not anything changed, and clears
    /// isDeleted, so it can bring back a deleted object.
    /// </summary>
    public void Replace(SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        // When a save is already in progress on this object, nothing is written, but a connection
        // opened here is still closed below.
        if (!isAlreadyInSave) {
            this.isAlreadyInSave = true;

            con.BeginTransaction();

            try {
                RoomsPeer.DoUpsert(this, con);

                con.Commit();
            } catch (Exception exc) {
                this.isAlreadyInSave = false;
                con.RollBack();

                if (conCreated) {
                    con.Close(true);
                }

                throw exc;
            }

            // The flags are updated only after the commit succeeds, so a failed replace leaves the
            // object's state as it was.
            this.isInDB = true;
            this.isDeleted = false;
            this.isModified = false;
            this.isAlreadyInSave = false;
        }

        if (conCreated)
        {
            con.Close();
        }
    }

    public void Save(SQLiteConnection con = null)
    {
        // Saving after Delete throws; use Replace to write the row again.
        if (isDeleted) {
            throw new Exception("You cannot save an object that has been deleted.");
        }

        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        bool wasInDB = isInDB;
        bool wasModified = isModified;

        con.BeginTransaction();

        try {
            DoSave(con);

            con.Commit();
        } catch (Exception exc) {
            con.RollBack();
            this.isInDB = wasInDB;
            this.isModified = wasModified;

            // Only a connection opened here is force-closed; a caller's connection is rolled back
            // and left open.
            if (conCreated) {
                con.Close(true);
            }

            throw exc;
        }


        if (conCreated) {
            con.Close();
        }
    }

    /// <summary>
    /// An object already in the database with no changes writes nothing. A new object is always
    /// inserted, even when unmodified.
    /// </summary>
    protected void DoSave(SQLiteConnection con)
    {
        if (!isAlreadyInSave) {
            this.isAlreadyInSave = true;

            try {
                if (isInDB) {
                    if (isModified) {
                        RoomsPeer.DoUpdate(this, con);
                    }
                } else {
                    RoomsPeer.DoInsert(this, con);
                    this.isInDB = true;
                }

                // isModified is cleared only after the write succeeds; isAlreadyInSave is cleared
                // even when the insert or update throws.
                this.isModified = false;
            } finally {
                this.isAlreadyInSave = false;
            }
        }
    }
    //------------------------------------------------------
    // Hydrate()
    //------------------------------------------------------
    /// <summary>
    /// Hydrate will take a populated SQLiteQuery row and convert it into the appropriate object attributes.
    /// </summary>
    /// <param name="qr">A SQLiteQuery that has just had .Step() called on it.</param>
    public void Hydrate(SQLiteQuery qr)
    {
        // Unsigned ids are stored as signed 64-bit integers and cast back, so values above
        // long.MaxValue round-trip through their negative form.
        id = (ulong)qr.GetLongInteger("id");
        title = qr.GetString("title");
        player_id = qr.GetLongInteger("player_id");
        room_target = (ulong)qr.GetLongInteger("room_target");
        player_target = (ulong)qr.GetLongInteger("player_target");
        server = qr.GetString("server");
        status = qr.GetLongInteger("status");
        quest_id = (ulong)qr.GetLongInteger("quest_id");
        expires_at = qr.GetLongInteger("expires_at");
        // Any nonzero stored value reads as true.
        is_solo = qr.GetInteger("is_solo") == 0 ? false : true;
        // NULL in the column becomes a null friend id; casting the nullable long keeps that null.
        friend_id = (ulong?)qr.GetNullableLongInteger("friend_id");
        pass_code = qr.GetString("pass_code");
        battle_id = (ulong?)qr.GetNullableLongInteger("battle_id");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");

        // A hydrated object counts as stored and unchanged, so the next Save does nothing unless a
        // setter changes a value.
        isInDB = true;
        isModified = false;
    }
    
    public override string ToString()
    {
        return String.Format("id: {0}, title: {1}, player_id: {2}, room_target: {3}, player_target: {4}, server: {5}, status: {6}, quest_id: {7}, expires_at: {8}, is_solo: {9}, friend_id: {10}, pass_code: {11}, battle_id: {12}, created_at: {13}, updated_at: {14}", id, title, player_id, room_target, player_target, server, status, quest_id, expires_at, is_solo, friend_id, pass_code, battle_id, created_at, updated_at);
    }
}
