/*
 * User control that exposes the car name, the consumption and the consumption-unit text as
 * dependency properties, so a page can bind values into the form's XAML.
 */
namespace CarTracking.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using CarTracking.Common;
    using GalaSoft.MvvmLight.Command;

    public partial class CarForm : UserControl
    {
        /// <summary>
        /// Registered without metadata, so there is no default-value override and no change
        /// callback; a new value is simply stored.
        /// </summary>
        public static readonly DependencyProperty CarNameProperty =
            DependencyProperty.Register("CarName", typeof(string), typeof(CarForm), null);

        public static readonly DependencyProperty ConsumptionProperty =
            DependencyProperty.Register("Consumption", typeof(double), typeof(CarForm), null);

        public static readonly DependencyProperty ConsumptionUnitProperty =
            DependencyProperty.Register("ConsumptionUnit", typeof(string), typeof(CarForm), null);

        public CarForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue. Bindings and XAML set the
        /// dependency property directly and skip the wrappers, so logic added here would not run
        /// for them.
        /// </summary>
        public string CarName
        {
            get { return (string)GetValue(CarNameProperty); }
            set { SetValue(CarNameProperty, value); }
        }

        public double Consumption
        {
            get { return (double)GetValue(ConsumptionProperty); }
            set { SetValue(ConsumptionProperty, value); }
        }

        public string ConsumptionUnit
        {
            get { return (string)GetValue(ConsumptionUnitProperty); }
            set { SetValue(ConsumptionUnitProperty, value); }
        }
    }
}
