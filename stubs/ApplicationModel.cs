// Stand-in for the Windows Runtime (Windows.ApplicationModel): the running program's entry assembly
// as its package.
using System.Reflection;

namespace Windows.ApplicationModel
{
    public class Package
    {
        private Package(AssemblyName id)
        {
            Id = id;
        }

        public static Package Current => new Package(Assembly.GetEntryAssembly().GetName());

        public string DisplayName => Id.Name;

        /// <summary>
        /// The entry assembly's name; its Version gives Major, Minor, Build and Revision.
        /// </summary>
        public AssemblyName Id { get; }
    }
}
