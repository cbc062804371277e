/*
 * Holds one players row in memory with change tracking, and inserts, updates, upserts or deletes
 * it through BasePlayersPeer inside a transaction. Each setter raises isModified only when the
 * value actually changes. Hydrate fills the fields from a query row and marks the object as stored
 * and unmodified. Save inserts when isInDB is false and updates only when isModified is true,
 * while Replace always upserts. Timestamps are kept as milliseconds since the Unix epoch in UTC,
 * and the paired DateTime accessors convert them.
 */
using System;

public class BasePlayers : IEntityBase
{
	/// <summary>
	/// Lifecycle flags. isInDB means a row for this object is known to exist, and isModified means
	/// fields changed since the last load or write. isDeleted means Delete has run. isAlreadyInSave
	/// blocks a nested save of the same object.
	/// </summary>
	protected bool isInDB = false;
	protected bool isModified = false;
	protected bool isDeleted = false;
	protected bool isAlreadyInSave = false;
	
	protected ulong id;
	protected ulong account_id;
	protected string invite_code;
	protected string player_code;
	protected string name;
	protected long? birthday = null;
	protected ulong purchased_coin_apple;
	protected ulong purchased_coin_google;
	protected ulong purchased_coin_service;
	protected ulong gold;
	/// <summary>
	/// A new object starts with rank 1 and an empty description; the nullable fields start as null.
	/// </summary>
	protected ulong rank = 1;
	protected ulong tutorial;
	protected string description = string.Empty;
	protected ulong skill_point;
	protected ulong? selected_party_id = null;
	protected ulong? leader_unit_id = null;
	protected ulong additional_equipment_inventory;
	protected long created_at;
	protected long updated_at;
	
	public ulong Id()
	{
		return id;
	}
	
	public ulong AccountId()
	{
		return account_id;
	}
	
	/// <summary>
	/// String getters return an empty string in place of null, even though the fields themselves,
	/// and ToString, can hold null.
	/// </summary>
	public string InviteCode()
	{
		return (invite_code == null ? string.Empty : invite_code);
	}
	
	public string PlayerCode()
	{
		return (player_code == null ? string.Empty : player_code);
	}
	
	public string Name()
	{
		return (name == null ? string.Empty : name);
	}
	
	public long? Birthday()
	{
		return birthday;
	}
	
	/// <summary>
	/// Converts epoch milliseconds to a UTC DateTime; for example 86400000 gives midnight UTC one
	/// day after the epoch.
	/// </summary>
	public DateTime? BirthdayDateTime()
	{
		if (birthday == null) {
			return null;
		}
		DateTime baseDT = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
		return baseDT.AddMilliseconds((double)birthday.Value);
	}
	
	public ulong PurchasedCoinApple()
	{
		return purchased_coin_apple;
	}
	
	public ulong PurchasedCoinGoogle()
	{
		return purchased_coin_google;
	}
	
	public ulong PurchasedCoinService()
	{
		return purchased_coin_service;
	}
	
	public ulong Gold()
	{
		return gold;
	}
	
	public ulong Rank()
	{
		return rank;
	}
	
	public ulong Tutorial()
	{
		return tutorial;
	}
	
	public string Description()
	{
		return (description == null ? string.Empty : description);
	}
	
	public ulong SkillPoint()
	{
		return skill_point;
	}
	
	public ulong? SelectedPartyId()
	{
		return selected_party_id;
	}
	
	public ulong? LeaderUnitId()
	{
		return leader_unit_id;
	}
	
	public ulong AdditionalEquipmentInventory()
	{
		return additional_equipment_inventory;
	}
	
	public long CreatedAt()
	{
		return created_at;
	}
	
	public DateTime CreatedAtDateTime()
	{
		DateTime baseDT = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
		return baseDT.AddMilliseconds((double)created_at);
	}
	
	public long UpdatedAt()
	{
		return updated_at;
	}
	
	public DateTime UpdatedAtDateTime()
	{
		DateTime baseDT = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
		return baseDT.AddMilliseconds((double)updated_at);
	}
	
	public void SetId(ulong v)
	{
		// The value is compared before it is stored, so assigning an equal value leaves isModified
		// false and a later Save skips the update.
		if (this.id != v) { isModified = true; }
		this.id = v;
	}
	
	public void SetAccountId(ulong v)
	{
		if (this.account_id != v) { isModified = true; }
		this.account_id = v;
	}
	
	public void SetInviteCode(string v)
	{
		if (this.invite_code != v) { isModified = true; }
		// string != compares contents, so an equal string built elsewhere is not a change, while
		// null and an empty string do count as different.
		this.invite_code = v;
	}
	
	public void SetPlayerCode(string v)
	{
		if (this.player_code != v) { isModified = true; }
		this.player_code = v;
	}
	
	public void SetName(string v)
	{
		if (this.name != v) { isModified = true; }
		this.name = v;
	}
	
	public void SetBirthday(long? v)
	{
		// For nullable fields, going from null to any value or back counts as a change.
		if (this.birthday != v) { isModified = true; }
		this.birthday = v;
	}
	
	public void SetBirthday(DateTime v)
	{
		// The difference from the epoch is cast to long, dropping any fraction of a millisecond. v
		// is subtracted with its Kind as given.
		TimeSpan dt = v - new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
		SetBirthday((long)dt.TotalMilliseconds);
	}
	
	public void SetPurchasedCoinApple(ulong v)
	{
		if (this.purchased_coin_apple != v) { isModified = true; }
		this.purchased_coin_apple = v;
	}
	
	public void SetPurchasedCoinGoogle(ulong v)
	{
		if (this.purchased_coin_google != v) { isModified = true; }
		this.purchased_coin_google = v;
	}
	
	public void SetPurchasedCoinService(ulong v)
	{
		if (this.purchased_coin_service != v) { isModified = true; }
		this.purchased_coin_service = v;
	}
	
	public void SetGold(ulong v)
	{
		if (this.gold != v) { isModified = true; }
		this.gold = v;
	}
	
	public void SetRank(ulong v)
	{
		if (this.rank != v) { isModified = true; }
		this.rank = v;
	}
	
	public void SetTutorial(ulong v)
	{
		if (this.tutorial != v) { isModified = true; }
		this.tutorial = v;
	}
	
	public void SetDescription(string v)
	{
		if (this.description != v) { isModified = true; }
		this.description = v;
	}
	
	public void SetSkillPoint(ulong v)
	{
		if (this.skill_point != v) { isModified = true; }
		this.skill_point = v;
	}
	
	public void SetSelectedPartyId(ulong? v)
	{
		if (this.selected_party_id != v) { isModified = true; }
		this.selected_party_id = v;
	}
	
	public void SetLeaderUnitId(ulong? v)
	{
		if (this.leader_unit_id != v) { isModified = true; }
		this.leader_unit_id = v;
	}
	
	public void SetAdditionalEquipmentInventory(ulong v)
	{
		if (this.additional_equipment_inventory != v) { isModified = true; }
		this.additional_equipment_inventory = v;
	}
	
	public void SetCreatedAt(long v)
	{
		if (this.created_at != v) { isModified = true; }
		this.created_at = v;
	}
	
	public void SetCreatedAt(DateTime v)
	{
		// A Local DateTime is converted to UTC first; Utc and Unspecified values are used as they
		// are. Example: a Utc value one second after the epoch stores 1000.
		TimeSpan dt = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
		SetCreatedAt((long)dt.TotalMilliseconds);
	}
	
	public void SetUpdatedAt(long v)
	{
		if (this.updated_at != v) { isModified = true; }
		this.updated_at = v;
	}
	
	public void SetUpdatedAt(DateTime v)
	{
		TimeSpan dt = (v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v) - new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
		SetUpdatedAt((long)dt.TotalMilliseconds);
	}

	/// <summary>
	/// Throws on a second call. On success the row is deleted, isDeleted is true and the cached
	/// Players entity for this id is removed, so later cache lookups go back to the database.
	/// </summary>
	public void Delete(SQLiteConnection con = null)
	{
		if (isDeleted) {
			throw (new Exception("This object has already been deleted."));
		}

		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		con.BeginTransaction();
		try {
			BasePlayersPeer.DoDelete(this, con);
			isDeleted = true;
			EntityCache.RemoveEntityForKey<Players>(id);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			if (useTransaction) {
				con.Close(true);
			}
			throw (e);
		}
		if (useTransaction) {
			con.Close();
		}
	}

	/// <summary>
	/// Upserts the whole object whatever isModified says. If a save of this object is already under
	/// way, isAlreadyInSave makes the call write nothing, but a connection it opened is still
	/// closed.
	/// </summary>
	public void Replace(SQLiteConnection con = null)
	{
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			con.BeginTransaction();
			try {
				BasePlayersPeer.DoUpsert(this, con);
				con.Commit();
			} catch (Exception e) {
				con.RollBack();
				isAlreadyInSave = false;
				if (useTransaction) {
					con.Close(true);
				}
				throw (e);
			}
			// After a successful upsert the object counts as stored, unmodified and not deleted,
			// which also lets Save run again on an object deleted earlier.
			isInDB = true;
			isDeleted = false;
			isModified = false;
			isAlreadyInSave = false;
		}
		if (useTransaction) {
			con.Close();
		}
	}

	public void Save(SQLiteConnection con = null)
	{
		if (isDeleted) {
			throw (new Exception("You cannot save an object that has been deleted."));
		}
		bool useTransaction = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			useTransaction = true;
		}
		// The flags are captured because DoSave sets isInDB and clears isModified before the
		// commit. Restoring them on failure keeps a rolled-back insert from being treated as
		// stored.
		bool wasInDB = isInDB;
		bool wasModified = isModified;
		con.BeginTransaction();
		try {
			DoSave(con);
			con.Commit();
		} catch (Exception e) {
			con.RollBack();
			isInDB = wasInDB;
			isModified = wasModified;
			if (useTransaction) {
				con.Close(true);
			}
			throw (e);
		}
		if (useTransaction) {
			con.Close();
		}
	}

	/// <summary>
	/// Expects an open connection with a transaction already begun. The isAlreadyInSave guard makes
	/// a nested save of the same object do nothing. If the peer call throws, isAlreadyInSave is
	/// cleared so later saves of this object can write again.
	/// </summary>
	protected void DoSave(SQLiteConnection con)
	{
		if (!isAlreadyInSave) {
			isAlreadyInSave = true;
			
			try {
				if (isInDB) {
					// A stored object with no changes causes no statement at all.
					if (isModified) {
						BasePlayersPeer.DoUpdate(this, con);
					}
				}
				else {
					BasePlayersPeer.DoInsert(this, con);
					// isInDB is set right after the insert, so the next save of this object takes
					// the update path.
					isInDB = true;
				}
			} catch (Exception e) {
				isAlreadyInSave = false;
				throw (e);
			}
			isModified = false;
			isAlreadyInSave = false;
		}
	}

	/// <summary>
	/// Column values are read as signed 64-bit integers and cast to ulong. Nullable columns stay
	/// null instead of becoming 0.
	/// </summary>
	public void Hydrate(SQLiteQuery qr)
	{
		this.id = (ulong)qr.GetLongInteger("id");
		this.account_id = (ulong)qr.GetLongInteger("account_id");
		this.invite_code = qr.GetString("invite_code");
		this.player_code = qr.GetString("player_code");
		this.name = qr.GetString("name");
		this.birthday = qr.GetNullableLongInteger("birthday");
		this.purchased_coin_apple = (ulong)qr.GetLongInteger("purchased_coin_apple");
		this.purchased_coin_google = (ulong)qr.GetLongInteger("purchased_coin_google");
		this.purchased_coin_service = (ulong)qr.GetLongInteger("purchased_coin_service");
		this.gold = (ulong)qr.GetLongInteger("gold");
		this.rank = (ulong)qr.GetLongInteger("rank");
		this.tutorial = (ulong)qr.GetLongInteger("tutorial");
		this.description = qr.GetString("description");
		this.skill_point = (ulong)qr.GetLongInteger("skill_point");
		var selected_party_idtmp5 = qr.GetNullableLongInteger("selected_party_id");
		this.selected_party_id = selected_party_idtmp5.HasValue ? ((ulong)selected_party_idtmp5.Value) : (ulong?)null;
		var leader_unit_idtmp6 = qr.GetNullableLongInteger("leader_unit_id");
		this.leader_unit_id = leader_unit_idtmp6.HasValue ? ((ulong)leader_unit_idtmp6.Value) : (ulong?)null;
		this.additional_equipment_inventory = (ulong)qr.GetLongInteger("additional_equipment_inventory");
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		// Marks the object as an unmodified copy of the row; isDeleted and isAlreadyInSave are
		// left as they were.
		this.isInDB = true;
		this.isModified = false;
	}
	
	/// <summary>
	/// Prints the raw fields, so null strings and empty nullable values appear as empty text
	/// instead of the getters' defaults.
	/// </summary>
	public override string ToString()
	{
		return (string.Format("id: {0}, account_id: {1}, invite_code: {2}, player_code: {3}, name: {4}, birthday: {5}, purchased_coin_apple: {6}, purchased_coin_google: {7}, purchased_coin_service: {8}, gold: {9}, rank: {10}, tutorial: {11}, description: {12}, skill_point: {13}, selected_party_id: {14}, leader_unit_id: {15}, additional_equipment_inventory: {16}, created_at: {17}, updated_at: {18}",
				id, account_id, invite_code, player_code, name, birthday, purchased_coin_apple, purchased_coin_google, purchased_coin_service, gold, rank, tutorial, description, skill_point, selected_party_id, leader_unit_id, additional_equipment_inventory, created_at, updated_at));
	}
}
