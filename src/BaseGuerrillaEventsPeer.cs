/*
 * Reads and writes guerrilla_events rows as GuerrillaEvents objects, with EntityCache in front of
 * the reads. The cached lookups check the cache key by key, send the misses to the matching
 * WithoutCache query and store what comes back; RetrieveAll also caches the full id list. Every
 * method takes an optional connection: when none is passed it opens one from DataBaseManager and
 * closes it before returning, otherwise the caller keeps ownership. Each write runs its statement
 * inside a transaction and rolls back and rethrows on any exception. No write method touches
 * EntityCache.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using UnityEngine;

using MainDBTableKeyValue = System.UInt64;

public class BaseGuerrillaEventsPeer : EntityPeerBase<GuerrillaEvents>
{
		/// <summary>
		/// Returns the cached object when there is one. On a miss it queries the row and caches it
		/// only if a row came back, so a key with no row goes to the database on every call.
		/// </summary>
		public static GuerrillaEvents RetrieveByPK (ulong pk, SQLiteConnection con = null)
		{
				GuerrillaEvents obj = (GuerrillaEvents)EntityCache.EntityForKey<GuerrillaEvents>(pk);
				
				if (obj == null) {
						obj = RetrieveByPKWithoutCache (pk, con);
						if (obj != null) {
								EntityCache.SetEntityForKey<GuerrillaEvents> ((GuerrillaEvents)obj, pk);
						}
				}

				return obj;
		}
	
		public static GuerrillaEvents RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
		{
				// True only when this method opened the connection itself, so it closes only
				// connections it owns.
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
				
				GuerrillaEvents obj = null;
		
				SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM guerrilla_events WHERE id = ? LIMIT 1 ;");
				qr.Bind (pk);
		
				obj = EntityPeerBase<GuerrillaEvents>.Fetch (qr);
		
				qr.Release ();
				
				if (shouldCloseCon) {
						con.Close (false);
				} 
				return obj;
		}


		/// <summary>
		/// The result is not in pks order: cached hits come first, in pks order, then the rows
		/// fetched for the misses. Keys with no row are left out. A cached key repeated in pks
		/// appears once per repeat, but a repeated miss yields one row, because the IN query
		/// returns each row once.
		/// </summary>
		public static List<GuerrillaEvents> RetrieveByPKs (ulong[] pks, SQLiteConnection con = null)
		{
				if (pks == null || pks.Length <= 0) {
						return new List<GuerrillaEvents> ();
				}

				List<GuerrillaEvents> retLst = new List<GuerrillaEvents> ();
				List<ulong> noCache = new List<ulong> ();

				foreach (ulong pk in pks) {
						GuerrillaEvents obj = (GuerrillaEvents)EntityCache.EntityForKey<GuerrillaEvents>(pk);

						if (obj != null) {
								retLst.Add (obj);
						} else {
								noCache.Add (pk);
						}
				}

				// This runs even when every key hit the cache; the empty array makes it return at
				// once without opening a connection.
				List<GuerrillaEvents> additions = RetrieveByPKsWithoutCache (noCache.ToArray (), con);

				retLst.AddRange (additions);

				foreach (GuerrillaEvents obj in additions) {
						EntityCache.SetEntityForKey<GuerrillaEvents> (obj, obj.Id ());
				}

				return retLst;
		}

		public static List<GuerrillaEvents> RetrieveByPKsWithoutCache (ulong[] pks, SQLiteConnection con = null)
		{
				if (pks == null || pks.Length <= 0) {
						return new List<GuerrillaEvents> ();
				}

				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}

				// The ulong keys go into the SQL as decimal text; e.g. {3, 7} gives "id IN (3,7)".
				string[] bindStrings = Array.ConvertAll (pks, i => i.ToString ());

				SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM guerrilla_events WHERE id IN (" + String.Join (",", bindStrings) + ") ;");
		
				List<GuerrillaEvents> retLst = EntityPeerBase<GuerrillaEvents>.FetchAll (qr);

				qr.Release ();
				qr = null;
		
				if (shouldCloseCon) {
						con.Close (false);
				}

				return retLst;
		}

		public static List<GuerrillaEvents> RetrieveAll (SQLiteConnection con = null)
		{
				// The full key list is cached under RETRIEVE_ALL_CACHE_KEY. After the first call,
				// rows inserted elsewhere are not seen until that entry is cleared.
				ulong[] cachedPks = EntityCache.PrimaryKeyArrayForKey<GuerrillaEvents> (RETRIEVE_ALL_CACHE_KEY);

				if (cachedPks == null) {
						bool shouldCloseCon = false;
						if (con == null) {
								con = DataBaseManager.Instance.GetConnection ();
								shouldCloseCon = true;
						}
											
						List<ulong> pks = new List<ulong> ();
						SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM guerrilla_events ;");

						while (qr.Step ()) {
								pks.Add ((ulong)qr.GetLongInteger ("id"));
						}

						qr.Release ();
						qr = null;

						cachedPks = pks.ToArray ();
						EntityCache.SetPrimaryKeyArrayForKey<GuerrillaEvents> (cachedPks, RETRIEVE_ALL_CACHE_KEY);

						// When this method opened the connection, it closes it and sets con to
						// null, so the RetrieveByPKs call below opens its own.
						if (shouldCloseCon) {
								con.Close (false);
								con = null;
						}
				}

				// This goes through the per-key cache, so cached instances are returned where
				// present.
				List<GuerrillaEvents> retLst = RetrieveByPKs (cachedPks, con);

				// The sort is needed because RetrieveByPKs puts cached hits ahead of fetched rows;
				// sorting by Id gives ascending id order whatever mix of hits and misses came
				// back.
				retLst.Sort ((a, b) => a.Id ().CompareTo (b.Id ()));

				return retLst;
		}

		public static List<GuerrillaEvents> RetrieveAllWithoutCache (SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}

				
				// Reads every row in one query, ordered by id in SQL, and neither reads nor fills
				// the cache.
				SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM guerrilla_events ORDER BY id ;");

				List<GuerrillaEvents> retLst = EntityPeerBase<GuerrillaEvents>.FetchAll (qr);

				qr.Release ();
				qr = null;

				if (shouldCloseCon) {
						con.Close (false);
				}

				return retLst;
		}

	
		public static void DoInsert (BaseGuerrillaEvents obj, SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
			
				con.BeginTransaction ();
				
				try {
						// The binds fill the placeholders in order, so the Bind calls must follow
						// the column list exactly.
						SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO guerrilla_events (id, event_chapter_id, open_hour, close_hour, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
						qr.Bind (obj.Id ());
						qr.Bind (obj.EventChapterId ());
						qr.Bind (obj.OpenHour ());
						qr.Bind (obj.CloseHour ());
						qr.Bind (obj.CreatedAt ());
						qr.Bind (obj.UpdatedAt ());
		
						qr.Step ();
						qr.Release ();
						
						con.Commit ();
				} catch (Exception e) {
						// Rollback undoes this method's transaction. If this method owns the
						// connection, it closes it with true rather than false before rethrowing.
						con.RollBack ();
						
						if (shouldCloseCon) {
								con.Close (true);
						} 
						
						throw e;
				}
				
				if (shouldCloseCon) {
						con.Close (false);
				} 
		}

		public static void DoUpdate (BaseGuerrillaEvents obj, SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
																
					con.BeginTransaction ();
				
				try {
						// Id is bound last because it fills the WHERE placeholder after the five
						// SET values; the row changed is the one matching the object's current Id.
						SQLiteQuery qr = new SQLiteQuery (con, "UPDATE guerrilla_events SET event_chapter_id = ?, open_hour = ?, close_hour = ?, created_at = ?, updated_at = ? WHERE id = ?");
						qr.Bind (obj.EventChapterId ());
						qr.Bind (obj.OpenHour ());
						qr.Bind (obj.CloseHour ());
						qr.Bind (obj.CreatedAt ());
						qr.Bind (obj.UpdatedAt ());
						qr.Bind (obj.Id ());
			
						qr.Step ();
						qr.Release ();

						
						con.Commit ();
				} catch (Exception e) {
						con.RollBack ();
						
						if (shouldCloseCon) {
								con.Close (true);
						} 
						
						throw e;
				}
				
				if (shouldCloseCon) {
						con.Close (false);
				}
		}
		
		public static void DoUpsert (BaseGuerrillaEvents obj, SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
				
				con.BeginTransaction ();
				
				try {
							// INSERT OR REPLACE writes the row whether or not the id exists; where
							// a row conflicts on a unique key, SQLite removes it and inserts the
							// new one.
							SQLiteQuery qr =	new SQLiteQuery (con, "INSERT OR REPLACE INTO guerrilla_events (id, event_chapter_id, open_hour, close_hour, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
					qr.Bind (obj.Id ());
					qr.Bind (obj.EventChapterId ());
					qr.Bind (obj.OpenHour ());
					qr.Bind (obj.CloseHour ());
					qr.Bind (obj.CreatedAt ());
					qr.Bind (obj.UpdatedAt ());
			
				qr.Step ();
				qr.Release ();
				
				con.Commit ();
				
				} catch (Exception e) {
						con.RollBack ();
						
						if (shouldCloseCon) {
								con.Close (true);
						} 
						
						throw e;
				}
				
				if (shouldCloseCon) {
						con.Close (false);
				}
		}
		
		/// <summary>
		/// Writes the whole array in one transaction, so a failure on any element rolls back every
		/// element before it. Null or empty input returns before a connection is opened. progless,
		/// when given, is called once per element after its row is written; e.g. three objects give
		/// three calls.
		/// </summary>
		public static void DoUpsert (BaseGuerrillaEvents[] objs, SQLiteConnection con = null, System.Action progless = null)
		{
				if (objs == null || objs.Length <= 0) {
						return;
				}
				
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
				
				con.BeginTransaction ();
				
				try {
						
						// Both statements are prepared once and reused for every element; Reset
						// and ClearBindings after each Step ready them for the next object's
						// values.
						SQLiteQuery delqr = new SQLiteQuery (con, "DELETE FROM guerrilla_events WHERE id = ?");
						
						SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO guerrilla_events (id, event_chapter_id, open_hour, close_hour, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)");
		
						foreach (BaseGuerrillaEvents obj in objs) {
								// Deleting by id before the plain INSERT makes each element
								// replace any existing row; if two elements share an id, the later
								// element's values are kept.
								delqr.Bind (obj.Id ());
								delqr.Step ();
								delqr.Reset ();
								delqr.ClearBindings ();
								
								qr.Bind (obj.Id ());
								qr.Bind (obj.EventChapterId ());
								qr.Bind (obj.OpenHour ());
								qr.Bind (obj.CloseHour ());
								qr.Bind (obj.CreatedAt ());
								qr.Bind (obj.UpdatedAt ());
									
								qr.Step ();
								qr.Reset ();
								qr.ClearBindings ();
								
								if (progless != null) {
										progless ();
								}
						}
						
						delqr.Release ();
						qr.Release ();
						
						con.Commit ();
				} catch (Exception e) {
						con.RollBack ();
						
						if (shouldCloseCon) {
								con.Close (true);
						} 
						
						throw e;
				}
				
				if (shouldCloseCon) {
						con.Close (false);
				}

		
		}

		/// <summary>
		/// Removes only the row with obj's Id; it does not touch EntityCache.
		/// </summary>
		public static void DoDelete (BaseGuerrillaEvents obj, SQLiteConnection con = null)
		{
		bool shouldCloseCon = false;
		
		if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				shouldCloseCon = true;
		}
	
		
			con.BeginTransaction ();
		
		try {
			  
				SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM guerrilla_events WHERE id = ?");
				qr.Bind (obj.Id ());

				qr.Step ();
				qr.Release ();

				con.Commit ();
		} catch (Exception e) {
				con.RollBack ();
				
				if (shouldCloseCon) {
						con.Close (true);
				} 
				
				throw e;
		}
		
		if (shouldCloseCon) {
				con.Close (false);
		}
		}
		
		/// <summary>
		/// Empties guerrilla_events with one statement inside a transaction; cached entities and
		/// the RetrieveAll id list are not cleared here.
		/// </summary>
		public static void DoDeleteAll(SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
		
				
				con.BeginTransaction ();
				
				try {
			  
						SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM guerrilla_events");
						
						qr.Step ();
						qr.Release ();
						
						con.Commit ();
				} catch (Exception e) {
						con.RollBack ();
						
						if (shouldCloseCon) {
								con.Close (true);
						} 
						
						throw e;
				}
				
				if (shouldCloseCon) {
						con.Close (false);
				}
		}
}
