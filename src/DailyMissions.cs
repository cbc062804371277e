using System;
using System.Collections.Generic;

// デイリーミッションテーブル実体クラス
public class DailyMissions : BaseDailyMissions
{
	// 曜日
	public enum WeekdayType {
		None = 0,
		Monday,
		Tuesday,
		Wednesday,
		Thursday,
		Friday,
		Saturday,
		Sunday
	}

	// 曜日リスト
	private static readonly Dictionary<WeekdayType, DayOfWeek> weekdayMap
		= new Dictionary<WeekdayType, DayOfWeek>
	{
		{ WeekdayType.Monday,	DayOfWeek.Monday },
		{ WeekdayType.Tuesday,	DayOfWeek.Tuesday },
		{ WeekdayType.Wednesday,	DayOfWeek.Wednesday },
		{ WeekdayType.Thursday,	DayOfWeek.Thursday },
		{ WeekdayType.Friday,	DayOfWeek.Friday },
		{ WeekdayType.Saturday,	DayOfWeek.Saturday },
		{ WeekdayType.Sunday,	DayOfWeek.Sunday }
	};

	// 曜日を取得
	public DayOfWeek GetDayOfWeek()
	{
		// Both branches index the map, so None or any value outside 1..7 throws
		// KeyNotFoundException.
		var day = (WeekdayType)weekday;
		if (weekdayMap.ContainsKey(day))
		{
			return weekdayMap[day];
		}
		return weekdayMap[day];
	}

	public WeekdayType GetWeekday()
	{
		return (WeekdayType)weekday;
	}
}
