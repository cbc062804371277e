/*
 * Holds one row of per-character stat parameters in memory and tracks whether that row is stored
 * in the database, has unsaved changes, or has been deleted. Getters and setters read and write
 * the column fields, and each setter raises isModified when the new value differs from the old
 * one. Hydrate fills the fields from a query row and marks the object as stored and clean. Save
 * then chooses an insert or an update from those flags, Replace upserts regardless of them, and
 * Delete removes the row and drops its cache entry. Each database method runs inside a transaction
 * on the connection passed in, or gets and later closes its own connection when none is given.
 */
using System;

/// <summary>
/// The column fields are protected, so outside code reaches them only through the getter and setter
/// methods, each named after its column.
/// </summary>
public class BaseCharacterParameters : IEntityBase
{
    // 管理系フラグ
    protected bool              isInDB;
    /// <summary>
    /// Raised to true only by a setter whose value changes, or by Save restoring its earlier value
    /// after a failure; it is cleared by a successful save, replace or Hydrate. DoSave reads it
    /// only when the row is already stored, to decide whether to send an update.
    /// </summary>
    protected bool              isModified;
    /// <summary>
    /// Set by Delete once the peer delete returns; after that, Delete and Save throw, while a
    /// successful Replace clears it again.
    /// </summary>
    protected bool              isDeleted;
    /// <summary>
    /// Re-entry guard shared by Replace and DoSave: while it is true, a nested call on the same
    /// object returns without touching the database. The failure paths in Replace and Save reset it
    /// so that a later attempt can run.
    /// </summary>
    protected bool              isAlreadyInSave;
    
    // データベースカラム定義
    protected UInt64            id;
    protected UInt64            character_id;
    protected UInt64            rarity;
    /// <summary>
    /// The only nullable column: Hydrate maps a null read to null here, and the getter and setter
    /// pass that null through unchanged.
    /// </summary>
    protected UInt64?           evolution_type_id;
    protected UInt64            max_level;
    protected UInt64            total_exp;
    protected UInt64            special_skill_max_level;
    protected UInt64            min_hp;
    protected UInt64            min_attack;
    protected UInt64            min_defense;
    protected UInt64            min_magic_attack;
    protected UInt64            min_magic_defense;
    protected UInt64            min_dexterity;
    protected UInt64            min_critical;
    protected UInt64            min_agility;
    protected UInt64            min_element_fire;
    protected UInt64            min_element_water;
    protected UInt64            min_element_wood;
    protected UInt64            min_element_light;
    protected UInt64            min_element_dark;
    protected UInt64            max_hp;
    protected UInt64            max_attack;
    protected UInt64            max_defense;
    protected UInt64            max_magic_attack;
    protected UInt64            max_magic_defense;
    protected UInt64            max_dexterity;
    protected UInt64            max_critical;
    protected UInt64            max_agility;
    protected UInt64            max_element_fire;
    protected UInt64            max_element_water;
    protected UInt64            max_element_wood;
    protected UInt64            max_element_light;
    protected UInt64            max_element_dark;
    protected UInt64            max_additional_hp;
    protected UInt64            max_additional_attack;
    protected UInt64            max_additional_defense;
    protected UInt64            max_additional_magic_attack;
    protected UInt64            max_additional_magic_defense;
    /// <summary>
    /// Both timestamps are counts of milliseconds from the Unix epoch; the DateTime getters and
    /// setter overloads convert to and from that count.
    /// </summary>
    protected Int64             created_at;
    protected Int64             updated_at;
    

    // カラム名からプロパティ取得
	
	public UInt64 Id()
	{
		return id;
	}

	public UInt64 CharacterId()
	{
		return character_id;
	}

	public UInt64 Rarity()
	{
		return rarity;
	}

	public UInt64? EvolutionTypeId()
	{
		return evolution_type_id;
	}

	public UInt64 MaxLevel()
	{
		return max_level;
	}

	public UInt64 TotalExp()
	{
		return total_exp;
	}

	public UInt64 SpecialSkillMaxLevel()
	{
		return special_skill_max_level;
	}

	public UInt64 MinHp()
	{
		return min_hp;
	}

	public UInt64 MinAttack()
	{
		return min_attack;
	}

	public UInt64 MinDefense()
	{
		return min_defense;
	}

	public UInt64 MinMagicAttack()
	{
		return min_magic_attack;
	}

	public UInt64 MinMagicDefense()
	{
		return min_magic_defense;
	}

	public UInt64 MinDexterity()
	{
		return min_dexterity;
	}

	public UInt64 MinCritical()
	{
		return min_critical;
	}

	public UInt64 MinAgility()
	{
		return min_agility;
	}

	public UInt64 MinElementFire()
	{
		return min_element_fire;
	}

	public UInt64 MinElementWater()
	{
		return min_element_water;
	}

	public UInt64 MinElementWood()
	{
		return min_element_wood;
	}

	public UInt64 MinElementLight()
	{
		return min_element_light;
	}

	public UInt64 MinElementDark()
	{
		return min_element_dark;
	}

	public UInt64 MaxHp()
	{
		return max_hp;
	}

	public UInt64 MaxAttack()
	{
		return max_attack;
	}

	public UInt64 MaxDefense()
	{
		return max_defense;
	}

	public UInt64 MaxMagicAttack()
	{
		return max_magic_attack;
	}

	public UInt64 MaxMagicDefense()
	{
		return max_magic_defense;
	}

	public UInt64 MaxDexterity()
	{
		return max_dexterity;
	}

	public UInt64 MaxCritical()
	{
		return max_critical;
	}

	public UInt64 MaxAgility()
	{
		return max_agility;
	}

	public UInt64 MaxElementFire()
	{
		return max_element_fire;
	}

	public UInt64 MaxElementWater()
	{
		return max_element_water;
	}

	public UInt64 MaxElementWood()
	{
		return max_element_wood;
	}

	public UInt64 MaxElementLight()
	{
		return max_element_light;
	}

	public UInt64 MaxElementDark()
	{
		return max_element_dark;
	}

	public UInt64 MaxAdditionalHp()
	{
		return max_additional_hp;
	}

	public UInt64 MaxAdditionalAttack()
	{
		return max_additional_attack;
	}

	public UInt64 MaxAdditionalDefense()
	{
		return max_additional_defense;
	}

	public UInt64 MaxAdditionalMagicAttack()
	{
		return max_additional_magic_attack;
	}

	public UInt64 MaxAdditionalMagicDefense()
	{
		return max_additional_magic_defense;
	}

	public Int64 CreatedAt()
	{
		return created_at;
	}
	
	public DateTime CreatedAtDateTime()
	{
		// Adds the stored count to the Unix epoch in UTC, so the result has Kind Utc; for example,
		// 86,400,000 yields midnight one day after the epoch. A count whose result falls outside
		// DateTime's range makes AddMilliseconds throw ArgumentOutOfRangeException.
		return new DateTime ( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddMilliseconds( created_at );
	}
	
	public Int64 UpdatedAt()
	{
		return updated_at;
	}
	
	public DateTime UpdatedAtDateTime()
	{
		// Same conversion as CreatedAtDateTime, applied to updated_at.
		return new DateTime ( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc ).AddMilliseconds( updated_at );
	}
	
    // カラム名からプロパティ設定
	
	public void SetId( UInt64 v )
	{
		// The flag is raised only when the value actually changes, and no setter ever lowers it.
		// So a stored object whose value goes from 5 to 6 and back to 5 is still sent as an update
		// on the next Save.
		if( this.id != v )
		{
			isModified = true;
		}
	    this.id = v;
	}

	public void SetCharacterId( UInt64 v )
	{
		if( this.character_id != v )
		{
			isModified = true;
		}
	    this.character_id = v;
	}

	public void SetRarity( UInt64 v )
	{
		if( this.rarity != v )
		{
			isModified = true;
		}
	    this.rarity = v;
	}

	public void SetEvolutionTypeId( UInt64? v )
	{
		// The nullable comparison is lifted: null against null counts as equal and raises nothing,
		// while null against any number, or the reverse, counts as a change.
		if( this.evolution_type_id != v )
		{
			isModified = true;
		}
	    this.evolution_type_id = v;
	}

	public void SetMaxLevel( UInt64 v )
	{
		if( this.max_level != v )
		{
			isModified = true;
		}
	    this.max_level = v;
	}

	public void SetTotalExp( UInt64 v )
	{
		if( this.total_exp != v )
		{
			isModified = true;
		}
	    this.total_exp = v;
	}

	public void SetSpecialSkillMaxLevel( UInt64 v )
	{
		if( this.special_skill_max_level != v )
		{
			isModified = true;
		}
	    this.special_skill_max_level = v;
	}

	public void SetMinHp( UInt64 v )
	{
		if( this.min_hp != v )
		{
			isModified = true;
		}
	    this.min_hp = v;
	}

	public void SetMinAttack( UInt64 v )
	{
		if( this.min_attack != v )
		{
			isModified = true;
		}
	    this.min_attack = v;
	}

	public void SetMinDefense( UInt64 v )
	{
		if( this.min_defense != v )
		{
			isModified = true;
		}
	    this.min_defense = v;
	}

	public void SetMinMagicAttack( UInt64 v )
	{
		if( this.min_magic_attack != v )
		{
			isModified = true;
		}
	    this.min_magic_attack = v;
	}

	public void SetMinMagicDefense( UInt64 v )
	{
		if( this.min_magic_defense != v )
		{
			isModified = true;
		}
	    this.min_magic_defense = v;
	}

	public void SetMinDexterity( UInt64 v )
	{
		if( this.min_dexterity != v )
		{
			isModified = true;
		}
	    this.min_dexterity = v;
	}

	public void SetMinCritical( UInt64 v )
	{
		if( this.min_critical != v )
		{
			isModified = true;
		}
	    this.min_critical = v;
	}

	public void SetMinAgility( UInt64 v )
	{
		if( this.min_agility != v )
		{
			isModified = true;
		}
	    this.min_agility = v;
	}

	public void SetMinElementFire( UInt64 v )
	{
		if( this.min_element_fire != v )
		{
			isModified = true;
		}
	    this.min_element_fire = v;
	}

	public void SetMinElementWater( UInt64 v )
	{
		if( this.min_element_water != v )
		{
			isModified = true;
		}
	    this.min_element_water = v;
	}

	public void SetMinElementWood( UInt64 v )
	{
		if( this.min_element_wood != v )
		{
			isModified = true;
		}
	    this.min_element_wood = v;
	}

	public void SetMinElementLight( UInt64 v )
	{
		if( this.min_element_light != v )
		{
			isModified = true;
		}
	    this.min_element_light = v;
	}

	public void SetMinElementDark( UInt64 v )
	{
		if( this.min_element_dark != v )
		{
			isModified = true;
		}
	    this.min_element_dark = v;
	}

	public void SetMaxHp( UInt64 v )
	{
		if( this.max_hp != v )
		{
			isModified = true;
		}
	    this.max_hp = v;
	}

	public void SetMaxAttack( UInt64 v )
	{
		if( this.max_attack != v )
		{
			isModified = true;
		}
	    this.max_attack = v;
	}

	public void SetMaxDefense( UInt64 v )
	{
		if( this.max_defense != v )
		{
			isModified = true;
		}
	    this.max_defense = v;
	}

	public void SetMaxMagicAttack( UInt64 v )
	{
		if( this.max_magic_attack != v )
		{
			isModified = true;
		}
	    this.max_magic_attack = v;
	}

	public void SetMaxMagicDefense( UInt64 v )
	{
		if( this.max_magic_defense != v )
		{
			isModified = true;
		}
	    this.max_magic_defense = v;
	}

	public void SetMaxDexterity( UInt64 v )
	{
		if( this.max_dexterity != v )
		{
			isModified = true;
		}
	    this.max_dexterity = v;
	}

	public void SetMaxCritical( UInt64 v )
	{
		if( this.max_critical != v )
		{
			isModified = true;
		}
	    this.max_critical = v;
	}

	public void SetMaxAgility( UInt64 v )
	{
		if( this.max_agility != v )
		{
			isModified = true;
		}
	    this.max_agility = v;
	}

	public void SetMaxElementFire( UInt64 v )
	{
		if( this.max_element_fire != v )
		{
			isModified = true;
		}
	    this.max_element_fire = v;
	}

	public void SetMaxElementWater( UInt64 v )
	{
		if( this.max_element_water != v )
		{
			isModified = true;
		}
	    this.max_element_water = v;
	}

	public void SetMaxElementWood( UInt64 v )
	{
		if( this.max_element_wood != v )
		{
			isModified = true;
		}
	    this.max_element_wood = v;
	}

	public void SetMaxElementLight( UInt64 v )
	{
		if( this.max_element_light != v )
		{
			isModified = true;
		}
	    this.max_element_light = v;
	}

	public void SetMaxElementDark( UInt64 v )
	{
		if( this.max_element_dark != v )
		{
			isModified = true;
		}
	    this.max_element_dark = v;
	}

	public void SetMaxAdditionalHp( UInt64 v )
	{
		if( this.max_additional_hp != v )
		{
			isModified = true;
		}
	    this.max_additional_hp = v;
	}

	public void SetMaxAdditionalAttack( UInt64 v )
	{
		if( this.max_additional_attack != v )
		{
			isModified = true;
		}
	    this.max_additional_attack = v;
	}

	public void SetMaxAdditionalDefense( UInt64 v )
	{
		if( this.max_additional_defense != v )
		{
			isModified = true;
		}
	    this.max_additional_defense = v;
	}

	public void SetMaxAdditionalMagicAttack( UInt64 v )
	{
		if( this.max_additional_magic_attack != v )
		{
			isModified = true;
		}
	    this.max_additional_magic_attack = v;
	}

	public void SetMaxAdditionalMagicDefense( UInt64 v )
	{
		if( this.max_additional_magic_defense != v )
		{
			isModified = true;
		}
	    this.max_additional_magic_defense = v;
	}

	public void SetCreatedAt( Int64 v )
	{
		if( this.created_at != v )
		{
			isModified = true;
		}
	    this.created_at = v;
	}
	
	/// <summary>
	/// A local value is converted to UTC first; an unspecified value is counted as if it were
	/// already UTC.
	/// </summary>
	public void SetCreatedAt(DateTime v)
	{
		// Subtracting the epoch gives the elapsed time, and the cast to long drops any fraction of
		// a millisecond toward zero. A UTC value one and a half seconds after the epoch stores
		// 1500, and an instant before the epoch gives a negative count.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
		SetCreatedAt( (long)span.TotalMilliseconds );
	}
	
	public void SetUpdatedAt( Int64 v )
	{
		if( this.updated_at != v )
		{
			isModified = true;
		}
	    this.updated_at = v;
	}
	
	public void SetUpdatedAt(DateTime v)
	{
		// Same conversion as the created-at overload: local values move to UTC first, and
		// sub-millisecond fractions are cut off before SetUpdatedAt decides whether anything
		// changed.
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );
		SetUpdatedAt( (long)span.TotalMilliseconds );
	}
	
    // データベース操作

	public void Delete( SQLiteConnection con = null )
	{
		// A second Delete on the same object fails here, before any connection is obtained or
		// transaction started.
		if( isDeleted )
		{
			throw new Exception("This object has already been deleted.");
		}
		
		// autoCommit records whether this method obtained the connection itself; only then is it
		// closed here, so a connection passed in is never closed by Delete.
		bool autoCommit = false;
		if( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			autoCommit = true;
		}
		
		// The peer delete, the flag, the cache removal and the commit all run inside one
		// transaction; isDeleted is set right after the peer call returns, before the commit.
		con.BeginTransaction ();
		try
		{
			BaseCharacterParametersPeer.DoDelete(this, con);
			isDeleted = true;
			// Removes the cache entry keyed by this id under the CharacterParameters type.
			EntityCache.RemoveEntityForKey<CharacterParameters>(id);
			con.Commit ();
		}
		catch( Exception e )
		{
			// On any failure it rolls back, closes an owned connection with true (the success path
			// passes false), and rethrows; a caller's connection stays open.
			con.RollBack ();
			if( autoCommit )
			{
				con.Close ( true );
			}
			
			throw e;
		}
		
		if( autoCommit )
		{
			con.Close ( false );
		}
	}
	
	public void Replace( SQLiteConnection con = null )
	{
		bool autoCommit = false;
		if( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			autoCommit = true;
		}
		
		// When a save or replace of this object is already in progress, the whole body is skipped,
		// yet an owned connection is still closed below.
		if( ! isAlreadyInSave )
		{
			isAlreadyInSave = true;
			
			con.BeginTransaction ();
			try
			{
				// The upsert does not consult isInDB or isModified, so the row is written whether
				// or not it existed or changed.
				BaseCharacterParametersPeer.DoUpsert(this, con);
				con.Commit ();
			}
			catch( Exception e )
			{
				// Clearing the guard before rolling back lets a later Replace or Save try again.
				// The other flags need no restoring because they change only after success.
				isAlreadyInSave = false;
				con.RollBack ();
				if( autoCommit )
				{
					con.Close ( true );
				}
				
				throw e;
			}
			
			// Only after the commit succeeds do the flags say the row is stored and clean. Replace
			// also clears isDeleted, so an object that was deleted earlier can be saved again.
			isInDB = true;
			isDeleted = false;
			isModified = false;
			isAlreadyInSave = false;
		}
		
		if( autoCommit )
		{
			con.Close ( false );
		}
	}

	public void Save( SQLiteConnection con = null )
	{
		// Save refuses a deleted object; Replace has no such check.
		if( isDeleted )
		{
			throw new Exception("You cannot save an object that has been deleted.");
		}
		
		bool autoCommit = false;
		if( con == null )
		{
			con = DataBaseManager.Instance.GetConnection();
			autoCommit = true;
		}
		
		// This snapshot is needed because DoSave sets isInDB and clears isModified before the
		// commit. If the commit then fails, restoring both keeps the flags in line with the
		// rolled-back database. For example, a new object whose insert succeeds but whose commit
		// throws goes back to isInDB false, so the next Save inserts again.
		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction ();
		try
		{
			DoSave(con);
			con.Commit ();
		}
		catch( Exception e )
		{
			isAlreadyInSave = false;
			isInDB = wasInDB;
			isModified = wasModified;
			con.RollBack ();
			if( autoCommit )
			{
				con.Close ( true );
			}
			
			throw e;
		}
		
		if( autoCommit )
		{
			con.Close ( false );
		}
	}
	
	/// <summary>
	/// Makes the insert-or-update choice without a transaction of its own, so it depends on its
	/// caller, here Save, to begin and commit one. A new object is inserted, and a stored one is
	/// updated only when modified. A stored, unmodified object sends nothing but still has its
	/// flags cleared.
	/// </summary>
	protected void DoSave( SQLiteConnection con )
	{
		// A nested call made while this object's save is running finds the guard set and returns
		// at once, so a save never runs inside itself.
		if( ! isAlreadyInSave )
		{
			isAlreadyInSave = true;
			
			if( isInDB )
			{
				if( isModified )
				{
					BaseCharacterParametersPeer.DoUpdate( this, con );
				}
			}
			else
			{
				BaseCharacterParametersPeer.DoInsert( this, con );
				// Set before Save commits; Save puts back the earlier value if the commit fails.
				isInDB = true;
			}
		    
		    // These flags are cleared only after the peer call returns; if it throws, isModified
		    // keeps its value and Save clears the guard.
		    isModified = false;
			isAlreadyInSave = false;
		}
	}
    
    // データベースの値を設定
    public void Hydrate( SQLiteQuery qr )
    {
		// Each column is read as a signed long and cast to UInt64. In an unchecked context, a
		// negative stored value becomes a very large unsigned number rather than raising an error.
		id = (UInt64)qr.GetLongInteger( "id" ) ;
		character_id = (UInt64)qr.GetLongInteger( "character_id" ) ;
		rarity = (UInt64)qr.GetLongInteger( "rarity" ) ;
		// A null result from GetNullableLongInteger stays null; any other value is cast like the
		// other columns.
		long? nn_evolution_type_id = qr.GetNullableLongInteger( "evolution_type_id" );
		evolution_type_id = nn_evolution_type_id != null ? (UInt64?)nn_evolution_type_id.Value : null;
		max_level = (UInt64)qr.GetLongInteger( "max_level" ) ;
		total_exp = (UInt64)qr.GetLongInteger( "total_exp" ) ;
		special_skill_max_level = (UInt64)qr.GetLongInteger( "special_skill_max_level" ) ;
		min_hp = (UInt64)qr.GetLongInteger( "min_hp" ) ;
		min_attack = (UInt64)qr.GetLongInteger( "min_attack" ) ;
		min_defense = (UInt64)qr.GetLongInteger( "min_defense" ) ;
		min_magic_attack = (UInt64)qr.GetLongInteger( "min_magic_attack" ) ;
		min_magic_defense = (UInt64)qr.GetLongInteger( "min_magic_defense" ) ;
		min_dexterity = (UInt64)qr.GetLongInteger( "min_dexterity" ) ;
		min_critical = (UInt64)qr.GetLongInteger( "min_critical" ) ;
		min_agility = (UInt64)qr.GetLongInteger( "min_agility" ) ;
		min_element_fire = (UInt64)qr.GetLongInteger( "min_element_fire" ) ;
		min_element_water = (UInt64)qr.GetLongInteger( "min_element_water" ) ;
		min_element_wood = (UInt64)qr.GetLongInteger( "min_element_wood" ) ;
		min_element_light = (UInt64)qr.GetLongInteger( "min_element_light" ) ;
		min_element_dark = (UInt64)qr.GetLongInteger( "min_element_dark" ) ;
		max_hp = (UInt64)qr.GetLongInteger( "max_hp" ) ;
		max_attack = (UInt64)qr.GetLongInteger( "max_attack" ) ;
		max_defense = (UInt64)qr.GetLongInteger( "max_defense" ) ;
		max_magic_attack = (UInt64)qr.GetLongInteger( "max_magic_attack" ) ;
		max_magic_defense = (UInt64)qr.GetLongInteger( "max_magic_defense" ) ;
		max_dexterity = (UInt64)qr.GetLongInteger( "max_dexterity" ) ;
		max_critical = (UInt64)qr.GetLongInteger( "max_critical" ) ;
		max_agility = (UInt64)qr.GetLongInteger( "max_agility" ) ;
		max_element_fire = (UInt64)qr.GetLongInteger( "max_element_fire" ) ;
		max_element_water = (UInt64)qr.GetLongInteger( "max_element_water" ) ;
		max_element_wood = (UInt64)qr.GetLongInteger( "max_element_wood" ) ;
		max_element_light = (UInt64)qr.GetLongInteger( "max_element_light" ) ;
		max_element_dark = (UInt64)qr.GetLongInteger( "max_element_dark" ) ;
		max_additional_hp = (UInt64)qr.GetLongInteger( "max_additional_hp" ) ;
		max_additional_attack = (UInt64)qr.GetLongInteger( "max_additional_attack" ) ;
		max_additional_defense = (UInt64)qr.GetLongInteger( "max_additional_defense" ) ;
		max_additional_magic_attack = (UInt64)qr.GetLongInteger( "max_additional_magic_attack" ) ;
		max_additional_magic_defense = (UInt64)qr.GetLongInteger( "max_additional_magic_defense" ) ;
		// The timestamps stay signed, so an instant before the epoch is kept as a negative count.
		created_at = qr.GetLongInteger( "created_at" ) ;
		updated_at = qr.GetLongInteger( "updated_at" ) ;
		
        // A hydrated object counts as stored and clean, so the next Save sends an update only
        // after a setter changes a value; isDeleted and isAlreadyInSave are left as they were.
        isInDB = true;
        isModified = false;
    }
	
	public override string ToString ()
	{
		// The format string has forty placeholders, {0} to {39}, matched by position to the array
		// below, so adding or removing a column means changing both in the same place and order. A
		// null evolution_type_id prints as nothing after its label.
		return string.Format ("id: {0}, character_id: {1}, rarity: {2}, evolution_type_id: {3}, max_level: {4}, total_exp: {5}, special_skill_max_level: {6}, min_hp: {7}, min_attack: {8}, min_defense: {9}, min_magic_attack: {10}, min_magic_defense: {11}, min_dexterity: {12}, min_critical: {13}, min_agility: {14}, min_element_fire: {15}, min_element_water: {16}, min_element_wood: {17}, min_element_light: {18}, min_element_dark: {19}, max_hp: {20}, max_attack: {21}, max_defense: {22}, max_magic_attack: {23}, max_magic_defense: {24}, max_dexterity: {25}, max_critical: {26}, max_agility: {27}, max_element_fire: {28}, max_element_water: {29}, max_element_wood: {30}, max_element_light: {31}, max_element_dark: {32}, max_additional_hp: {33}, max_additional_attack: {34}, max_additional_defense: {35}, max_additional_magic_attack: {36}, max_additional_magic_defense: {37}, created_at: {38}, updated_at: {39}", new object[]
		{
			this.id,
			this.character_id,
			this.rarity,
			this.evolution_type_id,
			this.max_level,
			this.total_exp,
			this.special_skill_max_level,
			this.min_hp,
			this.min_attack,
			this.min_defense,
			this.min_magic_attack,
			this.min_magic_defense,
			this.min_dexterity,
			this.min_critical,
			this.min_agility,
			this.min_element_fire,
			this.min_element_water,
			this.min_element_wood,
			this.min_element_light,
			this.min_element_dark,
			this.max_hp,
			this.max_attack,
			this.max_defense,
			this.max_magic_attack,
			this.max_magic_defense,
			this.max_dexterity,
			this.max_critical,
			this.max_agility,
			this.max_element_fire,
			this.max_element_water,
			this.max_element_wood,
			this.max_element_light,
			this.max_element_dark,
			this.max_additional_hp,
			this.max_additional_attack,
			this.max_additional_defense,
			this.max_additional_magic_attack,
			this.max_additional_magic_defense,
			this.created_at,
			this.updated_at
		});
	}
}
