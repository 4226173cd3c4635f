/*
 * Defines a settings row control driven by five dependency properties: title and description text,
 * a tooltip string, and brushes for the title and description. They exist so XAML can set or bind
 * them; the code only stores and returns the values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// SetItem.xaml 的交互逻辑
/// </summary>
public partial class SetItem
{
    public SetItem()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Title and Description default to an empty string, so a row with nothing set shows empty text
    /// rather than null.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(SetItem), new PropertyMetadata(""));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register("Description", typeof(string), typeof(SetItem), new PropertyMetadata(""));

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    public static readonly DependencyProperty ToolTipMsgProperty =
        DependencyProperty.Register("ToolTipMsg", typeof(string), typeof(SetItem), new PropertyMetadata(string.Empty));


    public string ToolTipMsg
    {
        get => (string)GetValue(ToolTipMsgProperty);
        set => SetValue(ToolTipMsgProperty, value);
    }


    /// <summary>
    /// The title brush defaults to white, and this one brush instance is the default for every
    /// SetItem that sets none of its own.
    /// </summary>
    public static readonly DependencyProperty TitleForegroundProperty =
        DependencyProperty.Register("TitleForeground", typeof(Brush), typeof(SetItem),
            new PropertyMetadata(new SolidColorBrush(Colors.White)));


    public Brush TitleForeground
    {
        get => (Brush)GetValue(TitleForegroundProperty);
        set => SetValue(TitleForegroundProperty, value);
    }


    /// <summary>
    /// The description default is parsed once from #999999 when the class initializes, giving a
    /// grey brush shared by all instances left at the default.
    /// </summary>
    public static readonly DependencyProperty DescriptionForegroundProperty =
        DependencyProperty.Register("DescriptionForeground", typeof(Brush), typeof(SetItem),
            new PropertyMetadata(new SolidColorBrush((Color)ColorConverter.ConvertFromString("#999999"))));


    public Brush DescriptionForeground
    {
        get => (Brush)GetValue(DescriptionForegroundProperty);
        set => SetValue(DescriptionForegroundProperty, value);
    }
}
