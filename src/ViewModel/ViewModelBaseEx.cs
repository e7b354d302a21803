/*
 * Base view model for the app's screens that shares full-screen, progress and dialog behaviour.
 * Both the progress text and the progress indicator drive ProgressVisibility. ProgressVisibility
 * and IsFullscreen together decide SystemTrayVisibility, so in full-screen the tray shows only
 * while progress is shown. Dialogs are not displayed here; they are sent as DialogMessage over the
 * default messenger. The constructor does not assign navigation or SkyDrive, so subclasses must
 * set them before calling SignIn.
 */
using CarTracking.Logs;
using CarTracking.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Media;

namespace CarTracking.ViewModel
{
    public abstract class ViewModelBaseEx : ViewModelBase
    {
        #region Private Properties

        private bool _isFullscreen;

        private bool _progressIndicator;

        private string _progressText;

        private bool _progressVisibility;

        private SupportedPageOrientation _supportedOrientations;

        #endregion Private Properties

        #region Protected Properties

        protected DatabaseService db;

        protected bool isRegisteredMessenger;

        protected INavigationService navigation;

        protected SolidColorBrush phoneAccentBrush;

        #endregion Protected Properties

        #region Constructors

        public ViewModelBaseEx()
        {
            Init();
        }

        #endregion Constructors

        #region Public Properties

        public bool IsFullscreen
        {
            get
            {
                return _isFullscreen;
            }

            protected set
            {
                // Only on an actual change does entering full-screen switch to landscape and
                // leaving it switch to portrait; tray visibility is re-raised because it depends
                // on this flag.
                if (Set(() => IsFullscreen, ref _isFullscreen, value))
                {
                    SupportedOrientations = value ? SupportedPageOrientation.Landscape : SupportedPageOrientation.Portrait;
                    RaisePropertyChanged(() => SystemTrayVisibility);
                }
            }
        }

        public bool ProgressIndicator
        {
            get
            {
                return _progressIndicator;
            }

            set
            {
                // Passing true also broadcasts the change over the messenger; turning the
                // indicator on or off shows or hides progress.
                if (Set(() => ProgressIndicator, ref _progressIndicator, value, true))
                {
                    ProgressVisibility = value;
                }
            }
        }

        public string ProgressText
        {
            get
            {
                // Init sets _progressText to empty, so a fresh instance returns an empty string.
                // Non-empty text gets an ellipsis, e.g. "Saving" is shown as "Saving...".
                if (_progressText.Length > 0)
                {
                    return (String.Format("{0}...", _progressText));
                }
                return "";
            }

            set
            {
                if (Set(() => ProgressText, ref _progressText, value))
                {
                    // The value must not be null. Empty text hides progress and any other text
                    // shows it, whatever ProgressIndicator holds.
                    ProgressVisibility = value.Length > 0;
                }
            }
        }

        public bool ProgressVisibility
        {
            get
            {
                return _progressVisibility;
            }

            set
            {
                if (Set(() => ProgressVisibility, ref _progressVisibility, value, true))
                {
                    RaisePropertyChanged(() => SystemTrayVisibility);
                }
            }
        }

        public SettingsService Settings
        {
            get;
            protected set;
        }

        public ISkyDriveService SkyDrive
        {
            get;
            protected set;
        }

        public SupportedPageOrientation SupportedOrientations
        {
            get
            {
                return _supportedOrientations;
            }

            set
            {
                Set(() => SupportedOrientations, ref _supportedOrientations, value);
            }
        }

        public bool SystemTrayVisibility
        {
            get
            {
                // True when not full-screen, or when full-screen with progress showing.
                return (!IsFullscreen || (IsFullscreen && ProgressVisibility));
            }
        }

        #endregion Public Properties

        #region Protected Methods

        protected void DialogMessage(String caption, String content)
        {
            // The callback ignores the result because only an OK button is offered.
            DialogMessage dialog = new DialogMessage(content, (result) => { });
            MessageBox(dialog, caption, MessageBoxButton.OK);
        }

        protected void DialogMessage<T>(String caption, String content, T data, Action<T> action)
        {
            DialogMessage dialog = new DialogMessage(content, (res) =>
            {
                // The action runs with data only when the user confirms with OK; Cancel does
                // nothing.
                if (res == MessageBoxResult.OK)
                {
                    action(data);
                }
            });
            MessageBox(dialog, caption, MessageBoxButton.OKCancel);
        }

        protected void ResetProgressBar()
        {
            ProgressText = "";
            ProgressIndicator = false;
        }

        /// <summary>
        /// The indicator is set last, so SetProgressBar("", true) leaves progress visible even
        /// though the empty text hid it first.
        /// </summary>
        protected void SetProgressBar(string text = "", bool indicator = true)
        {
            ProgressText = text;
            ProgressIndicator = indicator;
        }

        protected bool SignIn()
        {
            if (!SkyDrive.IsConnected)
            {
                // When not connected, opens the settings page at pivot index 3 and returns false
                // so the caller can stop.
                navigation.NavigateTo(@"/View/SettingsView.xaml?pivotIndex=3", false);
                return false;
            }
            return true;
        }

        #endregion Protected Methods

        #region Private Methods

        private void Init()
        {
            // Logs
            Log.Type = LogType.None;

            SupportedOrientations = SupportedPageOrientation.Portrait;
            // The accent brush is taken from the phone theme resources and kept for subclasses.
            phoneAccentBrush = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];

            ProgressText = String.Empty;
        }

        private void MessageBox(DialogMessage dialog, String caption, MessageBoxButton button)
        {
            dialog.Caption = caption;
            dialog.Button = button;
            // Nothing is displayed here; a recipient registered for DialogMessage must show it and
            // call its callback with the result.
            Messenger.Default.Send(dialog);
        }

        #endregion Private Methods
    }
}
