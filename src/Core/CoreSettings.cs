using System.Reflection;

namespace CalnoRen
{
    public static class CoreSettings
    {
        /// <summary>
        /// The assembly of the app that uses the library.
        /// </summary>
        public static Assembly EntryAssembly { get; set; }
    }
}
