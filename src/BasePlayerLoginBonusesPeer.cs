/*
 * Reads and writes player_login_bonuses rows for PlayerLoginBonuses entities over SQLite, with
 * EntityCache in front of the read paths. Cached reads check single ids or id lists first, then
 * fetch only the misses with one IN query and store what comes back; the WithoutCache variants go
 * straight to the table. The write methods wrap each statement in a transaction and leave the
 * cache alone, which is why the entity's Delete evicts the object itself. Every method takes an
 * optional connection; when none is given, it opens one and closes it before returning or
 * rethrowing.
 */
using System;
using System.Collections.Generic;

public class BasePlayerLoginBonusesPeer : EntityPeerBase<PlayerLoginBonuses>
{
	public BasePlayerLoginBonusesPeer()
	{
	}

	public static PlayerLoginBonuses RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		PlayerLoginBonuses playerLoginBonuses = EntityCache.EntityForKey<PlayerLoginBonuses>(pk);
		// Only non-null results are cached, so an id with no row queries the table on every call.
		if (playerLoginBonuses == null)
		{
			playerLoginBonuses = BasePlayerLoginBonusesPeer.RetrieveByPKWithoutCache(pk, con);
			if (playerLoginBonuses != null)
			{
				EntityCache.SetEntityForKey<PlayerLoginBonuses>(playerLoginBonuses, pk);
			}
		}
		return playerLoginBonuses;
	}

	public static PlayerLoginBonuses RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		PlayerLoginBonuses playerLoginBonuses = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_login_bonuses WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		playerLoginBonuses = EntityPeerBase<PlayerLoginBonuses>.Fetch(qr);
		qr.Release();
		if (shouldClose)
		{
			con.Close(false);
		}
		return playerLoginBonuses;
	}

	public static List<PlayerLoginBonuses> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		List<PlayerLoginBonuses> playerLoginBonuseses;
		// A null or empty id array returns an empty list without touching the cache or opening a
		// connection.
		if (pks == null)
		{
			playerLoginBonuseses = new List<PlayerLoginBonuses>();
		}
		else if ((int) pks.Length > 0)
		{
			List<PlayerLoginBonuses> playerLoginBonuses = new List<PlayerLoginBonuses>();
			List<ulong> nonCachedPKs = new List<ulong>();
			// Cache hits go into the result in input order, and misses are collected for one
			// batched query. For example, pks [5, 3, 9] with only 3 cached gives [3], followed by
			// 5 and 9 in whatever order the IN query returns them.
			for (int i = 0; i < (int) pks.Length; i++)
			{
				ulong pk = pks[i];
				PlayerLoginBonuses playerLoginBonus = EntityCache.EntityForKey<PlayerLoginBonuses>(pk);
				if (playerLoginBonus != null)
				{
					playerLoginBonuses.Add(playerLoginBonus);
				}
				else
				{
					nonCachedPKs.Add(pk);
				}
			}
			// When every id was cached, nonCachedPKs is empty and the callee returns an empty list
			// without a query. Ids that have no row are simply absent from the result.
			List<PlayerLoginBonuses> retList = BasePlayerLoginBonusesPeer.RetrieveByPKsWithoutCache(nonCachedPKs.ToArray(), con);
			playerLoginBonuses.AddRange(retList);
			foreach (PlayerLoginBonuses rec in retList)
			{
				EntityCache.SetEntityForKey<PlayerLoginBonuses>(rec, rec.Id());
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
			bool shouldClose = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				shouldClose = true;
			}
			// Ids are written into the SQL as decimal text rather than bound; for example, [1, 2,
			// 3] becomes id IN (1,2,3). The statement has no ORDER BY.
			string[] strArrays = Array.ConvertAll<ulong, string>(pks, (ulong i) => Convert.ToString(i));
			SQLiteQuery qr = new SQLiteQuery(con, string.Concat("SELECT * FROM player_login_bonuses WHERE id IN (", string.Join(",", strArrays), ") ;"));
			List<PlayerLoginBonuses> playerLoginBonuses = EntityPeerBase<PlayerLoginBonuses>.FetchAll(qr);
			qr.Release();
			qr = null;
			if (shouldClose)
			{
				con.Close(false);
			}
			playerLoginBonuseses = playerLoginBonuses;
		}
		return playerLoginBonuseses;
	}

	public static List<PlayerLoginBonuses> RetrieveAll(SQLiteConnection con = null)
	{
		// The cached id list is reused as-is, so rows inserted after it was built are
		// not seen until that cache key is cleared.
		ulong[] ullArrays = EntityCache.PrimaryKeyArrayForKey<PlayerLoginBonuses>(BasePlayerLoginBonusesPeer.RETRIEVE_ALL_CACHE_KEY);
		if (ullArrays == null)
		{
			bool shouldClose = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				shouldClose = true;
			}
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM player_login_bonuses ;");
			while (qr.Step())
			{
				pkList.Add((ulong) qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			ullArrays = pkList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerLoginBonuses>(ullArrays, BasePlayerLoginBonusesPeer.RETRIEVE_ALL_CACHE_KEY);
			if (shouldClose)
			{
				con.Close(false);
				// con is nulled after closing, so RetrieveByPKs below opens its own connection
				// instead of using the closed one; a caller-supplied connection is passed through
				// and left open.
				con = null;
			}
		}
		List<PlayerLoginBonuses> playerLoginBonuses = BasePlayerLoginBonusesPeer.RetrieveByPKs(ullArrays, con);
		// Sorting by id is needed because RetrieveByPKs places cached entries before fetched ones.
		playerLoginBonuses.Sort((PlayerLoginBonuses a, PlayerLoginBonuses b) => a.Id().CompareTo(b.Id()));
		return playerLoginBonuses;
	}

	public static List<PlayerLoginBonuses> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		// Neither reads nor fills the cache; ORDER BY id returns rows in the same order that
		// RetrieveAll sorts to.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM player_login_bonuses ORDER BY id ;");
		List<PlayerLoginBonuses> playerLoginBonuses = EntityPeerBase<PlayerLoginBonuses>.FetchAll(qr);
		qr.Release();
		qr = null;
		if (shouldClose)
		{
			con.Close(false);
		}
		return playerLoginBonuses;
	}

	public static void DoInsert(BasePlayerLoginBonuses obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		try
		{
			// The bind order must match the column list, and the row keeps the object's own id.
			SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO player_login_bonuses (id, player_id, login_bonus_id, received_count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.LoginBonusId());
			qr.Bind(obj.ReceivedCount());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (shouldClose)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (shouldClose)
		{
			con.Close(false);
		}
	}

	public static void DoUpdate(BasePlayerLoginBonuses obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		try
		{
			SQLiteQuery qr = new SQLiteQuery(con, "UPDATE player_login_bonuses SET player_id = ?, login_bonus_id = ?, received_count = ?, created_at = ?, updated_at = ? WHERE id = ?");
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.LoginBonusId());
			qr.Bind(obj.ReceivedCount());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			// The id is bound last because its placeholder is in the WHERE clause, after the five
			// SET values.
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (shouldClose)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (shouldClose)
		{
			con.Close(false);
		}
	}

	public static void DoUpsert(BasePlayerLoginBonuses obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		try
		{
			// INSERT OR REPLACE lets this write a row whether or not the id already exists; the
			// entity's Replace relies on that.
			SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO player_login_bonuses (id, player_id, login_bonus_id, received_count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.LoginBonusId());
			qr.Bind(obj.ReceivedCount());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (shouldClose)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (shouldClose)
		{
			con.Close(false);
		}
	}

	public static void DoUpsert(BasePlayerLoginBonuses[] objs, SQLiteConnection con = null, Action progless = null)
	{
		// A null or empty array does nothing, not even opening a connection.
		if (objs != null && (int) objs.Length > 0)
		{
			bool shouldClose = false;
			if (con == null)
			{
				con = DataBaseManager.Instance.GetConnection();
				shouldClose = true;
			}
			con.BeginTransaction();
			try
			{
				// Both statements are prepared once and reused for each object via Reset and
				// ClearBindings; deleting first and then inserting has the effect of an upsert for
				// each id.
				SQLiteQuery deleteQr = new SQLiteQuery(con, "DELETE FROM player_login_bonuses WHERE id = ?");
				SQLiteQuery upsertQr = new SQLiteQuery(con, "INSERT INTO player_login_bonuses (id, player_id, login_bonus_id, received_count, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
				for (int i = 0; i < (int) objs.Length; i++)
				{
					BasePlayerLoginBonuses obj = objs[i];
					deleteQr.Bind(obj.Id());
					deleteQr.Step();
					deleteQr.Reset();
					deleteQr.ClearBindings();
					upsertQr.Bind(obj.Id());
					upsertQr.Bind(obj.PlayerId());
					upsertQr.Bind(obj.LoginBonusId());
					upsertQr.Bind(obj.ReceivedCount());
					upsertQr.Bind(obj.CreatedAt());
					upsertQr.Bind(obj.UpdatedAt());
					upsertQr.Step();
					upsertQr.Reset();
					upsertQr.ClearBindings();
					// progless is invoked once per written object, so after a full batch it has
					// run objs.Length times. An exception partway through rolls back every row of
					// the batch, including rows already reported.
					if (progless != null)
					{
						progless();
					}
				}
				deleteQr.Release();
				upsertQr.Release();
				con.Commit();
			}
			catch (Exception exception)
			{
				con.RollBack();
				if (shouldClose)
				{
					con.Close(true);
				}
				throw exception;
			}
			if (shouldClose)
			{
				con.Close(false);
			}
		}
	}

	public static void DoDelete(BasePlayerLoginBonuses obj, SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		try
		{
			// Deletes by id only; the object and the cache are left unchanged, so callers that
			// want eviction go through the entity's Delete.
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM player_login_bonuses WHERE id = ?");
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (shouldClose)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (shouldClose)
		{
			con.Close(false);
		}
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool shouldClose = false;
		if (con == null)
		{
			con = DataBaseManager.Instance.GetConnection();
			shouldClose = true;
		}
		con.BeginTransaction();
		try
		{
			// Empties the table but leaves EntityCache and the cached RetrieveAll id list
			// untouched, so cached reads can still return removed rows until those entries are
			// cleared.
			SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM player_login_bonuses");
			qr.Step();
			qr.Release();
			con.Commit();
		}
		catch (Exception exception)
		{
			con.RollBack();
			if (shouldClose)
			{
				con.Close(true);
			}
			throw exception;
		}
		if (shouldClose)
		{
			con.Close(false);
		}
	}
}
