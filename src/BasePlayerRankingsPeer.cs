/*
 * Runs the SQL for the player_rankings table and sits between BasePlayerRankings objects and
 * EntityCache. Reads check the cache by id first and fall back to SELECT statements through Fetch
 * and FetchAll. They store what they load back in the cache, while the WithoutCache variants query
 * the database only and leave the cache alone. Writes bind the object's getters positionally, in
 * the same order as the column list, inside a transaction. Methods that open a connection close it
 * themselves, passing true after a rollback and false otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class BasePlayerRankingsPeer : EntityPeerBase<PlayerRankings>
{
    /// <summary>
    /// Turns each id into its decimal text for the IN list built in RetrieveByPKsWithoutCache.
    /// </summary>
    private static Converter<ulong, string> conIntString = delegate(ulong i) { return i.ToString(); };
	/// <summary>
	/// Orders by ascending Id; RetrieveAll needs it because RetrieveByPKs returns cache hits before
	/// freshly loaded rows.
	/// </summary>
	private static Comparison<PlayerRankings> comparePK = delegate(PlayerRankings a, PlayerRankings b) { return a.Id().CompareTo(b.Id()); };

	public static PlayerRankings RetrieveByPK(ulong pk, SQLiteConnection con = null)
	{
		// A miss falls through to the database. A null result is not cached, so looking up an
		// absent id queries the database every time.
		PlayerRankings obj = EntityCache.EntityForKey<PlayerRankings> (pk);
		if (obj == null) {
			obj = RetrieveByPKWithoutCache (pk, con);
			if (obj != null) {
				EntityCache.SetEntityForKey<PlayerRankings> (obj, pk);
			}
		}

		return obj;
	}

	public static PlayerRankings RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
	{
		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			isManaged = true;
		}

		PlayerRankings obj = null;

		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_rankings WHERE id = ? LIMIT 1 ;");
		qr.Bind (pk);
		obj = Fetch (qr);
		qr.Release ();

		if (isManaged) {
			con.Close (false);
		}

		return obj;
	}

	public static List<PlayerRankings> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length == 0) {
			return new List<PlayerRankings> ();
		}
		// Cache hits come first in the order of pks, then rows loaded from the database, and ids
		// with no row are left out. Example: pks [5,3,5] with only 3 cached puts 3 first; 5 is
		// missing twice, the IN list (5,5) returns one row, so the result is [3,5]. A cached id
		// listed twice would appear twice.
		List<PlayerRankings> objs = new List<PlayerRankings> ();
		List<ulong> missingPKs = new List<ulong> ();

		foreach (ulong pk in pks) {
			PlayerRankings obj = EntityCache.EntityForKey<PlayerRankings> (pk);
			if (obj != null) {
				objs.Add(obj);
			} else {
				missingPKs.Add(pk);
			}
		}

		// Called even when every id was cached; the empty array returns an empty list without
		// opening a connection.
		List<PlayerRankings> tempObjs = RetrieveByPKsWithoutCache (missingPKs.ToArray(), con);
		objs.AddRange(tempObjs);
		foreach (PlayerRankings obj2 in tempObjs) {
			EntityCache.SetEntityForKey<PlayerRankings> (obj2, obj2.Id());
		}

		return objs;
	}

	public static List<PlayerRankings> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
	{
		if (pks == null || pks.Length == 0) {
			return new List<PlayerRankings> ();
		}

		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			isManaged = true;
		}

		string[] pkStrings = Array.ConvertAll(pks, conIntString);

		// The ids go into the SQL text rather than as bound parameters, and ulong.ToString yields
		// only digits, so [7,12] becomes IN (7,12). There is no ORDER BY, so rows come back in
		// whatever order SQLite picks.
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_rankings WHERE id IN (" + string.Join(",", pkStrings) + ") ;");
		List<PlayerRankings> objs = FetchAll (qr);
		qr.Release ();
		qr = null;

		if (isManaged) {
			con.Close (false);
		}

		return objs;
	}

	public static List<PlayerRankings> RetrieveAll(SQLiteConnection con = null)
	{
		// The list of all ids is cached under RETRIEVE_ALL_CACHE_KEY. Rows inserted
		// after it was cached do not show up until that entry changes.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<PlayerRankings> (RETRIEVE_ALL_CACHE_KEY);

		// Only on a cache miss is the id list read from the table; it is then cached for later
		// calls.
		if (pks == null) {
			bool needsClose = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				needsClose = true;
			}

			List<ulong> tempList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM player_rankings ;");
			while (qr.Step()) {
				tempList.Add((ulong)qr.GetLongInteger("id"));
			}
			qr.Release();
			qr = null;
			pks = tempList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<PlayerRankings>(pks, RETRIEVE_ALL_CACHE_KEY);

			if (needsClose) {
				// The connection opened here is closed before RetrieveByPKs runs, and setting con
				// to null makes that method fetch its own instead of receiving a closed one.
				con.Close(false);
				con = null;
			}
		}
		List<PlayerRankings> objs = RetrieveByPKs (pks, con);
		objs.Sort(comparePK);
		return objs;
	}

	public static List<PlayerRankings> RetrieveAllWithoutCache(SQLiteConnection con = null)
	{
		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection ();
			isManaged = true;
		}

		// Sorted by the database; nothing is read from or put into the cache.
		SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM player_rankings ORDER BY id ;");
		List<PlayerRankings> objs = FetchAll (qr);
		qr.Release ();
		qr = null;

		if (isManaged) {
			con.Close (false);
		}

		return objs;
	}

	public static void DoInsert(BasePlayerRankings obj, SQLiteConnection con= null)
	{
		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isManaged = true;
		}

		con.BeginTransaction();
		try {
			// Bind takes no index, so placeholders are filled in call order and the Bind sequence
			// must match the column list.
			SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO player_rankings (id, date, rank, rank_type, value, player_id, player_name, player_unit_id, player_unit_character_id, player_unit_level, player_unit_rarity, player_unit_element) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			qr.Bind (obj.Id());
			qr.Bind (obj.Date());
			qr.Bind (obj.Rank());
			qr.Bind (obj.RankType());
			qr.Bind (obj.Value());
			qr.Bind (obj.PlayerId());
			qr.Bind(obj.PlayerName());
			qr.Bind (obj.PlayerUnitId());
			qr.Bind (obj.PlayerUnitCharacterId());
			qr.Bind (obj.PlayerUnitLevel());
			qr.Bind (obj.PlayerUnitRarity());
			qr.Bind (obj.PlayerUnitElement());
			qr.Step();

			qr.Release();
			con.Commit();

		} catch (Exception ex) {
			con.RollBack ();
			if (isManaged) {
				con.Close (true);
			}
			throw ex;
		}

		if (isManaged) {
			con.Close (false);
		}
	}

	public static void DoUpdate(BasePlayerRankings obj, SQLiteConnection con= null)
	{
		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isManaged = true;
		}

		con.BeginTransaction();
		try {
			SQLiteQuery qr = new SQLiteQuery (con, "UPDATE player_rankings SET date = ?, rank = ?, rank_type = ?, value = ?, player_id = ?, player_name = ?, player_unit_id = ?, player_unit_character_id = ?, player_unit_level = ?, player_unit_rarity = ?, player_unit_element = ? WHERE id = ?");
			qr.Bind (obj.Date());
			qr.Bind (obj.Rank());
			qr.Bind (obj.RankType());
			qr.Bind (obj.Value());
			qr.Bind (obj.PlayerId());
			qr.Bind(obj.PlayerName());
			qr.Bind (obj.PlayerUnitId());
			qr.Bind (obj.PlayerUnitCharacterId());
			qr.Bind (obj.PlayerUnitLevel());
			qr.Bind (obj.PlayerUnitRarity());
			qr.Bind (obj.PlayerUnitElement());
			// Id is bound last because the WHERE placeholder follows the eleven SET placeholders.
			qr.Bind (obj.Id());
			qr.Step();

			qr.Release();
			con.Commit();

		} catch (Exception ex) {
			con.RollBack ();
			if (isManaged) {
				con.Close (true);
			}
			throw ex;
		}

		if (isManaged) {
			con.Close (false);
		}
	}

	public static void DoUpsert(BasePlayerRankings obj, SQLiteConnection con = null)
	{
		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isManaged = true;
		}

		con.BeginTransaction();
		try {
			// With INSERT OR REPLACE, when the new row conflicts with an existing one on a unique
			// key, SQLite deletes that row and inserts this one, so every column is overwritten.
			SQLiteQuery qr = new SQLiteQuery (con, "INSERT OR REPLACE INTO player_rankings (id, date, rank, rank_type, value, player_id, player_name, player_unit_id, player_unit_character_id, player_unit_level, player_unit_rarity, player_unit_element) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
			qr.Bind (obj.Id());
			qr.Bind (obj.Date());
			qr.Bind (obj.Rank());
			qr.Bind (obj.RankType());
			qr.Bind (obj.Value());
			qr.Bind (obj.PlayerId());
			qr.Bind(obj.PlayerName());
			qr.Bind (obj.PlayerUnitId());
			qr.Bind (obj.PlayerUnitCharacterId());
			qr.Bind (obj.PlayerUnitLevel());
			qr.Bind (obj.PlayerUnitRarity());
			qr.Bind (obj.PlayerUnitElement());
			qr.Step();

			qr.Release();

			con.Commit();

		} catch (Exception ex) {
			con.RollBack ();
			if (isManaged) {
				con.Close (true);
			}
			throw ex;
		}

		if (isManaged) {
			con.Close (false);
		}
	}

	public static void DoUpsert(BasePlayerRankings[] objs, SQLiteConnection con = null, Action progless = null)
	{
		// Nothing to write: returns before taking a connection or opening a transaction.
		if (objs == null || objs.Length == 0) {
			return;
		}

		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isManaged = true;
		}

		con.BeginTransaction();
		try {
			// Both statements are prepared once and reused for every object; each id is deleted
			// first so the plain INSERT writes a fresh row.
			SQLiteQuery qr1 = new SQLiteQuery(con, "DELETE FROM player_rankings WHERE id = ?");
			SQLiteQuery qr2 = new SQLiteQuery(con, "INSERT INTO player_rankings (id, date, rank, rank_type, value, player_id, player_name, player_unit_id, player_unit_character_id, player_unit_level, player_unit_rarity, player_unit_element) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

			// One transaction covers the whole array, so a failure on any object rolls back all of
			// them. If the array holds an id twice, the later entry wins because it deletes the
			// row the earlier one inserted.
			for (int i = 0; i < objs.Length; i++) {
				BasePlayerRankings obj = objs[i];
				qr1.Bind (obj.Id());
				qr1.Step();
				// Reset and ClearBindings let the next object's Bind calls start again from the
				// first placeholder.
				qr1.Reset();
				qr1.ClearBindings();

				qr2.Bind (obj.Id());
				qr2.Bind (obj.Date());
				qr2.Bind (obj.Rank());
				qr2.Bind (obj.RankType());
				qr2.Bind (obj.Value());
				qr2.Bind (obj.PlayerId());
				qr2.Bind(obj.PlayerName());
				qr2.Bind (obj.PlayerUnitId());
				qr2.Bind (obj.PlayerUnitCharacterId());
				qr2.Bind (obj.PlayerUnitLevel());
				qr2.Bind (obj.PlayerUnitRarity());
				qr2.Bind (obj.PlayerUnitElement());
				qr2.Step();
				qr2.Reset();
				qr2.ClearBindings();

				// progless, if given, runs once per object after its row is written; for example,
				// 4 objects give 4 calls.
				if (progless != null) {
					progless();
				}
			}

			qr1.Release();
			qr2.Release();
			con.Commit();

		} catch (Exception ex) {
			con.RollBack ();
			if (isManaged) {
				con.Close (true);
			}
			throw ex;
		}

		if (isManaged) {
			con.Close (false);
		}
	}

	public static void DoDelete(BasePlayerRankings obj, SQLiteConnection con = null)
	{
		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isManaged = true;
		}

		con.BeginTransaction();
		try {
			// Deleting an id that has no row affects nothing. The cache is not touched here;
			// BasePlayerRankings.Delete does that.
			SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_rankings WHERE id = ?");
			qr.Bind (obj.Id());
			qr.Step();

			qr.Release();
			con.Commit();

		} catch (Exception ex) {
			con.RollBack ();
			if (isManaged) {
				con.Close (true);
			}
			throw ex;
		}

		if (isManaged) {
			con.Close (false);
		}
	}

	public static void DoDeleteAll(SQLiteConnection con = null)
	{
		bool isManaged = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isManaged = true;
		}

		con.BeginTransaction();
		try {
			// Clears the table only; cached entities and the cached RetrieveAll id list stay as
			// they are.
			SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM player_rankings");
			qr.Step();

			qr.Release();
			con.Commit();

		} catch (Exception ex) {
			con.RollBack ();
			if (isManaged) {
				con.Close (true);
			}
			throw ex;
		}

		if (isManaged) {
			con.Close (false);
		}
	}
}
