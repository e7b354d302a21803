/*
 * Accent colours the app offers, listed alphabetically. Each member's integer value follows this
 * order, so inserting a member shifts every later value.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Phone.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace CarTracking.Extensions
{
    public enum AccentColor
    {
        Amber,
        Black,
        Brown,
        Cobalt,
        Crimson,
        Cyan,
        Emerald,
        Green,
        Indigo,
        Lime,
        Magenta,
        Mauve,
        Olive,
        Orange,
        Pink,
        Red,
        Stell,
        Taupe,
        Teal,
        Violet,
        Yellow
    }
}
