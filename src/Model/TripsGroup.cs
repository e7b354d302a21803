/*
 * Observable collection tagged with a DateTime, so grouped trips can carry a month-and-year title.
 */
namespace CarTracking.Model
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using Extensions;

    public class TripsGroup<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        public TripsGroup(DateTime date)
        {
            this.Date = date;
        }

        public TripsGroup(DateTime date, IEnumerable<T> items)
            : base(items)
        {
            this.Date = date;
        }

        public DateTime Date { get; private set; }

        public string Title
        {
            // ToLocalTime treats an Unspecified Date as UTC and leaves a Local one unchanged; the
            // title then shows the full month name and a four-digit year.
            get { return Date.ToLocalTime().ToString("MMMM, yyyy"); }
        }
    }
}
