using System;
using System.Collections.Generic;
/// <summary>
/// Static data access for character_equipments. When no connection is passed, each method opens one
/// and closes it itself. A passed connection is left open.
/// </summary>
public class BaseCharacterEquipmentsPeer : EntityPeerBase<CharacterEquipments> {
	
	/// <summary>
	/// Looks in the entity cache first. Only a row found in the database gets cached, so an id with
	/// no row queries the database on every call.
	/// </summary>
	public static CharacterEquipments RetrieveByPK(UInt64 pk, SQLiteConnection con = null) {
		var obj = EntityCache.EntityForKey<CharacterEquipments>(pk);

		if (obj == null) {
			obj = RetrieveByPKWithoutCache(pk, con);
			if (obj != null) {
				EntityCache.SetEntityForKey(obj, pk);
			}
		}

		return obj;
	}

	/// <summary>
	/// Always reads the database and never reads or fills the cache.
	/// </summary>
	public static CharacterEquipments RetrieveByPKWithoutCache(UInt64 pk, SQLiteConnection con = null) {
		// when there is no transaction, a table lock may happen
		var localCon = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		} 
		
		// retrieve straight from the database
		CharacterEquipments obj = null;  

		SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM character_equipments WHERE id = ? LIMIT 1 ;");
		qr.Bind(pk);
		obj = Fetch(qr);
		qr.Release();

		if (localCon) {
			con.Close();
		}

		return obj;
	}
	
	/// <summary>
	/// Cached entities come first, in pks order, followed by the fetched ones. The output order is
	/// therefore not pks order. Ids with no row are simply absent.
	/// </summary>
	public static List<CharacterEquipments> RetrieveByPKs(UInt64[] pks, SQLiteConnection con = null) {
		if (pks == null || pks.Length <= 0) {
			return new List<CharacterEquipments>();
		}

		var results = new List<CharacterEquipments>();
		var requests = new List<UInt64>();

		for (var i = 0; i < pks.Length; i++)
		{
			var obj = EntityCache.EntityForKey<CharacterEquipments>(pks[i]);
			if (obj != null) {
				results.Add(obj);
			} else {
				requests.Add(pks[i]);
			}
		}

		// requests may be empty. The call then returns an empty list without opening a connection.
		var ret = RetrieveByPKsWithoutCache(requests.ToArray(), con);
		results.AddRange(ret);

		foreach (var entity in ret) {
			EntityCache.SetEntityForKey(entity, entity.Id());
		}

		return results;
	}

	public static List<CharacterEquipments> RetrieveByPKsWithoutCache(UInt64[] pks, SQLiteConnection con = null) {
		if (pks == null || pks.Length <= 0) {
			return new List<CharacterEquipments>();
		}

		// when there is no transaction, a table lock may happen
		var localCon = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		} 
		
		// Ids go into the SQL text rather than being bound. {3, 7} becomes "IN (3,7)".
		// UInt64.ToString yields digits only.
		var pksArr = Array.ConvertAll<UInt64, string>(pks, delegate(UInt64 i){ return i.ToString(); });
		
		var qr = new SQLiteQuery(con, "SELECT * FROM character_equipments WHERE id IN (" + string.Join(",", pksArr) + ") ;");
		var ret = FetchAll(qr);
		qr.Release();
		qr = null;

		if (localCon) {
			con.Close();
		}

		return ret;
	}
	
    public static List<CharacterEquipments> RetrieveAll(SQLiteConnection con = null) {
        // The id list of the whole table is cached under RETRIEVE_ALL_CACHE_KEY. While that entry
        // exists, the table is not queried again for ids.
        var PKs = EntityCache.PrimaryKeyArrayForKey<CharacterEquipments>(RETRIEVE_ALL_CACHE_KEY);
        if (PKs == null)
        {
            var localCon = false;

            if (con == null)
            {
                con = DataBaseManager.Instance.GetConnection();
                localCon = true;
            }

            var PKList = new List<UInt64>();
            var qr = new SQLiteQuery(con, "SELECT id FROM character_equipments ;");

            while (qr.Step())
            {
                PKList.Add((UInt64)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;

            PKs = PKList.ToArray();
            EntityCache.SetPrimaryKeyArrayForKey<CharacterEquipments>(PKs, RETRIEVE_ALL_CACHE_KEY);

            if (localCon)
            {
                con.Close();
                // Nulled after closing so that RetrieveByPKs opens its own connection instead of
                // receiving a closed one.
                con = null;
            }
        }
		var results =  RetrieveByPKs(PKs, con);
		// Sorted by id because cached and freshly fetched entities arrive mixed.
		results.Sort(delegate(CharacterEquipments a, CharacterEquipments b) {
			return a.Id().CompareTo(b.Id());
		});
		return results;
    }

	public static List<CharacterEquipments> RetrieveAllWithoutCache(SQLiteConnection con = null) {
		// when there is no transaction, a table lock may happen
		var localCon = false;

		if (con == null) {
			con = DataBaseManager.Instance.GetConnection();
			localCon = true;
		} 

		// Ordered in SQL here, so no sort is needed afterwards.
		var qr = new SQLiteQuery(con, "SELECT * FROM character_equipments ORDER BY id ;");
		var ret = FetchAll(qr);
		qr.Release();
		qr = null;

		if (localCon) {
			con.Close();
		}

		return ret;
	}
	
	public static void DoInsert(BaseCharacterEquipments obj, SQLiteConnection con = null) {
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
			// The Bind calls below must follow this column order.
			const string qs = "INSERT INTO character_equipments (id, character_id, category, is_proficient, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";

			var qr = new SQLiteQuery(con, qs);

			qr.Bind(obj.Id());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.Category());
			qr.Bind(obj.IsProficient());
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

	public static void DoUpdate(BaseCharacterEquipments obj, SQLiteConnection con = null) {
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
			// Every column is written, not only the changed ones. Id is bound last because it
			// fills the WHERE placeholder.
			const string qs = "UPDATE character_equipments SET character_id = ?, category = ?, is_proficient = ?, created_at = ?, updated_at = ? WHERE id = ?";

			var qr = new SQLiteQuery(con, qs);
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.Category());
			qr.Bind(obj.IsProficient());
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

	public static void DoUpsert(BaseCharacterEquipments obj, SQLiteConnection con = null) {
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
			// An existing row with the same key is replaced as a whole.
			const string qs = "INSERT OR REPLACE INTO character_equipments (id, character_id, category, is_proficient, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";

			var qr = new SQLiteQuery(con, qs);
			qr.Bind(obj.Id());
			qr.Bind(obj.CharacterId());
			qr.Bind(obj.Category());
			qr.Bind(obj.IsProficient());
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
	/// Deletes and then inserts each object, all in one transaction, so either the whole batch is
	/// written or none of it is. A null or empty array returns before any connection is opened.
	/// </summary>
	public static void DoUpsert(BaseCharacterEquipments[] objs, SQLiteConnection con = null, Action progless = null) {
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
			const string dqs = "DELETE FROM character_equipments WHERE id = ?";
			var dqr = new SQLiteQuery(con, dqs);

			const string iqs = "INSERT INTO character_equipments (id, character_id, category, is_proficient, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?)";
			var iqr = new SQLiteQuery(con, iqs);

			for(var i=0; i<objs.Length; i++)
			{
				var obj = objs[i];

				// delete first
				dqr.Bind(obj.Id());
				dqr.Step();
				// Reset and ClearBindings let the same prepared statement take the next object's
				// values.
				dqr.Reset();
				dqr.ClearBindings();


				// insert
				// make sure to start a query
				iqr.Bind(obj.Id());
				iqr.Bind(obj.CharacterId());
				iqr.Bind(obj.Category());
				iqr.Bind(obj.IsProficient());
				iqr.Bind(obj.CreatedAt());
				iqr.Bind(obj.UpdatedAt());

				iqr.Step();
				iqr.Reset();
				iqr.ClearBindings();

				// Called once per object, after its row is written.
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

	public static void DoDelete(BaseCharacterEquipments obj, SQLiteConnection con = null) {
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
			const string qs = "DELETE FROM character_equipments WHERE id = ?";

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
			// No WHERE clause, so every row goes. The entity cache is not touched here.
			const string qs = "DELETE FROM character_equipments";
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
} // BaseCharacterEquipmentsPeer
