// Stand-in for the WPF-UI package (Wpf.Ui): a plain WPF title bar with a header and window buttons.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Wpf.Ui.Controls;

public enum TitleBarButtonType
{
    Minimize,
    Maximize,
    Close
}

public class TitleBar : Control
{
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(TitleBar));
    public static readonly DependencyProperty ShowMinimizeProperty = DependencyProperty.Register(nameof(ShowMinimize), typeof(bool), typeof(TitleBar), new PropertyMetadata(true));
    public static readonly DependencyProperty ShowMaximizeProperty = DependencyProperty.Register(nameof(ShowMaximize), typeof(bool), typeof(TitleBar), new PropertyMetadata(true));
    public static readonly DependencyProperty ShowCloseProperty = DependencyProperty.Register(nameof(ShowClose), typeof(bool), typeof(TitleBar), new PropertyMetadata(true));

    readonly DockPanel root = new();

    public TitleBar()
    {
        TemplateButtonCommand = new ButtonCommand(this);
        AddButton(TitleBarButtonType.Close, "\u2715", ShowCloseProperty);
        AddButton(TitleBarButtonType.Maximize, "\u25A1", ShowMaximizeProperty);
        AddButton(TitleBarButtonType.Minimize, "\u2014", ShowMinimizeProperty);
        var header = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };
        header.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Header)) { Source = this });
        root.Children.Add(header);
        AddVisualChild(root);
    }

    public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

    public bool ShowMinimize { get => (bool)GetValue(ShowMinimizeProperty); set => SetValue(ShowMinimizeProperty, value); }

    public bool ShowMaximize { get => (bool)GetValue(ShowMaximizeProperty); set => SetValue(ShowMaximizeProperty, value); }

    public bool ShowClose { get => (bool)GetValue(ShowCloseProperty); set => SetValue(ShowCloseProperty, value); }

    /// <summary>Runs a <see cref="TitleBarButtonType"/> on the window that holds the bar.</summary>
    public ICommand TemplateButtonCommand { get; }

    protected override int VisualChildrenCount => 1;

    protected override Visual GetVisualChild(int index) => root;

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        // Dragging only: a double-click does not maximize here, unlike WPF-UI's title bar.
        Window.GetWindow(this)?.DragMove();
    }

    void AddButton(TitleBarButtonType type, string text, DependencyProperty show)
    {
        var button = new Button { Content = text, Width = 46, Command = TemplateButtonCommand, CommandParameter = type };
        button.SetBinding(VisibilityProperty, new Binding(show.Name) { Source = this, Converter = new BooleanToVisibilityConverter() });
        DockPanel.SetDock(button, Dock.Right);
        root.Children.Add(button);
    }

    sealed class ButtonCommand(TitleBar bar) : ICommand
    {
        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            var window = Window.GetWindow(bar);
            if (window == null)
                return;
            switch (parameter)
            {
                case TitleBarButtonType.Minimize:
                    window.WindowState = WindowState.Minimized;
                    break;
                case TitleBarButtonType.Maximize:
                    window.WindowState = window.WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                    break;
                case TitleBarButtonType.Close:
                    window.Close();
                    break;
            }
        }
    }
}
