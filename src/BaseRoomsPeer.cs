using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

// This is an auto generated file. This class is designed to work similar to how Linq To SQL classes
// work except that it has been customized to work with our specific database implementation.
// Please make any changes to this file in the extension class as updates to the generated
// class could be overwritten in the future.
public class BaseRoomsPeer : EntityPeerBase<Rooms>
{
    //==============================================================
    // Public Methods
    //==============================================================

    //------------------------------------------------------
    // RetrieveByPK()
    //------------------------------------------------------
    public static Rooms RetrieveByPK(ulong pk, SQLiteConnection con = null)
    {
        // A cached Rooms instance is returned as is; the Do* methods below never refresh or evict
        // it, so it can be out of date with the table.
        Rooms obj = EntityCache.EntityForKey<Rooms>(pk);
        if (obj == null) {
            // A missing row is not cached, so repeated lookups for an absent id always query the
            // database.
            obj = RetrieveByPKWithoutCache(pk, con);
            if (obj != null) {
                EntityCache.SetEntityForKey<Rooms>(obj, pk);
            }
        }
        return obj;
    }

    /// <summary>
    /// The fetched object is not cached, so each call returns a new instance separate from any
    /// cached one.
    /// </summary>
    public static Rooms RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con = null)
    {
        bool conCreated = false;
        // A connection is opened only when none is passed, and only that one is closed here.
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        Rooms obj = null;
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM rooms WHERE id = ? LIMIT 1 ;");
        qr.Bind(pk);

        obj = RoomsPeer.Fetch(qr);

        qr.Release();
        qr = null;

        if (conCreated) {
            con.Close();
        }

        return obj;
    }

    /// <summary>
    /// Cache hits come first in the result and database hits after, so the order differs from pks;
    /// ids with no row are dropped without notice.
    /// </summary>
    public static List<Rooms> RetrieveByPKs(ulong[] pks, SQLiteConnection con = null)
    {
        // Null or empty input returns an empty list and opens no connection.
        if (pks == null || pks.Length <= 0) {
            return new List<Rooms>();
        }

        List<Rooms> retList = new List<Rooms>();
        List<ulong> lookUpList = new List<ulong>();
        foreach(ulong pk in pks) {
            Rooms obj = EntityCache.EntityForKey<Rooms>(pk);
            if (obj != null) {
                retList.Add(obj);
            } else {
                lookUpList.Add(pk);
            }
        }

        // When every key is cached, the empty lookup array returns at once without a query.
        List<Rooms> foundList = RetrieveByPKsWithoutCache(lookUpList.ToArray(), con);

        retList.AddRange(foundList);

        // put found items into the cache
        foreach(Rooms foundObj in foundList) {
            // Caching uses each row's own Id; a key repeated in pks appears once per occurrence in
            // the result.
            EntityCache.SetEntityForKey<Rooms>(foundObj, foundObj.Id());
        }

        return retList;
    }

    public static List<Rooms> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con = null)
    {
        if (pks == null || pks.Length <= 0) {
            return new List<Rooms>();
        }

        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        // The ids go into the SQL text as decimal digits, so no binding is needed for the IN list.
        string[] strPks = Array.ConvertAll<ulong, string>(pks, new Converter<ulong, string>((ulong i) => {
            return i.ToString();
        }));

        // With keys 2 and 5 the text is "SELECT * FROM rooms WHERE id IN (2,5) ;". A very long
        // array makes a long statement in one query.
        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM rooms WHERE id IN (" + string.Join(",", strPks) + ") ;");

        List<Rooms> retList = RoomsPeer.FetchAll(qr);

        qr.Release();
        qr = null;

        if (conCreated) {
            con.Close();
        }

        return retList;
    }

    public static List<Rooms> RetrieveAll(SQLiteConnection con = null)
    {
        // Once the id list is cached, new rooms are not picked up until that entry is cleared
        // outside this class.
        ulong[] pkArray = EntityCache.PrimaryKeyArrayForKey<Rooms>(RETRIEVE_ALL_CACHE_KEY);
        if (pkArray == null) {
            bool conCreated = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                conCreated = true;
            }
            List<ulong> pkList = new List<ulong>();

            // Only ids are read; full rows are loaded through RetrieveByPKs so cached instances
            // are reused.
            SQLiteQuery qr = new SQLiteQuery(con, @"SELECT id FROM rooms ;");

            while (qr.Step()) {
                pkList.Add((ulong)qr.GetLongInteger("id"));
            }
            qr.Release();
            qr = null;

            pkArray = pkList.ToArray();

            // set it in the cache
            EntityCache.SetPrimaryKeyArrayForKey<Rooms>(pkArray, RETRIEVE_ALL_CACHE_KEY);

            // The connection is set to null after closing so the call below opens a fresh one
            // instead of using the closed one.
            if (conCreated) {
                con.Close();
                con = null;
            }
        }

        List<Rooms> retList = RetrieveByPKs(pkArray, con);

        // Sorting by Id restores ascending order, since RetrieveByPKs mixes cache hits and
        // database hits.
        retList.Sort(delegate(Rooms a, Rooms b) {
            return a.Id().CompareTo(b.Id());
        });

        return retList;
    }

    /// <summary>
    /// Ignores both caches and sorts in SQL, so the result always reflects the table now.
    /// </summary>
    public static List<Rooms> RetrieveAllWithoutCache(SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM rooms ORDER BY id ;");

        List<Rooms> retList = RoomsPeer.FetchAll(qr);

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
    /// This method is generally meant to be used by BaseRooms and Rooms. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="obj">This is an instance of the BaseRooms or Rooms class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    public static void DoInsert(BaseRooms obj, SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        // Each write has its own transaction on the given connection; when called from Save or
        // Delete it runs inside theirs.
        con.BeginTransaction();

        try {
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO rooms (id, title, player_id, room_target, player_target, server, status, quest_id, expires_at, is_solo, friend_id, pass_code, battle_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            // The bind order must follow the column list in the statement exactly, since
            // placeholders are positional.
            qr.Bind(obj.Id());
            qr.Bind(obj.Title());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.RoomTarget());
            qr.Bind(obj.PlayerTarget());
            qr.Bind(obj.Server());
            qr.Bind(obj.Status());
            qr.Bind(obj.QuestId());
            qr.Bind(obj.ExpiresAt());
            // is_solo is bound from a bool and read back in Hydrate as an integer where nonzero
            // means true.
            qr.Bind(obj.IsSolo());
            // A null FriendId or BattleId is bound as given and is read back as null by Hydrate.
            qr.Bind(obj.FriendId());
            qr.Bind(obj.PassCode());
            qr.Bind(obj.BattleId());
            qr.Bind(obj.CreatedAt());
            qr.Bind(obj.UpdatedAt());

            qr.Step();
            qr.Release();

            con.Commit();
        } catch (Exception exc) {
            con.RollBack();

            if (conCreated) {
                // On failure the transaction is rolled back and only a connection opened here is
                // force-closed before rethrowing.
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
    /// This method is generally meant to be used by BaseRooms and Rooms. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="obj">This is an instance of the BaseRooms or Rooms class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    public static void DoUpdate(BaseRooms obj, SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        con.BeginTransaction();

        try {
            // Every column is rewritten, not just the changed ones; the id in WHERE is bound last.
            SQLiteQuery qr = new SQLiteQuery(con, "UPDATE rooms SET title = ?, player_id = ?, room_target = ?, player_target = ?, server = ?, status = ?, quest_id = ?, expires_at = ?, is_solo = ?, friend_id = ?, pass_code = ?, battle_id = ?, created_at = ?, updated_at = ? WHERE id = ?");

            qr.Bind(obj.Title());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.RoomTarget());
            qr.Bind(obj.PlayerTarget());
            qr.Bind(obj.Server());
            qr.Bind(obj.Status());
            qr.Bind(obj.QuestId());
            qr.Bind(obj.ExpiresAt());
            qr.Bind(obj.IsSolo());
            qr.Bind(obj.FriendId());
            qr.Bind(obj.PassCode());
            qr.Bind(obj.BattleId());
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
    /// This method is generally meant to be used by BaseRooms and Rooms. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="obj">This is an instance of the BaseRooms or Rooms class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    public static void DoUpsert(BaseRooms obj, SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        con.BeginTransaction();

        try {
            // INSERT OR REPLACE removes a row with the same id before inserting, so created_at is
            // taken from the object, not kept from the old row.
            SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO rooms (id, title, player_id, room_target, player_target, server, status, quest_id, expires_at, is_solo, friend_id, pass_code, battle_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");

            qr.Bind(obj.Id());
            qr.Bind(obj.Title());
            qr.Bind(obj.PlayerId());
            qr.Bind(obj.RoomTarget());
            qr.Bind(obj.PlayerTarget());
            qr.Bind(obj.Server());
            qr.Bind(obj.Status());
            qr.Bind(obj.QuestId());
            qr.Bind(obj.ExpiresAt());
            qr.Bind(obj.IsSolo());
            qr.Bind(obj.FriendId());
            qr.Bind(obj.PassCode());
            qr.Bind(obj.BattleId());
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
    /// This method is generally meant to be used by BaseRooms and Rooms. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="objs">This is an instance of the array of BaseRooms or Rooms class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    /// <param name="progless">This is an instance of a delegate Action that will called one time for every item in a possible multi-item save process.</param>
    public static void DoUpsert(BaseRooms[] objs, SQLiteConnection con = null, System.Action progless = null)
    {
        // Null or empty input does nothing and opens no connection.
        if (objs == null || objs.Length <= 0) {
            return;
        }

        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        // One transaction covers the whole batch; a failure on any room undoes all earlier rooms
        // in it.
        con.BeginTransaction();

        try {
            SQLiteQuery qrDelete = new SQLiteQuery(con, "DELETE FROM rooms WHERE id = ?");
            SQLiteQuery qrInsert = new SQLiteQuery(con, "INSERT INTO rooms (id, title, player_id, room_target, player_target, server, status, quest_id, expires_at, is_solo, friend_id, pass_code, battle_id, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)");
            for(int i = 0; i < objs.Length; ++i) {
                BaseRooms obj = objs[i];

                // Deleting first lets the plain INSERT succeed when the id already exists.
                qrDelete.Bind(obj.Id());
                qrDelete.Step();
                // Reset and ClearBindings return each reused statement to a clean state before the
                // next room is bound.
                qrDelete.Reset();
                qrDelete.ClearBindings();

                qrInsert.Bind(obj.Id());
                qrInsert.Bind(obj.Title());
                qrInsert.Bind(obj.PlayerId());
                qrInsert.Bind(obj.RoomTarget());
                qrInsert.Bind(obj.PlayerTarget());
                qrInsert.Bind(obj.Server());
                qrInsert.Bind(obj.Status());
                qrInsert.Bind(obj.QuestId());
                qrInsert.Bind(obj.ExpiresAt());
                qrInsert.Bind(obj.IsSolo());
                qrInsert.Bind(obj.FriendId());
                qrInsert.Bind(obj.PassCode());
                qrInsert.Bind(obj.BattleId());
                qrInsert.Bind(obj.CreatedAt());
                qrInsert.Bind(obj.UpdatedAt());

                qrInsert.Step();
                qrInsert.Reset();
                qrInsert.ClearBindings();

                // progless fires per room before the commit, so reported progress can still be
                // rolled back.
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
    /// This method is generally meant to be used by BaseRooms and Rooms. If you use it elsewhere
    /// you need to be careful to maintain proper cache clean state using the primary key array and entity cache classes.
    /// </summary>
    /// <param name="obj">This is an instance of the BaseRooms or Rooms class.</param>
    /// <param name="con">This is an open SQLiteConnection to the database. If one is not passed in then a new connection will be created.</param>
    public static void DoDelete(BaseRooms obj, SQLiteConnection con = null)
    {
        bool conCreated = false;
        if (con == null) {
            con = DataBaseManager.Instance.GetConnection();
            conCreated = true;
        }

        con.BeginTransaction();

        try {
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM rooms WHERE id = ?");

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
    /// This method is generally meant to be used by BaseRooms and Rooms. If you use it elsewhere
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
            // Clears the whole rooms table; the entity cache and cached id list are left as they
            // were.
            SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM rooms");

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
