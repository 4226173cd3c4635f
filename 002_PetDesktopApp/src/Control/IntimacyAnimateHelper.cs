/*
 * Attached property that, once set to true on a FrameworkElement, hooks IsVisibleChanged. Each
 * time the element becomes visible, it slides up 10 units and fades in over 0.5 s, then fades out
 * from 1.5 s. When the storyboard completes, the element is collapsed and its animations are
 * cleared, so it shows only briefly each time.
 */
namespace PetDesktopApp.Control;

public class IntimacyAnimateHelper
{
    public static readonly DependencyProperty AnimateVisibilityProperty =
        DependencyProperty.RegisterAttached("AnimateVisibility", typeof(bool), typeof(IntimacyAnimateHelper),
            new PropertyMetadata(false, OnAnimateVisibilityChanged));

    public static bool GetAnimateVisibility(DependencyObject obj)
    {
        return (bool)obj.GetValue(AnimateVisibilityProperty);
    }

    public static void SetAnimateVisibility(DependencyObject obj, bool value)
    {
        obj.SetValue(AnimateVisibilityProperty, value);
    }

    private static void OnAnimateVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Subscribes only on a change to true; a change to false does nothing here.
        if (d is FrameworkElement element && e.NewValue is bool && (bool)e.NewValue)
            element.IsVisibleChanged +=
                Element_IsVisibleChanged;
    }

    private static void Element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is FrameworkElement element)
            try
            {
                var animates = new Storyboard();
                if (element.Visibility == Visibility.Visible)
                {
                    // Replaces the element's RenderTransform with a fresh TranslateTransform at Y
                    // 10, which the first animation moves to 0.
                    var translateTransform = new TranslateTransform { Y = 10 };
                    element.RenderTransform = translateTransform;
                    var doubleAnimation = new DoubleAnimation(10, 0, TimeSpan.FromMilliseconds(500));
                    Storyboard.SetTarget(doubleAnimation, element);
                    Storyboard.SetTargetProperty(doubleAnimation,
                        new PropertyPath("(UIElement.RenderTransform).(TranslateTransform.Y)"));
                    animates.Children.Add(doubleAnimation);
                    var animates2 = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(500));
                    Storyboard.SetTarget(animates2, element);
                    Storyboard.SetTargetProperty(animates2,
                        new PropertyPath("Opacity"));
                    animates.Children.Add(animates2);
                    // Runs from 1.5 s to 2 s, so the element stays fully opaque from 0.5 s to 1.5
                    // s before fading out.
                    var animates3 = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(500)) { BeginTime = TimeSpan.FromSeconds(1.5) };
                    Storyboard.SetTarget(animates3, element);
                    Storyboard.SetTargetProperty(animates3,
                        new PropertyPath("Opacity"));
                    animates.Children.Add(animates3);

                    // The lambda passes the element as sender, which SubscribeAnimation needs for
                    // its type check.
                    animates.Completed += (s, args) => SubscribeAnimation(element, args);
                    animates.Begin();
                }
                else if (element.Visibility == Visibility.Collapsed)
                {
                    animates.Completed -= SubscribeAnimation;
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine("-----------------------------------Have Error");
            }
    }

    private static void SubscribeAnimation(object sender, EventArgs e)
    {
        if (sender is FrameworkElement element)
        {
            element.Visibility = Visibility.Collapsed;
            // Clearing the Opacity animation drops its held end value of 0, so Opacity returns to
            // its base value.
            element.BeginAnimation(UIElement.OpacityProperty, null);
            element.BeginAnimation(UIElement.RenderTransformProperty, null);
        }
    }
}
