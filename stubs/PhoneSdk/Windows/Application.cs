// Stand-in for the phone's System.Windows.Application: its resources, root visual, lifetime objects and
// events, and InitializeComponent, which the phone SDK's XAML build generates: it reads the App.xaml
// embedded in the app's assembly, creates the resources and lifetime objects it names and hooks their
// events to the App's handlers.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        public Application()
        {
            Current = this;
            // The phone theme's accent colour (blue).
            Resources["PhoneAccentBrush"] = new SolidColorBrush(Color.FromArgb(0xFF, 0x1B, 0xA1, 0xE2));
        }

        public static Application Current { get; private set; }

        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public UIElement RootVisual { get; set; }

        public event EventHandler Exit;

        public event EventHandler<StartupEventArgs> Startup;

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public void InitializeComponent()
        {
            var assembly = GetType().Assembly;
            XElement root;
            using (var stream = assembly.GetManifestResourceStream("App.xaml"))
                root = XDocument.Load(stream).Root;
            Hook(this, root);
            foreach (var part in root.Elements())
            {
                foreach (var element in part.Elements())
                {
                    var item = Activator.CreateInstance(FindType(element));
                    Hook(item, element);
                    if (part.Name.LocalName.EndsWith(".Resources"))
                        Resources[(string)element.Attribute(X + "Key")] = item;
                    else
                        ApplicationLifetimeObjects.Add(item);
                }
            }
        }

        /// <summary>The host raises the application's events as the phone would.</summary>
        public void RaiseStartup() => Startup?.Invoke(this, new StartupEventArgs());

        public void RaiseExit() => Exit?.Invoke(this, EventArgs.Empty);

        public bool RaiseUnhandledException(Exception e)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(e);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }

        private static Type FindType(XElement element)
        {
            var ns = element.Name.NamespaceName.Split(';')[0].Replace("clr-namespace:", "");
            var name = ns + "." + element.Name.LocalName;
            // Only names with a clr-namespace prefix resolve; an element in the default XAML
            // presentation namespace matches no type, so First throws, where the XAML loader would
            // find it.
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
        }

        private void Hook(object target, XElement element)
        {
            foreach (var attribute in element.Attributes())
            {
                var ev = target.GetType().GetEvent(attribute.Name.LocalName);
                // Attributes that name no event are skipped, so property values given as
                // attributes in App.xaml are never set, unlike the XAML loader, which assigns
                // them.
                if (ev == null || attribute.Name.Namespace != XNamespace.None) continue;
                var handler = GetType().GetMethod(attribute.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, this, handler));
            }
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public class StartupEventArgs : EventArgs { }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception e) { ExceptionObject = e; }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class DependencyObject { }

    public class UIElement : DependencyObject { }

    public class FrameworkElement : UIElement
    {
        public Markup.XmlLanguage Language { get; set; }

        public FlowDirection FlowDirection { get; set; }

        public object Tag { get; set; }
    }

    public enum FlowDirection { LeftToRight, RightToLeft }

    public enum Visibility { Visible, Collapsed }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }

        public double X { get; set; }

        public double Y { get; set; }
    }
}

namespace System.Windows.Markup
{
    // Stand-in for the phone's XmlLanguage: a language tag for the frame.
    public class XmlLanguage
    {
        public string IetfLanguageTag { get; private set; }

        public static XmlLanguage GetLanguage(string tag) => new XmlLanguage { IetfLanguageTag = Globalization.CultureInfo.GetCultureInfo(tag).Name };
    }
}
