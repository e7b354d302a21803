/*
 * User control that carries display text and a command as bindable dependency properties, so the
 * host page supplies both through bindings.
 */
namespace CarTracking.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public partial class CustomListPicker : UserControl
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CustomListPicker), null);

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(CustomListPicker), null);

        public CustomListPicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With no metadata and nothing bound, GetValue returns null, so the command may be absent.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
