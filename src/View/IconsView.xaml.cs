/*
 * Code-behind for the icons page; the constructor only builds the XAML tree, and all other
 * behaviour comes from ViewBase.
 */
using CarTracking.Extensions;
using CarTracking.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace CarTracking.View
{
    public partial class IconsView : ViewBase
    {
        public IconsView()
        {
            InitializeComponent();
        }
    }
}
