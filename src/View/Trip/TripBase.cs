/*
 * Base for trip pages that manages the title and fuel price boxes. The title pushes each change to
 * its binding and is trimmed when focus leaves it. The fuel price reaches its binding only on lost
 * focus, and SaveClick pushes both.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace CarTracking.View.Trip
{
	public class TripBase : ViewBase
	{
		private TextBox title;
		private TextBox fuelPrice; 

		protected void FuelPriceLoaded(TextBox tb)
		{
			fuelPrice = tb;

			fuelPrice.GotFocus += TextBoxGotFocus;
			// Because the push happens only on LostFocus, the source keeps the old price while the
			// user types; SaveClick covers that case.
			fuelPrice.LostFocus += (s, e) => { TextBoxUpdateSource(s); };
		}

		private void NameKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				Focus();
			}
		}

        /// <summary>
        /// TitleLoaded and FuelPriceLoaded must have run first, since both fields are used here.
        /// </summary>
        protected virtual void SaveClick(object sender, System.EventArgs e)
		{
			title.Text = title.Text.Trim();
			
			UpdateSource(title);
			UpdateSource(fuelPrice);
		}

		private void TextBoxGotFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			SetSelection((TextBox)sender);
		}

		private void TextBoxLostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			TextBox textBox = (TextBox)sender;
			// Trimming changes Text, which fires the TextChanged handler from TitleLoaded and
			// pushes the trimmed text; for example "  Work " becomes "Work".
			textBox.Text = textBox.Text.Trim();
		}
		
		private void TextBoxUpdateSource(object sender)
		{
			UpdateSource((TextBox)sender);
		}

		protected void TitleLoaded(TextBox tb)
		{
			title = tb;
			
			if (title.Text.Length == 0)
			{
				SetSelection(title);
			}

			title.GotFocus += TextBoxGotFocus;
			title.LostFocus += TextBoxLostFocus;
			title.KeyDown += NameKeyDown;
			title.TextChanged += (s, e) => { TextBoxUpdateSource(s); };
		}
	}
}
