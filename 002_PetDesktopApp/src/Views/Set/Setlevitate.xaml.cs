/*
 * Defines a hover-driven flyout control: mouse enter opens the flyout and mouse leave closes it
 * through IsFlyoutOpen, but only while Question1 is not the empty string. The other dependency
 * properties carry a title and its brush, visibility switches for tooltip parts, a pay button's
 * visibility and enabled state, and two question-and-answer text pairs for the markup to bind. The
 * code itself never reads those other properties; they only hold values for XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PetDesktopApp.Views.Set;

/// <summary>
/// Setlevitate.xaml 的交互逻辑
/// </summary>
public partial class Setlevitate
{
    public Setlevitate()
    {
        InitializeComponent();
        // The handlers sit on the control itself, so moving between its child elements does not
        // count as leaving it.
        this.MouseEnter += Root_MouseEnter;
        this.MouseLeave += Root_MouseLeave;
    }

    private void Root_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
        // Question1 gates both handlers: left at its empty default, hovering never changes
        // IsFlyoutOpen, while a null Question1 is not equal to the empty string and does open the
        // flyout.
        if (Question1 != "")
            IsFlyoutOpen = true;
    }

    private void Root_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        // Closing uses the same test as opening, so if Question1 becomes empty while the flyout is
        // open, leaving the control leaves IsFlyoutOpen true.
        if (Question1 != "")
            IsFlyoutOpen = false;
    }

    /// <summary>
    /// IsFlyoutOpen starts false; apart from the hover handlers, any binding or setter can change
    /// it.
    /// </summary>
    public static readonly DependencyProperty IsFlyoutOpenProperty =
        DependencyProperty.Register("IsFlyoutOpen", typeof(bool), typeof(Setlevitate), new PropertyMetadata(false));

    public bool IsFlyoutOpen
    {
        get => (bool)GetValue(IsFlyoutOpenProperty);
        set => SetValue(IsFlyoutOpenProperty, value);
    }

    /// <summary>
    /// Like every Vis property here, this starts Collapsed, so the markup shows that part only once
    /// something sets it to Visible.
    /// </summary>
    public static readonly DependencyProperty IevitateToolTipDiamondVisProperty =
        DependencyProperty.Register("IevitateToolTipDiamondVis", typeof(Visibility), typeof(Setlevitate),
            new PropertyMetadata(Visibility.Collapsed));

    public Visibility IevitateToolTipDiamondVis
    {
        get => (Visibility)GetValue(IevitateToolTipDiamondVisProperty);
        set => SetValue(IevitateToolTipDiamondVisProperty, value);
    }

    /// <summary>
    /// Title text for the control, empty by default.
    /// </summary>
    public static readonly DependencyProperty IevitateTitleProperty =
        DependencyProperty.Register("IevitateTitle", typeof(string), typeof(Setlevitate), new PropertyMetadata(""));

    public string IevitateTitle
    {
        get => (string)GetValue(IevitateTitleProperty);
        set => SetValue(IevitateTitleProperty, value);
    }

    public static readonly DependencyProperty IevitateToolTipTitleVisProperty =
        DependencyProperty.Register("IevitateToolTipTitleVis", typeof(Visibility), typeof(Setlevitate),
            new PropertyMetadata(Visibility.Collapsed));

    public Visibility IevitateToolTipTitleVis
    {
        get => (Visibility)GetValue(IevitateToolTipTitleVisProperty);
        set => SetValue(IevitateToolTipTitleVisProperty, value);
    }

    /// <summary>
    /// The title brush defaults to white, with one brush instance serving as the default for every
    /// Setlevitate that sets none.
    /// </summary>
    public static readonly DependencyProperty IevitateTitleForegroundProperty =
        DependencyProperty.Register("IevitateTitleForeground", typeof(Brush), typeof(Setlevitate),
            new PropertyMetadata(new SolidColorBrush(Colors.White)));


    public Brush IevitateTitleForeground
    {
        get => (Brush)GetValue(IevitateTitleForegroundProperty);
        set => SetValue(IevitateTitleForegroundProperty, value);
    }

    public static readonly DependencyProperty IevitateToolTipImageVisProperty =
        DependencyProperty.Register("IevitateToolTipImageVis", typeof(Visibility), typeof(Setlevitate),
            new PropertyMetadata(Visibility.Collapsed));

    public Visibility IevitateToolTipImageVis
    {
        get => (Visibility)GetValue(IevitateToolTipImageVisProperty);
        set => SetValue(IevitateToolTipImageVisProperty, value);
    }

    public static readonly DependencyProperty IevitatePowerImageVisProperty =
        DependencyProperty.Register("IevitatePowerImageVis", typeof(Visibility), typeof(Setlevitate),
            new PropertyMetadata(Visibility.Collapsed));

    public Visibility IevitatePowerImageVis
    {
        get => (Visibility)GetValue(IevitatePowerImageVisProperty);
        set => SetValue(IevitatePowerImageVisProperty, value);
    }

    public static readonly DependencyProperty IevitateToolTipValueVisProperty =
        DependencyProperty.Register("IevitateToolTipValueVis", typeof(Visibility), typeof(Setlevitate),
            new PropertyMetadata(Visibility.Collapsed));

    public Visibility IevitateToolTipValueVis
    {
        get => (Visibility)GetValue(IevitateToolTipValueVisProperty);
        set => SetValue(IevitateToolTipValueVisProperty, value);
    }

    /// <summary>
    /// The pay button starts hidden yet enabled; the two are independent, so showing it needs
    /// PayButtonVis set to Visible, and PayButtonEnable set to false disables it while it is shown.
    /// </summary>
    public static readonly DependencyProperty PayButtonVisProperty =
        DependencyProperty.Register("PayButtonVis", typeof(Visibility), typeof(Setlevitate),
            new PropertyMetadata(Visibility.Collapsed));

    public Visibility PayButtonVis
    {
        get => (Visibility)GetValue(PayButtonVisProperty);
        set => SetValue(PayButtonVisProperty, value);
    }

    public static readonly DependencyProperty PayButtonEnableProperty =
        DependencyProperty.Register("PayButtonEnable", typeof(bool), typeof(Setlevitate),
            new PropertyMetadata(true));

    public bool PayButtonEnable
    {
        get => (bool)GetValue(PayButtonEnableProperty);
        set => SetValue(PayButtonEnableProperty, value);
    }

    /// <summary>
    /// Question1 doubles as the hover gate, so giving it text both fills the first question and
    /// turns on open-on-hover.
    /// </summary>
    public static readonly DependencyProperty Question1Property =
        DependencyProperty.Register("Question1", typeof(string), typeof(Setlevitate),
            new PropertyMetadata(string.Empty));

    public string Question1
    {
        get => (string)GetValue(Question1Property);
        set => SetValue(Question1Property, value);
    }

    /// <summary>
    /// Answer text paired with Question1; unlike Question1 it has no effect on whether the flyout
    /// opens.
    /// </summary>
    public static readonly DependencyProperty Answer1Property =
        DependencyProperty.Register("Answer1", typeof(string), typeof(Setlevitate),
            new PropertyMetadata(string.Empty));

    public string Answer1
    {
        get => (string)GetValue(Answer1Property);
        set => SetValue(Answer1Property, value);
    }

    /// <summary>
    /// Second question-and-answer pair; neither value takes part in the hover test, so a control
    /// with only Question2 set never opens on hover.
    /// </summary>
    public static readonly DependencyProperty Question2Property =
        DependencyProperty.Register("Question2", typeof(string), typeof(Setlevitate),
            new PropertyMetadata(string.Empty));

    public string Question2
    {
        get => (string)GetValue(Question2Property);
        set => SetValue(Question2Property, value);
    }

    public static readonly DependencyProperty Answer2Property =
        DependencyProperty.Register("Answer2", typeof(string), typeof(Setlevitate),
            new PropertyMetadata(string.Empty));

    public string Answer2
    {
        get => (string)GetValue(Answer2Property);
        set => SetValue(Answer2Property, value);
    }
}
