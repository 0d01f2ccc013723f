using System;
using System.IO;
using Bellavel.Runner;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bellavel.Tests
{
    // Jobs run through the start program's host, as the README starts the app, on the stand-ins' data.
    public class AppTests
    {
        public readonly Host Host = new Host(s => { });

        public AppTests()
        {
            string home = Path.Combine(Path.GetTempPath(), "bellavel-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("BELLAVEL_HOME", home);
            Environment.SetEnvironmentVariable("BELLAVEL_BLUETOOTH", null);
        }

        [Fact]
        public void LauncherShowsTheStartScreen()
        {
            Host.Start();
            Assert.Equal("MainActivity", Host.Current.GetType().Name);
            Assert.True(Host.WaitFor("scan Button 'Scan'"), Host.Screen());
            Assert.Contains("About", Host.Screen());
            Assert.Contains(IO.Fabric.Sdk.Android.Fabric.Kits, k => k is Com.Crashlytics.Android.Crashlytics);
        }
    }
}
