/*
 * Sets up the dependency container for the app and exposes each screen's view model as a property
 * for data bindings, along with the page addresses used to move between screens. The constructor
 * points the common service locator at SimpleIoc's default container and then registers the
 * services and view models. Each property getter asks that locator for its type, so the
 * constructor must have run before any getter is read. SimpleIoc builds a registered type on first
 * request and returns that same instance afterwards, so every page bound to the same property
 * shares one view model and its state.
 */
using CarTracking.Services;
using CarTracking.ViewModel.Car;
using CarTracking.ViewModel.Navigation;
using CarTracking.ViewModel.Pin;
using CarTracking.ViewModel.SkyDrive;
using CarTracking.ViewModel.Trip;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace CarTracking.ViewModel
{
	/// <summary>
	/// This class contains static references to all the view models in the
	/// application and provides an entry point for the bindings.
	/// </summary>
	public class ViewModelLocator
	{
		/// <summary>
		/// Relative page addresses for navigation; most are plain XAML paths, while
		/// SettingsSkyDriveUrl points at the same page as SettingsUrl with a pivotIndex query value
		/// of 3 added.
		/// </summary>
		public const string CarsUrl = "/View/Car/CarsView.xaml";
		public const string ColorsUrl = "/View/ColorsPinView.xaml";
		public const string EditCarUrl = "/View/Car/EditCarView.xaml";
		public const string EditNavigationUrl = "/View/Navigation/EditNavigationView.xaml";
		public const string EditTripUrl = "/View/Trip/EditTripView.xaml";
		public const string EditPinUrl = "/View/Pin/EditPinView.xaml";
		public const string IconsUrl = "/View/IconsView.xaml";
		public const string LocationsUrl = "/View/Navigation/LocationsView.xaml";
		public const string MainPageUrl = "/MainPage.xaml";
		public const string MapUrl = "/View/Trip/MapView.xaml";
		public const string NavigationUrl = "/View/Navigation/NavigationView.xaml";
		public const string NewCarUrl = "/View/Car/NewCarView.xaml";
		public const string NewNavigationUrl = "/View/Navigation/NewNavigationView.xaml";
		public const string NewTripUrl = "/View/Trip/NewTripView.xaml";
		public const string NewPinUrl = "/View/Pin/NewPinView.xaml";
		public const string PinsUrl = "/View/Pin/PinsView.xaml";
		public const string PrivacyPolicyUrl = "/View/PrivacyPolicyView.xaml";
		public const string SettingsSkyDriveUrl = "/View/SettingsView.xaml?pivotIndex=3";
		public const string SettingsUrl = "/View/SettingsView.xaml";
		public const string ShareUrl = "/View/Trip/ShareView.xaml";
		public const string SkyDriveNewFolderUrl = "/View/SkyDrive/NewFolderView.xaml";
		public const string SkyDriveUrl = "/View/SkyDrive/FoldersView.xaml";
		public const string StatsUrl = "/View/StatsView.xaml";
		public const string TripUrl = "/View/Trip/TripView.xaml";
		public const string WaypointUrl = "/View/WaypointView.xaml";

		/// <summary>
		/// The provider is set before the design-mode check, so ServiceLocator.Current is available
		/// in the designer as well as at run time.
		/// </summary>
		public ViewModelLocator()
		{
			ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

			// In the designer nothing is registered, so no database, settings or SkyDrive service
			// is created there.
			if (ViewModelBase.IsInDesignModeStatic)
			{
				return;
			}

			// The two interfaces are mapped to concrete classes, while DatabaseService and
			// SettingsService are registered as their own types, so code that needs them must ask
			// for the class. The order of these calls does not set creation order, because
			// SimpleIoc creates instances lazily on first request.
			SimpleIoc.Default.Register<INavigationService, NavigationService>();
			SimpleIoc.Default.Register<ISkyDriveService, SkyDriveService>();
			SimpleIoc.Default.Register<DatabaseService>();
			SimpleIoc.Default.Register<SettingsService>();

			// Screen view models, grouped by feature; each is registered as a concrete type, so
			// any constructor parameters it has are resolved from the container.
			SimpleIoc.Default.Register<PrivacyPolicyViewModel>();
			SimpleIoc.Default.Register<StatsViewModel>();
			SimpleIoc.Default.Register<MainViewModel>();
			SimpleIoc.Default.Register<SettingsViewModel>();
			SimpleIoc.Default.Register<IconsViewModel>();
			SimpleIoc.Default.Register<WaypointViewModel>();

			SimpleIoc.Default.Register<FoldersViewModel>();
			SimpleIoc.Default.Register<NewFolderViewModel>();

			SimpleIoc.Default.Register<TripViewModel>();
			SimpleIoc.Default.Register<NewTripViewModel>();
			SimpleIoc.Default.Register<EditTripViewModel>();

			SimpleIoc.Default.Register<NavigationViewModel>();
			SimpleIoc.Default.Register<NewNavigationViewModel>();
			SimpleIoc.Default.Register<EditNavigationViewModel>();
			SimpleIoc.Default.Register<LocationsViewModel>();

			SimpleIoc.Default.Register<PinsViewModel>();
			SimpleIoc.Default.Register<NewPinViewModel>();
			SimpleIoc.Default.Register<EditPinViewModel>();

			SimpleIoc.Default.Register<CarsViewModel>();
			SimpleIoc.Default.Register<NewCarViewModel>();
			SimpleIoc.Default.Register<EditCarViewModel>();
		}
		
		/// <summary>
		/// Each getter resolves on every read instead of caching in a field; since the container
		/// returns the shared instance, reading Cars twice yields the same CarsViewModel.
		/// </summary>
		public CarsViewModel Cars
		{
			get
			{
				return ServiceLocator.Current.GetInstance<CarsViewModel>();
			}
		}

		public EditCarViewModel EditCar
		{
			get
			{
				return ServiceLocator.Current.GetInstance<EditCarViewModel>();
			}
		}

		public EditNavigationViewModel EditNavigation
		{
			get
			{
				return ServiceLocator.Current.GetInstance<EditNavigationViewModel>();
			}
		}

		public EditPinViewModel EditPin
		{
			get
			{
				return ServiceLocator.Current.GetInstance<EditPinViewModel>();
			}
		}

		public EditTripViewModel EditTrip
		{
			get
			{
				return ServiceLocator.Current.GetInstance<EditTripViewModel>();
			}
		}

		public FoldersViewModel Folders
		{
			get
			{
				return ServiceLocator.Current.GetInstance<FoldersViewModel>();
			}
		}

		public IconsViewModel Icons
		{
			get
			{
				return ServiceLocator.Current.GetInstance<IconsViewModel>();
			}
		}

		public MainViewModel Main
		{
			get
			{
				return ServiceLocator.Current.GetInstance<MainViewModel>();
			}
		}

		public LocationsViewModel Locations
		{
			get
			{
				return ServiceLocator.Current.GetInstance<LocationsViewModel>();
			}
		}

		public NavigationViewModel Navigation
		{
			get
			{
				return ServiceLocator.Current.GetInstance<NavigationViewModel>();
			}
		}

		public NewCarViewModel NewCar
		{
			get
			{
				return ServiceLocator.Current.GetInstance<NewCarViewModel>();
			}
		}

		public NewNavigationViewModel NewNavigation
		{
			get
			{
				return ServiceLocator.Current.GetInstance<NewNavigationViewModel>();
			}
		}

		public NewFolderViewModel NewFolder
		{
			get
			{
				return ServiceLocator.Current.GetInstance<NewFolderViewModel>();
			}
		}

		public NewPinViewModel NewPin
		{
			get
			{
				return ServiceLocator.Current.GetInstance<NewPinViewModel>();
			}
		}

		public NewTripViewModel NewTrip
		{
			get
			{
				return ServiceLocator.Current.GetInstance<NewTripViewModel>();
			}
		}

		public PinsViewModel Pins
		{
			get
			{
				return ServiceLocator.Current.GetInstance<PinsViewModel>();
			}
		}

		public PrivacyPolicyViewModel PrivacyPolicy
		{
			get
			{
				return ServiceLocator.Current.GetInstance<PrivacyPolicyViewModel>();
			}
		}

		public SettingsViewModel Settings
		{
			get
			{
				return ServiceLocator.Current.GetInstance<SettingsViewModel>();
			}
		}

		public StatsViewModel Stats
		{
			get
			{
				return ServiceLocator.Current.GetInstance<StatsViewModel>();
			}
		}

		public TripViewModel Trip
		{
			get
			{
				return ServiceLocator.Current.GetInstance<TripViewModel>();
			}
		}

		public WaypointViewModel Waypoint
		{
			get
			{
				return ServiceLocator.Current.GetInstance<WaypointViewModel>();
			}
		}

		public static void Cleanup()
		{
		}
	}
}
