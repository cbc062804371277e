/// <summary>
/// Returns the first enemy_characters row for an enemy id through Fetch, with no key caching; a
/// connection is opened and closed here only when none is passed.
/// </summary>
public class EnemyCharactersPeer : BaseEnemyCharactersPeer
{

	public static EnemyCharacters RetrieveByEnemyId ( ulong enemyId, SQLiteConnection con = null )
	{
		var nocache = false;

		if ( con == null )
		{
			con	= DataBaseManager.Instance.GetConnection();
			nocache = true;
		}

		EnemyCharacters retval = null;


		var sql = "SELECT * FROM enemy_characters WHERE enemy_id = ? LIMIT 1 ;";

		var query = new SQLiteQuery ( con, sql );
		query.Bind ( enemyId );

		retval = Fetch ( query );

		query.Release ();

		if ( nocache )
		{
			con.Close ( false );
		}

		return retval;

	}
}
