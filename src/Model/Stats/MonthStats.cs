/*
 * Carries one month's distance, time, fuel and price totals through the base Stats, with the
 * month's date and a settable distance share.
 */
using System;

namespace CarTracking.Model.Stats
{
    public class MonthStats : Stats
    {
        public MonthStats(double distance, double elapsedSeconds, double fuel, double price, DateTime date)
            : base(distance, elapsedSeconds, fuel, price)
        {
            Date = date;
        }

        public DateTime Date { get; private set; }

        public double DistancePerc { get; set; }

        public string Name
        {
            get
            {
                // Full month name in the current culture, e.g. any date in March gives "March";
                // the day and time of Date play no part.
                return Date.ToString("MMMM");
            }
        }
    }
}
