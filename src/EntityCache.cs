/*
 * Process-wide static caches of entities and of primary keys, each split first by the type
 * argument T and then by a key. Getters return a miss value (default(T), NOT_FOUND_PK or null)
 * instead of throwing. Setters overwrite an existing key. Removal works per entity key, per type
 * across all three caches, or on everything at once.
 */
using System;
using System.Collections.Generic;

public class EntityCache {

    // キャッシュした時引数T : IEntityBaseの型で登録する
    // 例．SetPrimaryKeyForKey<ItemInfo>(pk, key)でItemInfo型でkey名で登録する
    public const ulong NOT_FOUND_PK                        = ulong.MaxValue;
    /// <summary>
    /// Maps a string key to one primary key; read by PrimaryKeyForKey and written by
    /// SetPrimaryKeyForKey.
    /// </summary>
    private static Dictionary<Type, Dictionary<string, ulong>>    _cachedPrimaryKeyDic = new Dictionary<Type, Dictionary<string, ulong>>();
    private static Dictionary<Type, Dictionary<string, ulong[]>>  _cachedPrimaryKeyArrayDic = new Dictionary<Type, Dictionary<string, ulong[]>>();
    /// <summary>
    /// The partition is typeof(T) at the call site, not the runtime type of the object. An entity
    /// stored with one T is found only by asking with that same T.
    /// </summary>
    private static Dictionary<Type, Dictionary<ulong , IEntityBase>> _cachedEntityDic = new Dictionary<Type, Dictionary<ulong, IEntityBase>>();

#region Entity
    public static T EntityForKey<T>(ulong key) where T : IEntityBase {
        Dictionary<ulong,IEntityBase> dic;
        IEntityBase entity;
        // Both lookups must hit; a missing type partition or a missing key falls through to
        // default(T), which is null for reference types.
        if (_cachedEntityDic.TryGetValue(typeof(T), out dic) &&
            dic.TryGetValue(key, out entity)) {
            return (T)entity;
        }
        return default(T);
    }

    public static void SetEntityForKey<T>(T entity, ulong key) where T : IEntityBase {
        Dictionary<ulong,IEntityBase> dic;
        // The first set for a type creates its inner dictionary; later sets replace any entry
        // under the same key.
        if (_cachedEntityDic.TryGetValue(typeof(T), out dic)) {
            dic[key] = entity;
        }
        else {
            dic = new Dictionary<ulong, IEntityBase>();
            dic.Add(key, entity);
            _cachedEntityDic.Add(typeof(T), dic);
        }

    }

    public static ulong[] PrimaryKeyArrayForKey<T>(string key) where T : IEntityBase {
        Dictionary<string, ulong[]> dic;
        ulong[]                     pks;
        if (_cachedPrimaryKeyArrayDic.TryGetValue(typeof(T), out dic) &&
            dic.TryGetValue(key, out pks)) {
            return pks;
        }
        // null means no entry, while an empty array stored earlier is returned as a hit.
        return null;
    }

    public static void SetPrimaryKeyArrayForKey<T>(ulong[] pks, string key) where T : IEntityBase {
        Dictionary<string, ulong[]> dic;
        if (_cachedPrimaryKeyArrayDic.TryGetValue(typeof(T), out dic)) {
            dic[key] = pks;
        }
        else {
            dic = new Dictionary<string, ulong[]>();
            dic.Add(key, pks);
            _cachedPrimaryKeyArrayDic.Add(typeof(T), dic);
        }
    }

    public static ulong PrimaryKeyForKey<T>(string key) where T : IEntityBase {
        Dictionary<string, ulong> dic;
        ulong                     pk;
        if (_cachedPrimaryKeyDic.TryGetValue(typeof(T), out dic) &&
            dic.TryGetValue(key, out pk)) {
            return pk;
        }
        return NOT_FOUND_PK;
    }
    public static void SetPrimaryKeyForKey<T>(ulong pk, string key) where T : IEntityBase {
        Dictionary<string, ulong> dic;
        if (_cachedPrimaryKeyDic.TryGetValue(typeof(T), out dic)) {
            dic[key] = pk;
        }
        else {
            dic = new Dictionary<string, ulong>();
            dic.Add(key, pk);
            _cachedPrimaryKeyDic.Add(typeof(T), dic);
        }
    }



#endregion
#region エンティティの削除
    public static void RemoveEntityForKey<T>(ulong key) where T: IEntityBase {
        Dictionary<ulong,IEntityBase> dic;
        if (_cachedEntityDic.TryGetValue(typeof(T), out dic)) {
            dic.Remove(key);
        }
    }

    /// <summary>
    /// Clears one type from all three caches, unlike RemoveEntityForKey, which touches only the
    /// entity cache.
    /// </summary>
    public static void RemoveEntityForType(Type t) {
        _cachedPrimaryKeyDic.Remove(t);
        _cachedPrimaryKeyArrayDic.Remove(t);
        _cachedEntityDic.Remove(t);
    }

    public static void RemoveAllEntity() {
        _cachedPrimaryKeyDic.Clear();
        _cachedPrimaryKeyArrayDic.Clear();
        _cachedEntityDic.Clear();
    }
#endregion

}
