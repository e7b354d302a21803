/*
 * Keeps user settings in the application's isolated storage dictionary, with one typed property
 * per key. Each getter returns the stored value, or the matching default without storing it if the
 * key has never been written. Each setter adds or replaces the entry and saves the store at once.
 * All instances share the same ApplicationSettings dictionary, so a value written through one is
 * seen by the others.
 */
using System.Globalization;
using CarTracking.Common;
using System.IO.IsolatedStorage;
using CarTracking.Units;
using CarTracking.Maps;

namespace CarTracking.Services
{
    public class SettingsService
    {
        #region Constants

        /// <summary>
        /// This is a readonly field rather than a constant because it is read from the device's
        /// current region when the service is created: a metric region gives Metric, and any other
        /// region gives ImperialUs.
        /// </summary>
        public readonly Unit UnitDefault = (RegionInfo.CurrentRegion.IsMetric) ? Unit.Metric : Unit.ImperialUs;

        /// <summary>
        /// The text "{id}" is part of the default string as stored; nothing in this class replaces
        /// it.
        /// </summary>
        public const string GpsFileNameDefault = "gps_{id}";

        public const FileFormat GpsFileFormatDefault = FileFormat.Kml;

        public const bool LocationServicesDefault = true;

        public const bool LockScreenDefault = true;

        public const bool MapAutoCenterDefault = true;

        public const bool MapAutoCourseDefault = true;

        public const bool MapColorModeDefault = false;

        public const bool MapDistanceDefault = true;

        public const bool MapHeadingDefault = true;

        public const bool MapLandmarksDefault = false;

        public const MapLink MapLinkDefault = MapLink.Nokia;

        public const bool MapSpeedDefault = true;

        public const bool MapPitchDefault = true;

        public const bool MapZoomDefault = true;

        public const bool PrivacyPolicyDefault = false;

        public const string TripFileNameDefault = "trip_{id}";

        #endregion //Constants

        /// <summary>
        /// Read and written only through GetValue and UpdateValue.
        /// </summary>
        private IsolatedStorageSettings storage;

        public SettingsService()
        {
            storage = IsolatedStorageSettings.ApplicationSettings;
        }

        public FileFormat GpsFileFormat
        {
            get
            {
                // Passes FileFormat.Kml directly, which is the same value as GpsFileFormatDefault.
                return GetValue("GpsFileFormat", FileFormat.Kml);
            }
            set
            {
                UpdateValue("GpsFileFormat", value);
            }
        }

        public string GpsFileName
        {
            get
            {
                return GetValue("GpsFileName", GpsFileNameDefault);
            }
            set
            {
                UpdateValue("GpsFileName", value);
            }
        }

        public bool LocationServices
        {
            get
            {
                return GetValue("LocationServices", LocationServicesDefault);
            }
            set
            {
                UpdateValue("LocationServices", value);
            }
        }

        public bool LockScreen
        {
            get
            {
                return GetValue("LockScreen", LockScreenDefault);
            }
            set
            {
                UpdateValue("LockScreen", value);
            }
        }

        public bool MapAutoCenter
        {
            get
            {
                return GetValue("MapAutoCenter", MapAutoCenterDefault);
            }
            set
            {
                UpdateValue("MapAutoCenter", value);
            }
        }

        /// <summary>
        /// Stored under the key "MapAutoCourse", not "MapAutoHeading"; changing the key would make
        /// previously saved values unreachable, and reads would fall back to the default.
        /// </summary>
        public bool MapAutoHeading
        {
            get
            {
                return GetValue("MapAutoCourse", MapAutoCourseDefault);
            }
            set
            {
                UpdateValue("MapAutoCourse", value);
            }
        }

        public bool MapColorMode
        {
            get
            {
                return GetValue("MapColorMode", MapColorModeDefault);
            }
            set
            {
                UpdateValue("MapColorMode", value);
            }
        }

        public bool MapDistance
        {
            get
            {
                return GetValue("MapDistance", MapDistanceDefault);
            }
            set
            {
                UpdateValue("MapDistance", value);
            }
        }

        public bool MapHeading
        {
            get
            {
                return GetValue("MapHeading", MapHeadingDefault);
            }
            set
            {
                UpdateValue("MapHeading", value);
            }
        }

        public bool MapLandmarks
        {
            get
            {
                return GetValue("MapLandmarks", MapLandmarksDefault);
            }
            set
            {
                UpdateValue("MapLandmarks", value);
            }
        }

        public MapLink MapLink
        {
            get
            {
                // Enum values are stored in the dictionary as they are and cast back by GetValue.
                return GetValue("MapLink", MapLinkDefault);
            }
            set
            {
                UpdateValue("MapLink", value);
            }
        }

        public bool MapPitch
        {
            get
            {
                return GetValue("MapPitch", MapPitchDefault);
            }
            set
            {
                UpdateValue("MapPitch", value);
            }
        }

        public bool MapSpeed
        {
            get
            {
                return GetValue("MapSpeed", MapSpeedDefault);
            }
            set
            {
                UpdateValue("MapSpeed", value);
            }
        }

        public bool MapZoom
        {
            get
            {
                return GetValue("MapZoom", MapZoomDefault);
            }
            set
            {
                UpdateValue("MapZoom", value);
            }
        }

        public bool PrivacyPolicy
        {
            get
            {
                return GetValue("PrivacyPolicy", PrivacyPolicyDefault);
            }
            set
            {
                UpdateValue("PrivacyPolicy", value);
            }
        }

        public string TripFileName
        {
            get
            {
                return GetValue("TripFileName", TripFileNameDefault);
            }
            set
            {
                UpdateValue("TripFileName", value);
            }
        }

        public Unit Unit
        {
            get
            {
                // Falls back to the region-based UnitDefault computed for this instance.
                return GetValue("Unit", UnitDefault);
            }
            set
            {
                UpdateValue("Unit", value);
            }
        }

        /// <summary>
        /// Casts the stored object to T, so a key written with another type throws
        /// InvalidCastException; for example, reading "MapZoom" as a string fails because a bool
        /// was stored. A missing key returns defaultValue unchanged.
        /// </summary>
        public T GetValue<T>(string key, T defaultValue)
        {
            if (storage.Contains(key))
            {
                return (T)storage[key];
            }

            return defaultValue;
        }

        private void UpdateValue(string key, object value)
        {
            if (storage.Contains(key))
            {
                // Replaces the existing entry and saves right away, so the change is kept after
                // the app closes.
                if (storage[key] != value)
                {
                    storage[key] = value;
                    storage.Save();
                }
            }
            else
            {
                // The first write of a key adds it; until then the getters return the default.
                storage.Add(key, value);
                storage.Save();
            }
        }
    }
}
