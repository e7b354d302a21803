// Stand-in for the phone's OS, page host and XAML runtime: runs the real App on one UI loop, hosts its
// pages as src/View/ViewBase.cs does (their view models' commands, dialogs, map messages) and turns the
// user's typed actions into what the pages would do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Device.Location;
using CarTracking.Extensions;
using CarTracking.Maps;
using CarTracking.ViewModel;
using CarTracking.ViewModel.Navigation;
using CarTracking.ViewModel.Trip;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Live.Controls;
using Microsoft.Phone.Maps.Controls;
using Microsoft.Phone.Shell;
using Windows.Devices.Geolocation;

namespace CarTracking.Phone
{
    public class Phone
    {
        private const string Help = "commands: go URL, back, set PROPERTY VALUE, show [PROPERTY], do COMMAND [ARG], gps LAT LON [SPEED], answer ok|cancel, signin, signout, background, activate, exit";
        private readonly Dictionary<JournalEntry, Shown> pages = new Dictionary<JournalEntry, Shown>();
        private readonly Dictionary<object, Ellipse> ellipses = new Dictionary<object, Ellipse>();
        private CancellationTokenSource stop;
        private Shown current;

        public Phone()
        {
            // The culture is fixed to en-US here whatever the machine's settings, unlike a real
            // phone, which takes it from the user's region settings. Every number and date that
            // the code below parses or prints through CurrentCulture follows this choice.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo("en-US");
        }

        public App App { get; private set; }

        public List<Exception> Errors { get; } = new List<Exception>();

        public ViewModelLocator Locator => (ViewModelLocator)App.Resources["Locator"];

        public string Page => current?.Uri.OriginalString;

        public TimeSpan Patience { get; set; } = TimeSpan.FromSeconds(15);

        public bool Running { get; private set; }

        public object ViewModel => current?.ViewModel;

        /// <summary>Launches the app as a new process would: a new container, messenger, App and frame.</summary>
        public void Start()
        {
            SimpleIoc.Default.Reset();
            Messenger.Reset();
            stop = new CancellationTokenSource();
            new Thread(() => UiLoop.Current.Run(OnError, stop.Token)) { IsBackground = true, Name = "UI" }.Start();
            Running = true;
            Run(() =>
            {
                App = new App();
                App.RootFrame.Navigated += OnNavigated;
                App.RootFrame.JournalEntryRemoved += (s, e) => OnRemoved(e.Entry);
                App.RaiseStartup();
                PhoneApplicationService.Current.RaiseLaunching();
                App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            });
        }

        /// <summary>Does one user action and waits until the app has done what it starts.</summary>
        public void Execute(string line)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            if (parts[0] == "" || parts[0].StartsWith("#")) return;
            if (parts[0] == "answer")
            {
                MessageBox.Answers.Add(rest == "cancel" ? MessageBoxResult.Cancel : MessageBoxResult.OK);
                var end = DateTime.UtcNow + Patience;
                while (UiLoop.WaitingForUser && MessageBox.Answers.Count > 0 && DateTime.UtcNow < end) Thread.Sleep(10);
                UiLoop.Current.WaitForIdle(Patience);
                return;
            }
            Run(() => Do(parts[0], rest));
            if (!Running) stop.Cancel();
        }

        private void Run(Action action)
        {
            UiLoop.Current.Post(_ => action(), null);
            if (!UiLoop.Current.WaitForIdle(Patience)) Console.WriteLine("(the app is still busy)");
        }

        private void Do(string command, string rest)
        {
            var frame = App.RootFrame;
            var service = PhoneApplicationService.Current;
            var split = rest.Split(new[] { ' ' }, 2);
            switch (command)
            {
                case "go":
                    frame.Navigate(new Uri(rest, UriKind.Relative));
                    break;
                case "back":
                    if (frame.CanGoBack) frame.GoBack();
                    else Exit();
                    break;
                case "set":
                    Set(split[0], split.Length > 1 ? split[1] : "");
                    break;
                case "show":
                    Show(rest);
                    break;
                case "do":
                    Command(split[0], split.Length > 1 ? split[1] : "");
                    break;
                case "gps":
                    var n = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
                    Geolocator.ReportPosition(n[0], n[1], n.Length > 2 ? n[2] : (double?)null);
                    break;
                case "signin":
                    Locator.Settings.SessionChangedCommand.Execute(SignInButton.SignIn());
                    break;
                case "signout":
                    Locator.Settings.SessionChangedCommand.Execute(SignInButton.SignOut());
                    break;
                case "background":
                    service.RaiseDeactivated();
                    service.RaiseRunningInBackground();
                    break;
                case "activate":
                    service.RaiseActivated();
                    break;
                case "exit":
                    Exit();
                    break;
                default:
                    Console.WriteLine(Help);
                    break;
            }
        }

        private void Exit()
        {
            PhoneApplicationService.Current.RaiseClosing();
            App.RaiseExit();
            Running = false;
        }

        private void OnError(Exception e)
        {
            Errors.Add(e);
            if (App == null || !App.RaiseUnhandledException(e))
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
        }

        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            if (current != null) Leave(current);
            var entry = App.RootFrame.Current;
            if (!pages.TryGetValue(entry, out current))
                pages[entry] = current = new Shown { Uri = e.Uri, ViewModel = FindViewModel(e.Uri) };
            Console.WriteLine("page: " + e.Uri.OriginalString);
            var query = e.Uri.OriginalString.Split('?');
            if (query.Length > 1)
                foreach (var pair in query[1].Split('&'))
                    Console.WriteLine("  " + pair.Replace("=", ": "));
            var vm = current.ViewModel;
            if (vm == null) return;
            Exec(vm, "NavigatedToCommand");
            var page = current;
            Messenger.Default.Register<DialogMessage>(page, m => m.ProcessCallback(MessageBox.Show(m.Content, m.Caption, m.Button)));
            if (vm is TripViewModel || vm is NavigationFormViewModel)
            {
                Messenger.Default.Register<GalaSoft.MvvmLight.Messaging.NotificationMessage<MapRoute>>(page, vm is TripViewModel ? null : "MapRoute", m =>
                    Console.WriteLine("  map: " + m.Notification + " route of " + m.Content.Route.LengthInMeters + " m"));
                Messenger.Default.Register<MapCenter>(page, "MapCenter", m =>
                {
                    Console.WriteLine("  map: centre " + Describe(m.coordinate) + ", zoom " + m.zoom + ", heading " + m.course);
                    // The map's two-way bindings hand the new view back to the view model.
                    vm.GetType().GetProperty("ZoomLevel")?.SetValue(vm, m.zoom);
                    vm.GetType().GetProperty("Heading")?.SetValue(vm, m.course);
                });
            }
            UiLoop.Current.Post(_ => Exec(vm, "LoadedCommand"), null);   // Loaded comes after the navigation, as the layout pass that raises it
        }

        private void Leave(Shown page)
        {
            if (page.ViewModel != null) Exec(page.ViewModel, "NavigatedFromCommand");
            Messenger.Default.Unregister(page);
        }

        private void OnRemoved(JournalEntry entry)
        {
            Shown page;
            if (pages.TryGetValue(entry, out page) && pages.Remove(entry) && page.ViewModel != null)
                Exec(page.ViewModel, "RemovedFromJournalCommand");
        }

        /// <summary>Each page binds the locator's view model that has its name: /View/Trip/TripView.xaml binds Trip.</summary>
        private object FindViewModel(Uri uri)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(uri.OriginalString.Split('?')[0]);
            name = Regex.Replace(name, "(View|Page)$", "");
            return typeof(ViewModelLocator).GetProperty(name)?.GetValue(Locator);
        }

        private static void Exec(object vm, string name)
        {
            (vm.GetType().GetProperty(name)?.GetValue(vm) as ICommand)?.Execute(null);
        }

        private void Command(string name, string text)
        {
            var command = Resolve(name) as ICommand;
            if (command == null) { Console.WriteLine("no command " + name + " here"); return; }
            var type = command.GetType().IsGenericType ? command.GetType().GetGenericArguments()[0] : null;
            object arg = null;
            if (type == typeof(Ellipse))
            {
                // A waypoint's ellipse on the map carries the waypoint in its Tag.
                var tag = Resolve(text);
                if (!ellipses.TryGetValue(tag, out var ellipse))
                    ellipses[tag] = ellipse = new Ellipse { Tag = tag, Fill = (System.Windows.Media.Brush)App.Resources["PhoneAccentBrush"] };
                arg = ellipse;
            }
            else if (type != null && text != "") arg = Convert(text, type);
            if (command.CanExecute(arg)) command.Execute(arg);
            else Console.WriteLine(name + " is not available now");
        }

        private void Set(string path, string text)
        {
            var dot = path.LastIndexOf('.');
            var target = dot < 0 ? current.ViewModel : Resolve(path.Substring(0, dot));
            var property = target.GetType().GetProperty(path.Substring(dot + 1));
            property.SetValue(target, Convert(text, property.PropertyType));
        }

        private void Show(string path)
        {
            if (path == "")
            {
                var properties = current.ViewModel?.GetType().GetProperties() ?? new System.Reflection.PropertyInfo[0];
                Console.WriteLine("  properties: " + string.Join(", ", properties.Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => p.Name)));
                Console.WriteLine("  commands: " + string.Join(", ", properties.Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => p.Name)));
                return;
            }
            Print(Resolve(path), "  ");
        }

        private static void Print(object value, string prefix)
        {
            var list = value as IEnumerable;
            if (list == null || value is string) { Console.WriteLine(prefix + Describe(value)); return; }
            var i = 0;
            foreach (var item in list)
            {
                var index = prefix.TrimEnd() + "[" + i++ + "]";
                if (item is IEnumerable && !(item is string))
                {
                    Console.WriteLine("  " + index + " " + Describe(item));
                    Print(item, "  " + index);
                }
                else Console.WriteLine("  " + index + " " + Describe(item));
            }
            if (i == 0) Console.WriteLine(prefix + "(empty)");
        }

        private static string Describe(object value)
        {
            if (value == null) return "(none)";
            var type = value.GetType();
            if (IsSimple(type) || type.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object))
                return System.Convert.ToString(value, CultureInfo.CurrentCulture);
            return string.Join(", ", type.GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0 && IsSimple(Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType))
                .Select(p => p.Name + "=" + System.Convert.ToString(p.GetValue(value), CultureInfo.CurrentCulture)));
        }

        private static bool IsSimple(Type type) => type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(decimal);

        /// <summary>A path of the current view model's properties, each with list indexes: Trips[0][2].Car.</summary>
        private object Resolve(string path)
        {
            object value = current.ViewModel;
            foreach (var segment in path.Split('.'))
            {
                var m = Regex.Match(segment, @"^(\w+)((\[\d+\])*)$");
                var property = m.Success ? value?.GetType().GetProperty(m.Groups[1].Value) : null;
                if (property == null) throw new ArgumentException("no " + segment + " here");
                value = property.GetValue(value);
                foreach (Capture index in m.Groups[3].Captures)
                    value = ((IEnumerable)value).Cast<object>().ElementAt(int.Parse(index.Value.Trim('[', ']')));
            }
            return value;
        }

        private object Convert(string text, Type type)
        {
            var first = Regex.Match(text, @"^\w+").Value;
            if (type != typeof(string) && first != "" && current.ViewModel?.GetType().GetProperty(first) != null)
                return Resolve(text);
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return text;
            if (text == "") return null;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(KeyValuePair<AccentColor, SolidColorBrush>))   // the colour picker's list
                return AccentColorsExtensions.Colors.First(c => c.Key.ToString().Equals(text, StringComparison.OrdinalIgnoreCase));
            if (type == typeof(GeoCoordinate))
            {
                var n = text.Split(',').Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
                return new GeoCoordinate(n[0], n[1]);
            }
            return System.Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
        }

        private class Shown
        {
            public Uri Uri;
            public object ViewModel;
        }
    }
}
