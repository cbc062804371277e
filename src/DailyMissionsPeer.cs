// デイリーミッションテーブル入出力クラス
public class DailyMissionsPeer : BaseDailyMissionsPeer
{
	/// <summary>
	/// Returns the daily_missions entity for a mission id and caches its primary key in
	/// EntityCache. ulong.MaxValue means the key is not cached, and it stays the id passed to
	/// RetrieveByPK when no row matches.
	/// </summary>
	public static DailyMissions RetrieveByMissionId ( ulong missionId, SQLiteConnection con = null )
	{
		var cacheKeyString	= "RetrieveByMissionId_" + missionId;
		var id				= EntityCache.PrimaryKeyForKey<DailyMissions> ( cacheKeyString );

		if ( id == ulong.MaxValue )
		{
			// _con leaves the caller's con unchanged, so only a connection opened here is closed.
			var _con = con;
			if ( _con == null )
			{
				_con = DataBaseManager.Instance.GetConnection();
			}


			var sql = "SELECT id FROM daily_missions WHERE mission_id = ?";

			var query = new SQLiteQuery ( _con, sql );
			query.Bind ( missionId );

			if ( query.Step() )
			{
				id =  (ulong)query.GetLongInteger ( "id" );
				EntityCache.SetPrimaryKeyForKey<DailyMissions> ( id, cacheKeyString );

			}

			query.Release ();

			if ( con == null )
			{
				_con.Close ( false );
			}

		}

		return RetrieveByPK(id, con);

	}

}
