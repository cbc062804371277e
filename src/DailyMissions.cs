/*
 * Converts a mission's stored weekday number to WeekdayType, or through a lookup table to
 * System.DayOfWeek. The table is needed because DayOfWeek numbering starts at Sunday = 0, while
 * WeekdayType starts at None = 0 with Monday = 1.
 */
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
		// None or any value outside 1..7 returns the default DayOfWeek.
		var day = (WeekdayType)weekday;
		if (weekdayMap.ContainsKey(day))
		{
			return weekdayMap[day];
		}
		// default(DayOfWeek) is DayOfWeek.Sunday.
		return default(DayOfWeek);
	}

	/// <summary>
	/// Casts without the table check, so any stored number comes back as is.
	/// </summary>
	public WeekdayType GetWeekday()
	{
		return (WeekdayType)weekday;
	}
}
