/*
 * Gives static access to the google_developer_payloads table and pairs its SQL statements with the
 * shared EntityCache. Retrieval by key checks the cache first, queries only the keys it misses,
 * and stores what it fetches; the WithoutCache variants go straight to SQL. The write methods bind
 * entity values in column order and wrap each statement in a transaction. Every method opens and
 * closes its own connection only when the caller passes none. Entity objects call DoInsert,
 * DoUpdate, DoUpsert and DoDelete from Save, Replace and Delete, and pass their connection along.
 */
using System;
using System.Collections.Generic;


public class BaseGoogleDeveloperPayloadsPeer : EntityPeerBase<GoogleDeveloperPayloads> {
	/// <summary>
	/// Turns keys into decimal text for the IN list that RetrieveByPKsWithoutCache builds.
	/// </summary>
	private static Converter<ulong, string> keyToString = delegate(ulong i) {
		return i.ToString();
	};

	/// <summary>
	/// Sorts ascending by Id; RetrieveAll uses it to order results that arrive cached first, then
	/// fetched.
	/// </summary>
	private static Comparison<GoogleDeveloperPayloads> compareById = delegate(GoogleDeveloperPayloads a, GoogleDeveloperPayloads b) {
		return a.Id().CompareTo( b.Id() );
	};
	
	// constructor
	public BaseGoogleDeveloperPayloadsPeer()
	{
	}
	
	public static GoogleDeveloperPayloads RetrieveByPK(ulong pk, SQLiteConnection con = null) {
		// A cache hit returns without a database call. Only a non-null result is cached, so a key
		// missing from the table is queried again on every call.
		GoogleDeveloperPayloads result = EntityCache.EntityForKey<GoogleDeveloperPayloads>( pk );
		if (result == null) {
			result = RetrieveByPKWithoutCache(pk, con);
			if (result != null) {
				EntityCache.SetEntityForKey<GoogleDeveloperPayloads>(result, pk);
			}
		}
		return result;
	}
	
	public static GoogleDeveloperPayloads RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null) {
		bool isSelfConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnection = true;
		}
		GoogleDeveloperPayloads instance = null;
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM google_developer_payloads WHERE id = ? LIMIT 1 ;");
		// Binds the key to the single id placeholder; LIMIT 1 keeps the result to at most one row.
		qr.Bind(pk);
		instance = Fetch(qr);
		// The query is released before a self-opened connection is closed.
		qr.Release();
		if (isSelfConnection) {
			con.Close();
		}
		return instance;
	}
	
	public static List<GoogleDeveloperPayloads> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null) {
		// Null or empty input returns a new empty list and touches neither the cache nor any
		// connection.
		if (pks == null || pks.Length <= 0) {
			return new List<GoogleDeveloperPayloads>();
		}
		
		
		List<GoogleDeveloperPayloads> result = new List<GoogleDeveloperPayloads>();
		List<ulong> noCache = new List<ulong>();
		
		// Check the cache
		for (int i = 0; i < pks.Length; i++) {
			GoogleDeveloperPayloads item = EntityCache.EntityForKey<GoogleDeveloperPayloads>( pks[i] );
			if (item != null) {
				result.Add(item);
			} else {
				noCache.Add( pks[i] );
			}
		}
		
		// When every key is cached, the empty miss list hits the early return in
		// RetrieveByPKsWithoutCache, so no query runs.
		List<GoogleDeveloperPayloads> noCacheResult = RetrieveByPKsWithoutCache(noCache.ToArray(), con);
		result.AddRange(noCacheResult);
		foreach (GoogleDeveloperPayloads item in noCacheResult) {
			EntityCache.SetEntityForKey<GoogleDeveloperPayloads>(item, item.Id());
		}
		
		return result;
	}
	
	public static List<GoogleDeveloperPayloads> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null) {
		if (pks == null || pks.Length <= 0) {
			return new List<GoogleDeveloperPayloads>();
		}
		
		bool isSelfConnection = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnection = true;
		}
		
		// Keys are ulong, so the joined text holds only digits and commas; for example, [4, 9]
		// gives id IN (4,9).
		string[] keys = Array.ConvertAll<ulong, string>(pks, keyToString);
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM google_developer_payloads WHERE id IN (" + String.Join(",", keys) + ") ;");
		List<GoogleDeveloperPayloads> result = FetchAll(qr);
		qr.Release();
		qr = null;
		if (isSelfConnection) {
			con.Close();
		}
		
		return result;
	}
	
	public static List<GoogleDeveloperPayloads> RetrieveAll(SQLiteConnection con = null) {
		// The id list is cached under one key; rows inserted later are not seen until
		// that cache entry changes.
		ulong[] pks = EntityCache.PrimaryKeyArrayForKey<GoogleDeveloperPayloads>(RETRIEVE_ALL_CACHE_KEY);
		// On a cache miss, only the ids are read and cached under RETRIEVE_ALL_CACHE_KEY; the full
		// rows are loaded afterwards through RetrieveByPKs.
		if (pks == null) {
			bool isSelfConnection = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				isSelfConnection = true;
			}
			
			List<ulong> pkList = new List<ulong>();
			SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM google_developer_payloads ;");
			while (qr.Step()) {
				pkList.Add( (ulong)qr.GetLongInteger("id") );
			}
			qr.Release();
			qr = null;
			pks = pkList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<GoogleDeveloperPayloads>(pks, RETRIEVE_ALL_CACHE_KEY);
			if (isSelfConnection) {
				con.Close();
				// Nulling a self-opened connection after closing it makes RetrieveByPKs below open
				// a fresh one if it must fetch rows; a caller's connection is passed through
				// unchanged.
				con = null;
			}
		}
		List<GoogleDeveloperPayloads> results = RetrieveByPKs(pks, con);
		// Sorting is needed because RetrieveByPKs returns cached rows ahead of fetched ones.
		results.Sort( compareById );
		return results;
	}
	
	public static List<GoogleDeveloperPayloads> RetrieveAllWithoutCache(SQLiteConnection con = null) {
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		// ORDER BY id gives the same ascending order that RetrieveAll gets by sorting.
		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM google_developer_payloads ORDER BY id ;");
		List<GoogleDeveloperPayloads> result = FetchAll(qr);
		qr.Release();
		qr = null;
		if (isSelfConnected) {
			con.Close();
		}
		return result;
	}
	
	
	public static void DoInsert(BaseGoogleDeveloperPayloads obj, SQLiteConnection con = null) {
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		// This write begins its own transaction even when the caller has already begun one on the
		// same connection, as Save and Delete do.
		con.BeginTransaction();
		try {
			// The Bind calls below must follow the listed column order, because placeholders are
			// filled in sequence.
			string sql = "INSERT INTO google_developer_payloads (id, player_id, developer_payload, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.DeveloperPayload());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (System.Exception ex) {
			con.RollBack();
			if (isSelfConnected) {
				con.Close(true);
			}
			throw ex;
		}
		if (isSelfConnected) {
			con.Close();
		}
	}
	
	public static void DoUpdate(BaseGoogleDeveloperPayloads obj, SQLiteConnection con = null) {
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		con.BeginTransaction();
		try {
			// Id is bound last because its placeholder comes in the WHERE clause, after the four
			// SET columns.
			string sql = "UPDATE google_developer_payloads SET player_id = ?, developer_payload = ?, created_at = ?, updated_at = ? WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.DeveloperPayload());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (System.Exception ex) {
			con.RollBack();
			if (isSelfConnected) {
				con.Close(true);
			}
			throw ex;
		}
		if (isSelfConnected) {
			con.Close();
		}
	}
	
	public static void DoUpsert(BaseGoogleDeveloperPayloads obj, SQLiteConnection con = null) {
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		con.BeginTransaction();
		try {
			// INSERT OR REPLACE is SQLite's conflict clause: a row that conflicts on a unique or
			// primary key column is removed, and the new row is inserted.
			string sql = "INSERT OR REPLACE INTO google_developer_payloads (id, player_id, developer_payload, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Bind(obj.PlayerId());
			qr.Bind(obj.DeveloperPayload());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (System.Exception ex) {
			con.RollBack();
			if (isSelfConnected) {
				con.Close(true);
			}
			throw ex;
		}
		if (isSelfConnected) {
			con.Close();
		}
	}
	
	/// <summary>
	/// Every object is written inside one transaction, so a failure on any row rolls back the whole
	/// batch.
	/// </summary>
	public static void DoUpsert(BaseGoogleDeveloperPayloads[] objs, SQLiteConnection con = null, Action progless = null) {
		if (objs == null || objs.Length <= 0) {
			return;
		}
		
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		con.BeginTransaction();
		try {
			// For each object, a DELETE by id followed by a plain INSERT replaces any row with
			// that id; the two prepared statements are reused across the whole batch.
			string replaceSQL = "DELETE FROM google_developer_payloads WHERE id = ?";
			SQLiteQuery replaceQuery = new SQLiteQuery(con, replaceSQL);
			string insertSQL = "INSERT INTO google_developer_payloads (id, player_id, developer_payload, created_at, updated_at) VALUES (?, ?, ?, ?, ?)";
			SQLiteQuery insertQuery = new SQLiteQuery(con, insertSQL);
			for (int i = 0; i < objs.Length; i++) {
				BaseGoogleDeveloperPayloads obj = objs[i];
				replaceQuery.Bind(obj.Id());
				replaceQuery.Step();
				// Reset and ClearBindings ready each statement for the next object, so binding
				// starts again at the first placeholder.
				replaceQuery.Reset();
				replaceQuery.ClearBindings();
				insertQuery.Bind(obj.Id());
				insertQuery.Bind(obj.PlayerId());
				insertQuery.Bind(obj.DeveloperPayload());
				insertQuery.Bind(obj.CreatedAt());
				insertQuery.Bind(obj.UpdatedAt());
				insertQuery.Step();
				insertQuery.Reset();
				insertQuery.ClearBindings();
				// progless, when given, is called once for each object after its row is written;
				// for example, 3 objects give 3 calls.
				if (progless != null) {
					progless();
				}
			}
			replaceQuery.Release();
			insertQuery.Release();
			con.Commit();
		} catch (System.Exception ex) {
			con.RollBack();
			if (isSelfConnected) {
				con.Close(true);
			}
			throw ex;
		}
		if (isSelfConnected) {
			con.Close();
		}
	}
	
	public static void DoDelete(BaseGoogleDeveloperPayloads obj, SQLiteConnection con = null) {
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		con.BeginTransaction();
		try {
			string sql = "DELETE FROM google_developer_payloads WHERE id = ?";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (System.Exception ex) {
			con.RollBack();
			if (isSelfConnected) {
				con.Close(true);
			}
			throw ex;
		}
		if (isSelfConnected) {
			con.Close();
		}
	}
	
	public static void DoDeleteAll(SQLiteConnection con = null) {
		bool isSelfConnected = false;
		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			isSelfConnected = true;
		}
		con.BeginTransaction();
		try {
			// Removes every row without touching EntityCache, so cached entities and the cached
			// RetrieveAll id list remain.
			string sql = "DELETE FROM google_developer_payloads";
			SQLiteQuery qr = new SQLiteQuery(con, sql);
			qr.Step();
			qr.Release();
			con.Commit();
		} catch (System.Exception ex) {
			con.RollBack();
			if (isSelfConnected) {
				con.Close(true);
			}
			throw ex;
		}
		if (isSelfConnected) {
			con.Close();
		}
	}
}
