/*
 * Bootstraps the phone application. The constructor wires the global exception handler, loads the
 * XAML, creates the root frame and then applies the localized language and flow direction. That
 * order matters because InitializeLanguage writes to the frame. The frame becomes the root visual
 * only on its first Navigated event, and a second Navigated handler watches for reset navigations
 * so the next forward or refresh navigation can empty the back stack. Lifecycle handlers keep the
 * shared RunningInBackground flag current, initialize MVVM Light's dispatcher helper on startup
 * and broadcast an "Exit" message when the app exits.
 */
namespace CarTracking
{
    using System;
    using System.Diagnostics;
    using System.Resources;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Navigation;
    using CarTracking.Resources;
    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Threading;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Windows.Devices.Geolocation;

    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public static PhoneApplicationFrame RootFrame { get; private set; }
        
        /// <summary>
        /// True from the RunningInBackground event until the next Activated event, so other code
        /// can read it to tell whether the app is currently running in the background.
        /// </summary>
        public static bool RunningInBackground { get; set; }
        
        /// <summary>
        /// Shared static slot for a location source; nothing in this class assigns it, so it stays
        /// null until other code sets it.
        /// </summary>
        public static Geolocator Geolocator { get; set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions.
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Language display initialization
            InitializeLanguage();

            // Keep the application running while debugging.
            if (Debugger.IsAttached)
            {
                // Disable the application idle detection.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Reset on reactivation so the flag set in Application_RunningInBackground does not
            // stay true once the app is back in the foreground.
            RunningInBackground = false;
        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        private void Application_Exit(object sender, EventArgs e)
        {
            // MVVM Light delivers this only to recipients registered for this message type with
            // the "Exit" token; a registration without that token does not receive it.
            Messenger.Default.Send(e, "Exit");
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        private void Application_RunningInBackground(object sender, RunningInBackgroundEventArgs e)
        {
            RunningInBackground = true;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Captures the UI thread's dispatcher, so it must run here on the UI thread before any
            // DispatcherHelper call tries to marshal work to it.
            DispatcherHelper.Initialize();
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Only breaks into the debugger; e.Handled is left false, so the runtime still treats
            // the exception as unhandled.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred;
                // break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // Guards against a second run, which would create another frame and subscribe every
            // handler again.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new PhoneApplicationFrame();
            // Subscribed first so the first completed navigation puts the frame on screen; that
            // handler then unsubscribes itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;

            // Unlike the one-shot handlers, this stays subscribed for the app's lifetime, so every
            // reset navigation is noticed.
            RootFrame.Navigated += CheckForResetNavigation;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        private void CheckForResetNavigation(object sender, NavigationEventArgs e)
        {
            // If the app has received a 'reset' navigation, then we need to check
            // on the next navigation to see if the page stack should be reset
            if (e.NavigationMode == NavigationMode.Reset)
            {
                // One-shot handler: it removes itself on the next navigation, whatever kind of
                // navigation that turns out to be.
                RootFrame.Navigated += ClearBackStackAfterReset;
            }
        }

        private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
        {
            // Unregister the event so it doesn't get called again
            RootFrame.Navigated -= ClearBackStackAfterReset;

            // Only clear the stack for 'new' (forward) and 'refresh' navigations
            if (e.NavigationMode != NavigationMode.New && e.NavigationMode != NavigationMode.Refresh)
                return;

            // For UI consistency, clear the entire page stack
            while (RootFrame.RemoveBackEntry() != null)
            {
                // RemoveBackEntry returns null once the back stack is empty, which ends the loop;
                // all the work happens in the condition.
                ; // do nothing
            }
        }

        #endregion

        // Initialize the app's font and flow direction as defined in its localized resource strings.
        //
        // To ensure that the font of your application is aligned with its supported languages and that the
        // FlowDirection for each of those languages follows its traditional direction, ResourceLanguage
        // and ResourceFlowDirection should be initialized in each resx file to match these values with that
        // file's culture. For example:
        //
        // AppResources.es-ES.resx
        //    ResourceLanguage's value should be "es-ES"
        //    ResourceFlowDirection's value should be "LeftToRight"
        //
        // AppResources.ar-SA.resx
        //    ResourceLanguage's value should be "ar-SA"
        //    ResourceFlowDirection's value should be "RightToLeft"
        //
        // For more info on localizing Windows Phone apps see http://go.microsoft.com/fwlink/?LinkId=262072.
        //
        private void InitializeLanguage()
        {
            // RootFrame must already exist here, which is why the constructor calls
            // InitializePhoneApplication first.
            try
            {
                // Set the font to match the display language defined by the
                // ResourceLanguage resource string for each supported language.
                //
                // Fall back to the font of the neutral language if the Display
                // language of the phone is not supported.
                //
                // If a compiler error is hit then ResourceLanguage is missing from
                // the resource file.
                RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);

                // Set the FlowDirection of all elements under the root frame based
                // on the ResourceFlowDirection resource string for each
                // supported language.
                //
                // If a compiler error is hit then ResourceFlowDirection is missing from
                // the resource file.
                FlowDirection flow = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
                // Set on the frame so every element beneath it inherits the direction.
                RootFrame.FlowDirection = flow;
            }
            catch
            {
                // If an exception is caught here it is most likely due to either
                // ResourceLangauge not being correctly set to a supported language code or
                // ResourceFlowDirection is set to a value other than LeftToRight or RightToLeft.

                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                // Rethrows after the debugger break, so a bad language or direction value
                // propagates out of the App constructor instead of being swallowed.
                throw;
            }
        }

        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Like the unhandled-exception handler, this only pauses an attached debugger;
            // e.Handled is not set, so the failure goes on to the default handling.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
    }
}
