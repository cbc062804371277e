using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

// This is an auto generated file. This class is designed to work similar to how Linq To SQL classes
// work except that it has been customized to work with our specific database implementation.
// Please make any changes to this file in the extension class as updates to the generated
// class could be overwritten in the future.
public class BaseRoomCredentialsPeer : EntityPeerBase<RoomCredentials>
{
    //==============================================================
    // Public Methods
    //==============================================================

    //------------------------------------------------------
    // RetrieveByPK()
    //------------------------------------------------------
    public static RoomCredentials RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        // The cache is checked first, so a cached instance is returned even if the row has since
        // changed or been removed through the Do* methods, which never touch the cache.
        RoomCredentials obj = EntityCache.EntityForKey<RoomCredentials>(pk);
        if (obj == null) {
            // A miss that also finds no row caches nothing, so every later call for that key goes
            // back to the database.
            obj = RetrieveByPKWithoutCache(pk, con);
            if (obj != null) {
                EntityCache.SetEntityForKey<RoomCredentials>(obj, pk);
            }
        }
        return obj;
    }

    /// <summary>
    /// Reads straight from the table; the result is not put into the cache, so two calls can hand
    /// back two separate instances of the same row.
    /// </summary>
    public static RoomCredentials RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool conCreated = false;
        // When no connection is passed, one is opened here and closed before returning; a passed
        // connection is left open for the caller.
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        RoomCredentials obj = null;
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM room_credentials WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);

        obj = RoomCredentialsPeer.Fetch(qr);

        qr.Release();
        qr = null;

        if (conCreated) {
            con.Close();
        }

        return obj;
    }

    /// <summary>
    /// The returned list has cache hits first, then database hits, so it does not follow the order
    /// of pks; keys with no row are left out silently.
    /// </summary>
    public static List<RoomCredentials> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        // A null or empty array returns an empty list without opening a connection.
        if (pks == null || pks.Length <= 0) {
            return new List<RoomCredentials>();
        }

        List<RoomCredentials> retList = new List<RoomCredentials>();
        List<ulong> lookUpList = new List<ulong>();
        foreach(ulong pk in pks) {
            RoomCredentials obj = EntityCache.EntityForKey<RoomCredentials>(pk);
            if (obj != null) {
                retList.Add(obj);
            } else {
                lookUpList.Add(pk);
            }
        }

        // If every key was cached, lookUpList is empty and the call below returns at once without
        // touching the database.
        List<RoomCredentials> foundList = RetrieveByPKsWithoutCache(lookUpList.ToArray(), con);

        retList.AddRange(foundList);

        // put found items into the cache
        foreach(RoomCredentials foundObj in foundList) {
            // Found rows are cached under their own Id, not under the requested key, so a
            // duplicate key in pks is fetched once per occurrence and the last one cached wins.
            EntityCache.SetEntityForKey<RoomCredentials>(foundObj, foundObj.Id());
        }

        return retList;
    }

    public static List<RoomCredentials> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0) {
            return new List<RoomCredentials>();
        }

        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        // The keys are written into the SQL text rather than bound; they are ulong values, so each
        // string holds digits only.
        string[] strPks = Array.ConvertAll<ulong, string>(pks, new Converter<ulong, string>((ulong i) => {
            return i.ToString();
        }));

        // With 3 keys the text becomes "... WHERE id IN (4,7,9) ;". The result order is whatever
        // SQLite returns, not the order of pks.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM room_credentials WHERE id IN (" + string.Join(",", strPks) + ") ;");

        List<RoomCredentials> retList = RoomCredentialsPeer.FetchAll(qr);

        qr.Release();
        qr = null;

        if (conCreated) {
            con.Close();
        }

        return retList;
    }

    public static List<RoomCredentials> RetrieveAll(SQLiteConnection con = null)
    {
        // The id list is cached as a whole under RETRIEVE_ALL_CACHE_KEY, so rows added
        // after the first call are not seen until that entry is cleared elsewhere.
        ulong[] pkArray = EntityCache.PrimaryKeyArrayForKey<RoomCredentials>(RETRIEVE_ALL_CACHE_KEY);
        if (pkArray == null) {
            bool conCreated = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                conCreated = true;
            }
            List<ulong> pkList = new List<ulong>();

            // Only ids are read here; the full rows come from RetrieveByPKs, which uses the entity
            // cache where it can.
            SQLiteQuery qr = new SQLiteQuery(con, @"SELECT id FROM room_credentials ;");

            while (qr.Step()) {
                pkList.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;

            pkArray = pkList.ToArray();

            // set it in the cache
            EntityCache.SetPrimaryKeyArrayForKey<RoomCredentials>(pkArray, RETRIEVE_ALL_CACHE_KEY);

            // The connection is set to null after closing so RetrieveByPKs below opens its own
            // instead of using a closed one.
            if (conCreated) {
                con.Close();
                con = null;
            }
        }

        List<RoomCredentials> retList = RetrieveByPKs(pkArray, con);

        // RetrieveByPKs puts cache hits before database hits, so sorting by Id is what gives a
        // stable ascending order.
        retList.Sort(delegate(RoomCredentials a, RoomCredentials b) {
            return a.Id().CompareTo(b.Id());
        });

        return retList;
    }

    /// <summary>
    /// Bypasses both caches and orders in SQL, so the list reflects the table as it stands now.
    /// </summary>
    public static List<RoomCredentials> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM room_credentials ORDER BY id ;");

        List<RoomCredentials> retList = RoomCredentialsPeer.FetchAll(qr);

        qr.Release();
        qr = null;

        if (conCreated) {
            con.Close();
        }

        return retList;
    }

    //------------------------------------------------------
    // DoInsert()
    // NOTE: No cache interaction
    //------------------------------------------------------
    /// <summary>
    /// This method is generally meant to be used by BaseRoomCredentials and RoomCredentials. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="obj">This is an instance of the BaseRoomCredentials or RoomCredentials class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    public static void DoInsert(BaseRoomCredentials obj, SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        // The write is wrapped in its own transaction, so the caller's connection must allow a
        // transaction to be begun while another may already be open.
        con.BeginTransaction();

        try {
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO room_credentials (id, room_id, player_id, token, expires_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");

            qr.Bind(obj.Id());
            qr.Bind(obj.RoomId());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.Token());
            qr.Bind(obj.ExpiresAt());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());

            qr.Step();
            qr.Release();

            // The row is committed before the connection is closed below; on failure it is rolled
            // back and the exception is rethrown, which resets its stack trace.
            con.Commit();
        } catch (Exception exc) {
            con.RollBack();

            if (conCreated) {
                // Close(true) is used only on the failure path and only for a connection this
                // method opened; a caller's connection stays open after the rollback.
                con.Close(true);
            }
            throw exc;
        }


        if (conCreated) {
            con.Close();
        }
    }

    //------------------------------------------------------
    // DoUpdate()
    // NOTE: No cache interaction
    //------------------------------------------------------
    /// <summary>
    /// This method is generally meant to be used by BaseRoomCredentials and RoomCredentials. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="obj">This is an instance of the BaseRoomCredentials or RoomCredentials class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    public static void DoUpdate(BaseRoomCredentials obj, SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        con.BeginTransaction();

        try {
            // Id is bound last because it fills the WHERE placeholder; the bind order must match
            // the placeholder order exactly. No row changes if the id is missing, and no error is
            // raised.
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE room_credentials SET room_id = ?, player_id = ?, token = ?, expires_at = ?, created_at = ?, updated_at = ? WHERE id = ?");

            qr.Bind(obj.RoomId());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.Token());
            qr.Bind(obj.ExpiresAt());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());
            qr.Bind(obj.Id());

            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception exc) {
            con.RollBack();

            if (conCreated) {
                con.Close(true);
            }
            throw exc;
        }


        if (conCreated) {
            con.Close();
        }
    }

    //------------------------------------------------------
    // DoUpsert()
    // NOTE: No cache interaction
    //------------------------------------------------------
    /// <summary>
    /// This method is generally meant to be used by BaseRoomCredentials and RoomCredentials. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="obj">This is an instance of the BaseRoomCredentials or RoomCredentials class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    public static void DoUpsert(BaseRoomCredentials obj, SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        con.BeginTransaction();

        try {
            // INSERT OR REPLACE deletes any row with the same id and inserts a fresh one, so every
            // column is overwritten, created_at included.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO room_credentials (id, room_id, player_id, token, expires_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");

            qr.Bind(obj.Id());
            qr.Bind(obj.RoomId());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.Token());
            qr.Bind(obj.ExpiresAt());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());

            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception exc) {
            con.RollBack();

            if (conCreated) {
                con.Close(true);
            }
            throw exc;
        }


        if (conCreated) {
            con.Close();
        }
    }

    //------------------------------------------------------
    // DoUpsert()
    // NOTE: No cache interaction
    //------------------------------------------------------
    /// <summary>
    /// This method is generally meant to be used by BaseRoomCredentials and RoomCredentials. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="objs">This is an instance of the array of BaseRoomCredentials or RoomCredentials class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    /// <param name="progless">This is an instance of a delegate Action that will called one time for every item in a possible multi-item save process.</param>
    public static void DoUpsert(BaseRoomCredentials[] objs, SQLiteConnection con = null, System.Action progless = null)
    {
        // A null or empty array returns without opening a connection or a transaction.
        if (objs == null || objs.Length <= 0) {
            return;
        }

        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        // The whole batch runs in one transaction, so a failure on any item rolls back every
        // earlier item as well.
        con.BeginTransaction();

        try {
            // Both statements are prepared once and reused for every item to avoid preparing them
            // per row.
            SQLiteQuery qrDelete = new SQLiteQuery(con, "DELETE FROM room_credentials WHERE id = ?");
            SQLiteQuery qrInsert = new SQLiteQuery(con, "INSERT INTO room_credentials (id, room_id, player_id, token, expires_at, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
            for(int i = 0; i < objs.Length; ++i) {
                BaseRoomCredentials obj = objs[i];

                // The row is deleted before the insert so an existing id is replaced instead of
                // making the plain INSERT fail on the key.
                qrDelete.Bind(obj.Id());
                qrDelete.Step();
                // Reset and ClearBindings are needed before the next item, or the statement keeps
                // its old state and the next Bind adds to the stale values.
                qrDelete.Reset();
                qrDelete.ClearBindings();

                qrInsert.Bind(obj.Id());
                qrInsert.Bind(obj.RoomId());
                qrInsert.Bind(obj.PlayerId());
                qrInsert.Bind(obj.Token());
                qrInsert.Bind(obj.ExpiresAt());
                qrInsert.Bind(obj.CreatedAt());
                qrInsert.Bind(obj.UpdatedAt());

                qrInsert.Step();
                qrInsert.Reset();
                qrInsert.ClearBindings();

                // progless runs once per item, after that item is written but before the commit,
                // so a later failure can still undo items it has already reported.
                if (progless != null) {
                    progless();
                }
            }

            qrDelete.Release();
            qrInsert.Release();

            con.Commit();
        } catch (Exception exc) {
            con.RollBack();

            if (conCreated) {
                con.Close(true);
            }
            throw exc;
        }


        if (conCreated) {
            con.Close();
        }
    }

    //------------------------------------------------------
    // DoDelete()
    // NOTE: No cache interaction
    //------------------------------------------------------
    /// <summary>
    /// This method is generally meant to be used by BaseRoomCredentials and RoomCredentials. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="obj">This is an instance of the BaseRoomCredentials or RoomCredentials class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    public static void DoDelete(BaseRoomCredentials obj, SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        con.BeginTransaction();

        try {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM room_credentials WHERE id = ?");

            qr.Bind(obj.Id());
            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception exc) {
            con.RollBack();

            if (conCreated) {
                con.Close(true);
            }
            throw exc;
        }


        if (conCreated) {
            con.Close();
        }
    }

    //------------------------------------------------------
    // DoDeleteAll()
    // NOTE: No cache interaction
    //------------------------------------------------------
    /// <summary>
    /// This method is generally meant to be used by BaseRoomCredentials and RoomCredentials. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    public static void DoDeleteAll(SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        con.BeginTransaction();

        try {
            // Removes every row in the table; neither the entity cache nor the cached id list is
            // cleared here.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM room_credentials");

            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception exc) {
            con.RollBack();

            if (conCreated) {
                con.Close(true);
            }
            throw exc;
        }


        if (conCreated) {
            con.Close();
        }
    }
}
