/*
 * Formats a number of seconds as hh:mm:ss, with a day count in front only once at least one whole
 * day has passed.
 */
namespace CarTracking.Common
{
    using System;
    using System.Text;

    public class TimeHelper
    {
        public static string Format(double seconds)
        {
            StringBuilder timeString = new StringBuilder();
            TimeSpan time = TimeSpan.FromSeconds(seconds);
            // days
            if (time.Days > 0)
            {
                // For example, 90,061 s is 1 day 01:01:01 and prints "1 d 01:01:01", while 3,600 s
                // prints just "01:00:00".
                timeString.AppendFormat("{0:%d} d ", time);
            }
            // hours minutes seconds
            timeString.Append(time.ToString(@"hh':'mm':'ss"));

            return timeString.ToString();
        }
    }
}
