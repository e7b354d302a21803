/*
 * Steps a date back to the first weekday of the current culture and drops the time of day.
 */
namespace CarTracking.Extensions
{
    using System;
    using System.Globalization;

    public static class DateTimeExtensions
    {
        //return the first day of the week that the specified
        //date is in using the current culture
        public static DateTime StartOfWeek(this DateTime dt)
        {
            int diff = dt.DayOfWeek - CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

            // For example, a Sunday in a Monday-first culture gives 0 - 1 = -1, which wraps to 6,
            // so the result is six days earlier.
            if (diff < 0)
                diff += 7;

            return dt.AddDays(-1 * diff).Date;
        }
    }
}
