using System;
using System.Collections.Generic;

/// <summary>
/// Static data access for player_login_bonuses; the methods without "WithoutCache" go through
/// EntityCache keyed by id.
/// </summary>
public class BasePlayerLoginBonusesPeer : EntityPeerBase<PlayerLoginBonuses>
{
	public BasePlayerLoginBonusesPeer()
	{
	}

	public static PlayerLoginBonuses RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// A cache hit returns the cached instance without touching the database, so a nested
		// connection is never opened.
		PlayerLoginBonuses playerLoginBonuses = EntityCache.EntityForKey<PlayerLoginBonuses>(pk);
		if (playerLoginBonuses == null)
		{
			playerLoginBonuses = BasePlayerLoginBonusesPeer.RetrieveByPKWithoutCache(pk, con);
			if (playerLoginBonuses != null)
			{
				// Only found rows are cached; a missing id queries the database again on every
				// call.
				EntityCache.SetEntityForKey<PlayerLoginBonuses>(playerLoginBonuses, pk);
			}
		}
		return playerLoginBonuses;
	}

	public static PlayerLoginBonuses RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		PlayerLoginBonuses playerLoginBonuses = null;
		SQLiteQuery sQLiteQuery = new SQLiteQuery(con, "SELECT * FROM player_login_bonuses WHERE id = ? LIMIT 1 ;");
		sQLiteQuery.Bind(pk);
		playerLoginBonuses = EntityPeerBase<PlayerLoginBonuses>.Fetch(sQLiteQuery);
		sQLiteQuery.Release();
		if (flag)
		{
			con.Close(false);
		}
		return playerLoginBonuses;
	}

	public static List<PlayerLoginBonuses> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		List<PlayerLoginBonuses> playerLoginBonuseses;
		// A null or empty pks gives an empty list and no query.
		if (pks == null)
		{
			playerLoginBonuseses = new List<PlayerLoginBonuses>();
		}
		else if ((int) pks.Length > 0)
		{
			List<PlayerLoginBonuses> playerLoginBonuses = new List<PlayerLoginBonuses>();
			List<ulong> arrayLists = new List<ulong>();
			ulong[] numArray = pks;
			for (int i = 0; i < (int) numArray.Length; i++)
			{
				ulong num = numArray[i];
				PlayerLoginBonuses playerLoginBonus = EntityCache.EntityForKey<PlayerLoginBonuses>(num);
				if (playerLoginBonus != null)
				{
					// Cached hits come first, then fetched rows, so the result does not follow the
					// order of pks.
					playerLoginBonuses.Add(playerLoginBonus);
				}
				else
				{
					arrayLists.Add(num);
				}
			}
			// Passing an empty array when every key was cached makes the fetch return at once
			// without opening a connection.
			List<PlayerLoginBonuses> playerLoginBonuses1 = BasePlayerLoginBonusesPeer.RetrieveByPKsWithoutCache(arrayLists.ToArray(), con);
			playerLoginBonuses.AddRange(playerLoginBonuses1);
			foreach (PlayerLoginBonuses playerLoginBonuse in playerLoginBonuses1)
			{
				// Cached under each row's own Id; ids that matched no row are not cached and are
				// not in the result.
				EntityCache.SetEntityForKey<PlayerLoginBonuses>(playerLoginBonuse, playerLoginBonuse.Id());
			}
			playerLoginBonuseses = playerLoginBonuses;
		}
		else
		{
			playerLoginBonuseses = new List<PlayerLoginBonuses>();
		}
		return playerLoginBonuseses;
	}

	public static List<PlayerLoginBonuses> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		List<PlayerLoginBonuses> playerLoginBonuseses;
		if (pks == null || (int) pks.Length <= 0)
		{
			playerLoginBonuseses = new List<PlayerLoginBonuses>();
		}
		else
		{
			bool flag = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				flag = true;
			}
			// Ids are inlined as decimal text rather than bound; ulong values cannot carry SQL
			// text, but a very long list makes a very long statement.
			string[] strArrays = Array.ConvertAll<ulong, string>(pks, (ulong i) => Convert.ToString(i));
			SQLiteQuery sQLiteQuery = new SQLiteQuery(con, string.Concat("SELECT * FROM player_login_bonuses WHERE id IN (", string.Join(",", strArrays), ") ;"));
			List<PlayerLoginBonuses> playerLoginBonuses = EntityPeerBase<PlayerLoginBonuses>.FetchAll(sQLiteQuery);
			sQLiteQuery.Release();
			sQLiteQuery = null;
			if (flag)
			{
				con.Close(false);
			}
			playerLoginBonuseses = playerLoginBonuses;
		}
		return playerLoginBonuseses;
	}

	public static List<PlayerLoginBonuses> RetrieveAll(SQLiteConnection con = null)
	{
		// The cached id list is reused as-is, so rows inserted or deleted after it was built are
		// not seen until that cache key is cleared.
		ulong[] ullArrays = EntityCache.PrimaryKeyArrayForKey<PlayerLoginBonuses>(BasePlayerLoginBonusesPeer.RETRIEVE_ALL_CACHE_KEY);
		if (ullArrays == null)
		{
			bool flag = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				flag = true;
			}
			List<ulong> arrayLists = new List<ulong>();
			SQLiteQuery sQLiteQuery = new SQLiteQuery(con, "SELECT id FROM player_login_bonuses ;");
			while (sQLiteQuery.Step())
			{
				arrayLists.Add((ulong) sQLiteQuery.GetLongInteger("id"));
			}
			sQLiteQuery.Release();
			sQLiteQuery = null;
			ullArrays = arrayLists.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerLoginBonuses>(ullArrays, BasePlayerLoginBonusesPeer.RETRIEVE_ALL_CACHE_KEY);
			if (flag)
			{
				con.Close(false);
				// Set to null so RetrieveByPKs below opens its own connection instead of using the
				// closed one.
				con = null;
			}
		}
		List<PlayerLoginBonuses> playerLoginBonuses = BasePlayerLoginBonusesPeer.RetrieveByPKs(ullArrays, con);
		// The sort gives ascending id order, matching RetrieveAllWithoutCache, because
		// RetrieveByPKs returns cache hits first.
		playerLoginBonuses.Sort((PlayerLoginBonuses a, PlayerLoginBonuses b) => a.Id().CompareTo(b.Id()));
		return playerLoginBonuses;
	}

	public static List<PlayerLoginBonuses> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		SQLiteQuery sQLiteQuery = new SQLiteQuery(con, "SELECT * FROM player_login_bonuses ORDER BY id ;");
		List<PlayerLoginBonuses> playerLoginBonuses = EntityPeerBase<PlayerLoginBonuses>.FetchAll(sQLiteQuery);
		sQLiteQuery.Release();
		sQLiteQuery = null;
		if (flag)
		{
			con.Close(false);
		}
		return playerLoginBonuses;
	}

	public static void DoInsert(BasePlayerLoginBonuses obj, SQLiteConnection con = null)
	{
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		// Transactions nest here under the caller's transaction when con was passed in; how
		// nesting works depends on SQLiteConnection.
		con.BeginTransaction();
		try
		{
			// Plain INSERT fails if the id already exists; DoUpsert replaces instead.
			SQLiteQuery sQLiteQuery = new SQLiteQuery(con, "INSERT INTO player_login_bonuses (id, player_id, login_bonus_id, received_count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
			sQLiteQuery.Bind(obj.Id());
			sQLiteQuery.Bind(obj.PlayerId());
			sQLiteQuery.Bind(obj.LoginBonusId());
			sQLiteQuery.Bind(obj.ReceivedCount());
			sQLiteQuery.Bind(obj.CreatedAt());
			sQLiteQuery.Bind(obj.UpdatedAt());
			sQLiteQuery.Step();
			sQLiteQuery.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (flag)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (flag)
		{
			con.Close(false);
		}
	}

	public static void DoUpdate(BasePlayerLoginBonuses obj, SQLiteConnection con = null)
	{
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		con.BeginTransaction();
		try
		{
			// Id is bound last because it fills the WHERE placeholder; the bind order must match
			// the order of ? marks.
			SQLiteQuery sQLiteQuery = new SQLiteQuery(con, "UPDATE player_login_bonuses SET player_id = ?, login_bonus_id = ?, received_count = ?, created_at = ?, updated_at = ? WHERE id = ?");
			sQLiteQuery.Bind(obj.PlayerId());
			sQLiteQuery.Bind(obj.LoginBonusId());
			sQLiteQuery.Bind(obj.ReceivedCount());
			sQLiteQuery.Bind(obj.CreatedAt());
			sQLiteQuery.Bind(obj.UpdatedAt());
			sQLiteQuery.Bind(obj.Id());
			sQLiteQuery.Step();
			sQLiteQuery.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (flag)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (flag)
		{
			con.Close(false);
		}
	}

	public static void DoUpsert(BasePlayerLoginBonuses obj, SQLiteConnection con = null)
	{
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		con.BeginTransaction();
		try
		{
			// INSERT OR REPLACE deletes any row whose id conflicts and inserts a new one, so
			// columns not listed here would be lost.
			SQLiteQuery sQLiteQuery = new SQLiteQuery(con, "INSERT OR REPLACE INTO player_login_bonuses (id, player_id, login_bonus_id, received_count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
			sQLiteQuery.Bind(obj.Id());
			sQLiteQuery.Bind(obj.PlayerId());
			sQLiteQuery.Bind(obj.LoginBonusId());
			sQLiteQuery.Bind(obj.ReceivedCount());
			sQLiteQuery.Bind(obj.CreatedAt());
			sQLiteQuery.Bind(obj.UpdatedAt());
			sQLiteQuery.Step();
			sQLiteQuery.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (flag)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (flag)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Batch upsert run as a separate delete and insert for each object in one transaction;
	/// progless is called once per object.
	/// </summary>
	public static void DoUpsert(BasePlayerLoginBonuses[] objs, SQLiteConnection con = null, Action progless = null)
	{
		// A null or empty objs does nothing and opens no connection.
		if (objs != null && (int) objs.Length > 0)
		{
			bool flag = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				flag = true;
			}
			con.BeginTransaction();
			try
			{
				SQLiteQuery sQLiteQuery = new SQLiteQuery(con, "DELETE FROM player_login_bonuses WHERE id = ?");
				SQLiteQuery sQLiteQuery1 = new SQLiteQuery(con, "INSERT INTO player_login_bonuses (id, player_id, login_bonus_id, received_count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
				for (int i = 0; i < (int) objs.Length; i++)
				{
					BasePlayerLoginBonuses basePlayerLoginBonuse = objs[i];
					sQLiteQuery.Bind(basePlayerLoginBonuse.Id());
					sQLiteQuery.Step();
					// Reset and ClearBindings let the prepared statements be reused on the next
					// loop pass.
					sQLiteQuery.Reset();
					sQLiteQuery.ClearBindings();
					sQLiteQuery1.Bind(basePlayerLoginBonuse.Id());
					sQLiteQuery1.Bind(basePlayerLoginBonuse.PlayerId());
					sQLiteQuery1.Bind(basePlayerLoginBonuse.LoginBonusId());
					sQLiteQuery1.Bind(basePlayerLoginBonuse.ReceivedCount());
					sQLiteQuery1.Bind(basePlayerLoginBonuse.CreatedAt());
					sQLiteQuery1.Bind(basePlayerLoginBonuse.UpdatedAt());
					sQLiteQuery1.Step();
					sQLiteQuery1.Reset();
					sQLiteQuery1.ClearBindings();
					if (progless != null)
					{
						progless();
					}
				}
				sQLiteQuery.Release();
				sQLiteQuery1.Release();
				// If any row fails, the whole batch rolls back, including rows already written.
				con.Commit();
			}
			catch (Exception exception)
			{
				con.RollBack();
				if (flag)
				{
					con.Close(true);
				}
				throw exception;
			}
			if (flag)
			{
				con.Close(false);
			}
		}
	}

	public static void DoDelete(BasePlayerLoginBonuses obj, SQLiteConnection con = null)
	{
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		con.BeginTransaction();
		try
		{
			SQLiteQuery sQLiteQuery = new SQLiteQuery(con, "DELETE FROM player_login_bonuses WHERE id = ?");
			sQLiteQuery.Bind(obj.Id());
			sQLiteQuery.Step();
			sQLiteQuery.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (flag)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (flag)
		{
			con.Close(false);
		}
	}

	/// <summary>
	/// Removes every row but leaves EntityCache entries and the RETRIEVE_ALL id list as they were.
	/// </summary>
	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool flag = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			flag = true;
		}
		con.BeginTransaction();
		try
		{
			SQLiteQuery sQLiteQuery = new SQLiteQuery(con, "DELETE FROM player_login_bonuses");
			sQLiteQuery.Step();
			sQLiteQuery.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (flag)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (flag)
		{
			con.Close(false);
		}
	}
}
