/*
 * Loads the weekday events of an event chapter in ascending id order. The ids are cached in
 * EntityCache per chapter id, so a repeat call only loads entities by primary key.
 */
using System.Collections.Generic;

public class WeekdayEventsPeer : BaseWeekdayEventsPeer
{
	/// <summary>
	/// イベントチャプターIDから曜日ごとのイベント情報を取得する
	/// </summary>
	/// <returns>The by event chapter identifier.</returns>
	/// <param name="eventChapterId">Event chapter identifier.</param>
	/// <param name="con">Con.</param>
	public static List<WeekdayEvents> RetrieveByEventChapterId(ulong eventChapterId, SQLiteConnection con = null) {
		string key = "RetrieveByEventChapterId_" + eventChapterId;
		
		ulong[] ids = EntityCache.PrimaryKeyArrayForKey<WeekdayEvents>(key);
		// A null array means a cache miss. An empty array means the chapter has no events and is
		// not queried again.
		if (ids == null) {
			List<ulong> idsList = new List<ulong>();
			
			bool shouldCloseConnection = false;
			if (con == null) {
				con = DataBaseManager.Instance.GetConnection();
				shouldCloseConnection = true;
			}
			
			SQLiteQuery statement = new SQLiteQuery(con, "SELECT id FROM weekday_events WHERE event_chapter_id = ? ORDER BY id ASC");
			
			statement.Bind(eventChapterId);
			
			while (statement.Step()) {
				idsList.Add((ulong)statement.GetLongInteger("id"));
			}
			statement.Release();
			
			if (shouldCloseConnection) {
				con.Close();
				// Resetting con to null stops RetrieveByPKs from being handed the connection just
				// closed.
				con = null;
			}
			
			ids = idsList.ToArray();
			EntityCache.SetPrimaryKeyArrayForKey<WeekdayEvents>(ids, key);
		}
		
		return RetrieveByPKs(ids, con);
	}
}
