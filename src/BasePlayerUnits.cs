/*
 * Holds one player unit row in memory, with one field per stored column, and persists itself
 * through BasePlayerUnitsPeer. Setters flag isModified only when a value changes, and timestamps
 * are kept as milliseconds since the Unix epoch with DateTime views and setters alongside. Save
 * chooses insert or update from isInDB and isModified, Replace always upserts, and Delete removes
 * the row and the EntityCache entry. Each of these runs in a transaction on a connection it opens
 * when none is passed. Hydrate loads a query row and marks the object stored and unchanged.
 */
using System;

public class BasePlayerUnits : IEntityBase
{
    /// <summary>
    /// Decides insert versus update in DoSave. It is set by a successful insert, by Replace and by
    /// Hydrate.
    /// </summary>
    protected bool isInDB;
    /// <summary>
    /// Set by any setter that changes a value, and cleared after a successful save, Replace or
    /// Hydrate.
    /// </summary>
    protected bool isModified;
    /// <summary>
    /// Set by Delete. Save and Delete throw once it is set, while a successful Replace clears it
    /// again.
    /// </summary>
    protected bool isDeleted;
    /// <summary>
    /// True only while a DoSave or Replace write is in progress on this instance. While it is set,
    /// both skip writing.
    /// </summary>
    protected bool isAlreadyInSave;
    
    protected UInt64 id;
    protected UInt64 player_id;
    protected UInt64 character_id;
    protected UInt64 rarity;
    protected UInt64 level;
    protected UInt64 exp;
    protected UInt64 special_skill_level;
    protected UInt64 additional_hp;
    protected UInt64 additional_attack;
    protected UInt64 additional_defense;
    protected UInt64 additional_magic_attack;
    protected UInt64 additional_magic_defense;
    protected UInt64 additional_dexterity;
    protected UInt64 additional_critical;
    protected UInt64 additional_agility;
    /// <summary>
    /// Both timestamps are signed milliseconds since 1970-01-01 UTC, matching the DateTime
    /// conversions below.
    /// </summary>
    protected Int64 created_at;
    protected Int64 updated_at;

    public BasePlayerUnits()
    {
        // level and special_skill_level start at 1 and every other value at 0, so an unset
        // timestamp means the epoch itself.
        level = 1;
        special_skill_level = 1;
        
    }

    public UInt64 Id()
    {
        return id;
    }
    public UInt64 PlayerId()
    {
        return player_id;
    }
    public UInt64 CharacterId()
    {
        return character_id;
    }
    public UInt64 Rarity()
    {
        return rarity;
    }
    public UInt64 Level()
    {
        return level;
    }
    public UInt64 Exp()
    {
        return exp;
    }
    public UInt64 SpecialSkillLevel()
    {
        return special_skill_level;
    }
    public UInt64 AdditionalHp()
    {
        return additional_hp;
    }
    public UInt64 AdditionalAttack()
    {
        return additional_attack;
    }
    public UInt64 AdditionalDefense()
    {
        return additional_defense;
    }
    public UInt64 AdditionalMagicAttack()
    {
        return additional_magic_attack;
    }
    public UInt64 AdditionalMagicDefense()
    {
        return additional_magic_defense;
    }
    public UInt64 AdditionalDexterity()
    {
        return additional_dexterity;
    }
    public UInt64 AdditionalCritical()
    {
        return additional_critical;
    }
    public UInt64 AdditionalAgility()
    {
        return additional_agility;
    }
    public Int64 CreatedAt()
    {
        return created_at;
    }
    public DateTime CreatedAtDateTime()
    {
        // Example: created_at = 1500 gives 1970-01-01 00:00:01.500 UTC, and negative values give
        // times before 1970.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(created_at);
    }
    public Int64 UpdatedAt()
    {
        return updated_at;
    }
    public DateTime UpdatedAtDateTime()
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(updated_at);
    }


    public void SetId(UInt64 v)
    {
        // Only a real change marks the object dirty, and no setter ever clears the flag. Changing
        // a value and then changing it back still counts as modified.
        if (this.id != v)
        {
            this.isModified = true;
        }
        
        this.id = v;
        
    }
    public void SetPlayerId(UInt64 v)
    {
        if (this.player_id != v)
        {
            this.isModified = true;
        }
        
        this.player_id = v;
        
    }
    public void SetCharacterId(UInt64 v)
    {
        if (this.character_id != v)
        {
            this.isModified = true;
        }
        
        this.character_id = v;
        
    }
    public void SetRarity(UInt64 v)
    {
        if (this.rarity != v)
        {
            this.isModified = true;
        }
        
        this.rarity = v;
        
    }
    public void SetLevel(UInt64 v)
    {
        // Example: on a new object level is 1, so SetLevel(1) leaves isModified false while
        // SetLevel(2) sets it.
        if (this.level != v)
        {
            this.isModified = true;
        }
        
        this.level = v;
        
    }
    public void SetExp(UInt64 v)
    {
        if (this.exp != v)
        {
            this.isModified = true;
        }
        
        this.exp = v;
        
    }
    public void SetSpecialSkillLevel(UInt64 v)
    {
        if (this.special_skill_level != v)
        {
            this.isModified = true;
        }
        
        this.special_skill_level = v;
        
    }
    public void SetAdditionalHp(UInt64 v)
    {
        if (this.additional_hp != v)
        {
            this.isModified = true;
        }
        
        this.additional_hp = v;
        
    }
    public void SetAdditionalAttack(UInt64 v)
    {
        if (this.additional_attack != v)
        {
            this.isModified = true;
        }
        
        this.additional_attack = v;
        
    }
    public void SetAdditionalDefense(UInt64 v)
    {
        if (this.additional_defense != v)
        {
            this.isModified = true;
        }
        
        this.additional_defense = v;
        
    }
    public void SetAdditionalMagicAttack(UInt64 v)
    {
        if (this.additional_magic_attack != v)
        {
            this.isModified = true;
        }
        
        this.additional_magic_attack = v;
        
    }
    public void SetAdditionalMagicDefense(UInt64 v)
    {
        if (this.additional_magic_defense != v)
        {
            this.isModified = true;
        }
        
        this.additional_magic_defense = v;
        
    }
    public void SetAdditionalDexterity(UInt64 v)
    {
        if (this.additional_dexterity != v)
        {
            this.isModified = true;
        }
        
        this.additional_dexterity = v;
        
    }
    public void SetAdditionalCritical(UInt64 v)
    {
        if (this.additional_critical != v)
        {
            this.isModified = true;
        }
        
        this.additional_critical = v;
        
    }
    public void SetAdditionalAgility(UInt64 v)
    {
        if (this.additional_agility != v)
        {
            this.isModified = true;
        }
        
        this.additional_agility = v;
        
    }
    public void SetCreatedAt(Int64 v)
    {
        if (this.created_at != v)
        {
            this.isModified = true;
        }
        
        this.created_at = v;
        
    }
    public void SetCreatedAt(DateTime v)
    {
        // A Local DateTime is converted to UTC first; an Unspecified one's clock value is treated
        // as UTC. Fractions of a millisecond are truncated by the cast.
        TimeSpan ts = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        this.SetCreatedAt((Int64)ts.TotalMilliseconds);
    }
    public void SetUpdatedAt(Int64 v)
    {
        if (this.updated_at != v)
        {
            this.isModified = true;
        }
        
        this.updated_at = v;
        
    }
    public void SetUpdatedAt(DateTime v)
    {
        // This is the same conversion as SetCreatedAt(DateTime); for example, a UTC value of
        // 1970-01-01 00:00:02.5 becomes 2500.
        TimeSpan ts = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        this.SetUpdatedAt((Int64)ts.TotalMilliseconds);
    }

    public void Delete(SQLiteConnection con = null)
    {
        // A second Delete on the same instance throws before any connection is opened.
        if (this.isDeleted)
        {
            throw new Exception("This object has already been deleted.");
        }
        
        bool shouldCloseCon = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseCon = true;
        }
        
        con.BeginTransaction();
        try
        {
            // isDeleted is set and the cache entry removed right after the peer call, before
            // Commit. The catch block rethrows without resetting either of them.
            BasePlayerUnitsPeer.DoDelete(this, con);
            this.isDeleted = true;
            EntityCache.RemoveEntityForKey<PlayerUnits>(this.id);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            
            if (shouldCloseCon)
            {
                con.Close(true);
            }
            
            throw e;
        }

        if (shouldCloseCon)
        {
            con.Close();
        }
    }

	public void Replace(SQLiteConnection con = null)
	{
        bool shouldCloseCon = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseCon = true;
        }
        
		// If a write is already in progress on this instance, the call only closes a connection it
		// opened.
		if (!this.isAlreadyInSave)
		{
            this.isAlreadyInSave = true;

	        con.BeginTransaction();
	        try
	        {
                // The upsert runs whether or not isModified is set, unlike DoSave, which skips
                // unchanged stored objects.
                BasePlayerUnitsPeer.DoUpsert(this, con);
                con.Commit();
	        }
	        catch (Exception e)
	        {
	            con.RollBack();
	            
                if (shouldCloseCon)
                {
                    con.Close(true);
                }
                
	            // When an exception is thrown, isAlreadyInSave is cleared so later Replace and
	            // DoSave calls on this instance still write.
	            this.isAlreadyInSave = false;
	            throw e;
	        }

            this.isInDB = true;
            // Clearing isDeleted lets Replace write back an object that Delete removed, which Save
            // refuses to do.
            this.isDeleted = false;
            this.isModified = false;
            
            this.isAlreadyInSave = false;
		}

        if (shouldCloseCon)
        {
            con.Close();
        }
	}
	
	public void Save(SQLiteConnection con = null)
    {
	    if (this.isDeleted)
	    {
	        throw new Exception("You cannot save an object that has been deleted.");
	    }
	
        bool shouldCloseCon = false;
        if (con == null)
        {
            con = DataBaseManager.Instance.GetConnection();
            shouldCloseCon = true;
        }
        
        // The flags are captured because DoSave may set isInDB and clear isModified before Commit.
        // If anything throws, they are restored so a retry takes the same insert or update path.
        bool wasInDB = this.isInDB;
        bool wasModified = this.isModified;
        con.BeginTransaction();
        try
        {
            // DoSave's calls on con run between this BeginTransaction and Commit, so the rollback
            // below covers them.
            DoSave(con);
            con.Commit();
        }
        catch (Exception e)
        {
            con.RollBack();
            this.isInDB = wasInDB;
            this.isModified = wasModified;
            
            if (shouldCloseCon)
            {
                con.Close(true);
            }
            
            throw e;
        }

        if (shouldCloseCon)
        {
            con.Close();
        }
	}
	
    protected void DoSave(SQLiteConnection con)
    {
		// Stops a re-entrant call on the same instance from writing twice. If the peer throws,
		// this flag is cleared before the exception propagates.
		if (!this.isAlreadyInSave)
		{
            this.isAlreadyInSave = true;

            try
            {
			// A stored object is written only when modified, so a stored, unchanged object issues
			// no SQL.
			if (this.isInDB)
			{
		        if (this.isModified)
		        {
		            BasePlayerUnitsPeer.DoUpdate(this, con);
		        }
			}
			else
			{
                // A new object is inserted whether or not isModified is set, so even an instance
                // with no setter calls gets a row.
                BasePlayerUnitsPeer.DoInsert(this, con);
                // isInDB is set only after the insert succeeds. Save puts it back if its commit
                // fails; a later rollback by an outer transaction does not clear it.
                this.isInDB = true;
			}
            }
            catch
            {
                this.isAlreadyInSave = false;
                throw;
            }
            
            // This line is reached only when the write succeeded, so a failed write leaves
            // isModified as it was.
            this.isModified = false;
            
            this.isAlreadyInSave = false;
		}
	}
	
	/// <summary>
	/// This function will modify this instance with data from the database.
	/// </summary>
    public void Hydrate(SQLiteQuery qr)
    {
        // Each column is read as a signed 64-bit value and cast to UInt64 without a range check,
        // so in an unchecked context a stored -1 becomes 18446744073709551615.
        id = (UInt64)qr.GetLongInteger("id");
        player_id = (UInt64)qr.GetLongInteger("player_id");
        character_id = (UInt64)qr.GetLongInteger("character_id");
        rarity = (UInt64)qr.GetLongInteger("rarity");
        level = (UInt64)qr.GetLongInteger("level");
        exp = (UInt64)qr.GetLongInteger("exp");
        special_skill_level = (UInt64)qr.GetLongInteger("special_skill_level");
        additional_hp = (UInt64)qr.GetLongInteger("additional_hp");
        additional_attack = (UInt64)qr.GetLongInteger("additional_attack");
        additional_defense = (UInt64)qr.GetLongInteger("additional_defense");
        additional_magic_attack = (UInt64)qr.GetLongInteger("additional_magic_attack");
        additional_magic_defense = (UInt64)qr.GetLongInteger("additional_magic_defense");
        additional_dexterity = (UInt64)qr.GetLongInteger("additional_dexterity");
        additional_critical = (UInt64)qr.GetLongInteger("additional_critical");
        additional_agility = (UInt64)qr.GetLongInteger("additional_agility");
        created_at = qr.GetLongInteger("created_at");
        updated_at = qr.GetLongInteger("updated_at");
        // Loading marks the object stored and clean, and leaves isDeleted and isAlreadyInSave as
        // they were.
        this.isInDB = true;
        this.isModified = false;
    }
    
    public override string ToString()
    {
        // Timestamps print as raw millisecond counts, not as formatted dates.
        return string.Format("id: {0}, player_id: {1}, character_id: {2}, rarity: {3}, level: {4}, exp: {5}, special_skill_level: {6}, additional_hp: {7}, additional_attack: {8}, additional_defense: {9}, additional_magic_attack: {10}, additional_magic_defense: {11}, additional_dexterity: {12}, additional_critical: {13}, additional_agility: {14}, created_at: {15}, updated_at: {16}", this.id, this.player_id, this.character_id, this.rarity, this.level, this.exp, this.special_skill_level, this.additional_hp, this.additional_attack, this.additional_defense, this.additional_magic_attack, this.additional_magic_defense, this.additional_dexterity, this.additional_critical, this.additional_agility, this.created_at, this.updated_at);
    }
    
}
