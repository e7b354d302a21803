/*
 * Page navigation contract: going back, navigating by Uri or string with a journal flag, and a
 * cancellable navigating event.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Navigation;

namespace CarTracking.Services
{
    public interface INavigationService
    {
        event NavigatingCancelEventHandler Navigating;

        void GoBack();

        void NavigateTo(Uri pageUri, bool removeFromJournal);

        void NavigateTo(string pageUrl, bool removeFromJournal = false);
    }
}
