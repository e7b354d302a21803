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

        protected T Vm<T>() => Assert.IsType<T>(Phone.ViewModel);

        public void Dispose()
        {
            if (Phone != null && Phone.Running) Phone.Execute("exit");
        }
    }
}
