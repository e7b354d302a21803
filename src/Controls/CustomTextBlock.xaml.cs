/*
 * Exposes text and its alignment as two bindable dependency properties on a reusable user control;
 * the class only stores them.
 */
using System.Windows;
using System.Windows.Controls;

namespace CarTracking.Controls
{
	public partial class CustomTextBlock : UserControl
	{
        /// <summary>
        /// With null metadata, TextAlignment defaults to its enum's zero value and Text to null,
        /// and a change to either raises no callback here.
        /// </summary>
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(CustomTextBlock), null);
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CustomTextBlock), null);
                
		public CustomTextBlock()
		{
			// Required to initialize variables
			InitializeComponent();
        }

        public string Text
        {
            set
            {
                SetValue(TextProperty, value);
            }
            get
            {
                return (string)GetValue(TextProperty);
            }
        }

        public TextAlignment TextAlignment {
		    set
            {
                SetValue(TextAlignmentProperty, value);
            }
            get
            {
                return (TextAlignment)GetValue(TextAlignmentProperty);
            }
        }

    }
}
