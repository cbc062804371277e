using System;

/// <summary>
/// サーバー上での現在時刻をクライアント上で参照するためのクラスです。
/// Now is UTC; the ...InJst members give the calendar in Japan Standard Time (UTC+9).
/// </summary>
public class ServerTime
{
    static readonly TimeSpan JST_OFFSET = TimeSpan.FromHours(9);
    static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// サーバー時刻 - ローカル時刻
    /// </summary>
    public TimeSpan ServerTimeDifference { get; set; }

    public DateTime Now { get { return DateTime.UtcNow + ServerTimeDifference; } }

    public ulong ServerUnixTimestampMilliSecNow { get { return (ulong)(Now - UNIX_EPOCH).TotalMilliseconds; } }

    DateTime NowInJst { get { return Now + JST_OFFSET; } }

    public int YearInJst { get { return NowInJst.Year; } }
    public int MonthInJst { get { return NowInJst.Month; } }
    public int DayInJst { get { return NowInJst.Day; } }
    public int HourInJst { get { return NowInJst.Hour; } }
    public DayOfWeek DayOfWeekInJst { get { return NowInJst.DayOfWeek; } }

    /// <summary>
    /// The UTC time of the given date and time in Japan Standard Time.
    /// </summary>
    public DateTime DateTimeInJst(int year, int month, int day, int hour, int minute, int second, int millisecond)
    {
        return new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Utc) - JST_OFFSET;
    }

    /// <summary>
    /// Unix time in milliseconds, shown in Japan Standard Time with the given format.
    /// </summary>
    public static string GetDisplayString(ulong unixTimeMilliSec, string format)
    {
        return (UNIX_EPOCH.AddMilliseconds(unixTimeMilliSec) + JST_OFFSET).ToString(format);
    }
}
