/*
 * Maps help_categories rows to HelpCategories objects, putting EntityCache in front of the reads.
 * Cached lookups try the cache for each key, pass the misses to the uncached queries and cache the
 * rows returned. RetrieveAll also keeps the full id list in the cache. Each method accepts an
 * optional connection and opens and closes its own from DataBaseManager only when none is passed.
 * Writes run inside a transaction that is rolled back and the exception rethrown on failure, and
 * they leave the cache untouched.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using UnityEngine;

using MainDBTableKeyValue = System.UInt64;

public class BaseHelpCategoriesPeer : EntityPeerBase<HelpCategories>
{
		/// <summary>
		/// A hit returns the cached instance. A miss queries the row and caches it only when one
		/// exists, so an absent key is queried again on each call.
		/// </summary>
		public static HelpCategories RetrieveByPK (ulong pk, SQLiteConnection con = null)
		{
				HelpCategories obj = (HelpCategories)EntityCache.EntityForKey<HelpCategories>(pk);
				
				if (obj == null) {
						obj = RetrieveByPKWithoutCache (pk, con);
						if (obj != null) {
								EntityCache.SetEntityForKey<HelpCategories> ((HelpCategories)obj, pk);
						}
				}

				return obj;
		}
	
		public static HelpCategories RetrieveByPKWithoutCache (ulong pk, SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
				
				HelpCategories obj = null;
		
				SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM help_categories WHERE id = ? LIMIT 1 ;");
				qr.Bind (pk);
		
				obj = EntityPeerBase<HelpCategories>.Fetch (qr);
		
				qr.Release ();
				
				if (shouldCloseCon) {
						con.Close (false);
				} 
				return obj;
		}


		/// <summary>
		/// Output order differs from pks: the cached hits come first in pks order, followed by the
		/// rows fetched for the misses. Missing keys are dropped. A repeated key that is cached is
		/// returned once per repeat, while a repeated miss comes back once.
		/// </summary>
		public static List<HelpCategories> RetrieveByPKs (ulong[] pks, SQLiteConnection con = null)
		{
				if (pks == null || pks.Length <= 0) {
						return new List<HelpCategories> ();
				}

				List<HelpCategories> retLst = new List<HelpCategories> ();
				List<ulong> noCache = new List<ulong> ();

				foreach (ulong pk in pks) {
						HelpCategories obj = (HelpCategories)EntityCache.EntityForKey<HelpCategories>(pk);

						if (obj != null) {
								retLst.Add (obj);
						} else {
								noCache.Add (pk);
						}
				}

				// This runs even when nothing missed; with an empty array it returns an empty list
				// without opening a connection.
				List<HelpCategories> additions = RetrieveByPKsWithoutCache (noCache.ToArray (), con);

				retLst.AddRange (additions);

				foreach (HelpCategories obj in additions) {
						EntityCache.SetEntityForKey<HelpCategories> (obj, obj.Id ());
				}

				return retLst;
		}

		public static List<HelpCategories> RetrieveByPKsWithoutCache (ulong[] pks, SQLiteConnection con = null)
		{
				if (pks == null || pks.Length <= 0) {
						return new List<HelpCategories> ();
				}

				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}

				// Keys are written into the SQL as decimal text; e.g. {12, 40} gives "id IN
				// (12,40)".
				string[] bindStrings = Array.ConvertAll (pks, i => i.ToString ());

				SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM help_categories WHERE id IN (" + String.Join (",", bindStrings) + ") ;");
		
				List<HelpCategories> retLst = EntityPeerBase<HelpCategories>.FetchAll (qr);

				qr.Release ();
				qr = null;
		
				if (shouldCloseCon) {
						con.Close (false);
				}

				return retLst;
		}

		/// <summary>
		/// The id list is read from the table once and cached under RETRIEVE_ALL_CACHE_KEY. Later
		/// calls reuse it without querying the table, so rows added afterwards are missing until
		/// that entry is cleared.
		/// </summary>
		public static List<HelpCategories> RetrieveAll (SQLiteConnection con = null)
		{
				ulong[] cachedPks = EntityCache.PrimaryKeyArrayForKey<HelpCategories> (RETRIEVE_ALL_CACHE_KEY);

				if (cachedPks == null) {
						bool shouldCloseCon = false;
						if (con == null) {
								con = DataBaseManager.Instance.GetConnection ();
								shouldCloseCon = true;
						}
											
						List<ulong> pks = new List<ulong> ();
						SQLiteQuery qr = new SQLiteQuery (con, "SELECT id FROM help_categories ;");

						while (qr.Step ()) {
								pks.Add ((ulong)qr.GetLongInteger ("id"));
						}

						qr.Release ();
						qr = null;

						cachedPks = pks.ToArray ();
						EntityCache.SetPrimaryKeyArrayForKey<HelpCategories> (cachedPks, RETRIEVE_ALL_CACHE_KEY);

						// An owned connection is closed and con is set to null here, so the
						// RetrieveByPKs call below opens a fresh one.
						if (shouldCloseCon) {
								con.Close (false);
								con = null;
						}
				}

				List<HelpCategories> retLst = RetrieveByPKs (cachedPks, con);

				// RetrieveByPKs returns cached hits ahead of fetched rows; sorting by Id restores
				// ascending id order.
				retLst.Sort ((a, b) => a.Id ().CompareTo (b.Id ()));

				return retLst;
		}

		public static List<HelpCategories> RetrieveAllWithoutCache (SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}

				
				// Reads all rows in a single query, ordered by id in SQL, without using or filling
				// the cache.
				SQLiteQuery qr = new SQLiteQuery (con, "SELECT * FROM help_categories ORDER BY id ;");

				List<HelpCategories> retLst = EntityPeerBase<HelpCategories>.FetchAll (qr);

				qr.Release ();
				qr = null;

				if (shouldCloseCon) {
						con.Close (false);
				}

				return retLst;
		}

	
		public static void DoInsert (BaseHelpCategories obj, SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
			
				con.BeginTransaction ();
				
				try {
						// The four Bind calls must match the column order, because binds fill the
						// placeholders in sequence.
						SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO help_categories (id, title, created_at, updated_at) VALUES (?, ?, ?, ?)");
						qr.Bind (obj.Id ());
						qr.Bind (obj.Title ());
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

		public static void DoUpdate (BaseHelpCategories obj, SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
																
					con.BeginTransaction ();
				
				try {
						// The SET values are bound first and Id last, matching the placeholder
						// order; an Id with no row leaves the table unchanged.
						SQLiteQuery qr = new SQLiteQuery (con, "UPDATE help_categories SET title = ?, created_at = ?, updated_at = ? WHERE id = ?");
						qr.Bind (obj.Title ());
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
		
		public static void DoUpsert (BaseHelpCategories obj, SQLiteConnection con = null)
		{
				bool shouldCloseCon = false;
				
				if (con == null) {
						con = DataBaseManager.Instance.GetConnection ();
						shouldCloseCon = true;
				}
				
				con.BeginTransaction ();
				
				try {
							// INSERT OR REPLACE adds the row or, where a row conflicts on a unique
							// key, lets SQLite drop that row and insert this one.
							SQLiteQuery qr =	new SQLiteQuery (con, "INSERT OR REPLACE INTO help_categories (id, title, created_at, updated_at) VALUES (?, ?, ?, ?)");
					qr.Bind (obj.Id ());
					qr.Bind (obj.Title ());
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
		/// The whole array is written in one transaction, so one failing element rolls back all of
		/// them. Null or empty input returns at once, before any connection is opened. progless, if
		/// set, is invoked after each element is written; e.g. five objects give five calls.
		/// </summary>
		public static void DoUpsert (BaseHelpCategories[] objs, SQLiteConnection con = null, System.Action progless = null)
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
						
						SQLiteQuery delqr = new SQLiteQuery (con, "DELETE FROM help_categories WHERE id = ?");
						
						SQLiteQuery qr = new SQLiteQuery (con, "INSERT INTO help_categories (id, title, created_at, updated_at) VALUES (?, ?, ?, ?)");
		
						// For each element the row with its id is deleted and then inserted fresh.
						// The two statements are reused through Reset and ClearBindings, and with
						// duplicate ids the last element wins.
						foreach (BaseHelpCategories obj in objs) {
								delqr.Bind (obj.Id ());
								delqr.Step ();
								delqr.Reset ();
								delqr.ClearBindings ();
								
								qr.Bind (obj.Id ());
								qr.Bind (obj.Title ());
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
		/// Deletes only the row with obj's Id; removing the cached entity is left to the entity's
		/// own Delete.
		/// </summary>
		public static void DoDelete (BaseHelpCategories obj, SQLiteConnection con = null)
		{
		bool shouldCloseCon = false;
		
		if (con == null) {
				con = DataBaseManager.Instance.GetConnection ();
				shouldCloseCon = true;
		}
	
		
			con.BeginTransaction ();
		
		try {
			  
				SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM help_categories WHERE id = ?");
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
		/// Deletes every help_categories row inside a transaction; cached entities and the
		/// RetrieveAll id list are not cleared.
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
			  
						SQLiteQuery qr = new SQLiteQuery (con, "DELETE FROM help_categories");
						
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
