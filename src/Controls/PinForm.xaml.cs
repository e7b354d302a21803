/*
 * Pin editing form with a bindable title and colour, where the colour is a pair of an accent
 * colour key and its brush. The constructor fills the colour list from
 * AccentColorsExtensions.Colors.
 */
using CarTracking.Extensions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace CarTracking.Controls
{
	public partial class PinForm : UserControl
	{
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(KeyValuePair<AccentColor, SolidColorBrush>), typeof(PinForm), null);
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(PinForm), null);
                
        public PinForm()
		{
			// Required to initialize variables
			InitializeComponent();
			// Must follow InitializeComponent, which assigns the named colors element that
			// InitColors fills.
			InitColors();
		}

        public KeyValuePair<AccentColor, SolidColorBrush> Color
        {
            set
            {
                SetValue(ColorProperty, value);
            }
            get
            {
                return (KeyValuePair<AccentColor, SolidColorBrush>)GetValue(ColorProperty);
            }
        }

        public string Title
        {
            set
            {
                SetValue(TitleProperty, value);
            }
            get
            {
                return (string)GetValue(TitleProperty);
            }
        }
        
		private void InitColors()
		{
			// Adds each entry in the order AccentColorsExtensions.Colors yields it, straight into
			// Items rather than through a binding.
			foreach (var color in AccentColorsExtensions.Colors)
			{
				colors.Items.Add(color);
			}
		}
	}
}
