/*
 * A collectible assembly load context, so assemblies loaded into it can be unloaded together;
 * returning null from Load defers resolution to the default context.
 */
using System.Reflection;
using System.Runtime.Loader;

namespace PetDesktopApp.Helper
{
    public class CollectibleAssemblyLoadContext : AssemblyLoadContext
    {
        public CollectibleAssemblyLoadContext() : base(isCollectible: true)
        {
        }

        protected override Assembly Load(AssemblyName assemblyName)
        {
            return null;
        }
    }
}
