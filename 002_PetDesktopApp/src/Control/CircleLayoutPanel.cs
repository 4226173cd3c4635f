/*
 * Lays out child elements on a circle around the panel's centre, using each child's attached Angle
 * in degrees, and draws a ring Path behind them. The constructor adds the ring as a child and
 * registers its EllipseGeometry by name in the panel's own NameScope, so storyboards can target
 * it. CaculateArrangeCore holds the geometry and hands each computed position to callbacks.
 * ArrangeOverride uses these to place children and size the ring directly. Changes to the panel's
 * own Visibility property use them to build a 0.2-second storyboard that moves children out from
 * the centre or back into it, and grows or shrinks the ring.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;
using System.Windows.Media.Animation;

namespace PetDesktopApp.Control
{
    /// <summary>
    /// 环形分布布局
    /// </summary>
    public class CircleLayoutPanel : Canvas
    {
        /// <summary>
        /// This is the stroke thickness the ring geometry is sized for. The ring radius is the
        /// child circle radius minus half this value, so a stroke this thick, centred on the
        /// ellipse, has its outer edge on the circle through the child centres.
        /// </summary>
        public const double BackgroundRingStoke = 38;

        /// <summary>
        /// Kept in Children like any child; the layout loop skips it by reference.
        /// </summary>
        private Path backgroundRing;
        public CircleLayoutPanel()
        {
            backgroundRing = new Path();
            var geometry = new EllipseGeometry();
            // The panel gets its own NameScope so the geometry can be registered by name here; the
            // radius animations in the visibility callback look it up by this exact name.
            NameScope.SetNameScope(this, new NameScope());
            RegisterName("BackgrounEllipseGeometry", geometry);
            backgroundRing.Data = geometry;

            // Added in the constructor, before any XAML children, so the ring is drawn beneath
            // them and is never the last child, which the layout puts at the centre.
            Children.Add(backgroundRing);
        }

        /// <summary>
        /// 代表中心圈的角度
        /// </summary>
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.RegisterAttached("Angle",
               typeof(int),
               typeof(CircleLayoutPanel),
               new PropertyMetadata(0));
        /// <summary>
        /// Angle is in degrees and defaults to 0, so a child without it sits on the right of the
        /// circle; 90 puts it at the top.
        /// </summary>
        public static int GetAngle(DependencyObject obj)
        {
            return (int)obj.GetValue(AngleProperty);
        }

        public static void SetAngle(DependencyObject obj, int value)
        {
            obj.SetValue(AngleProperty, value);
        }

        /// <summary>
        /// This is a separate dependency property registered on this panel and hidden behind "new".
        /// It does not collapse the panel itself; it only drives child and ring opacity, hit
        /// testing and the show/hide animation.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(CircleLayoutPanel), new PropertyMetadata(Visibility.Visible, OnVisibilityPropertyChanged));

        public new Visibility Visibility
        {
            get => (Visibility)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        public static void OnVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var current = d as CircleLayoutPanel;
            var newVal = (Visibility)e.NewValue;
            Storyboard storyboard = new Storyboard();

            var duration = new Duration(TimeSpan.FromSeconds(0.2));

            // Uses the current ActualWidth and ActualHeight, so targets match the last arrange.
            // With fewer than two children no callback runs and the storyboard stays empty.
            current.CaculateArrangeCore(current.ActualWidth, current.ActualHeight, (center, child, x, y) =>
            {
                // Hidden children stop taking mouse input at once, before the fade finishes.
                child.IsHitTestVisible = newVal == Visibility.Visible;

                // Showing moves each child's left edge from the spot that centres it on the panel
                // to its slot; hiding reverses this. Example: panel 300 wide, child 60 wide, slot
                // left 240: showing animates Left from 120 to 240.
                var leftAnimation = new DoubleAnimation()
                {
                    From = newVal == Visibility.Visible ? center.X - child.Width / 2 : x,
                    To = newVal == Visibility.Visible ? x : center.X - child.Width / 2,
                    Duration = duration
                };
                Storyboard.SetTarget(leftAnimation, child);
                Storyboard.SetTargetProperty(leftAnimation, new PropertyPath(Canvas.LeftProperty));

                var topAnimation = new DoubleAnimation()
                {
                    From = newVal == Visibility.Visible ? center.Y - child.Height / 2 : y,
                    To = newVal == Visibility.Visible ? y : center.Y - child.Height / 2,
                    Duration = duration
                };
                Storyboard.SetTarget(topAnimation, child);
                Storyboard.SetTargetProperty(topAnimation, new PropertyPath(Canvas.TopProperty));

                var opacityAnimation = new DoubleAnimation()
                {
                    From = newVal == Visibility.Visible ? 0 : 1,
                    To = newVal == Visibility.Visible ? 1 : 0,
                    Duration = duration
                };
                Storyboard.SetTarget(opacityAnimation, child);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Canvas.OpacityProperty));

                storyboard.Children.Add(leftAnimation);
                storyboard.Children.Add(topAnimation);
                storyboard.Children.Add(opacityAnimation);
            }, (center, geometryRadius) =>
            {
                // Backgroud ring
                var radiusXAnimation = new DoubleAnimation()
                {
                    From = newVal == Visibility.Visible ? 0 : geometryRadius,
                    To = newVal == Visibility.Visible ? geometryRadius : 0,
                    Duration = duration,
                };
                // The target name resolves through the NameScope set up in the constructor. Both
                // radii animate between 0 and the ring radius, so the ring grows from, or shrinks
                // to, the centre point.
                Storyboard.SetTargetName(radiusXAnimation, "BackgrounEllipseGeometry");
                Storyboard.SetTargetProperty(radiusXAnimation, new PropertyPath(EllipseGeometry.RadiusXProperty));

                var radiusYAnimation = new DoubleAnimation()
                {
                    From = newVal == Visibility.Visible ? 0 : geometryRadius,
                    To = newVal == Visibility.Visible ? geometryRadius : 0,
                    Duration = duration,
                };
                Storyboard.SetTargetName(radiusYAnimation, "BackgrounEllipseGeometry");
                Storyboard.SetTargetProperty(radiusYAnimation, new PropertyPath(EllipseGeometry.RadiusYProperty));

                var opacityAnimation = new DoubleAnimation()
                {
                    From = newVal == Visibility.Visible ? 0 : 1,
                    To = newVal == Visibility.Visible ? 1 : 0,
                    Duration = duration
                };
                // The ring's opacity is animated on the Path element, not on its geometry.
                Storyboard.SetTarget(opacityAnimation, current.backgroundRing);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Canvas.OpacityProperty));

                storyboard.Children.Add(radiusXAnimation);
                storyboard.Children.Add(radiusYAnimation);
                storyboard.Children.Add(opacityAnimation);
            });

            // Begin runs only when something was added. The ring is passed as the containing
            // object used to resolve the geometry's target name.
            if (storyboard.Children?.Count > 0)
            {
                storyboard.Begin(current.backgroundRing);
            }
        }

        /// <summary>
        /// Writes Canvas.Left/Top for each child before calling the base Canvas arrange, which then
        /// positions the children from those values. Opacity and hit testing jump straight to the
        /// state of the panel's Visibility, with no animation. The ring geometry's centre and radii
        /// are written only when they differ, which avoids needless change notifications.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            CaculateArrangeCore(finalSize.Width, finalSize.Height, (center, child, x, y) =>
            {
                Canvas.SetLeft(child, x);
                Canvas.SetTop(child, y);
                child.Opacity = Visibility == Visibility.Visible ? 1 : 0;
                child.IsHitTestVisible = Visibility == Visibility.Visible;
            }, (center, geometryRadius) =>
            {
                var geometry = backgroundRing.Data as EllipseGeometry;
                if (geometry.Center != center)
                {
                    geometry.Center = center;
                }
                if (geometry.RadiusX != geometryRadius)
                {
                    geometry.RadiusX = geometryRadius;
                }
                if (geometry.RadiusY != geometryRadius)
                {
                    geometry.RadiusY = geometryRadius;
                }
                backgroundRing.Opacity = Visibility == Visibility.Visible ? 1 : 0;
            });

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Computes the circle and reports each child's target top-left corner through
        /// doProcessChild, and the ring's centre and radius through doProcessRing. Either callback
        /// may be null, and the method changes nothing itself.
        /// </summary>
        private void CaculateArrangeCore(double width, double height, Action<Point, FrameworkElement, double, double> doProcessChild, Action<Point, double> doProcessRing)
        {
            // With only the ring, or nothing, in Children there is nothing to arrange.
            if (Children == null || Children.Count <= 1)
            {
                return;
            }
            // The ring Path is a FrameworkElement, so it is included here. The loop skips it, but
            // it still counts in Count.
            var children = Children.OfType<FrameworkElement>().ToList();
            // Finds the second-largest Width in one pass with a (max, secondMax) pair. Example:
            // widths 40, 60, 100 give (100, 60), so 60 is used; equal widths 60, 60 give 60. NaN
            // widths, such as an unset Width, compare false and are ignored.
            var maxDiagonalElements = children.Select(b => b.Width).Aggregate((max: double.MinValue, secondMax: double.MinValue),
                (acc, current) => current > acc.max ? (current, acc.max) : current > acc.secondMax ? (acc.max, current) : acc,
                acc => acc).secondMax;
            // The radius is derived from width only. A child of that width placed at angle 0 then
            // touches the right edge. Example: width 300 and second-largest width 60 give a radius
            // of 120.
            var radius = width / 2 - maxDiagonalElements / 2;

            var imageCenter = new Point(width / 2, height / 2);

            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];
                if (child == backgroundRing)
                {
                    continue;
                }
                var angle = GetAngle(child);
                var arc = 2 * Math.PI * angle / 360;
                var x = imageCenter.X + radius * Math.Cos(arc);
                // y is subtracted because screen y grows downward, so angles run counterclockwise
                // from the right. Example: centre (150,150), radius 120, angle 90 give (150, 30).
                var y = imageCenter.Y - radius * Math.Sin(arc);

                // The last child ignores its angle and sits at the centre. In the show/hide
                // animation its position therefore stays put and only its opacity changes.
                if (i == children.Count - 1)
                {
                    // Bubble center
                    x = imageCenter.X;
                    y = imageCenter.Y;
                }
                if (doProcessChild != null)
                {
                    // Turns the centre point into a top-left corner by subtracting half of Width
                    // and Height, not ActualWidth and ActualHeight.
                    doProcessChild(imageCenter, child, x - child.Width / 2, y - child.Height / 2);
                }
            }

            if (doProcessRing != null)
            {
                // Example: a circle radius of 120 gives a ring geometry radius of 101.
                doProcessRing(imageCenter, radius - BackgroundRingStoke / 2);
            }
        }
    }
}
