using System;
using System.IO;
using System.IO.IsolatedStorage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CarTracking.Tests
{
    /// <summary>Each test starts the app on the text-mode phone over an empty isolated store.</summary>
    public abstract class PhoneTests : IDisposable
    {
        protected readonly StringWriter Output = new StringWriter();

        protected PhoneTests()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.Remove();
            Console.SetOut(Output);
        }

        protected Phone.Phone Phone { get; private set; }

        /// <summary>Starts the app; with consent, the first launch's privacy policy is accepted.</summary>
        protected void Launch(bool consent = true)
        {
            Phone = new Phone.Phone();
            Phone.Start();
            if (consent && Phone.Page == "/View/PrivacyPolicyView.xaml") Do("do OkCommand");
        }

        protected void Restart()
        {
            Do("exit");
            Launch(false);
        }

        /// <summary>Runs the user's actions, one a line, and checks that the app raised no error.</summary>
        protected void Do(params string[] lines)
        {
            foreach (var line in lines)
            {
                Phone.Execute(line);
                Assert.True(Phone.Errors.Count == 0, line + ": " + string.Join("; ", Phone.Errors));
            }
        }

        /// <summary>A trip with a new car, picked on the cars page, saved from the new trip page; the trip page is left open.</summary>
        protected void NewTrip() => Do("do NewTripCommand", "do CarTapCommand", "do NewCommand", "set Car.Name Golf", "set Consumption 30", "do SaveCommand",
            "do CarTapCommand Cars[0]", "set Trip.Title Morning drive", "set FuelPrice 4", "do SaveCommand");

        /// <summary>Records three positions, 2432 m in all, on the open trip page.</summary>
        protected void RecordTrip() => Do("gps 50 14 10", "do StartCommand", "gps 50.01 14 10", "gps 50.02 14.01 10", "do StopCommand");

        protected T Vm<T>() => Assert.IsType<T>(Phone.ViewModel);

        public void Dispose()
        {
            if (Phone != null && Phone.Running) Phone.Execute("exit");
        }
    }
}
