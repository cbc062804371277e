/*
 * Holds one row of the equipment_parameters table as thirty-two data fields, and tracks the row's
 * state with the isInDB, isModified and isDeleted flags. Setters raise isModified only when a
 * value actually changes. Hydrate loads a query row as a clean stored record. Save, Replace and
 * Delete write the object back through the static methods of BaseEquipmentParametersPeer. Each of
 * those three uses the caller's connection or opens one from DataBaseManager, wraps its work in
 * BeginTransaction/Commit, rolls back when an exception is thrown, and closes only a connection it
 * opened itself.
 */
using System;

public class BaseEquipmentParameters : IEntityBase
{
	/// <summary>
	/// True once the row is known to exist in the table: after Hydrate, a successful insert in
	/// DoSave, or Replace. DoSave uses it to choose between UPDATE and INSERT.
	/// </summary>
	protected bool isInDB = false;
	/// <summary>
	/// Set by any setter whose new value differs from the current one, and cleared by DoSave,
	/// Replace and Hydrate. For a stored row, DoSave issues an UPDATE only while this is true.
	/// </summary>
	protected bool isModified = false;
	/// <summary>
	/// Set by Delete. While true, Save and a second Delete throw. Replace clears it again.
	/// </summary>
	protected bool isDeleted = false;
	/// <summary>
	/// Re-entry guard for DoSave and Replace: while set, a nested call on the same object does
	/// nothing. DoSave and Replace clear it on every exit, also after a thrown exception, so later
	/// saves of this object still write.
	/// </summary>
	protected bool isAlreadyInSave = false;

	/// <summary>
	/// Primary key used in every WHERE clause of the peer and as the EntityCache key. Changing it
	/// with SetId on a stored object makes the next UPDATE target the new id.
	/// </summary>
	protected ulong id;
	protected ulong equipment_id;
	protected ulong max_level;
	protected ulong total_exp;
	protected ulong min_hp;
	protected ulong min_attack;
	protected ulong min_defense;
	protected ulong min_magic_attack;
	protected ulong min_magic_defense;
	protected ulong min_dexterity;
	protected ulong min_critical;
	protected ulong min_agility;
	protected ulong min_element_fire;
	protected ulong min_element_water;
	protected ulong min_element_wood;
	protected ulong min_element_light;
	protected ulong min_element_dark;
	protected ulong max_hp;
	protected ulong max_attack;
	protected ulong max_defense;
	protected ulong max_magic_attack;
	protected ulong max_magic_defense;
	protected ulong max_dexterity;
	protected ulong max_critical;
	protected ulong max_agility;
	protected ulong max_element_fire;
	protected ulong max_element_water;
	protected ulong max_element_wood;
	protected ulong max_element_light;
	protected ulong max_element_dark;
	/// <summary>
	/// created_at and updated_at hold milliseconds since 1970-01-01 UTC, as the DateTime helpers
	/// below read and write them.
	/// </summary>
	protected long created_at;
	protected long updated_at;

	public BaseEquipmentParameters()
	{
	}

	public ulong Id()
	{
		return id;
	}

	public ulong EquipmentId()
	{
		return equipment_id;
	}

	public ulong MaxLevel()
	{
		return max_level;
	}

	public ulong TotalExp()
	{
		return total_exp;
	}

	public ulong MinHp()
	{
		return min_hp;
	}

	public ulong MinAttack()
	{
		return min_attack;
	}

	public ulong MinDefense()
	{
		return min_defense;
	}

	public ulong MinMagicAttack()
	{
		return min_magic_attack;
	}

	public ulong MinMagicDefense()
	{
		return min_magic_defense;
	}

	public ulong MinDexterity()
	{
		return min_dexterity;
	}

	public ulong MinCritical()
	{
		return min_critical;
	}

	public ulong MinAgility()
	{
		return min_agility;
	}

	public ulong MinElementFire()
	{
		return min_element_fire;
	}

	public ulong MinElementWater()
	{
		return min_element_water;
	}

	public ulong MinElementWood()
	{
		return min_element_wood;
	}

	public ulong MinElementLight()
	{
		return min_element_light;
	}

	public ulong MinElementDark()
	{
		return min_element_dark;
	}

	public ulong MaxHp()
	{
		return max_hp;
	}

	public ulong MaxAttack()
	{
		return max_attack;
	}

	public ulong MaxDefense()
	{
		return max_defense;
	}

	public ulong MaxMagicAttack()
	{
		return max_magic_attack;
	}

	public ulong MaxMagicDefense()
	{
		return max_magic_defense;
	}

	public ulong MaxDexterity()
	{
		return max_dexterity;
	}

	public ulong MaxCritical()
	{
		return max_critical;
	}

	public ulong MaxAgility()
	{
		return max_agility;
	}

	public ulong MaxElementFire()
	{
		return max_element_fire;
	}

	public ulong MaxElementWater()
	{
		return max_element_water;
	}

	public ulong MaxElementWood()
	{
		return max_element_wood;
	}

	public ulong MaxElementLight()
	{
		return max_element_light;
	}

	public ulong MaxElementDark()
	{
		return max_element_dark;
	}

	public long CreatedAt()
	{
		return created_at;
	}

	/// <summary>
	/// Adds the stored milliseconds to the UTC epoch. For example, 86400000 gives 1970-01-02
	/// 00:00:00 with Kind Utc, and 0 gives the epoch itself.
	/// </summary>
	public DateTime CreatedAtDateTime()
	{
		DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return dt.AddMilliseconds(created_at);
	}

	public long UpdatedAt()
	{
		return updated_at;
	}

	/// <summary>
	/// Same conversion as CreatedAtDateTime, applied to updated_at.
	/// </summary>
	public DateTime UpdatedAtDateTime()
	{
		DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return dt.AddMilliseconds(updated_at);
	}

	/// <summary>
	/// Every setter follows this pattern: it raises isModified only on a real change, so assigning
	/// the same value again leaves the flag as it was. For example, SetId(5) when id is already 5
	/// marks nothing. No setter ever clears the flag.
	/// </summary>
	public void SetId(ulong v)
	{
		if (this.id != v)
		{
			this.isModified = true;
		}
		this.id = v;
	}

	public void SetEquipmentId(ulong v)
	{
		if (this.equipment_id != v)
		{
			this.isModified = true;
		}
		this.equipment_id = v;
	}

	public void SetMaxLevel(ulong v)
	{
		if (this.max_level != v)
		{
			this.isModified = true;
		}
		this.max_level = v;
	}

	public void SetTotalExp(ulong v)
	{
		if (this.total_exp != v)
		{
			this.isModified = true;
		}
		this.total_exp = v;
	}

	public void SetMinHp(ulong v)
	{
		if (this.min_hp != v)
		{
			this.isModified = true;
		}
		this.min_hp = v;
	}

	public void SetMinAttack(ulong v)
	{
		if (this.min_attack != v)
		{
			this.isModified = true;
		}
		this.min_attack = v;
	}

	public void SetMinDefense(ulong v)
	{
		if (this.min_defense != v)
		{
			this.isModified = true;
		}
		this.min_defense = v;
	}

	public void SetMinMagicAttack(ulong v)
	{
		if (this.min_magic_attack != v)
		{
			this.isModified = true;
		}
		this.min_magic_attack = v;
	}

	public void SetMinMagicDefense(ulong v)
	{
		if (this.min_magic_defense != v)
		{
			this.isModified = true;
		}
		this.min_magic_defense = v;
	}

	public void SetMinDexterity(ulong v)
	{
		if (this.min_dexterity != v)
		{
			this.isModified = true;
		}
		this.min_dexterity = v;
	}

	public void SetMinCritical(ulong v)
	{
		if (this.min_critical != v)
		{
			this.isModified = true;
		}
		this.min_critical = v;
	}

	public void SetMinAgility(ulong v)
	{
		if (this.min_agility != v)
		{
			this.isModified = true;
		}
		this.min_agility = v;
	}

	public void SetMinElementFire(ulong v)
	{
		if (this.min_element_fire != v)
		{
			this.isModified = true;
		}
		this.min_element_fire = v;
	}

	public void SetMinElementWater(ulong v)
	{
		if (this.min_element_water != v)
		{
			this.isModified = true;
		}
		this.min_element_water = v;
	}

	public void SetMinElementWood(ulong v)
	{
		if (this.min_element_wood != v)
		{
			this.isModified = true;
		}
		this.min_element_wood = v;
	}

	public void SetMinElementLight(ulong v)
	{
		if (this.min_element_light != v)
		{
			this.isModified = true;
		}
		this.min_element_light = v;
	}

	public void SetMinElementDark(ulong v)
	{
		if (this.min_element_dark != v)
		{
			this.isModified = true;
		}
		this.min_element_dark = v;
	}

	public void SetMaxHp(ulong v)
	{
		if (this.max_hp != v)
		{
			this.isModified = true;
		}
		this.max_hp = v;
	}

	public void SetMaxAttack(ulong v)
	{
		if (this.max_attack != v)
		{
			this.isModified = true;
		}
		this.max_attack = v;
	}

	public void SetMaxDefense(ulong v)
	{
		if (this.max_defense != v)
		{
			this.isModified = true;
		}
		this.max_defense = v;
	}

	public void SetMaxMagicAttack(ulong v)
	{
		if (this.max_magic_attack != v)
		{
			this.isModified = true;
		}
		this.max_magic_attack = v;
	}

	public void SetMaxMagicDefense(ulong v)
	{
		if (this.max_magic_defense != v)
		{
			this.isModified = true;
		}
		this.max_magic_defense = v;
	}

	public void SetMaxDexterity(ulong v)
	{
		if (this.max_dexterity != v)
		{
			this.isModified = true;
		}
		this.max_dexterity = v;
	}

	public void SetMaxCritical(ulong v)
	{
		if (this.max_critical != v)
		{
			this.isModified = true;
		}
		this.max_critical = v;
	}

	public void SetMaxAgility(ulong v)
	{
		if (this.max_agility != v)
		{
			this.isModified = true;
		}
		this.max_agility = v;
	}

	public void SetMaxElementFire(ulong v)
	{
		if (this.max_element_fire != v)
		{
			this.isModified = true;
		}
		this.max_element_fire = v;
	}

	public void SetMaxElementWater(ulong v)
	{
		if (this.max_element_water != v)
		{
			this.isModified = true;
		}
		this.max_element_water = v;
	}

	public void SetMaxElementWood(ulong v)
	{
		if (this.max_element_wood != v)
		{
			this.isModified = true;
		}
		this.max_element_wood = v;
	}

	public void SetMaxElementLight(ulong v)
	{
		if (this.max_element_light != v)
		{
			this.isModified = true;
		}
		this.max_element_light = v;
	}

	public void SetMaxElementDark(ulong v)
	{
		if (this.max_element_dark != v)
		{
			this.isModified = true;
		}
		this.max_element_dark = v;
	}

	/// <summary>
	/// Stores a raw millisecond count. The DateTime overload below converts to milliseconds and
	/// then calls this method, so both overloads share one change check.
	/// </summary>
	public void SetCreatedAt(long v)
	{
		if (this.created_at != v)
		{
			this.isModified = true;
		}
		this.created_at = v;
	}

	/// <summary>
	/// For example, a UTC value of 1970-01-01 00:00:01.5 becomes 1500.
	/// </summary>
	public void SetCreatedAt(DateTime v)
	{
		// A local DateTime is converted to UTC before it is subtracted from the UTC epoch; an
		// unspecified one is taken as UTC. Fractional milliseconds are truncated by the cast.
		DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - dt;
		this.SetCreatedAt((long)span.TotalMilliseconds);
	}

	public void SetUpdatedAt(long v)
	{
		if (this.updated_at != v)
		{
			this.isModified = true;
		}
		this.updated_at = v;
	}

	/// <summary>
	/// Uses the same conversion as SetCreatedAt(DateTime). A Utc value is used as is, so 1970-01-01
	/// 00:00:02 UTC stores 2000.
	/// </summary>
	public void SetUpdatedAt(DateTime v)
	{
		DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		TimeSpan span = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - dt;
		this.SetUpdatedAt((long)span.TotalMilliseconds);
	}

	/// <summary>
	/// Removes this row by id within a transaction and evicts the EquipmentParameters entry for the
	/// same id from EntityCache. isInDB is left unchanged.
	/// </summary>
	public void Delete(SQLiteConnection con = null)
	{
		// A second Delete on the same object throws before any connection is opened.
		if (this.isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}

		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection(); doClose = true;
		}

		con.BeginTransaction();
		try 
		{
			BaseEquipmentParametersPeer.DoDelete(this, con);

			// Marking the object deleted here makes any later Save throw. Replace can still write
			// the row again.
			isDeleted = true;
			EntityCache.RemoveEntityForKey<EquipmentParameters>(id);

			con.Commit();
		} 
		catch (Exception ec)
		{
			con.RollBack();
			
			if (doClose)
			{
				con.Close(true);
			}
			
			throw ec;
		}
		
		if (doClose)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Writes the whole row with DoUpsert, whether or not it already exists, so isInDB and
	/// isModified do not influence it. On success it marks the object stored, clean and not
	/// deleted, which makes a previously deleted object usable again. EntityCache is not touched.
	/// </summary>
	public void Replace(SQLiteConnection con = null)
	{
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		// If a save is already in progress on this object, no SQL runs. A connection opened above
		// is still closed at the end.
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;

			con.BeginTransaction();
			try
			{
				BaseEquipmentParametersPeer.DoUpsert(this, con);
				con.Commit();
			}
			catch (Exception e)
			{
				isAlreadyInSave = false;
				con.RollBack();			
				if (doClose)
				{
					con.Close(true);
				}

				throw e;
			}		
			
			// These flags are updated only after Commit returns, so a failed write leaves them as
			// they were, apart from the guard, which the catch block clears.
			isInDB = true;
			isDeleted = false;
			isModified = false;
			isAlreadyInSave = false;
		}
		
		if (doClose)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Public entry point for writing the object. It runs DoSave inside a transaction, and on
	/// failure restores the flags DoSave may have changed before rethrowing.
	/// </summary>
	public void Save(SQLiteConnection con = null)
	{
		if (this.isDeleted)
		{
			throw new Exception("You cannot save an object that has been deleted.");
		}
		
		bool doClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			doClose = true;
		}

		// These snapshots let a failed commit undo DoSave's flag changes. For example, if a new
		// object's insert succeeds but Commit throws, isInDB goes back to false, so the next Save
		// inserts again instead of updating.
		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction();
		try
		{
			DoSave(con);
			con.Commit();
		} 
		catch (Exception e)
		{
			con.RollBack();
			isInDB = wasInDB;
			isModified = wasModified;
			
			if (doClose)
			{
				con.Close(true);
			}
			
			throw e;
		}
		
		if (doClose)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Decides which SQL to run from the flags. A new object is always inserted, whatever
	/// isModified says. A stored object is updated only when modified, so Save on an unchanged
	/// stored object runs no statement.
	/// </summary>
	protected void DoSave(SQLiteConnection con)
	{
		if (!this.isAlreadyInSave)
		{
			this.isAlreadyInSave = true;
			
			try
			{
				// A stored but unmodified object falls through to clearing isModified, which is
				// already false.
				if (this.isInDB)
				{
					if (this.isModified)
					{
						BaseEquipmentParametersPeer.DoUpdate(this, con);
					}
				}
				else
				{
					BaseEquipmentParametersPeer.DoInsert(this, con);
					isInDB = true; // after DoInsert()
				}
				
				// Reached only when neither the insert nor the update threw, so a failed write
				// keeps isModified set.
				isModified = false;
			}
			finally
			{
				isAlreadyInSave = false;
			}
		}
	}

	/// <summary>
	/// Assigns fields directly rather than through setters, so loading does not raise isModified.
	/// Each column name must match the table. isDeleted is not reset here.
	/// </summary>
	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (ulong) qr.GetLongInteger("id");
		this.equipment_id = (ulong) qr.GetLongInteger("equipment_id");
		this.max_level = (ulong) qr.GetLongInteger("max_level");
		this.total_exp = (ulong) qr.GetLongInteger("total_exp");
		this.min_hp = (ulong) qr.GetLongInteger("min_hp");
		this.min_attack = (ulong) qr.GetLongInteger("min_attack");
		this.min_defense = (ulong) qr.GetLongInteger("min_defense");
		this.min_magic_attack = (ulong) qr.GetLongInteger("min_magic_attack");
		this.min_magic_defense = (ulong) qr.GetLongInteger("min_magic_defense");
		this.min_dexterity = (ulong) qr.GetLongInteger("min_dexterity");
		this.min_critical = (ulong) qr.GetLongInteger("min_critical");
		this.min_agility = (ulong) qr.GetLongInteger("min_agility");
		this.min_element_fire = (ulong) qr.GetLongInteger("min_element_fire");
		this.min_element_water = (ulong) qr.GetLongInteger("min_element_water");
		this.min_element_wood = (ulong) qr.GetLongInteger("min_element_wood");
		this.min_element_light = (ulong) qr.GetLongInteger("min_element_light");
		this.min_element_dark = (ulong) qr.GetLongInteger("min_element_dark");
		this.max_hp = (ulong) qr.GetLongInteger("max_hp");
		this.max_attack = (ulong) qr.GetLongInteger("max_attack");
		this.max_defense = (ulong) qr.GetLongInteger("max_defense");
		this.max_magic_attack = (ulong) qr.GetLongInteger("max_magic_attack");
		this.max_magic_defense = (ulong) qr.GetLongInteger("max_magic_defense");
		this.max_dexterity = (ulong) qr.GetLongInteger("max_dexterity");
		this.max_critical = (ulong) qr.GetLongInteger("max_critical");
		this.max_agility = (ulong) qr.GetLongInteger("max_agility");
		this.max_element_fire = (ulong) qr.GetLongInteger("max_element_fire");
		this.max_element_water = (ulong) qr.GetLongInteger("max_element_water");
		this.max_element_wood = (ulong) qr.GetLongInteger("max_element_wood");
		this.max_element_light = (ulong) qr.GetLongInteger("max_element_light");
		this.max_element_dark = (ulong) qr.GetLongInteger("max_element_dark");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		
		// A hydrated object counts as an existing, unchanged row, so the next Save issues no SQL
		// until a setter changes a value.
		this.isInDB = true;
		this.isModified = false;
	}

	/// <summary>
	/// The placeholders {0} to {31} follow the order of the object array, so a new field must be
	/// added to both at the same position.
	/// </summary>
	public override string ToString()
	{
		return string.Format("id: {0}, equipment_id: {1}, max_level: {2}, total_exp: {3}, min_hp: {4}, min_attack: {5}, min_defense: {6}, min_magic_attack: {7}, min_magic_defense: {8}, min_dexterity: {9}, min_critical: {10}, min_agility: {11}, min_element_fire: {12}, min_element_water: {13}, min_element_wood: {14}, min_element_light: {15}, min_element_dark: {16}, max_hp: {17}, max_attack: {18}, max_defense: {19}, max_magic_attack: {20}, max_magic_defense: {21}, max_dexterity: {22}, max_critical: {23}, max_agility: {24}, max_element_fire: {25}, max_element_water: {26}, max_element_wood: {27}, max_element_light: {28}, max_element_dark: {29}, created_at: {30}, updated_at: {31}", new object[]{this.id, this.equipment_id, this.max_level, this.total_exp, this.min_hp, this.min_attack, this.min_defense, this.min_magic_attack, this.min_magic_defense, this.min_dexterity, this.min_critical, this.min_agility, this.min_element_fire, this.min_element_water, this.min_element_wood, this.min_element_light, this.min_element_dark, this.max_hp, this.max_attack, this.max_defense, this.max_magic_attack, this.max_magic_defense, this.max_dexterity, this.max_critical, this.max_agility, this.max_element_fire, this.max_element_water, this.max_element_wood, this.max_element_light, this.max_element_dark, this.created_at, this.updated_at});
	}
}
