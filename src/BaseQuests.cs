using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class is the base class for the Quests.
/// </summary>
public class BaseQuests : IEntityBase
{

	/// <summary>
	/// Construct a new instance of the Quests.
	/// Should you need to get a new instance, you should use the QuestsPeer to do so.
	/// </summary>
	public BaseQuests()
	{
		// A new instance counts as not stored, unmodified and not deleted, so its first Save
		// issues an INSERT rather than an UPDATE.
		this.isInDB = false;
		this.isModified = false;
		this.isDeleted = false;
	}

	/// <summary>
	/// Return the Id.
	/// </summary>
	public ulong Id()
	{
		return this.id;
	}

	/// <summary>
	/// Return the ChapterId.
	/// </summary>
	public ulong ChapterId()
	{
		return this.chapter_id;
	}

	/// <summary>
	/// Return the Name.
	/// </summary>
	public string Name()
	{
		// A null name is returned as an empty string, so the INSERT and UPDATE binds never receive
		// null for this required column.
		return this.name == null ? string.Empty : this.name;
	}

	/// <summary>
	/// Return the RequiredTotalPower.
	/// </summary>
	public ulong RequiredTotalPower()
	{
		return this.required_total_power;
	}

	/// <summary>
	/// Return the IncentiveCategory.
	/// </summary>
	public ulong IncentiveCategory()
	{
		return this.incentive_category;
	}

	/// <summary>
	/// Return the OptionalIncentiveCategory.
	/// </summary>
	public ulong? OptionalIncentiveCategory()
	{
		// Null means the optional column has no value; it is bound unchanged on every write.
		return this.optional_incentive_category;
	}

	/// <summary>
	/// Return the Point.
	/// </summary>
	public ulong Point()
	{
		return this.point;
	}

	/// <summary>
	/// Return the QuestType.
	/// </summary>
	public ulong QuestType()
	{
		return this.quest_type;
	}

	/// <summary>
	/// Return the IsContinuable.
	/// </summary>
	public bool IsContinuable()
	{
		return this.is_continuable;
	}

	/// <summary>
	/// Return the CreatedAt.
	/// </summary>
	public long CreatedAt()
	{
		return this.created_at;
	}

	/// <summary>
	/// Return the CreatedAt as a DateTime.
	/// </summary>
	public DateTime CreatedAtDateTime()
	{
		// created_at holds milliseconds since the Unix epoch in UTC. For example, 86400000 gives
		// 1970-01-02 00:00 UTC.
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.created_at);
	}

	/// <summary>
	/// Return the UpdatedAt.
	/// </summary>
	public long UpdatedAt()
	{
		return this.updated_at;
	}

	/// <summary>
	/// Return the UpdatedAt as a DateTime.
	/// </summary>
	public DateTime UpdatedAtDateTime()
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(this.updated_at);
	}


	/// <summary>
	/// Set the value of Id.
	/// </summary>
	public void SetId(ulong v)
	{
		// The object is flagged modified only when the value actually differs. Setting the same
		// value leaves isModified alone, so a Save on a stored object then issues no UPDATE.
		if (this.id != v)
		{
			this.isModified = true;
		}

		this.id = v;
	}

	/// <summary>
	/// Set the value of ChapterId.
	/// </summary>
	public void SetChapterId(ulong v)
	{
		if (this.chapter_id != v)
		{
			this.isModified = true;
		}

		this.chapter_id = v;
	}

	/// <summary>
	/// Set the value of Name.
	/// </summary>
	public void SetName(string v)
	{
		// C# string equality compares contents, so an equal string held in another instance does
		// not flag the object as modified.
		if (this.name != v)
		{
			this.isModified = true;
		}

		this.name = v;
	}

	/// <summary>
	/// Set the value of RequiredTotalPower.
	/// </summary>
	public void SetRequiredTotalPower(ulong v)
	{
		if (this.required_total_power != v)
		{
			this.isModified = true;
		}

		this.required_total_power = v;
	}

	/// <summary>
	/// Set the value of IncentiveCategory.
	/// </summary>
	public void SetIncentiveCategory(ulong v)
	{
		if (this.incentive_category != v)
		{
			this.isModified = true;
		}

		this.incentive_category = v;
	}

	/// <summary>
	/// Set the value of OptionalIncentiveCategory.
	/// </summary>
	public void SetOptionalIncentiveCategory(ulong? v)
	{
		if (this.optional_incentive_category != v)
		{
			this.isModified = true;
		}

		this.optional_incentive_category = v;
	}

	/// <summary>
	/// Set the value of Point.
	/// </summary>
	public void SetPoint(ulong v)
	{
		if (this.point != v)
		{
			this.isModified = true;
		}

		this.point = v;
	}

	/// <summary>
	/// Set the value of QuestType.
	/// </summary>
	public void SetQuestType(ulong v)
	{
		if (this.quest_type != v)
		{
			this.isModified = true;
		}

		this.quest_type = v;
	}

	/// <summary>
	/// Set the value of IsContinuable.
	/// </summary>
	public void SetIsContinuable(bool v)
	{
		if (this.is_continuable != v)
		{
			this.isModified = true;
		}

		this.is_continuable = v;
	}

	/// <summary>
	/// Set the value of CreatedAt.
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
	/// Set the value of CreatedAt.
	/// </summary>
	public void SetCreatedAt(DateTime v)
	{
		// A local time is converted to UTC before the subtraction. The cast drops fractional
		// milliseconds: 1.9 ms is stored as 1.
		TimeSpan elapsedTime = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v)-new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetCreatedAt((long)elapsedTime.TotalMilliseconds);
	}

	/// <summary>
	/// Set the value of UpdatedAt.
	/// </summary>
	public void SetUpdatedAt(long v)
	{
		if (this.updated_at != v)
		{
			this.isModified = true;
		}

		this.updated_at = v;
	}

	/// <summary>
	/// Set the value of UpdatedAt.
	/// </summary>
	public void SetUpdatedAt(DateTime v)
	{
		TimeSpan elapsedTime = ((v.Kind == DateTimeKind.Local ? v.ToUniversalTime() : v)-new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
		this.SetUpdatedAt((long)elapsedTime.TotalMilliseconds);
	}


	/// <summary>
	/// Handle the deleting of this Quests
	/// The passed in SQLiteConnection may be null, if it is null this method will open and close its own connection,
	/// otherwise it is expected that the connection is valid and transaction is pending.
	/// If failure occurs this method will throw an exception and a rollback should be issued.
	/// Separating this from the public delete method allows us to do larger transactions
	/// without opening and closing the connection on each delete but rather
	/// doing it once for the entire transaction.
	/// </summary>
	public void Delete(SQLiteConnection con = null)
	{
		// A deleted object cannot be deleted again. Only Replace clears this flag.
		if (this.isDeleted)
		{
			throw new Exception("This object has already been deleted.");
		}

		// isSelfManaged records whether this method opened the connection and so must close it. A
		// connection supplied by the caller is left open.
		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		// DoDelete runs on the same connection, inside this transaction.
		con.BeginTransaction();

		try
		{
			BaseQuestsPeer.DoDelete(this, con);
			this.isDeleted = true;
			EntityCache.RemoveEntityForKey<Quests>(this.id);
			con.Commit();

		}
		catch (Exception ex)
		{
			con.RollBack();
			if (isSelfManaged)
			{
				// Close(true) is used on the failure path and Close(false) on success; the
				// argument is the only difference between the two paths.
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}


	/// <summary>
	/// Issue a Replace for this Quests.
	/// The passed in SQLiteConnection may be null, if it is null this method will open and close its own connection,
	/// otherwise it is expected that the connection is valid and transaction is pending.
	/// If failure occurs this method will throw an exception and a rollback should be issued.
	/// </summary>
	public void Replace(SQLiteConnection con = null)
	{
		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		// isAlreadyInSave prevents re-entry while the upsert runs. A nested call writes nothing
		// but still closes a connection it opened itself.
		if (this.isAlreadyInSave == false)
		{
			this.isAlreadyInSave = true;
			con.BeginTransaction();

			try
			{
				BaseQuestsPeer.DoUpsert(this, con);
				con.Commit();

			}
			catch (Exception ex)
			{
				this.isAlreadyInSave = false;
				con.RollBack();
				if (isSelfManaged)
				{
					con.Close(true);
				}
				throw ex;
			}

			// After the upsert the row exists whatever the earlier state was, so even a deleted
			// object becomes live again and a later Save issues an UPDATE.
			this.isInDB = true;
			this.isDeleted = false;
			this.isModified = false;
			this.isAlreadyInSave = false;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}


	/// <summary>
	/// This function will call an insert or an update depending on
	/// the internal state of this object, and making it so that you don't have to.
	/// This object will consider itself modified if any setters are called and the values differ from what they already were.
	/// If this is a freshly minted object then an insert is issued and this object will now respond as if it has already been in the database.
	/// If this object was pulled out of the DB and has been modified then by calling this Save function you will update its row.
	///
	/// Our Save method allows you to specify a connection eg. from a DataBaseManager Instance, this allows you to do complex
	/// database functions and keep the same connection alive across multiple calls to this Save.
	/// If you decide to pass in a SQLiteConnection then you are expected to enclose this call in a transaction
	/// and to handle all error scenarios as the SQLiteConnection can be null.
	/// </summary>
	public void Save(SQLiteConnection con = null)
	{
		// Saving a deleted object throws before any connection is opened.
		if (this.isDeleted)
		{
			throw new Exception("You cannot save an object that has been deleted.");
		}

		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		// DoSave and the INSERT or UPDATE it issues share this connection.
		bool wasInDB = this.isInDB;
		bool wasModified = this.isModified;
		con.BeginTransaction();

		try
		{
			this.DoSave(con);
			con.Commit();

		}
		catch (Exception ex)
		{
			this.isAlreadyInSave = false;
			con.RollBack();
			this.isInDB = wasInDB;
			this.isModified = wasModified;
			if (isSelfManaged)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Handle saving this object and using the passed in SQLiteConnection.
	/// </summary>
	protected void DoSave(SQLiteConnection con)
	{
		// Not in the DB leads to an INSERT; in the DB and modified leads to an UPDATE; in the DB
		// and unmodified issues no statement. isModified is cleared in every case.
		if (this.isAlreadyInSave == false)
		{
			this.isAlreadyInSave = true;

			if (this.isInDB == true)
			{
				if (this.isModified == true)
				{
					BaseQuestsPeer.DoUpdate(this, con);
				}
			}
			else
			{
				BaseQuestsPeer.DoInsert(this, con);
				this.isInDB = true;
			}
			this.isModified = false;
			this.isAlreadyInSave = false;
		}
	}

	/// <summary>
	/// Hydrate from the SQLiteQuery and populate our members.
	/// </summary>
	public void Hydrate(SQLiteQuery qr)
	{
		// Columns are read as signed 64-bit values and cast to ulong in an unchecked context, so a
		// stored -1 would read as 18446744073709551615.
		this.id = (ulong)qr.GetLongInteger("id");
		this.chapter_id = (ulong)qr.GetLongInteger("chapter_id");
		this.name = qr.GetString("name");
		this.required_total_power = (ulong)qr.GetLongInteger("required_total_power");
		this.incentive_category = (ulong)qr.GetLongInteger("incentive_category");
		{
			long? tmp = qr.GetNullableLongInteger("optional_incentive_category");
			// A NULL column stays null here instead of becoming 0.
			this.optional_incentive_category = tmp.HasValue ? (ulong)tmp.Value : default(ulong?);
		}
		this.point = (ulong)qr.GetLongInteger("point");
		this.quest_type = (ulong)qr.GetLongInteger("quest_type");
		// Any nonzero integer reads as true.
		this.is_continuable = qr.GetInteger("is_continuable") == 0 ? false : true;
		this.created_at = qr.GetLongInteger("created_at");
		this.updated_at = qr.GetLongInteger("updated_at");
		// Hydrated objects count as stored and clean, so Save does nothing until a setter changes
		// a value.
		this.isInDB = true;
		this.isModified = false;
	}


	/// <summary>
	/// Return this object as a string.
	/// </summary>
	public override string ToString()
	{
		return string.Format(
					"id: {0}, chapter_id: {1}, name: {2}, required_total_power: {3}, incentive_category: {4}, optional_incentive_category: {5}, point: {6}, quest_type: {7}, is_continuable: {8}, created_at: {9}, updated_at: {10}",
					id, chapter_id, name, required_total_power, incentive_category, optional_incentive_category, point, quest_type, is_continuable, created_at, updated_at);
	}

	protected bool isInDB;
	protected bool isModified;
	protected bool isDeleted;
	protected bool isAlreadyInSave;

	protected UInt64 id;
	/// <summary>
	/// This column is for: ChapterId
	/// This column maps to a required database column.
	/// </summary>
	protected UInt64 chapter_id;
	/// <summary>
	/// This column is for: Name
	/// This column maps to a required database column.
	/// </summary>
	protected string name;
	/// <summary>
	/// This column is for: RequiredTotalPower
	/// This column maps to a required database column.
	/// </summary>
	protected UInt64 required_total_power;
	/// <summary>
	/// This column is for: IncentiveCategory
	/// This column maps to a required database column.
	/// </summary>
	protected UInt64 incentive_category;
	/// <summary>
	/// This column is for: OptionalIncentiveCategory
	/// This column maps to a optional 64 bit unsigned int database column.
	/// </summary>
	protected UInt64? optional_incentive_category;


	/// <summary>
	/// This column is for: Point
	/// This column maps to a required database column.
	/// </summary>
	protected UInt64 point;
	/// <summary>
	/// This column is for: QuestType
	/// This column maps to a required database column.
	/// </summary>
	protected UInt64 quest_type;
	/// <summary>
	/// This column is for: IsContinuable
	/// This column maps to a required database column.
	/// </summary>
	protected bool is_continuable = true;
	/// <summary>
	/// This column is for: CreatedAt
	/// This column maps to a required database column.
	/// </summary>
	protected Int64 created_at;
	/// <summary>
	/// This column is for: UpdatedAt
	/// This column maps to a required database column.
	/// </summary>
	protected Int64 updated_at;
}

/// <summary>
/// This class is meant to act as a utility wrapper around the Quests
/// This class was autogenerated and it's purpose is to provide
/// static utility access to manipulate instances of Quests from the database.
/// </summary>
public class BaseQuestsPeer : EntityPeerBase<Quests>
{
	/// <summary>
	/// This method will return an instance of a Quests that is represented by the primary key passed in.
	/// If the primary key was not found then null will be returned.
	/// </summary>
	public static Quests RetrieveByPK (UInt64 pk, SQLiteConnection con = null)
	{
		// A cache hit returns the shared instance. A key not found in the DB is never cached, so
		// every lookup of a missing key queries again.
		Quests t = EntityCache.EntityForKey<Quests> (pk);
		if (t == null) {
			t = RetrieveByPKWithoutCache (pk, con);
			if (t != null) {
				EntityCache.SetEntityForKey<Quests> (t, pk);
			}
		}
		return t;
	}

	/// <summary>
	/// This method will return an instance of a Quests that is represented by the primary key passed in.
	/// If the primary key was not found then null will be returned.
	/// The query executed by this method is not cached at all.
	/// </summary>
	public static Quests RetrieveByPKWithoutCache (UInt64 pk, SQLiteConnection con = null)
	{
		bool isSelfManaged = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			isSelfManaged = true;
		}

		Quests t = null;
		// LIMIT 1 means at most one row is hydrated, even if ids were not unique.
		var qr = new SQLiteQuery (con, "SELECT * FROM quests WHERE id = ? LIMIT 1 ;");
		qr.Bind (pk);
		t = Fetch (qr);
		qr.Release ();

		if (isSelfManaged) {
			con.Close (false);
		}

		return t;
	}

	/// <summary>
	/// This method will return the instances of Quests that are represented by the primary keys passed in.
	/// Keys that were not found are left out of the returned list.
	/// This method is driven from the cached all set so there is no guarantee of the freshness of the data if you
	/// are editing the database elsewhere.
	/// </summary>
	public static List<Quests> RetrieveByPKs (UInt64[] pks, SQLiteConnection con = null)
	{
		// A null or empty array returns an empty list without touching the cache or the database.
		if (pks == null || pks.Length <= 0) {
			return new List<Quests>();
		}

		List<UInt64> nonCached = new List<UInt64>();
		List<Quests> vs = new List<Quests>();

		foreach (UInt64 k in pks) {
			Quests t = EntityCache.EntityForKey<Quests> (k);
			if (t != null)
				vs.Add (t);
			else
				nonCached.Add (k);
		}

		// Cached rows come first in input order, then DB rows in query order, not input order. A
		// key listed twice that is already cached appears twice in the result.
		List<Quests> fromDB = RetrieveByPKsWithoutCache (nonCached.ToArray(), con);
		vs.AddRange (fromDB);

		foreach (Quests t in fromDB) {
			// Each freshly loaded row is cached under its own id, so the next lookup of that key
			// is served from memory.
			EntityCache.SetEntityForKey<Quests> (t, t.Id());
		}

		return vs;
	}

	/// <summary>
	/// This method will return the instances of Quests that are represented by the primary keys passed in.
	/// Keys that were not found are left out of the returned list.
	/// This method opens the connection, executes a SELECT ... FROM WHERE IN and returns the data in a list.
	/// The query executed by this method is not cached at all.
	/// </summary>
	public static List<Quests> RetrieveByPKsWithoutCache (UInt64[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length <= 0) {
			return new List<Quests>();
		}

		bool isSelfManaged = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			isSelfManaged = true;
		}

		// Keys are formatted as decimal text and joined. For example, {3, 7} gives "id IN (3,7)".
		string[] ps = Array.ConvertAll(
		                  pks,
		                  i => i.ToString()
		              );
		var qr = new SQLiteQuery (con, "SELECT * FROM quests WHERE id IN (" + string.Join(",", ps) + ") ;");
		var ts = FetchAll (qr);
		qr.Release ();
		qr = null;

		if (isSelfManaged) {
			con.Close (false);
		}

		return ts;
	}

	/// <summary>
	/// This method returns all instances of the Quests.
	/// If no Quests were found then an empty List object is returned.
	/// This method runs from the cache and therefore has no guarantee of freshness if the database is also updated elsewhere.
	/// </summary>
	public static List<Quests> RetrieveAll(SQLiteConnection con = null)
	{
		// Only the id list is cached under RETRIEVE_ALL_CACHE_KEY; rows themselves come through
		// RetrieveByPKs, so cached instances are reused. Rows added elsewhere are not seen while
		// this entry stays cached.
		UInt64[] pks = EntityCache.PrimaryKeyArrayForKey<Quests>(RETRIEVE_ALL_CACHE_KEY);

		if (pks == null)
		{
			bool isSelfManaged = false;

			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				isSelfManaged = true;
			}

			var ids = new List<UInt64>();
			var qr = new SQLiteQuery (con, "SELECT id FROM quests ;");
			
		
			while (qr.Step())
			{
				ids.Add((UInt64)qr.GetLongInteger("id"));
			}

			qr.Release();
			qr = null;


			pks = ids.ToArray();

			EntityCache.SetPrimaryKeyArrayForKey<Quests>(pks, RETRIEVE_ALL_CACHE_KEY);

			if (isSelfManaged)
			{
				con.Close(false);
				// Cleared so that RetrieveByPKs opens its own connection rather than reusing the
				// closed one.
				con = null;
			}
		}

		List<Quests> rtn = RetrieveByPKs(pks, con);
		// Sorted by id because RetrieveByPKs mixes cached and fetched rows in no fixed order; this
		// matches the ORDER BY id of RetrieveAllWithoutCache.
		rtn.Sort(delegate(Quests a, Quests b)
		{
			return a.Id().CompareTo(b.Id());
		});

		return rtn;
	}

	/// <summary>
	/// This method returns all instances of the Quests.
	/// If no Quests were found then an empty List object is returned.
	/// This method will always open the database connection and perform the query.
	/// It is preferred that you use the other RetrieveAll method if you wish to use any caching.
	/// </summary>
	public static List<Quests> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		var qr = new SQLiteQuery (con, "SELECT * FROM quests ORDER BY id ;");
		
		
		var rtn = FetchAll(qr);
		qr.Release();
		qr = null;

		if (isSelfManaged)
		{
			con.Close(false);
		}

		return rtn;
	}

	/// <summary>
	/// INSERT a row into the quests table based off the object obj passed in.
	/// No caching is performed.  This method is meant to insert new objects into the table.
	/// </summary>
	public static void DoInsert(BaseQuests obj, SQLiteConnection con = null)
	{
		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		con.BeginTransaction();

		try
		{
			// The bind order must match the column list exactly; placeholders are filled by
			// position.
			var qr = new SQLiteQuery (con, "INSERT INTO quests (id, chapter_id, name, required_total_power, incentive_category, optional_incentive_category, point, quest_type, is_continuable, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.ChapterId());
			qr.Bind(obj.Name());
			qr.Bind(obj.RequiredTotalPower());
			qr.Bind(obj.IncentiveCategory());
			qr.Bind(obj.OptionalIncentiveCategory());
			qr.Bind(obj.Point());
			qr.Bind(obj.QuestType());
			qr.Bind(obj.IsContinuable());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release ();
			
			con.Commit();
		
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (isSelfManaged)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// UPDATE a row in the quests table based off of the object obj.
	/// No caching is performed and the primary key of obj is used to identify the row to UPDATE.
	/// </summary>
	public static void DoUpdate(BaseQuests obj, SQLiteConnection con = null)
	{
		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		con.BeginTransaction();


		try
		{
			// Id is bound last because it fills the WHERE placeholder after the ten SET
			// placeholders.
			var qr = new SQLiteQuery (con, "UPDATE quests SET chapter_id = ?, name = ?, required_total_power = ?, incentive_category = ?, optional_incentive_category = ?, point = ?, quest_type = ?, is_continuable = ?, created_at = ?, updated_at = ? WHERE id = ?");
			qr.Bind(obj.ChapterId());
			qr.Bind(obj.Name());
			qr.Bind(obj.RequiredTotalPower());
			qr.Bind(obj.IncentiveCategory());
			qr.Bind(obj.OptionalIncentiveCategory());
			qr.Bind(obj.Point());
			qr.Bind(obj.QuestType());
			qr.Bind(obj.IsContinuable());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());

			qr.Step();
			qr.Release ();

			con.Commit();	
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (isSelfManaged)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// UPDATE or INSERT a row in the quests table based off of the object obj.
	/// No caching is performed.
	/// </summary>
	public static void DoUpsert(BaseQuests obj, SQLiteConnection con = null)
	{
		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		con.BeginTransaction();


		try
		{
			// INSERT OR REPLACE swaps out an existing row with the same id as a whole, so every
			// column is taken from obj.
			var qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO quests (id, chapter_id, name, required_total_power, incentive_category, optional_incentive_category, point, quest_type, is_continuable, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.ChapterId());
			qr.Bind(obj.Name());
			qr.Bind(obj.RequiredTotalPower());
			qr.Bind(obj.IncentiveCategory());
			qr.Bind(obj.OptionalIncentiveCategory());
			qr.Bind(obj.Point());
			qr.Bind(obj.QuestType());
			qr.Bind(obj.IsContinuable());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release ();

			con.Commit();	
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (isSelfManaged)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// UPDATE or INSERT multiple rows in the quests table based off of the object obj.
	/// No caching is performed.
	/// </summary>
	public static void DoUpsert(BaseQuests[] objs, SQLiteConnection con = null, Action progless = null)
	{
		// A null or empty batch returns without opening a connection.
		if (objs == null || objs.Length <= 0) {
			return;
		}

		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		con.BeginTransaction();

		try
		{
			// Delete old rows
			var qr = new SQLiteQuery (con, "DELETE FROM quests WHERE id = ?");

			// Insert new rows
			var replaceQr = new SQLiteQuery (con, "INSERT INTO quests (id, chapter_id, name, required_total_power, incentive_category, optional_incentive_category, point, quest_type, is_continuable, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			// For each object, any row with the same id is deleted and then the object is
			// inserted, which replaces it. Both statements are prepared once; Reset and
			// ClearBindings let the next iteration bind fresh values.
			foreach(BaseQuests obj in objs) {
				qr.Bind(obj.Id());
				qr.Step();
				qr.Reset ();
				qr.ClearBindings();

				replaceQr.Bind(obj.Id());
				replaceQr.Bind(obj.ChapterId());
				replaceQr.Bind(obj.Name());
				replaceQr.Bind(obj.RequiredTotalPower());
				replaceQr.Bind(obj.IncentiveCategory());
				replaceQr.Bind(obj.OptionalIncentiveCategory());
				replaceQr.Bind(obj.Point());
				replaceQr.Bind(obj.QuestType());
				replaceQr.Bind(obj.IsContinuable());
				replaceQr.Bind(obj.CreatedAt());
				replaceQr.Bind(obj.UpdatedAt());


				replaceQr.Step();
				replaceQr.Reset ();
				replaceQr.ClearBindings();

				// The callback runs once per object after its row is written, so n objects give n
				// calls. It is not called for rows after a failure.
				if (progless != null) {
					progless.Invoke();
				}
			}
			qr.Release();
			replaceQr.Release();

			con.Commit();	
		}
		catch (Exception ex)
		{
			// Any failure rolls back the whole batch, so no partial set of rows is kept.
			con.RollBack();
			if (isSelfManaged)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// DELETE a row in the quests table based off of the primary key of the object obj.
	/// No caching is performed.
	/// </summary>
	public static void DoDelete(BaseQuests obj, SQLiteConnection con = null)
	{
		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		con.BeginTransaction();


		try
		{
			var qr = new SQLiteQuery (con, "DELETE FROM quests WHERE id = ?");

			qr.Bind(obj.Id());

			qr.Step();
			qr.Release ();

			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (isSelfManaged)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// DELETE all rows in the quests table.
	/// No caching is performed.
	/// </summary>
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool isSelfManaged = false;

		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			isSelfManaged = true;
		}

		con.BeginTransaction();


		try
		{
			// Removes every row. The entity cache is not touched here.
			var qr = new SQLiteQuery (con, "DELETE FROM quests");

			qr.Step();
			qr.Release ();

			con.Commit();
		}
		catch (Exception ex)
		{
			con.RollBack();
			if (isSelfManaged)
			{
				con.Close(true);
			}
			throw ex;
		}

		if (isSelfManaged)
		{
			con.Close(false);
		}
	}
}
