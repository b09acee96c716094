using System;

namespace Utity.Common
{
    /// <summary>
    /// 美东时间（America/New_York，BBIN 等平台的报表时间）
    /// </summary>
    public static class AMESTime
    {
        /// <summary>
        /// 北京时间（UTC+8）转美东时间，按美东当时是否夏令时计算
        /// </summary>
        public static DateTime BeijingTimeToAMESTime(DateTime beijingTime)
        {
            // The input is read as UTC+8 whatever its Kind is.
            DateTime utc = DateTime.SpecifyKind(beijingTime.AddHours(-8), DateTimeKind.Utc);
            TimeZoneInfo eastern = FindEastern();
            if (eastern != null)
            {
                // The Kind is set to Unspecified so later conversions do not treat the result as
                // local or UTC.
                return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(utc, eastern), DateTimeKind.Unspecified);
            }
            // No time zone data: UTC-5, UTC-4 from the second Sunday of March to the first Sunday of November
            DateTime standard = utc.AddHours(-5);
            // The switch is 2:00 local standard time on the second Sunday of March.
            DateTime dstStart = NthSunday(standard.Year, 3, 2).AddHours(2);
            // This is 1:00 standard time, which equals 2:00 daylight time on the first Sunday of
            // November.
            DateTime dstEnd = NthSunday(standard.Year, 11, 1).AddHours(1);
            if (standard >= dstStart && standard < dstEnd)
            {
                return DateTime.SpecifyKind(utc.AddHours(-4), DateTimeKind.Unspecified);
            }
            return DateTime.SpecifyKind(standard, DateTimeKind.Unspecified);
        }

        private static TimeZoneInfo FindEastern()
        {
            // The first id works on systems with IANA zone data and the second on Windows. A
            // failed lookup throws, so each id is tried in turn.
            foreach (string id in new string[] { "America/New_York", "Eastern Standard Time" })
            {
                try
                {
                    return TimeZoneInfo.FindSystemTimeZoneById(id);
                }
                catch (Exception)
                {
                }
            }
            return null;
        }

        private static DateTime NthSunday(int year, int month, int n)
        {
            DateTime d = new DateTime(year, month, 1);
            while (d.DayOfWeek != DayOfWeek.Sunday)
            {
                d = d.AddDays(1);
            }
            // If the first Sunday is day 3, n = 2 gives day 10.
            return d.AddDays(7 * (n - 1));
        }
    }
}
