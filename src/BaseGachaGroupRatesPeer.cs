/*
 * Runs the SQL for the gacha_group_rates table: reads by one id, by a list of ids or for the whole
 * table, and writes single rows or batches. The cached reads consult EntityCache first and store
 * what they load, while the WithoutCache variants skip the cache. Every method takes an optional
 * connection. A method that has to open its own connection through DataBaseManager closes it
 * again, both on success and after a rollback. Each write runs inside its own BeginTransaction and
 * Commit and rethrows any error after RollBack.
 */
using System;
using System.Collections.Generic;

public class BaseGachaGroupRatesPeer : EntityPeerBase<GachaGroupRates>
{
		public static GachaGroupRates RetrieveByPK (ulong pk, SQLiteConnection con = null)
		{
				// Cache is checked first; a cached entity is returned even if the row has since
				// changed or been deleted other than through Delete.
				var e = EntityCache.EntityForKey<GachaGroupRates> (pk);
				if (e == null) {
						// A missing row is not cached, so repeated lookups of an absent id query
						// the table each time.
						e = RetrieveByPKWithoutCache (pk, con);
						if (e != null) {
								EntityCache.SetEntityForKey (e, pk);
						}
				}
				return e;
		}

		public static GachaGroupRates RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
		{
				var ownConnection = false;
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						ownConnection = true;
				}
		
				var ret = default(GachaGroupRates);
				// The id is bound to the placeholder rather than written into the SQL text.
				var query = new SQLiteQuery (con, "SELECT * FROM gacha_group_rates WHERE id = ? LIMIT 1 ;");
				query.Bind (pk);
				ret = EntityPeerBase<GachaGroupRates>
						.Fetch (query);
				query.Release ();
		
				if (ownConnection) {
						con.Close (false);
				}
		
				return ret;
		}

		public static List<GachaGroupRates> RetrieveByPKs (ulong[] pks, SQLiteConnection con = null)
		{
				// Null or empty input returns an empty list without touching the cache or a
				// connection.
				if (pks == null || pks.Length <= 0) {
						return new List<GachaGroupRates> ();
				}
				var ret = new List<GachaGroupRates> ();
				var noHitPks = new List<ulong> ();
				
				// Cache hits are added first, in input order, and rows loaded from the table
				// follow, so the result is not in input order: for ids [3, 7, 5] with only 7
				// cached, the list starts with 7. Ids found in neither the cache nor the table are
				// left out, and an id repeated in the input appears more than once if it is
				// cached.
				foreach (var pk in pks) {
						var e = EntityCache.EntityForKey<GachaGroupRates> (pk);
						if (e != null) {
								ret.Add (e);
						} else {
								noHitPks.Add (pk);
						}
				}
				// When every id was cached, noHitPks is empty and the call returns an empty list
				// without opening a connection.
				var noHits = RetrieveByPKsWithoutCache (noHitPks.ToArray (), con);
				ret.AddRange (noHits);
				
				foreach (var yetCreated in noHits) {
						EntityCache.SetEntityForKey (yetCreated, yetCreated.Id ());
				}
				
				return ret;
		}

		public static List<GachaGroupRates> RetrieveByPKsWithoutCache (ulong[] pks, SQLiteConnection con = null)
		{
				if (pks == null || pks.Length <= 0) {
						return new List<GachaGroupRates> ();
				}
				var ownConnection = false;
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						ownConnection = true;
				}

				// The ids are written into the IN list as decimal text, so [3, 5] gives WHERE id
				// IN (3,5). Without ORDER BY, the rows come back in whatever order the database
				// returns them.
				var pksStrings = Array.ConvertAll (pks, new Converter<ulong, string> (delegate (ulong i) { return i.ToString (); }));
				var query = new SQLiteQuery (con, "SELECT * FROM gacha_group_rates WHERE id IN (" + string.Join (",", pksStrings) + ") ;");
				var ret = EntityPeerBase<GachaGroupRates>.FetchAll (query);
				query.Release ();
				query = null;
		
				if (ownConnection) {
						con.Close (false);
				}
		
				return ret;
		}

		public static List<GachaGroupRates> RetrieveAll (SQLiteConnection con = null)
		{
				// Caches the id list rather than the rows; later inserts are not seen
				// until this key is replaced.
				var pks = EntityCache.PrimaryKeyArrayForKey<GachaGroupRates> (RETRIEVE_ALL_CACHE_KEY);
				// Only a null array triggers the id query; a cached array, even an empty one, is
				// used as it is.
				if (pks == null) {
						var ownConnection = false;
						if (con == null) {
								con = DataBaseManager.Instance.GetConnection ();
								ownConnection = true;
						}

						var pkList = new List<ulong> ();
						var query = new SQLiteQuery (con, "SELECT id FROM gacha_group_rates ;");
						while (query.Step ()) {
							pkList.Add ((ulong)query.GetLongInteger ("id"));
						}
						query.Release ();
						query = null;

						pks = pkList.ToArray ();
						EntityCache.SetPrimaryKeyArrayForKey<GachaGroupRates> (pks, RETRIEVE_ALL_CACHE_KEY);

						if (ownConnection) {
								con.Close (false);
								// con is cleared after closing so that RetrieveByPKs below opens
								// its own connection instead of using the closed one.
								con = null;
						}
				}
				// Sorting by id gives a stable order, since RetrieveByPKs puts cached entities
				// before loaded ones.
				var ret = RetrieveByPKs (pks, con);
				ret.Sort ((a, b) => a.Id ().CompareTo (b.Id ()));
				return ret;
		}

		public static List<GachaGroupRates> RetrieveAllWithoutCache (SQLiteConnection con = null)
		{
				var ownConnection = false;
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						ownConnection = true;
				}

				// Neither reads from nor writes to EntityCache; ORDER BY returns the rows in id
				// order directly.
				var query = new SQLiteQuery (con, "SELECT * FROM gacha_group_rates ORDER BY id ;");
				var ret = EntityPeerBase<GachaGroupRates>.FetchAll (query);
				query.Release ();
				query = null;
		
				if (ownConnection) {
						con.Close (false);
				}
		
				return ret;
		}
		public static void DoInsert (BaseGachaGroupRates obj, SQLiteConnection con = null)
		{
				var ownConnection = false;
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						ownConnection = true;
				}

				con.BeginTransaction ();
				
				try {
						// The Bind calls must follow the column order of the statement. If the
						// table rejects the insert, the error is rethrown after RollBack.
						var query = new SQLiteQuery (con, "INSERT INTO gacha_group_rates (id, gacha_id, gacha_group, rate, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
						query.Bind (obj.Id ());
						query.Bind (obj.GachaId ());
						query.Bind (obj.GachaGroup ());
						query.Bind (obj.Rate ());
						query.Bind (obj.StartsAt ());
						query.Bind (obj.EndsAt ());
						query.Bind (obj.CreatedAt ());
						query.Bind (obj.UpdatedAt ());
						query.Step ();
						query.Release ();
						con.Commit ();
				} catch (Exception ex) {
						con.RollBack ();
						if (ownConnection) {
								con.Close (true);
						}
						throw ex;
				}

				if (ownConnection) {
						con.Close (false);
				}
		}

		public static void DoUpdate (BaseGachaGroupRates obj, SQLiteConnection con = null)
		{
				var ownConnection = false;
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						ownConnection = true;
				}

				con.BeginTransaction ();

				try {
						var query = new SQLiteQuery (con, "UPDATE gacha_group_rates SET gacha_id = ?, gacha_group = ?, rate = ?, starts_at = ?, ends_at = ?, created_at = ?, updated_at = ? WHERE id = ?");
						query.Bind (obj.GachaId ());
						query.Bind (obj.GachaGroup ());
						query.Bind (obj.Rate ());
						query.Bind (obj.StartsAt ());
						query.Bind (obj.EndsAt ());
						query.Bind (obj.CreatedAt ());
						query.Bind (obj.UpdatedAt ());
						// Id is bound last because its placeholder sits in the WHERE clause after
						// the seven SET values. The number of changed rows is not checked, so an
						// id absent from the table changes nothing and raises no error.
						query.Bind (obj.Id ());
						query.Step ();
						query.Release ();
						con.Commit ();
				} catch (Exception ex) {
						con.RollBack ();
						if (ownConnection) {
								con.Close (true);
						}
						throw ex;
				}

				if (ownConnection) {
						con.Close (false);
				}
		}

		public static void DoUpsert (BaseGachaGroupRates obj, SQLiteConnection con = null)
		{
				var ownConnection = false;
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						ownConnection = true;
				}

				con.BeginTransaction ();
				
				try {
						// INSERT OR REPLACE lets SQLite remove a row that conflicts on a unique
						// constraint before inserting, so the same call serves new and existing
						// ids.
						var query = new SQLiteQuery (con, "INSERT OR REPLACE INTO gacha_group_rates (id, gacha_id, gacha_group, rate, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
						query.Bind (obj.Id ());
						query.Bind (obj.GachaId ());
						query.Bind (obj.GachaGroup ());
						query.Bind (obj.Rate ());
						query.Bind (obj.StartsAt ());
						query.Bind (obj.EndsAt ());
						query.Bind (obj.CreatedAt ());
						query.Bind (obj.UpdatedAt ());
						query.Step ();
						query.Release ();
						con.Commit ();
				} catch (Exception ex) {
						con.RollBack ();
						if (ownConnection) {
								con.Close (true);
						}
						throw ex;
				}

				if (ownConnection) {
						con.Close (false);
				}
		}

		public static void DoUpsert (BaseGachaGroupRates[] objs, SQLiteConnection con = null, Action progless = null)
		{
				// Null or empty input returns before a connection is taken.
				if (objs == null || objs.Length <= 0) {
						return;				}

				var ownConnection = false;
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						ownConnection = true;
				}
				
				con.BeginTransaction ();
				
				try {
						// Both statements are prepared once and reused; Reset and ClearBindings
						// after each Step make them ready for the next object's values.
						var deleteQuery = new SQLiteQuery (con, "DELETE FROM gacha_group_rates WHERE id = ?");
						var insertQuery = new SQLiteQuery (con, "INSERT INTO gacha_group_rates (id, gacha_id, gacha_group, rate, starts_at, ends_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?)");
						
						// All objects share one transaction, so an error on any of them also rolls
						// back the rows written for earlier ones. Entity flags and EntityCache are
						// not updated here.
						for (int i = 0; i < objs.Length; ++i) {
								var obj = objs [i];
								deleteQuery.Bind (obj.Id ());
								deleteQuery.Step ();
								deleteQuery.Reset ();
								deleteQuery.ClearBindings ();

								insertQuery.Bind (obj.Id ());
								insertQuery.Bind (obj.GachaId ());
								insertQuery.Bind (obj.GachaGroup ());
								insertQuery.Bind (obj.Rate ());
								insertQuery.Bind (obj.StartsAt ());
								insertQuery.Bind (obj.EndsAt ());
								insertQuery.Bind (obj.CreatedAt ());
								insertQuery.Bind (obj.UpdatedAt ());
								insertQuery.Step ();
								insertQuery.Reset ();
								insertQuery.ClearBindings ();
								// progless is invoked once per object after its row is written, so
								// three objects give three calls.
								if (progless != null) {
										progless ();
								}
						}
						
						deleteQuery.Release ();
						insertQuery.Release ();
						con.Commit ();
				} catch (Exception ex) {
						con.RollBack ();
						if (ownConnection) {
								con.Close (true);
						}
						throw ex;
				}
				
				if (ownConnection) {
						con.Close (false);
				}
		}

	public static void DoDelete (BaseGachaGroupRates obj, SQLiteConnection con = null)
	{
			var ownConnection = false;
			if (con == null) {
					con = DataBaseManager.Instance.GetConnection ();
					ownConnection = true;
			}

			con.BeginTransaction ();
			
			try {
					var query = new SQLiteQuery (con, "DELETE FROM gacha_group_rates WHERE id = ?");
					// Only the row is removed; EntityCache and the object's flags are left to the
					// caller, as BaseGachaGroupRates.Delete does.
					query.Bind (obj.Id ());
					query.Step ();
					query.Release ();
					con.Commit ();
			} catch (Exception ex) {
					con.RollBack ();
					if (ownConnection) {
							con.Close (true);
					}
					throw ex;
			}
			
			if (ownConnection) {
					con.Close (false);
			}
	}

	public static void DoDeleteAll (SQLiteConnection con = null)
	{
			var ownConnection = false;
			if (con == null) {
					con = DataBaseManager.Instance.GetConnection ();
					ownConnection = true;
			}

			con.BeginTransaction ();
			
			try {
					// Every row is removed, but EntityCache is not cleared, so cached entities and
					// the id list cached by RetrieveAll stay in place.
					var query = new SQLiteQuery (con, "DELETE FROM gacha_group_rates");
					query.Step ();
					query.Release ();
					con.Commit ();
			} catch (Exception ex) {
					con.RollBack ();
					if (ownConnection) {
							con.Close (true);
					}
					throw ex;
			}
			
			if (ownConnection) {
					con.Close (false);
			}
	}
}
