using System.Reflection;
using Windows.UI.Xaml;

namespace CalnoRen.UniversalWindows
{
    public static class CoreDependencies
    {
        public static void Dummy() { }

        /// <summary>
        /// Manually call this to set the required entry assemblies and make sure the compiler doesn't strip away the required types
        /// </summary>
        public static void Init(Application app)
        {
            // Uses the assembly that declares the app's Application subclass, not this library's
            // assembly.
            CoreSettings.EntryAssembly = app.GetType().GetTypeInfo().Assembly;
            // Dummy fills both callbacks, so these hooks do nothing.
            PowerManagement.Init(Dummy, Dummy);
        }
    }
}
