// Stand-in for the Prism package (Prism.Modularity): not the real library.
using Prism.Ioc;

namespace Prism.Modularity;

public interface IModule
{
    void RegisterTypes(IContainerRegistry containerRegistry);

    void OnInitialized(IContainerProvider containerProvider);
}

public interface IModuleCatalog
{
    IEnumerable<Type> Modules { get; }

    IModuleCatalog AddModule(Type moduleType);
}

public class ModuleCatalog : IModuleCatalog
{
    private readonly List<Type> _modules = new();

    public IEnumerable<Type> Modules => _modules;

    public IModuleCatalog AddModule(Type moduleType)
    {
        _modules.Add(moduleType);
        return this;
    }
}

public static class ModuleCatalogExtensions
{
    public static IModuleCatalog AddModule<T>(this IModuleCatalog catalog) where T : IModule
        => catalog.AddModule(typeof(T));
}
