// Stand-in for the phone's MessageBox: prints the caption and text and blocks the UI thread until the
// user's answer (the host's `answer ok|cancel`) is given.
using System.Collections.Concurrent;
using System.Windows.Threading;

namespace System.Windows
{
    public static class MessageBox
    {
        public static readonly BlockingCollection<MessageBoxResult> Answers = new BlockingCollection<MessageBoxResult>();

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[" + caption + "] " + messageBoxText + (button == MessageBoxButton.OK ? "  (ok)" : "  (ok / cancel)"));
            UiLoop.WaitingForUser = true;
            try
            {
                var answer = Answers.Take();
                return button == MessageBoxButton.OK ? MessageBoxResult.OK : answer;
            }
            finally
            {
                UiLoop.WaitingForUser = false;
            }
        }
    }
}
