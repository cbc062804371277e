/*
 * Holds one row of the equipments table in fields and tracks three flags: whether the row is
 * stored, changed since it was last loaded or saved, and deleted. Hydrate fills the fields from a
 * query and marks the object as stored and unchanged. Each setter sets the changed flag only when
 * the new value differs. Save runs DoSave in a transaction, which inserts the row if it is not
 * stored and updates it if it is stored and changed; Replace always upserts, and Delete removes
 * the row and its cache entry. Each of these takes a connection from DataBaseManager when none is
 * passed and closes only that one. Timestamps are milliseconds since 1970-01-01 UTC.
 */
using System;
using System.Text;

public class BaseEquipments : IEntityBase
{
	
	/// <summary>
	/// Set by Hydrate and by a successful insert or upsert. It makes DoSave choose an update rather
	/// than an insert.
	/// </summary>
	protected	bool	isInDB = false;
	/// <summary>
	/// Set by any setter that changes a value and cleared after a write. DoSave sends an UPDATE
	/// only while this is true.
	/// </summary>
	protected	bool	isModified = false;
	/// <summary>
	/// Set by Delete. Save then throws, while Replace clears it again.
	/// </summary>
	protected	bool	isDeleted = false;
	/// <summary>
	/// Re-entrancy guard for DoSave and Replace. A nested save of the same object while one is in
	/// progress does nothing. It is cleared also if the write throws, so later Save or Replace
	/// calls on this object still write.
	/// </summary>
	protected	bool	isAlreadyInSave;
	
	
		
		
				
		/// <summary>
		/// Primary key. The peer's update and delete statements match rows by this value.
		/// </summary>
		protected	ulong		id;				
				
		protected	string		name;				
				
		protected	string		description;				
				
		protected	ulong		rarity;				
				
		protected	ulong		equipment_type;				
				
		protected	ulong		category;				
				
		protected	ulong		gender;				
				
		protected	ulong		animation_type;				
				
		protected	ulong		attack_skill_id;				
				
		protected	ulong		active_skill1_id;				
				
		protected	ulong		active_skill2_id;				
				
		protected	ulong?		passive_skill1_id;				
				
		protected	ulong?		passive_skill2_id;				
				
		protected	ulong		attack_skill_max_level;				
				
		protected	ulong?		active_skill1_max_level;				
				
		protected	ulong?		active_skill2_max_level;				
				
		protected	ulong?		passive_skill1_max_level;				
				
		protected	ulong?		passive_skill2_max_level;				
				
		protected	ulong?		evolution_equipment_id;				
				
		protected	ulong?		evolution_type_id;				
				
		protected	ulong		material_exp;				
				
		protected	ulong		material_gold;				
				
		/// <summary>
		/// Milliseconds since the Unix epoch, UTC. CreatedAtDateTime and the DateTime setter
		/// convert it to and from DateTime.
		/// </summary>
		protected	long		created_at;				
				
		protected	long		updated_at;				
			


		
	

	#region ACCESSOR METHODS
		
		public ulong Id()
		{
			return this.id;
		}			
		
		public string Name()
		{
			// A null name is returned as an empty string, and so the peer binds an empty string,
			// not NULL.
			return (this.name != null ? this.name : string.Empty);
		}			
		
		public string Description()
		{
			return (this.description != null ? this.description : string.Empty);
		}			
		
		public ulong Rarity()
		{
			return this.rarity;
		}			
		
		public ulong EquipmentType()
		{
			return this.equipment_type;
		}			
		
		public ulong Category()
		{
			return this.category;
		}			
		
		public ulong Gender()
		{
			return this.gender;
		}			
		
		public ulong AnimationType()
		{
			return this.animation_type;
		}			
		
		public ulong AttackSkillId()
		{
			return this.attack_skill_id;
		}			
		
		public ulong ActiveSkill1Id()
		{
			return this.active_skill1_id;
		}			
		
		public ulong ActiveSkill2Id()
		{
			return this.active_skill2_id;
		}			
		
		public ulong? PassiveSkill1Id()
		{
			return this.passive_skill1_id;
		}			
		
		public ulong? PassiveSkill2Id()
		{
			return this.passive_skill2_id;
		}			
		
		public ulong AttackSkillMaxLevel()
		{
			return this.attack_skill_max_level;
		}			
		
		public ulong? ActiveSkill1MaxLevel()
		{
			return this.active_skill1_max_level;
		}			
		
		public ulong? ActiveSkill2MaxLevel()
		{
			return this.active_skill2_max_level;
		}			
		
		public ulong? PassiveSkill1MaxLevel()
		{
			return this.passive_skill1_max_level;
		}			
		
		public ulong? PassiveSkill2MaxLevel()
		{
			return this.passive_skill2_max_level;
		}			
		
		public ulong? EvolutionEquipmentId()
		{
			return this.evolution_equipment_id;
		}			
		
		public ulong? EvolutionTypeId()
		{
			return this.evolution_type_id;
		}			
		
		public ulong MaterialExp()
		{
			return this.material_exp;
		}			
		
		public ulong MaterialGold()
		{
			return this.material_gold;
		}			
		
		public long CreatedAt()
		{
			return this.created_at;
		}			
				
		public DateTime CreatedAtDateTime()
		{
			// Adds the stored milliseconds to the UTC epoch, so 86400000 gives 1970-01-02 00:00
			// UTC. A negative value gives a date before 1970.
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.created_at);
		}					
		
		public long UpdatedAt()
		{
			return this.updated_at;
		}			
				
		public DateTime UpdatedAtDateTime()
		{
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.updated_at);
		}					

	#endregion ACCESSOR METHODS

	#region MUTATION METHODS

	
						
		/// <summary>
		/// Changing the id of a stored object makes the next update target the row with the new id.
		/// </summary>
		public void SetId(ulong v)
		{
			if (this.id != v)
			{
				this.isModified = true;
				this.id = v;
			}
		}					
		
		
						
		public void SetName(string v)
		{
			// String != compares by value, so setting an equal string leaves the object unchanged.
			// Null and the empty string count as different.
			if (this.name != v)
			{
				this.isModified = true;
				this.name = v;
			}
		}					
		
		
						
		public void SetDescription(string v)
		{
			if (this.description != v)
			{
				this.isModified = true;
				this.description = v;
			}
		}					
		
		
						
		public void SetRarity(ulong v)
		{
			if (this.rarity != v)
			{
				this.isModified = true;
				this.rarity = v;
			}
		}					
		
		
						
		public void SetEquipmentType(ulong v)
		{
			if (this.equipment_type != v)
			{
				this.isModified = true;
				this.equipment_type = v;
			}
		}					
		
		
						
		public void SetCategory(ulong v)
		{
			if (this.category != v)
			{
				this.isModified = true;
				this.category = v;
			}
		}					
		
		
						
		public void SetGender(ulong v)
		{
			if (this.gender != v)
			{
				this.isModified = true;
				this.gender = v;
			}
		}					
		
		
						
		public void SetAnimationType(ulong v)
		{
			if (this.animation_type != v)
			{
				this.isModified = true;
				this.animation_type = v;
			}
		}					
		
		
						
		public void SetAttackSkillId(ulong v)
		{
			if (this.attack_skill_id != v)
			{
				this.isModified = true;
				this.attack_skill_id = v;
			}
		}					
		
		
						
		public void SetActiveSkill1Id(ulong v)
		{
			if (this.active_skill1_id != v)
			{
				this.isModified = true;
				this.active_skill1_id = v;
			}
		}					
		
		
						
		public void SetActiveSkill2Id(ulong v)
		{
			if (this.active_skill2_id != v)
			{
				this.isModified = true;
				this.active_skill2_id = v;
			}
		}					
		
		
						
		public void SetPassiveSkill1Id(ulong? v)
		{
			// Lifted comparison on ulong?, so null and 0 are different values and switching
			// between them marks the object modified.
			if (this.passive_skill1_id != v)
			{
				this.isModified = true;
				this.passive_skill1_id = v;
			}
		}					
		
		
						
		public void SetPassiveSkill2Id(ulong? v)
		{
			if (this.passive_skill2_id != v)
			{
				this.isModified = true;
				this.passive_skill2_id = v;
			}
		}					
		
		
						
		public void SetAttackSkillMaxLevel(ulong v)
		{
			if (this.attack_skill_max_level != v)
			{
				this.isModified = true;
				this.attack_skill_max_level = v;
			}
		}					
		
		
						
		public void SetActiveSkill1MaxLevel(ulong? v)
		{
			if (this.active_skill1_max_level != v)
			{
				this.isModified = true;
				this.active_skill1_max_level = v;
			}
		}					
		
		
						
		public void SetActiveSkill2MaxLevel(ulong? v)
		{
			if (this.active_skill2_max_level != v)
			{
				this.isModified = true;
				this.active_skill2_max_level = v;
			}
		}					
		
		
						
		public void SetPassiveSkill1MaxLevel(ulong? v)
		{
			if (this.passive_skill1_max_level != v)
			{
				this.isModified = true;
				this.passive_skill1_max_level = v;
			}
		}					
		
		
						
		public void SetPassiveSkill2MaxLevel(ulong? v)
		{
			if (this.passive_skill2_max_level != v)
			{
				this.isModified = true;
				this.passive_skill2_max_level = v;
			}
		}					
		
		
						
		public void SetEvolutionEquipmentId(ulong? v)
		{
			if (this.evolution_equipment_id != v)
			{
				this.isModified = true;
				this.evolution_equipment_id = v;
			}
		}					
		
		
						
		public void SetEvolutionTypeId(ulong? v)
		{
			if (this.evolution_type_id != v)
			{
				this.isModified = true;
				this.evolution_type_id = v;
			}
		}					
		
		
						
		public void SetMaterialExp(ulong v)
		{
			if (this.material_exp != v)
			{
				this.isModified = true;
				this.material_exp = v;
			}
		}					
		
		
						
		public void SetMaterialGold(ulong v)
		{
			if (this.material_gold != v)
			{
				this.isModified = true;
				this.material_gold = v;
			}
		}					
		
		
						
		public void SetCreatedAt(long v)
		{
			if (this.created_at != v)
			{
				this.isModified = true;
				this.created_at = v;
			}
		}					
		
		/// <summary>
		/// A local-time DateTime is converted to UTC first; an unspecified one is treated as if it
		/// were UTC. Fractional milliseconds are truncated toward zero, and a date before 1970 gives a
		/// negative value.
		/// </summary>
		public void SetCreatedAt(DateTime v)
		{
			TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Example: 1970-01-01 00:00:01.0005 UTC is 1000.5 ms and is stored as 1000.
			long val = (long)ts.TotalMilliseconds;
			SetCreatedAt(val);
		}								
		
		
						
		public void SetUpdatedAt(long v)
		{
			if (this.updated_at != v)
			{
				this.isModified = true;
				this.updated_at = v;
			}
		}					
		
		public void SetUpdatedAt(DateTime v)
		{
			// Uses the same conversion as the DateTime overload of SetCreatedAt, so 1970-01-01
			// 00:00:01.5 UTC becomes 1500.
			TimeSpan ts = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			long val = (long)ts.TotalMilliseconds;
			SetUpdatedAt(val);
		}								
		
		/// <summary>
		/// Deleting twice throws before any connection is opened. A connection passed in by the
		/// caller is left open on both success and failure.
		/// </summary>
		public void Delete(SQLiteConnection con = null)
		{
			if(this.isDeleted)
			{
				throw new Exception("This object has already been deleted.");
			}

			bool isNew = false;
			if (con == null) {
				con = 	DataBaseManager.Instance.GetConnection();
				isNew = true;
			}
			con.BeginTransaction ();
			try {
				BaseEquipmentsPeer.DoDelete(this, con);
				// Flagged before the commit, in the same step as the cache removal, so the object
				// no longer counts as stored for Save.
				this.isDeleted = true;
				// Drops the cached instance so that BaseEquipmentsPeer.RetrieveByPK, which reads
				// the cache first, cannot return the deleted object.
				EntityCache.RemoveEntityForKey<Equipments>(this.id);
				con.Commit ();
			} catch (Exception e) {
				con.RollBack ();
				if (isNew) {
					con.Close (true);
				}
				throw e;
			}
			if (isNew) {
				con.Close (false);
			}
		}
		
		/// <summary>
		/// Writes the whole row by upsert whether or not it is stored or changed, and works even
		/// after Delete. If a save of this object is already running, it only closes a connection
		/// it opened itself.
		/// </summary>
		public void Replace(SQLiteConnection con = null)
		{
			bool isNew = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				isNew = true;
			}
			if(!this.isAlreadyInSave)
			{
				this.isAlreadyInSave = true;
				con.BeginTransaction ();
				try {
					// INSERT OR REPLACE, so both a missing row and an existing row end up holding
					// this object's current values.
					BaseEquipmentsPeer.DoUpsert(this, con);
					con.Commit ();
				} catch (Exception e) {
					this.isAlreadyInSave = false;
					con.RollBack ();
					if (isNew) {
						con.Close (true);
					}
					throw e;
				}
				// The flags are updated only after the commit succeeds, so a failed upsert leaves
				// the object's state unchanged but for isAlreadyInSave.
				this.isInDB = true;
				this.isDeleted = false;
				this.isModified = false;
				this.isAlreadyInSave = false;
			}
			if (isNew) {
				con.Close (false);
			}
		}

		/// <summary>
		/// Unlike Replace, this refuses a deleted object, and it writes nothing when a stored
		/// object has no changes.
		/// </summary>
		public void Save(SQLiteConnection con = null)
		{
			if(this.isDeleted)
			{
				throw new Exception("You cannot save an object that has been deleted.");
			}

			bool isNew = false;
			if (con == null) {
				con = 	DataBaseManager.Instance.GetConnection();
				isNew = true;
			}
			// DoSave sets isInDB and clears isModified before the commit, so these snapshots let a
			// failed write or commit restore the flags. Without them, a retry would skip the
			// insert or update.
			bool wasInDB = this.isInDB;
			bool wasModified = this.isModified;
			con.BeginTransaction ();
			try {
				DoSave(con);
				con.Commit ();
			} catch (Exception e) {
				this.isAlreadyInSave = false;
				this.isInDB = wasInDB;
				this.isModified = wasModified;
				con.RollBack ();
				if (isNew) {
					con.Close (true);
				}
				throw e;
			}
			if (isNew) {
				con.Close (false);
			}
		}

		/// <summary>
		/// Runs no transaction of its own and relies on the caller's connection. Save is the path
		/// shown that wraps it in a transaction.
		/// </summary>
		protected void DoSave(SQLiteConnection con)
		{
			if(!this.isAlreadyInSave)
			{
				this.isAlreadyInSave = true;
				if (this.isInDB) {
					// A stored but unchanged object reaches no statement at all. Only the flags
					// are reset below.
					if (this.isModified) {
						BaseEquipmentsPeer.DoUpdate(this, con);
					}
				} else {
					BaseEquipmentsPeer.DoInsert(this, con);
					// Set right after the insert, so a later DoSave on this object sends an
					// UPDATE.
					this.isInDB = true;
				}
				// Cleared on every branch, including the insert branch, since the insert has just
				// written all current values.
				this.isModified = false;
				this.isAlreadyInSave = false;
			}
		}

		/// <summary>
		/// load the entity from the sql query
		/// </summary>
		public void Hydrate(SQLiteQuery qr)
		{
			// Signed 64-bit column values are cast to ulong. Column names must match the table's,
			// and created_at and updated_at stay signed.
			this.id = (ulong)qr.GetLongInteger("id");

			this.name = qr.GetString("name");

			this.description = qr.GetString("description");

			this.rarity = (ulong)qr.GetLongInteger("rarity");

			this.equipment_type = (ulong)qr.GetLongInteger("equipment_type");

			this.category = (ulong)qr.GetLongInteger("category");

			this.gender = (ulong)qr.GetLongInteger("gender");

			this.animation_type = (ulong)qr.GetLongInteger("animation_type");

			this.attack_skill_id = (ulong)qr.GetLongInteger("attack_skill_id");

			this.active_skill1_id = (ulong)qr.GetLongInteger("active_skill1_id");

			this.active_skill2_id = (ulong)qr.GetLongInteger("active_skill2_id");

			// The nullable columns use GetNullableLongInteger, so a NULL column becomes a null
			// field rather than 0.
			this.passive_skill1_id = (ulong?)qr.GetNullableLongInteger("passive_skill1_id");

			this.passive_skill2_id = (ulong?)qr.GetNullableLongInteger("passive_skill2_id");

			this.attack_skill_max_level = (ulong)qr.GetLongInteger("attack_skill_max_level");

			this.active_skill1_max_level = (ulong?)qr.GetNullableLongInteger("active_skill1_max_level");

			this.active_skill2_max_level = (ulong?)qr.GetNullableLongInteger("active_skill2_max_level");

			this.passive_skill1_max_level = (ulong?)qr.GetNullableLongInteger("passive_skill1_max_level");

			this.passive_skill2_max_level = (ulong?)qr.GetNullableLongInteger("passive_skill2_max_level");

			this.evolution_equipment_id = (ulong?)qr.GetNullableLongInteger("evolution_equipment_id");

			this.evolution_type_id = (ulong?)qr.GetNullableLongInteger("evolution_type_id");

			this.material_exp = (ulong)qr.GetLongInteger("material_exp");

			this.material_gold = (ulong)qr.GetLongInteger("material_gold");

			this.created_at = qr.GetLongInteger("created_at");

			this.updated_at = qr.GetLongInteger("updated_at");

			// A freshly loaded object counts as stored and unchanged, so Save does nothing until a
			// setter changes a value. isDeleted is not touched here.
			this.isInDB = true;
			this.isModified = false;
		}

		public override string ToString()
		{
			// Formats the raw fields, so a null name, description or nullable value prints as
			// empty text.
			return string.Format ("id: {0}, " +
				"name: {1}, " +
				"description: {2}, " +
				"rarity: {3}, " +
				"equipment_type: {4}, " +
				"category: {5}, " +
				"gender: {6}, " +
				"animation_type: {7}, " +
				"attack_skill_id: {8}, " +
				"active_skill1_id: {9}, " +
				"active_skill2_id: {10}, " +
				"passive_skill1_id: {11}, " +
				"passive_skill2_id: {12}, " +
				"attack_skill_max_level: {13}, " +
				"active_skill1_max_level: {14}, " +
				"active_skill2_max_level: {15}, " +
				"passive_skill1_max_level: {16}, " +
				"passive_skill2_max_level: {17}, " +
				"evolution_equipment_id: {18}, " +
				"evolution_type_id: {19}, " +
				"material_exp: {20}, " +
				"material_gold: {21}, " +
				"created_at: {22}, " +
				"updated_at: {23}",
										 id,
										 name,
										 description,
										 rarity,
										 equipment_type,
										 category,
										 gender,
										 animation_type,
										 attack_skill_id,
										 active_skill1_id,
										 active_skill2_id,
										 passive_skill1_id,
										 passive_skill2_id,
										 attack_skill_max_level,
										 active_skill1_max_level,
										 active_skill2_max_level,
										 passive_skill1_max_level,
										 passive_skill2_max_level,
										 evolution_equipment_id,
										 evolution_type_id,
										 material_exp,
										 material_gold,
										 created_at,
										 updated_at);
		}
		
		#endregion MUTATION METHODS

}
