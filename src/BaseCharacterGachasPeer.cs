using System;
using System.Collections.Generic;
/// <summary>
/// Static data access for character_gachas. A method opens and closes a connection only when none
/// is passed in.
/// </summary>
public class BaseCharacterGachasPeer : EntityPeerBase<CharacterGachas> {
	
	/// <summary>
	/// Cache first, then database. Only rows actually found are cached, so a missing id hits the
	/// database every time.
	/// </summary>
	public static CharacterGachas RetrieveByPK(UInt64 pk, SQLiteConnection con = null) {
		var obj = EntityCache.EntityForKey<CharacterGachas>(pk);

		if (obj == null) {
			obj = RetrieveByPKWithoutCache(pk, con);
			if (obj != null) {
				EntityCache.SetEntityForKey(obj, pk);
			}
		}

		return obj;
	}

	/// <summary>
	/// Reads the database directly and leaves the cache untouched.
	/// </summary>
	public static CharacterGachas RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null) {
		// when there is no transaction, a table lock may happen
		var localCon = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		} 
		
		// retrieve straight from the database
		CharacterGachas obj = null;  

		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM character_gachas WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		obj = Fetch(qr);
		qr.Release();

		if (localCon) {
			con.Close();
		}

		return obj;
	}
	
	/// <summary>
	/// Returns cached entities in pks order, then fetched ones, so the result does not follow pks
	/// order. Ids with no row are left out.
	/// </summary>
	public static List<CharacterGachas> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null) {
		if (pks == null || pks.Length <= 0) {
			return new List<CharacterGachas>();
		}

		var results = new List<CharacterGachas>();
		var requests = new List<UInt64>();

		for (var i = 0; i < pks.Length; i++)
		{
			var obj = EntityCache.EntityForKey<CharacterGachas>(pks[i]);
			if (obj != null) {
				results.Add(obj);
			} else {
				requests.Add(pks[i]);
			}
		}

		// When every id was cached, requests is empty and no connection is opened.
		var ret = RetrieveByPKsWithoutCache(requests.ToArray(), con);
		results.AddRange(ret);

		foreach (var entity in ret) {
			EntityCache.SetEntityForKey(entity, entity.Id());
		}

		return results;
	}

	public static List<CharacterGachas> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null) {
		if (pks == null || pks.Length <= 0) {
			return new List<CharacterGachas>();
		}

		// when there is no transaction, a table lock may happen
		var localCon = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		} 
		
		// Ids are written into the SQL text rather than bound. {12, 40} becomes "IN (12,40)".
		var pksArr = Array.ConvertAll<UInt64, string>(pks, delegate(UInt64 i){ return i.ToString(); });
		
		var qr = new SQLiteQuery(con, "SELECT * FROM character_gachas WHERE id IN (" + string.Join(",", pksArr) + ") ;");
		var ret = FetchAll(qr);
		qr.Release();
		qr = null;

		if (localCon) {
			con.Close();
		}

		return ret;
	}
	
    public static List<CharacterGachas> RetrieveAll(SQLiteConnection con = null) {
        // The cached id list under RETRIEVE_ALL_CACHE_KEY is reused as long as it exists, with no
        // fresh id query.
        var PKs = EntityCache.PrimaryKeyArrayForKey<CharacterGachas>(RETRIEVE_ALL_CACHE_KEY);
        if (PKs == null)
        {
            var localCon = false;

            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                localCon = true;
            }

            var PKList = new List<UInt64>();
            var qr = new SQLiteQuery(con, "SELECT id FROM character_gachas ;");

            while (qr.Step())
            {
                PKList.Add((UInt64)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;

            PKs = PKList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<CharacterGachas>(PKs, RETRIEVE_ALL_CACHE_KEY);

            if (localCon)
            {
                con.Close();
                // Nulled so that RetrieveByPKs opens a fresh connection instead of reusing the
                // closed one.
                con = null;
            }
        }
		var results =  RetrieveByPKs(PKs, con);
		// Sorted because cached and fetched entities come back interleaved.
		results.Sort(delegate(CharacterGachas a, CharacterGachas b) {
			return a.Id().CompareTo(b.Id());
		});
		return results;
    }

	public static List<CharacterGachas> RetrieveAllWithoutCache(SQLiteConnection con = null) {
		// when there is no transaction, a table lock may happen
		var localCon = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		} 

		var qr = new SQLiteQuery(con, "SELECT * FROM character_gachas ORDER BY id ;");
		var ret = FetchAll(qr);
		qr.Release();
		qr = null;

		if (localCon) {
			con.Close();
		}

		return ret;
	}
	
	public static void DoInsert(BaseCharacterGachas obj, SQLiteConnection con = null) {
		var localCon = false;

		if (con == null) {
			// if no connection object is available then get a Connection 
			// and remember to close it
			localCon = true;
			con = DataBaseManager.Instance.GetConnection();
		} 

		// make sure to start a transaction
		con.BeginTransaction();

		// now try to create the query and execute it...
		try {
			// The Bind calls must follow this column order.
			const string qs = "INSERT INTO character_gachas (id, gacha_id, gacha_group, character_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";

			var qr = new SQLiteQuery(con, qs);

			qr.Bind(obj.Id());
			qr.Bind(obj.GachaId());
			qr.Bind(obj.GachaGroup());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release();


			// commit the transaction
			con.Commit();
		} catch (Exception e) {
			// rollback the transaction
			con.RollBack();
			if (localCon) {
				// you need to close the connection with rollback so the table unlock
				con.Close(force : true);
			}
			
			// re-throw exception to Manager
			throw e;
		}
		
		if (localCon) {
			// if this method owns the connection, close it...
			con.Close();
		}
	}

	public static void DoUpdate(BaseCharacterGachas obj, SQLiteConnection con = null) {
		var localCon = false;

		if (con == null) {
			// if no connection object is available then get a Connection 
			// and remember to close it
			localCon = true;
			con = DataBaseManager.Instance.GetConnection();
		} 

		// make sure to start a transaction
		con.BeginTransaction();

		// now try to create the query and execute it...
		try {
			// All columns are rewritten. Id comes last to fill the WHERE placeholder.
			const string qs = "UPDATE character_gachas SET gacha_id = ?, gacha_group = ?, character_id = ?, created_at = ?, updated_at = ? WHERE id = ?";

			var qr = new SQLiteQuery(con, qs);
			qr.Bind(obj.GachaId());
			qr.Bind(obj.GachaGroup());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());
			qr.Bind(obj.Id());

			qr.Step();
			qr.Release();

			// commit the transaction
			con.Commit();
		} catch (Exception e) {
			// rollback the transaction
			con.RollBack();
			if (localCon) {
				// you need to close the connection with rollback so the table unlock
				con.Close(force : true);
			}
			
			// re-throw exception to Manager
			throw e;
		}
		if (localCon) {
			// if this method owns the connection, close it...
			con.Close();
		}
	}

	public static void DoUpsert(BaseCharacterGachas obj, SQLiteConnection con = null) {
		var localCon = false;

		if (con == null) {
			// if no connection object is available then get a Connection 
			// and remember to close it
			localCon = true;
			con = DataBaseManager.Instance.GetConnection();
		} 

		// make sure to start a transaction
		con.BeginTransaction();

		// now try to create the query and execute it...
		try {
			// Any existing row with the same key is replaced in full.
			const string qs = "INSERT OR REPLACE INTO character_gachas (id, gacha_id, gacha_group, character_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";

			var qr = new SQLiteQuery(con, qs);
			qr.Bind(obj.Id());
			qr.Bind(obj.GachaId());
			qr.Bind(obj.GachaGroup());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.CreatedAt());
			qr.Bind(obj.UpdatedAt());

			qr.Step();
			qr.Release();

			// commit the transaction
			con.Commit();
		} catch (Exception e) {
			// rollback the transaction
			con.RollBack();
			if (localCon) {
				// you need to close the connection with rollback so the table unlock
				con.Close(force : true);
			}

			// re-throw exception to Manager
			throw e;
		}
		if (localCon) {
			// if this method owns the connection, close it...
			con.Close();
		}
	}

	/// <summary>
	/// Each object is deleted and then inserted, all inside one transaction, so a failure leaves
	/// none of the batch written. A null or empty array returns at once.
	/// </summary>
	public static void DoUpsert(BaseCharacterGachas[] objs, SQLiteConnection con = null, Action progless = null) {
		if (objs == null || objs.Length <= 0) {
			return;
		}
		var localCon = false;

		if (con == null) {
			// if no connection object is available then get a Connection 
			// and remember to close it
			localCon = true;
			con = DataBaseManager.Instance.GetConnection();
		}

		// make sure to start a transaction
		con.BeginTransaction();

		// now try to create the query and execute it...
		try {
			const string dqs = "DELETE FROM character_gachas WHERE id = ?";
			var dqr = new SQLiteQuery(con, dqs);

			const string iqs = "INSERT INTO character_gachas (id, gacha_id, gacha_group, character_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			var iqr = new SQLiteQuery(con, iqs);

			for(var i=0; i<objs.Length; i++)
			{
				var obj = objs[i];

				// delete first
				dqr.Bind(obj.Id());
				dqr.Step();
				// Resetting and clearing bindings lets the prepared statement be reused for the
				// next object.
				dqr.Reset();
				dqr.ClearBindings();

				// insert
				// make sure to start a query
				iqr.Bind(obj.Id());
				iqr.Bind(obj.GachaId());
				iqr.Bind(obj.GachaGroup());
				iqr.Bind(obj.CharacterId());
				iqr.Bind(obj.CreatedAt());
				iqr.Bind(obj.UpdatedAt());

				iqr.Step();
				iqr.Reset();
				iqr.ClearBindings();

				// Invoked once per object, after its row is inserted.
				if (progless != null) {
					progless();
				}
			}

			dqr.Release();
			iqr.Release();

			// commit the transaction
			con.Commit();
		} catch (Exception e) {
			// rollback the transaction
			con.RollBack();
			if (localCon) {
				// you need to close the connection with rollback so the table unlock
				con.Close(force : true);
			}

			// re-throw exception to Manager
			throw e;
		}
		if (localCon) {
			// if this method owns the connection, close it...
			con.Close();
		}
	}

	public static void DoDelete(BaseCharacterGachas obj, SQLiteConnection con = null) {
		var localCon = false;

		if (con == null) {
			// if no connection object is available then get a Connection 
			// and remember to close it
			localCon = true;
			con = DataBaseManager.Instance.GetConnection();
		} 

		// make sure to start a transaction
		con.BeginTransaction();

		// now try to create the query and execute it...
		try {
			const string qs = "DELETE FROM character_gachas WHERE id = ?";

			var qr = new SQLiteQuery(con, qs);
			qr.Bind(obj.Id());
			qr.Step();
			qr.Release();

			// commit the transaction
			con.Commit();
		} catch (Exception e) {
			// rollback the transaction
			con.RollBack();
			if (localCon) {
				// you need to close the connection with rollback so the table unlock
				con.Close(force : true);
			}

			// re-throw exception to Manager
			throw e;
		}
		if (localCon) {
			// if this method owns the connection, close it...
			con.Close();
		}
	}

	public static void DoDeleteAll(SQLiteConnection con = null) {
		var localCon = false;

		if (con == null) {
			// if no connection object is available then get a Connection 
			// and remember to close it
			localCon = true;
			con = DataBaseManager.Instance.GetConnection();
		} 

		// make sure to start a transaction
		con.BeginTransaction();

		// now try to create the query and execute it...
		try {
			// No WHERE clause, so the whole table is emptied. Cached entities and the cached id
			// list are left as they are.
			const string qs = "DELETE FROM character_gachas";
			var qr = new SQLiteQuery(con, qs);
			qr.Step();
			qr.Release();

			// commit the transaction
			con.Commit();
		} catch (Exception e) {
			// rollback the transaction
			con.RollBack();
			if (localCon) {
				// you need to close the connection with rollback so the table unlock
				con.Close(force : true);
			}

			// re-throw exception to Manager
			throw e;
		}
		if (localCon) {
			// if this method owns the connection, close it...
			con.Close();
		}
	}
} // BaseCharacterGachasPeer
