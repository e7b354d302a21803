/*
 * Holds bindable values for a map overlay of distance, time, heading, pitch and zoom controls, so
 * a page can bind them from its view model. Each value lives in a dependency property registered
 * on this control, and each CLR property only reads or writes that store. No code here runs the
 * commands or applies the visibilities; the control keeps them for its XAML part to use.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace CarTracking.Controls
{
    public partial class MapControls : UserControl
    {
        /// <summary>
        /// The properties are registered with null metadata, so no change callback runs and each
        /// default is the type's default. For the Visibility properties that default is Visible, so
        /// every group shows until a page sets otherwise.
        /// </summary>
        public static readonly DependencyProperty DistanceProperty = DependencyProperty.Register("Distance", typeof(String), typeof(MapControls), null);
        public static readonly DependencyProperty DistanceVisibilityProperty = DependencyProperty.Register("DistanceVisibility", typeof(Visibility), typeof(MapControls), null);
        /// <summary>
        /// Heading, pitch and zoom each take a pair of opposite commands plus one visibility value,
        /// and the commands stay null until a page binds them.
        /// </summary>
        public static readonly DependencyProperty HeadingLeftProperty = DependencyProperty.Register("HeadingLeft", typeof(ICommand), typeof(MapControls), null);
        public static readonly DependencyProperty HeadingRightProperty = DependencyProperty.Register("HeadingRight", typeof(ICommand), typeof(MapControls), null); 
        public static readonly DependencyProperty HeadingVisibilityProperty = DependencyProperty.Register("HeadingVisibility", typeof(Visibility), typeof(MapControls), null);
        public static readonly DependencyProperty PitchDownProperty = DependencyProperty.Register("PitchDown", typeof(ICommand), typeof(MapControls), null);
        public static readonly DependencyProperty PitchUpProperty = DependencyProperty.Register("PitchUp", typeof(ICommand), typeof(MapControls), null);
        public static readonly DependencyProperty PitchVisibilityProperty = DependencyProperty.Register("PitchVisibility", typeof(Visibility), typeof(MapControls), null);
        /// <summary>
        /// Time mirrors Distance: a string the control stores as given, so any number or unit
        /// formatting is done by whoever sets it.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(String), typeof(MapControls), null);
        public static readonly DependencyProperty TimeVisibilityProperty = DependencyProperty.Register("TimeVisibility", typeof(Visibility), typeof(MapControls), null);
        public static readonly DependencyProperty ZoomInProperty = DependencyProperty.Register("ZoomIn", typeof(ICommand), typeof(MapControls), null);
        public static readonly DependencyProperty ZoomOutProperty = DependencyProperty.Register("ZoomOut", typeof(ICommand), typeof(MapControls), null);
        public static readonly DependencyProperty ZoomVisibilityProperty = DependencyProperty.Register("ZoomVisibility", typeof(Visibility), typeof(MapControls), null);

        /// <summary>
        /// InitializeComponent loads the XAML half of this partial class and must run before any
        /// named element from it is touched.
        /// </summary>
        public MapControls()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings and XAML set dependency properties through SetValue directly rather than
        /// through these wrappers, so logic added to a setter would be skipped; put it in a change
        /// callback in the registration instead.
        /// </summary>
        public String Distance
        {
            get { return (String)GetValue(DistanceProperty); }
            set { SetValue(DistanceProperty, value); }
        }

        /// <summary>
        /// On this platform Visibility has only Visible and Collapsed, so each group is either
        /// shown or takes no space.
        /// </summary>
        public Visibility DistanceVisibility
        {
            get { return (Visibility)GetValue(DistanceVisibilityProperty); }
            set { SetValue(DistanceVisibilityProperty, value); }
        }

        public ICommand HeadingLeft
        {
            get { return (ICommand)GetValue(HeadingLeftProperty); }
            set { SetValue(HeadingLeftProperty, value); }
        }

        public ICommand HeadingRight
        {
            get { return (ICommand)GetValue(HeadingRightProperty); }
            set { SetValue(HeadingRightProperty, value); }
        }

        public Visibility HeadingVisibility
        {
            get { return (Visibility)GetValue(HeadingVisibilityProperty); }
            set { SetValue(HeadingVisibilityProperty, value); }
        }

        public ICommand PitchDown
        {
            get { return (ICommand)GetValue(PitchDownProperty); }
            set { SetValue(PitchDownProperty, value); }
        }

        public ICommand PitchUp
        {
            get { return (ICommand)GetValue(PitchUpProperty); }
            set { SetValue(PitchUpProperty, value); }
        }

        public Visibility PitchVisibility
        {
            get { return (Visibility)GetValue(PitchVisibilityProperty); }
            set { SetValue(PitchVisibilityProperty, value); }
        }

        public String Time
        {
            get { return (String)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        public Visibility TimeVisibility
        {
            get { return (Visibility)GetValue(TimeVisibilityProperty); }
            set { SetValue(TimeVisibilityProperty, value); }
        }

        public ICommand ZoomIn
        {
            get { return (ICommand)GetValue(ZoomInProperty); }
            set { SetValue(ZoomInProperty, value); }
        }

        public ICommand ZoomOut
        {
            get { return (ICommand)GetValue(ZoomOutProperty); }
            set { SetValue(ZoomOutProperty, value); }
        }

        public Visibility ZoomVisibility
        {
            get { return (Visibility)GetValue(ZoomVisibilityProperty); }
            set { SetValue(ZoomVisibilityProperty, value); }
        }
    }
}
