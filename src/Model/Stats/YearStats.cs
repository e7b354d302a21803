/*
 * Year totals of distance, time, fuel and price go to the base stats; the month list is kept as
 * given.
 */
#region

using System.Collections.Generic;

#endregion

namespace CarTracking.Model.Stats {
	public class YearStats : Stats {
			public YearStats(double distance, double elapsedSeconds, double fuel, double price,
				IList<MonthStats> months)
					: base(distance, elapsedSeconds, fuel, price) {
				Months = months;
			}


			public IList<MonthStats> Months { get; private set; }
	}
}
