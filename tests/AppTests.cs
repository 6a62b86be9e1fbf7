/*
 * Checks two things. The helper's name-and-version string must be the entry assembly's name, a
 * space, then its version. CoreDependencies.Init must record the given app's assembly as
 * CoreSettings.EntryAssembly and set both power hooks to CoreDependencies.Dummy.
 */
using CalnoRen;
using CalnoRen.Core.UniversalWindows;
using CalnoRen.UniversalWindows;
using System;
using System.Reflection;
using Windows.UI.Xaml;
using Xunit;

namespace Tests
{
    public class AppTests
    {
        private class App : Application
        {
        }

        [Fact]
        public void NamesTheRunningApp()
        {
            AssemblyName app = Assembly.GetEntryAssembly().GetName();
            Assert.Equal(app.Name + " " + app.Version, LoadSaveHelperFunctions.GetExecutingAssemblyNameAndVersion());
        }

        [Fact]
        public void InitSetsTheEntryAssemblyAndHooks()
        {
            CoreDependencies.Init(new App());
            Assert.Same(typeof(App).Assembly, CoreSettings.EntryAssembly);
            // Assert.Equal compares delegates by method and target, so a new delegate for Dummy
            // matches the stored hook.
            Assert.Equal((Action)CoreDependencies.Dummy, PowerManagement.PreventSleep);
            Assert.Equal((Action)CoreDependencies.Dummy, PowerManagement.AllowSleep);
        }
    }
}
