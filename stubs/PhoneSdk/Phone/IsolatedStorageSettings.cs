// Stand-in for the phone's IsolatedStorageSettings: the app's settings, kept in a file of the isolated store.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings.xml";
        private static IsolatedStorageSettings applicationSettings;
        private static object owner;   // the running App: each launch reads the file anew, as a new process would
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (applicationSettings == null || owner != Windows.Application.Current)
                {
                    applicationSettings = Load();
                    owner = Windows.Application.Current;
                }
                return applicationSettings;
            }
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public void Add(string key, object value) => values.Add(key, value);

        public bool Contains(string key) => values.ContainsKey(key);

        public void Save()
        {
            var root = new XElement("settings", values.Select(v => new XElement("value",
                new XAttribute("key", v.Key), new XAttribute("type", v.Value.GetType().AssemblyQualifiedName),
                Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(FileName, FileMode.Create))
                root.Save(stream);
        }

        private static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return settings;
                using (var stream = store.OpenFile(FileName, FileMode.Open))
                {
                    foreach (var value in XElement.Load(stream).Elements())
                    {
                        var type = Type.GetType((string)value.Attribute("type"));
                        // Values are stored as invariant text and read back through Enum.Parse or
                        // Convert.ChangeType, so only enums and IConvertible values survive a save
                        // and reload, unlike the phone's settings, which serialize any
                        // data-contract type.
                        settings.values[(string)value.Attribute("key")] = type.IsEnum
                            ? Enum.Parse(type, value.Value)
                            : Convert.ChangeType(value.Value, type, CultureInfo.InvariantCulture);
                    }
                }
            }
            return settings;
        }
    }
}
