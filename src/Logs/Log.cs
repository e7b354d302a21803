/*
 * Static logging point holding a LogType setting; WriteMessageBox shows an exception's message in
 * an OK-only box titled with the localized Error string.
 */
namespace CarTracking.Logs
{
    using System;
    using System.Windows;

    using CarTracking.Resources;

    public static class Log
    {
        public static LogType Type { get; set; }

        public static void Write(this Exception e)
        {
        }

        private static void WriteMessageBox(Exception e)
        {
            // MessageBox.Show blocks until the box is dismissed and has to be called on the UI
            // thread.
            MessageBox.Show(e.Message, AppResources.Error, MessageBoxButton.OK);
        }

        private static void WriteOutput(Exception e)
        {
        }
    }
}
