// Stand-in for the Prism package (Prism.Unity): hands the container work on to Unity; not the real library.
using Prism.Ioc;
using Unity;

namespace Prism.Unity;

public class UnityContainerExtension : IContainerProvider, IContainerRegistry
{
    public UnityContainerExtension(IUnityContainer container = null)
    {
        Instance = container ?? new UnityContainer();
        Instance.RegisterInstance<IContainerProvider>(this);
        Instance.RegisterInstance<IContainerRegistry>(this);
    }

    public IUnityContainer Instance { get; }

    /// <summary>
    /// Unity's resolution errors pass through unwrapped; Prism wraps them in
    /// ContainerResolutionException.
    /// </summary>
    public object Resolve(Type type) => Instance.Resolve(type);

    public object Resolve(Type type, string name) => Instance.Resolve(type, name);

    public IContainerRegistry RegisterInstance(Type type, object instance)
    {
        Instance.RegisterInstance(type, instance);
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type from, Type to)
    {
        Instance.RegisterSingleton(from, to);
        return this;
    }

    public IContainerRegistry Register(Type from, Type to, string name)
    {
        Instance.RegisterType(from, to, name);
        return this;
    }
}
