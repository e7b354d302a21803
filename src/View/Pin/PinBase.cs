/*
 * Base for pin pages that tidies the title box: it selects all text on focus, trims spaces, ends
 * editing on Enter and pushes each change to its binding.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace CarTracking.View.Pin
{
	public class PinBase : ViewBase
	{
		private TextBox tbTitle;

		protected void ControlGotFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			SetSelection((TextBox)sender);
		}

		/// <summary>
		/// Trims and pushes again, so a save gets the trimmed title even if focus never left the
		/// box; TitleLoaded must have run first.
		/// </summary>
		protected virtual void SaveClick(object sender, System.EventArgs e)
		{
			tbTitle.Text = tbTitle.Text.Trim();
			UpdateSource(tbTitle);
		}
		
		private void TitleKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				Focus();
			}
		}
		
		protected void TitleLostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			TextBox textBox = (TextBox)sender;
			textBox.Text = textBox.Text.Trim();
		}

		protected void TitleLoaded(TextBox tb)
		{
			tbTitle = tb;

			if (tbTitle.Text.Length == 0)
			{
				SetSelection(tbTitle);
			}

			tbTitle.GotFocus += ControlGotFocus;
			tbTitle.KeyDown += TitleKeyDown;
			tbTitle.TextChanged += TitleTextChanged;
			tbTitle.LostFocus += TitleLostFocus;
		}

		protected void TitleTextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateSource((TextBox)sender);
		}
	}
}
