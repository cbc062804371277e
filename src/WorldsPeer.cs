/*
 * Finds the first world of a given type and caches its id in EntityCache per type, so later calls
 * load the entity straight by primary key.
 */
using System;

public class WorldsPeer : BaseWorldsPeer
{
	/// <summary>
	/// ワールドタイプからワールドを取得する
	/// </summary>
	/// <returns>The multi world.</returns>
	/// <param name="worldType">World type.</param>
	public static Worlds RetrieveWorldByType(Worlds.Type worldType, SQLiteConnection con = null)
	{
		// The enum name forms the key; for example, EventSolo gives
		// "RetrieveMultiWorld_EventSolo".
		string key = string.Format("RetrieveMultiWorld_{0}", worldType);
		
		ulong id = EntityCache.PrimaryKeyForKey<Worlds>(key);
		if (id == ulong.MaxValue)
		{
			bool shouldCloseConnection = false;
			if (con == null) 
			{
				con = DataBaseManager.Instance.GetConnection();
				shouldCloseConnection = true;
			}
			
			// LIMIT 1 returns a single id even if several worlds share the type.
			SQLiteQuery statement = new SQLiteQuery(con, "SELECT id FROM worlds WHERE world_type = ? LIMIT 1");
			
			statement.Bind((ulong)worldType);
			
			// Without a match, nothing is cached and RetrieveByPK receives ulong.MaxValue.
			if (statement.Step()) {
				id = (ulong)statement.GetLongInteger("id");
				EntityCache.SetPrimaryKeyForKey<Worlds>(id, key);
			}
			
			statement.Release();
			
			if (shouldCloseConnection)
			{
				con.Close();
				con = null;
			}
		}
		
		return RetrieveByPK(id, con);
	}
}
