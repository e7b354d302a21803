/*
 * Map-aware EventToCommand: when it is attached to a Map and fired by a gesture, it hands the
 * command the geographic coordinate under the finger instead of the raw event args.
 */
namespace CarTracking.Maps
{
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Microsoft.Phone.Maps.Controls;
    using System;
    using System.Windows.Input;

    /// <summary>
    /// MapGestureToCommand is an extension class that allows any Map gesture event to trigger an 
    /// ICommand.
    /// </summary>
    public class MapGestureToCommand : EventToCommand
    {
        /// <summary>
        /// Invokes the command.
        /// <remarks>
        /// if the parameter is a GestureEventArgs:
        ///     map.ConvertViewportPointToGeoCoordinate(eventArgs.GetPosition(map));
        /// </remarks>
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected override void Invoke(object parameter)
        {
            Object p = null;
            Map map = AssociatedObject as Map;
            if (map != null)
            {
                var eventArgs = parameter as System.Windows.Input.GestureEventArgs;
                if (eventArgs != null)
                {
                    // GetPosition(map) gives the point relative to the map control, which is the
                    // viewport space this conversion expects.
                    p = map.ConvertViewportPointToGeoCoordinate(eventArgs.GetPosition(map));
                }
            }
            // Falls back to the original parameter when the behavior isn't on a Map or the args
            // aren't gesture args, so other events behave as in plain EventToCommand.
            if (p == null) p = parameter;
            base.Invoke(p);
        }
    }
}
