/*
 * Weekday event record that turns its stored weekday code into a System.DayOfWeek through a fixed
 * lookup table.
 */
using System;
using System.Collections.Generic;

public class WeekdayEvents : BaseWeekdayEvents
{
	public enum WeekdayType
	{
		Always = 0,
		Monday = 1,
		Tuesday = 2,
		Wednesday = 3,
		Thursday = 4,
		Friday = 5,
		Saturday = 6,
		Sunday = 7,
	}

	/// <summary>
	/// A table is needed because the codes run from Monday = 1 to Sunday = 7, while
	/// DayOfWeek.Sunday is 0. Always (0) has no entry, so GetDayOfWeek throws KeyNotFoundException
	/// for it.
	/// </summary>
	private static readonly Dictionary<WeekdayType, DayOfWeek> weekdayMap = new Dictionary<WeekdayType, DayOfWeek>()
	{
		{WeekdayType.Monday, DayOfWeek.Monday},
		{WeekdayType.Tuesday, DayOfWeek.Tuesday},
		{WeekdayType.Wednesday, DayOfWeek.Wednesday},
		{WeekdayType.Thursday, DayOfWeek.Thursday},
		{WeekdayType.Friday, DayOfWeek.Friday},
		{WeekdayType.Saturday, DayOfWeek.Saturday},
		{WeekdayType.Sunday, DayOfWeek.Sunday}
	};

	public DayOfWeek GetDayOfWeek()
	{
		return weekdayMap[(WeekdayType)weekday];
	}
}
