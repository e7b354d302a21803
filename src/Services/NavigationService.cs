/*
 * Wraps page navigation over the application's root frame, which it looks up lazily from
 * Application.Current.RootVisual and then caches. Each public call first ensures the frame and
 * does nothing when none is available yet. The frame's Navigating events are forwarded through the
 * service's own navigating event. NavigateTo takes relative paths and can drop the back-stack
 * entry right after navigating, so Back skips the previous page.
 */
namespace CarTracking.Services
{
    using System;
    using System.Windows;
    using System.Windows.Navigation;

    using Microsoft.Phone.Controls;

    /// <summary>
    /// Провайдит навигацию по всему приложению 
    /// место нужно указывать относительный путь
    /// вернуться можно просто по методу GoBack. 
    /// возвращаемся обратно в стеке на 1 назад 
    /// </summary>
    public class NavigationService : INavigationService
    {
        private PhoneApplicationFrame mainFrame;

        public event NavigatingCancelEventHandler Navigating;

        private bool EnsureMainFrame()
        {
            if (mainFrame != null)
                return true;

            // RootVisual becomes the frame only after App's first navigation, so an early call
            // finds null here and the lookup is retried on the next call.
            mainFrame = Application.Current.RootVisual as PhoneApplicationFrame;
            if (mainFrame != null)
            {
                // Hooked once, when the frame is first cached; later subscribers to Navigating
                // still get events because the lambda reads the event field when it is raised.
                mainFrame.Navigating += (s, e) =>
                {
                    if (Navigating != null)
                        Navigating(s, e);
                };
                return true;
            }
            return false;
        }

        public void GoBack()
        {
            // Returns silently when there is no frame yet or nothing to go back to.
            if (EnsureMainFrame() && mainFrame.CanGoBack)
                mainFrame.GoBack();
        }

        /// <summary>
        /// Переходит по указанному относительному пути
        /// </summary>
        /// <param name="pageUrl">Относительный путь к странице в приложении. Например, "/View/FrameworkDetails.xaml?frameworkID=2"</param>
        /// <param name="removeFromJournal">Удаляет предыдущую страницу из стека. Можно выходить из приложения 1 кликом по кнопке назад</param>
        public void NavigateTo(string pageUrl, bool removeFromJournal = false)
        {
            // The path must be relative to the app package, such as "/View/Page.xaml?id=2"; an
            // absolute URL makes the Uri constructor throw.
            NavigateTo(new Uri(pageUrl, UriKind.Relative), removeFromJournal);
        }

        public void NavigateTo(Uri pageUri, bool removeFromJournal = false)
        {
            if (EnsureMainFrame())
            {
                // Navigation completes later, so the entry it leaves behind is removed once the
                // frame has navigated.
                if (removeFromJournal)
                {
                    NavigatedEventHandler removeBackEntry = null;
                    removeBackEntry = (s, e) =>
                    {
                        mainFrame.Navigated -= removeBackEntry;
                        mainFrame.RemoveBackEntry();
                    };
                    mainFrame.Navigated += removeBackEntry;
                }
                mainFrame.Navigate(pageUri);
            }
        }
    }
}
