/*
 * Finds CharacterParameters rows by character id, or by character id and rarity, and returns
 * entities through the inherited RetrieveByPKs and RetrieveByPK. Primary keys are cached in
 * EntityCache under a key built from the method name and arguments, so SQL runs only on a miss. A
 * connection is opened only when the caller passes none, and it is closed before the entities
 * load.
 */
using System.Collections.Generic;

public class CharacterParametersPeer : BaseCharacterParametersPeer {

	public static List<CharacterParameters> RetrieveByCharacterId ( ulong characterId, SQLiteConnection con = null )
	{
		var cacheKeyString = "RetrieveByCharacterId_" + characterId;
		var ids = EntityCache.PrimaryKeyArrayForKey<CharacterParameters> ( cacheKeyString );

		// A null array counts as a miss; a query that matches nothing still caches an empty array.
		if ( ids == null )
		{
			var finalResults = new List<ulong>();
			var nocache		 = false;

			if ( con == null )
			{
				con	= DataBaseManager.Instance.GetConnection();
				nocache = true;
			}


			var sql = "SELECT id FROM character_parameters WHERE character_id = ? ORDER BY id ASC";

			var query = new SQLiteQuery ( con, sql );
			query.Bind ( characterId );

			while ( query.Step() )
			{
				finalResults.Add ( (ulong)query.GetLongInteger ( "id" ) );
			}

			query.Release ();

			if ( nocache )
			{
				// Only a connection opened here is closed, and con goes back to null so the entity
				// load sees what the caller passed.
				con.Close ( false );
				con = null;
			}
			ids = finalResults.ToArray ();
			EntityCache.SetPrimaryKeyArrayForKey<CharacterParameters> ( ids, cacheKeyString );
		}
		return RetrieveByPKs(ids, con);


	}

	public static CharacterParameters RetrieveByCharacterIdAndRarity ( ulong characterId, ulong rarity, SQLiteConnection con = null )
	{
		var cacheKeyString	= string.Format ( "RetrieveByCharacterIdAndRarity_{0}_{1}", characterId, rarity);
		var id				= EntityCache.PrimaryKeyForKey<CharacterParameters> ( cacheKeyString );

		// ulong.MaxValue marks a miss; when no row matches, nothing is cached and MaxValue goes on
		// to RetrieveByPK.
		if ( id == ulong.MaxValue )
		{
			var nocache = false;

			if ( con == null )
			{
				con	= DataBaseManager.Instance.GetConnection();
				nocache = true;
			}



			var sql = "SELECT id FROM character_parameters WHERE character_id = ? AND rarity = ? LIMIT 1 ;";

			var query = new SQLiteQuery ( con, sql );
			query.Bind ( characterId );
			query.Bind ( rarity );

			if ( query.Step() )
			{
				id =  (ulong)query.GetLongInteger ( "id" );
				EntityCache.SetPrimaryKeyForKey<CharacterParameters> ( id, cacheKeyString );

			}

			query.Release ();

			if ( nocache )
			{
				con.Close ( false );
				con = null;
			}
		}

		return RetrieveByPK(id, con);

	}
}
