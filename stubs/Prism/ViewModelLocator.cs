// Stand-in for the Prism package (Prism.Mvvm, WPF part): not the real library.
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm;

public static class ViewModelLocator
{
    public static readonly DependencyProperty AutoWireViewModelProperty =
        DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool?), typeof(ViewModelLocator),
            new PropertyMetadata(null, OnAutoWireViewModelChanged));

    public static bool? GetAutoWireViewModel(DependencyObject obj) => (bool?)obj.GetValue(AutoWireViewModelProperty);

    public static void SetAutoWireViewModel(DependencyObject obj, bool? value) => obj.SetValue(AutoWireViewModelProperty, value);

    /// <summary>Sets the DataContext of view X.Views.A.B to X.ViewModels.A.BViewModel from the container.</summary>
    private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is true && d is FrameworkElement view)
        {
            var viewType = view.GetType();
            // Always appends ViewModel, so MainView gives MainViewViewModel here and MainViewModel
            // in Prism.
            var viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel");
            if (viewModelType != null)
            {
                view.DataContext = ContainerLocator.Container.Resolve(viewModelType);
            }
        }
    }
}
