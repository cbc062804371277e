/*
 * Looks up event chapters in the SQLite master data. Primary keys are first looked up in
 * EntityCache under a cache key built per query, and the table is queried only on a cache miss.
 * Full rows are then loaded through RetrieveByPK. A connection passed in by the caller is reused;
 * otherwise one is opened from DataBaseManager and closed after the id query.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class EventChaptersPeer : BaseEventChaptersPeer
{
	public static EventChapters RetrieveByChapterId(ulong chapterId, SQLiteConnection con = null)
	{
		var cacheKey = string.Format("RetrieveByChapterId_{0}", chapterId);
		var pk = EntityCache.PrimaryKeyForKey<EventChapters>(cacheKey);

		// ulong.MaxValue marks a cache miss. When no row matches, nothing is cached, so the query
		// runs again on the next call and RetrieveByPK receives MaxValue.
		if (pk == ulong.MaxValue)
		{
			bool isCon = false;
			if (con == null)
			{
				con  = DataBaseManager.Instance.GetConnection();
				isCon = true;
			}
			SQLiteQuery query = new SQLiteQuery(con, "SELECT id FROM event_chapters WHERE chapter_id = ? LIMIT 1 ;");
			query.Bind(chapterId);
			if (query.Step())
			{
				pk = (ulong)query.GetLongInteger("id");
				EntityCache.SetPrimaryKeyForKey<EventChapters>(pk, cacheKey);
			}
			query.Release();
			if (isCon)
			{
				con.Close(false);
				con = null;
			}
		}
		return RetrieveByPK(pk, con);
	}

	public static List<EventChapters> RetrieveNeedShowRanking(DateTime nowUtcTime, ulong nowUnixtime,
		SQLiteConnection con = null)
	{
		var cacheKey = "RetrieveNeedShowRanking";

		var pk = EntityCache.PrimaryKeyArrayForKey<EventChapters>(cacheKey);
		if (pk == null)
		{
			var l = new List<ulong>();
			var isCon = false;
			if (con == null)
			{
				con  = DataBaseManager.Instance.GetConnection();
				isCon = true;
			}
			var query = new SQLiteQuery(con, "SELECT id FROM event_chapters WHERE event_type = ? AND publish_ends_at IS NOT NULL AND publish_ends_at >= ? ORDER BY id ASC");
			// Binds event_type 0 as a fixed filter, followed by nowUnixtime for publish_ends_at.
			query.Bind(0);
			query.Bind(nowUnixtime);
			while (query.Step())
			{
				l.Add((ulong)query.GetLongInteger("id"));
			}
			query.Release();
			if (isCon)
			{
				con.Close(false);
				con = null;
			}

			pk = l.ToArray();
			// The cache key ignores both time arguments. The id list filtered by the first call's
			// nowUnixtime is therefore reused by later calls, and the loop below filters again
			// against nowUtcTime.
			EntityCache.SetPrimaryKeyArrayForKey<EventChapters>(pk, cacheKey);
		}

		var eventChapters = new List<EventChapters>();
		for (var i = 0; i < pk.Length; ++i)
		{
			// con is null here if it was opened and closed above, so RetrieveByPK opens its own.
			var eventChapter = RetrieveByPK(pk[i], con);
			var publishEndsAtDateTime = eventChapter.PublishEndsAtDateTime();
			if (!publishEndsAtDateTime.HasValue) continue;
			// Keeps a chapter only when start <= now <= publish end, inclusive at both ends. For
			// example, start 10:00, end 18:00 and now 12:00 is kept; now 18:01 is dropped.
			if (publishEndsAtDateTime.Value >= nowUtcTime &&
				eventChapter.StartsAtDateTime() <= nowUtcTime)
			{
				eventChapters.Add(eventChapter);
			}
		}

		return eventChapters;
	}
}
