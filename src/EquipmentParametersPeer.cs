/// <summary>
/// Looks up the equipment_parameters row for an equipment id and caches the found primary key in
/// EntityCache under "RetrieveByEquipmentId_" plus the id. ulong.MaxValue marks a miss and goes
/// unchanged to RetrieveByPK when no row exists. A connection opened here is closed and reset to
/// null before that call.
/// </summary>
public class EquipmentParametersPeer : BaseEquipmentParametersPeer {

	public static EquipmentParameters RetrieveByEquipmentId ( ulong equipmentId, SQLiteConnection con = null )
	{
		var cacheKeyString	= "RetrieveByEquipmentId_" + equipmentId;
		var id				= EntityCache.PrimaryKeyForKey<EquipmentParameters> ( cacheKeyString );

		if ( id == ulong.MaxValue )
		{
			var nocache = false;

			if ( con == null )
			{
				con	= DataBaseManager.Instance.GetConnection();
				nocache = true;
			}



			var sql = "SELECT id FROM equipment_parameters WHERE equipment_id = ? LIMIT 1 ;";

			var query = new SQLiteQuery ( con, sql );
			query.Bind ( equipmentId );

			if ( query.Step() )
			{
				id =  (ulong)query.GetLongInteger ( "id" );
				EntityCache.SetPrimaryKeyForKey<EquipmentParameters> ( id, cacheKeyString );

			}

			query.Release ();

			if ( nocache )
			{
				con.Close ( false );
				con = null;
			}
		}

		return BaseEquipmentParametersPeer.RetrieveByPK(id, con);

	}
}
