/*
 * Wraps an event chapter row with its Chapters name, a ranking title cached per instance and its
 * event type. It also looks up the weekday or guerrilla schedule entry that applies to a given day
 * or hour.
 */
using System;

public partial class EventChapters : BaseEventChapters
{
	// 各曜日特殊対応が必要になる可能性があるのでenum定義
	public enum EventTypeKindList
	{
		StartEndTime	= 0,	// 開始終了時刻での通年入手可能
		DayOfWeek		= 1,	// 曜日ごとの時刻
		Guerrilla		= 2,	// ゲリラ的な開催時間別のクエスト
		Key				= 3,	// キーを購入
	};

	string m_rankingTitle;

	public Chapters Chapter
	{
		get {
			// チャプター
			return ChaptersPeer.RetrieveByPK(ChapterId());
		}
	}

	public string Name {
		get {
			return Chapter.Name();
		}
	}

	public string RankingTitle
	{
		get
		{
			if (m_rankingTitle == null)
			{
				var name = Chapter.Name();
				var index = name.IndexOf('】') + 1;
				// Drops everything through the first '】', so "【Event】Finale" becomes "Finale";
				// with no bracket, or one at the very end, the whole name stays.
				m_rankingTitle = (index > 0 && name.Length > index) ? name.Substring(index) : name;
			}
			return m_rankingTitle;
		}
	}

	public EventTypeKindList GetEventType()
	{
		return (EventTypeKindList)event_type;
	}

	public WeekdayEvents GetDayOfWeekEvent(DayOfWeek dayOfWeek)
	{
		var weekdayEvents = WeekdayEventsPeer.RetrieveByEventChapterId(Id());
		if(weekdayEvents == null)
			return null;

		return weekdayEvents.Find(d => d.Weekday() == (ulong)WeekdayEvents.WeekdayType.Always || d.GetDayOfWeek() == dayOfWeek);
	}

	public GuerrillaEvents GetGuerrillaEvent(int currentHour)
	{
		var guerrillaEvents = GuerrillaEventsPeer.RetrieveByEventChapterId(Id());
		if(guerrillaEvents == null)
			return null;

		// Hours are half-open: open 10 and close 12 match hours 10 and 11.
		return guerrillaEvents.Find(d => (int)d.OpenHour() <= currentHour && (int)d.CloseHour() > currentHour);
	}
}
