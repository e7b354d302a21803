/*
 * Exposes one shared AppResources instance through an instance property, so localized strings can
 * be reached by binding.
 */
using CarTracking.Resources;

namespace CarTracking
{
    public class LocalizedStrings
    {
        private static AppResources _localizedResources = new AppResources();

        public AppResources LocalizedResources { get { return _localizedResources; } }
    }
}
