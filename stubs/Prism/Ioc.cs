// Stand-in for the Prism package (Prism.Ioc): not the real library.
namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);

    object Resolve(Type type, string name);
}

public interface IContainerRegistry
{
    IContainerRegistry RegisterInstance(Type type, object instance);

    IContainerRegistry RegisterSingleton(Type from, Type to);

    IContainerRegistry Register(Type from, Type to, string name);
}

public static class ContainerLocator
{
    /// <summary>The application's container, set at start-up.</summary>
    public static IContainerProvider Container { get; set; }
}

public static class IContainerProviderExtensions
{
    public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
}

public static class IContainerRegistryExtensions
{
    public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
        => registry.RegisterInstance(typeof(T), instance);

    public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
        => registry.RegisterSingleton(typeof(T), typeof(T));

    public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

    /// <summary>Makes the view a navigation target of a region under <paramref name="name"/>.</summary>
    public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name)
        => registry.Register(typeof(object), typeof(TView), name);
}
