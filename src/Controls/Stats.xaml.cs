/*
 * Stores the bindable values of a statistics panel in dependency properties: a header, a numeric
 * left value with its unit, a right value given as ready-made text with its unit, and a percent.
 * The class adds no logic beyond storing them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CarTracking.Controls
{
	public partial class Stats : UserControl
	{
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(String), typeof(Stats), null);
		public static readonly DependencyProperty LeftUnitProperty = DependencyProperty.Register("LeftUnit", typeof(String), typeof(Stats), null);
		/// <summary>
		/// LeftValue and Percent are doubles that default to 0.0 with no metadata, and nothing here
		/// clamps Percent to any range.
		/// </summary>
		public static readonly DependencyProperty LeftValueProperty = DependencyProperty.Register("LeftValue", typeof(double), typeof(Stats), null);
		public static readonly DependencyProperty PercentProperty = DependencyProperty.Register("Percent", typeof(double), typeof(Stats), null);
		public static readonly DependencyProperty RightUnitProperty = DependencyProperty.Register("RightUnit", typeof(String), typeof(Stats), null);
		/// <summary>
		/// RightValue is a string while LeftValue is a number, so any formatting of the right side
		/// happens before it is set.
		/// </summary>
		public static readonly DependencyProperty RightValueProperty = DependencyProperty.Register("RightValue", typeof(String), typeof(Stats), null);

		public Stats()
		{
			// Required to initialize variables
			InitializeComponent();
		}

        /// <summary>
        /// Bindings call SetValue directly and skip these wrappers, so keep the wrappers free of
        /// logic.
        /// </summary>
        public String Header
        {
            get { return (String)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public String LeftUnit
        {
            get { return (String)GetValue(LeftUnitProperty); }
            set { SetValue(LeftUnitProperty, value);  }
        }

        public double LeftValue
        {
            get { return (double)GetValue(LeftValueProperty); }
            set { SetValue(LeftValueProperty, value); }
        }

        public double Percent
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        public String RightUnit
        {
            get { return (String)GetValue(RightUnitProperty); }
            set { SetValue(RightUnitProperty, value); }
        }

        public String RightValue
        {
            get { return (String)GetValue(RightValueProperty); }
            set { SetValue(RightValueProperty, value); }
        }
    }
}
