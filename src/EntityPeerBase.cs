/*
 * Turns rows of an SQLiteQuery into entities: Fetch advances one row and hydrates a new T,
 * returning default(T) once Step reports no row; FetchAll repeats Fetch until that happens.
 */
using System.Collections.Generic;

public class EntityPeerBase<T> where T : IEntityBase, new() {

    #region Cache Key
    public const string RETRIEVE_ALL_CACHE_KEY = "RetrieveAll";
    #endregion


    public static T Fetch(SQLiteQuery qr){

        if (qr.Step()) {
            T entity;

            entity = new T();

            entity.Hydrate (qr);
            return entity;
        }
		return default(T);
	}
	
	public static List<T> FetchAll(SQLiteQuery qr){
        List<T> list = new List<T>();
        
        T entity;
        while ((entity = EntityPeerBase<T>.Fetch(qr)) != null) {
            
            list.Add(entity);
        }
		return list;
	}
}
