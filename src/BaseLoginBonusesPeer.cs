/*
 * Static data access for the login_bonuses table, built on SQLiteQuery statements with positional
 * ? parameters. Reads come in cached and uncached pairs: the cached forms look up LoginBonuses
 * objects in EntityCache by id, query the table only for the ids they miss and store what they
 * load, while the WithoutCache forms always query. The writes (insert, update, single and batch
 * upsert, delete, delete all) each begin a transaction on the connection, commit on success, and
 * roll back and rethrow on failure. A method given no connection takes one from DataBaseManager
 * and closes it before it returns.
 */
using System;
using System.Collections.Generic;

public class BaseLoginBonusesPeer:EntityPeerBase<LoginBonuses>
{
	
	/// <summary>
	/// EntityCache is checked first and the table is queried only on a miss; only a found row is
	/// cached, so an id with no row goes back to the table on every call.
	/// </summary>
	public static LoginBonuses RetrieveByPK(ulong pk, SQLiteConnection con=null) {
            LoginBonuses entity = (LoginBonuses)EntityCache.EntityForKey<LoginBonuses>(pk);
            if (entity == null) {
                entity = RetrieveByPKWithoutCache(pk, con);
                if (entity != null)
                    EntityCache.SetEntityForKey<LoginBonuses>(entity, pk);
            }
            return entity;
        }
        
        public static LoginBonuses RetrieveByPKWithoutCache(ulong pk, SQLiteConnection con=null) {
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            LoginBonuses entity = null;
            
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM login_bonuses WHERE id = ? LIMIT 1 ;");
            // The id fills the single ? placeholder, and Fetch builds the entity from the result.
            qr.Bind(pk);
            
            entity = Fetch(qr);
            
            qr.Release();
            if (doClose) con.Close();
            return entity;
        }
        
        public static List<LoginBonuses> RetrieveByPKs(ulong[] pks, SQLiteConnection con=null) {
            // Null or empty input returns an empty list without reading the cache or the database.
            if (pks == null || pks.Length == 0) {
                return new List<LoginBonuses>();
            }
            
            List<LoginBonuses> objs = new List<LoginBonuses>();
            
            List<ulong> noCachePks = new List<ulong>();
            // The result lists cached entities first, in input order, followed by the loaded ones
            // in query order, so it does not line up with pks. A cached id given twice appears
            // twice, while an uncached duplicate comes back once because the IN list matches its
            // row once.
            foreach (ulong pk in pks) {
                LoginBonuses entity = (LoginBonuses)EntityCache.EntityForKey<LoginBonuses>(pk);
                
                if (entity != null) {
                    objs.Add(entity);
                } else {
                    noCachePks.Add(pk);
                }
            }
            
            // When every id was cached, noCachePks is empty and this call returns an empty list
            // without querying.
            List<LoginBonuses> newObjs = RetrieveByPKsWithoutCache(noCachePks.ToArray(), con);
            objs.AddRange(newObjs);
            // Loaded entities are cached under their own Id, so later calls for those ids are
            // answered from the cache.
            foreach (LoginBonuses obj in newObjs) {
                EntityCache.SetEntityForKey<LoginBonuses>(obj, obj.Id());
            }
            
            return objs;
        }
        
        public static List<LoginBonuses> RetrieveByPKsWithoutCache(ulong[] pks, SQLiteConnection con=null) {
            if (pks == null || pks.Length == 0) {
                return new List<LoginBonuses>();
            }
            
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            // The ids are written into the SQL as decimal text, which for ulong holds only digits.
            // Example: {3, 7, 12} gives WHERE id IN (3,7,12).
            string[] pkStrs = Array.ConvertAll<ulong, string>(pks, delegate(ulong i) {
                return i.ToString();
            });
            
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM login_bonuses WHERE id IN (" + String.Join(",", pkStrs) + ") ;");
            
            List<LoginBonuses> objs = FetchAll(qr);
            
            qr.Release();
            qr = null;
            
            if (doClose) con.Close();
            
            return objs;
        }
        
        public static List<LoginBonuses> RetrieveAll(SQLiteConnection con=null) {
            // The list of ids is cached under RETRIEVE_ALL_CACHE_KEY. Rows added later
            // are not seen until that cache entry is replaced.
            ulong[] pks = EntityCache.PrimaryKeyArrayForKey<LoginBonuses>(RETRIEVE_ALL_CACHE_KEY);
            
            if (pks == null) {
                bool doClose = false;
                if (con == null) {
                    con = DataBaseManager.Instance.GetConnection();
                    doClose = true;
                }
                
                List<ulong> list = new List<ulong>();
                
                // Only the ids are read here; RetrieveByPKs then loads the full rows through the
                // cache.
                SQLiteQuery qr = new SQLiteQuery(con, "SELECT id FROM login_bonuses ;");
                
                while (qr.Step()) {
                    list.Add((ulong)qr.GetLongInteger("id"));
                }
                qr.Release();
                qr = null;
                
                pks = list.ToArray();
                
                EntityCache.SetPrimaryKeyArrayForKey<LoginBonuses>(pks, RETRIEVE_ALL_CACHE_KEY);
                
                // The connection opened here is closed and set to null, so RetrieveByPKs opens and
                // closes its own.
                if (doClose) {
                    con.Close();
                    con = null;
                }
            }
            
            List<LoginBonuses> objs = RetrieveByPKs(pks, con);
            // Sorting by Id gives a stable ascending order, because RetrieveByPKs puts cached
            // entities before loaded ones.
            objs.Sort(delegate(LoginBonuses a, LoginBonuses b) { return a.Id().CompareTo(b.Id()); });
            return objs;
        }
        
        public static List<LoginBonuses> RetrieveAllWithoutCache(SQLiteConnection con=null) {
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            // ORDER BY id gives the same order as RetrieveAll, without reading or filling the
            // cache.
            SQLiteQuery qr = new SQLiteQuery(con, "SELECT * FROM login_bonuses ORDER BY id ;");
            
            List<LoginBonuses> objs = FetchAll(qr);
            qr.Release();
            qr = null;
            
            if (doClose) con.Close();
            
            return objs;
        }
        
        public static void DoInsert(BaseLoginBonuses obj, SQLiteConnection con=null) {
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            // BeginTransaction is called here even when a caller such as BaseLoginBonuses.Save has
            // already begun one on the same connection.
            con.BeginTransaction();
            try {
                SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO login_bonuses (id, present_id, starts_at, ends_at, limited_number, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
                // Each Bind fills the next ? from left to right, so the binding order must match
                // the column list above.
                qr.Bind(obj.Id());
                qr.Bind(obj.PresentId());
                qr.Bind(obj.StartsAt());
                qr.Bind(obj.EndsAt());
                qr.Bind(obj.LimitedNumber());
                qr.Bind(obj.CreatedAt());
                qr.Bind(obj.UpdatedAt());
                
                qr.Step();
                qr.Release();
                
                con.Commit();
            }
            catch (Exception e) {
                con.RollBack();
                if (doClose) con.Close(true);
                throw e;
            }
            
            if (doClose) con.Close();
        }
        
        public static void DoUpdate(BaseLoginBonuses obj, SQLiteConnection con=null) {
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            con.BeginTransaction();
            try {
                // The id is bound last because it fills the WHERE placeholder that follows the six
                // SET values.
                SQLiteQuery qr = new SQLiteQuery(con, "UPDATE login_bonuses SET present_id = ?, starts_at = ?, ends_at = ?, limited_number = ?, created_at = ?, updated_at = ? WHERE id = ?");
                qr.Bind(obj.PresentId());
                qr.Bind(obj.StartsAt());
                qr.Bind(obj.EndsAt());
                qr.Bind(obj.LimitedNumber());
                qr.Bind(obj.CreatedAt());
                qr.Bind(obj.UpdatedAt());
                qr.Bind(obj.Id());
                
                qr.Step();
                qr.Release();
                
                con.Commit();
            }
            catch (Exception e) {
                con.RollBack();
                if (doClose) con.Close(true);
                throw e;
            }
            
            if (doClose) con.Close();
        }
        
        public static void DoUpsert(BaseLoginBonuses obj, SQLiteConnection con=null) {
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            con.BeginTransaction();
            try {
                // SQLite's INSERT OR REPLACE replaces a row that clashes on a uniqueness
                // constraint instead of failing, so this works whether or not the row exists.
                SQLiteQuery qr = new SQLiteQuery(con, "INSERT OR REPLACE INTO login_bonuses (id, present_id, starts_at, ends_at, limited_number, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
                qr.Bind(obj.Id());
                qr.Bind(obj.PresentId());
                qr.Bind(obj.StartsAt());
                qr.Bind(obj.EndsAt());
                qr.Bind(obj.LimitedNumber());
                qr.Bind(obj.CreatedAt());
                qr.Bind(obj.UpdatedAt());
                
                qr.Step();
                qr.Release();
                
                con.Commit();
            }
            catch (Exception e) {
                con.RollBack();
                if (doClose) con.Close(true);
                throw e;
            }
            
            if (doClose) con.Close();
        }
        
        /// <summary>
        /// progless, when not null, is called once after each object is written, which lets a
        /// caller count progress through the array.
        /// </summary>
        public static void DoUpsert(BaseLoginBonuses[] objs, SQLiteConnection con=null, System.Action progless = null) {
            if (objs == null || objs.Length == 0) {
                return;
            }
            
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            // The whole batch runs in one transaction, so an exception on any object rolls back
            // every row written before it.
            con.BeginTransaction();
            try {
                // Both statements are prepared once and reused for every object.
                SQLiteQuery qrd = new SQLiteQuery(con, "DELETE FROM login_bonuses WHERE id = ?");
                SQLiteQuery qr = new SQLiteQuery(con, "INSERT INTO login_bonuses (id, present_id, starts_at, ends_at, limited_number, created_at, updated_at) VALUES (?, ?, ?, ?, ?, ?, ?)");
                foreach (BaseLoginBonuses obj in objs) {
                    // Each object's row is deleted by id before the plain INSERT, so the insert
                    // does not meet an existing row with that id.
                    qrd.Bind(obj.Id());
                    qrd.Step();
                    // Reset and ClearBindings make the statement ready for the next object's
                    // parameters.
                    qrd.Reset();qrd.ClearBindings();
                    
                    qr.Bind(obj.Id());
                    qr.Bind(obj.PresentId());
                    qr.Bind(obj.StartsAt());
                    qr.Bind(obj.EndsAt());
                    qr.Bind(obj.LimitedNumber());
                    qr.Bind(obj.CreatedAt());
                    qr.Bind(obj.UpdatedAt());
                    
                    qr.Step();
                    qr.Reset();qr.ClearBindings();
                    if(progless != null) progless();
                }
                qrd.Release();
                qr.Release();
                
                
                con.Commit();
            }
            catch (Exception e) {
                con.RollBack();
                if (doClose) con.Close(true);
                throw e;
            }
            
            if (doClose) con.Close();
        }
        public static void DoDelete(BaseLoginBonuses obj, SQLiteConnection con=null) {
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            con.BeginTransaction();
            try {
                SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM login_bonuses WHERE id = ?");
                qr.Bind(obj.Id());
                qr.Step();
                qr.Release();
                
                con.Commit();
            }
            catch (Exception e) {
                con.RollBack();
                if (doClose) con.Close(true);
                throw e;
            }
            
            if (doClose) con.Close();
        }
        
        public static void DoDeleteAll(SQLiteConnection con=null) {
            bool doClose = false;
            if (con == null) {
                con = DataBaseManager.Instance.GetConnection();
                doClose = true;
            }
            
            con.BeginTransaction();
            try {
                // With no WHERE clause, every row in login_bonuses is removed; EntityCache is not
                // touched here.
                SQLiteQuery qr = new SQLiteQuery(con, "DELETE FROM login_bonuses");
                qr.Step();
                qr.Release();
                
                con.Commit();
            }
            catch (Exception e) {
                con.RollBack();
                if (doClose) con.Close(true);
                throw e;
            }
            
            if (doClose) con.Close();
        }
}
