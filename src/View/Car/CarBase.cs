/*
 * Shared behaviour for the new-car and edit-car pages: it keeps the name and consumption text
 * boxes once they load, selects their text on focus, and pushes their text to the bound source.
 */
using System.Windows.Controls;
using System.Windows.Input;
using CarTracking.ViewModel;

namespace CarTracking.View.Car
{
	public class CarBase : ViewBase
	{
		TextBox consumption;
		TextBox name;

		protected void ConsumptionLoaded(TextBox tb)
		{
			consumption = tb;
			consumption.GotFocus += TextBoxGotFocus;
			consumption.LostFocus += (s, e) => TextBoxUpdateSource(s);
		}

		/// <summary>
		/// Enter in the name box moves the selection to the consumption box, so the consumption box
		/// must have loaded already.
		/// </summary>
		protected void NameKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				SetSelection(consumption);
			}
		}

		protected void NameLoaded(TextBox tb)
		{
			name = tb;
			name.GotFocus += TextBoxGotFocus;
			name.KeyDown += NameKeyDown;
			name.TextChanged += (s, e) => TextBoxUpdateSource(s);
			name.LostFocus += NameLostFocus;
			SetSelection(name);
		}

		void NameLostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			var tb = (TextBox)sender;
			tb.Text = tb.Text.Trim();
		}

		protected void TextBoxGotFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			SetSelection((TextBox)sender);
		}

		protected void TextBoxUpdateSource(object sender)
		{
			UpdateSource((TextBox)sender);
		}

		/// <summary>
		/// Trims the name and pushes both boxes, so the last edits reach the source even when focus
		/// never left a box. Both boxes must have loaded first.
		/// </summary>
		protected virtual void SaveClick(object sender, System.EventArgs e)
		{
			name.Text = name.Text.Trim();

			UpdateSource(name);
			UpdateSource(consumption);
		}
	}
}
