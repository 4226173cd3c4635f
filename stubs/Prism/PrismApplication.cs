// Stand-in for the Prism package (Prism.Unity, WPF part): not the real library.
using System.Windows;
using System.Windows.Markup;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]

namespace Prism.Unity;

public abstract class PrismApplication : Application
{
    public IContainerProvider Container { get; private set; }

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    protected abstract Window CreateShell();

    protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
    }

    /// <summary>Builds the container, registers types and modules, then creates and shows the shell.</summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var container = new UnityContainerExtension();
        Container = ContainerLocator.Container = container;
        var catalog = new ModuleCatalog();
        container.RegisterInstance(typeof(IEventAggregator), new EventAggregator());
        container.RegisterInstance(typeof(IRegionManager), new RegionManager());
        container.RegisterInstance(typeof(IModuleCatalog), catalog);
        RegisterTypes(container);
        ConfigureModuleCatalog(catalog);
        var modules = catalog.Modules.Select(t => (IModule)container.Resolve(t)).ToList();
        modules.ForEach(m => m.RegisterTypes(container));
        var shell = CreateShell();
        MainWindow = shell;
        modules.ForEach(m => m.OnInitialized(container));
        // A null shell throws here; Prism skips shell setup and showing when CreateShell returns
        // null.
        shell.Show();
    }
}
