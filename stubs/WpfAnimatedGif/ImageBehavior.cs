// Stand-in for the WpfAnimatedGif package: plays GIF frames decoded by WPF's GifBitmapDecoder on an Image.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WpfAnimatedGif;

public static class ImageBehavior
{
    public static readonly DependencyProperty AnimatedSourceProperty = DependencyProperty.RegisterAttached(
        "AnimatedSource", typeof(ImageSource), typeof(ImageBehavior), new PropertyMetadata(null, OnAnimatedSourceChanged));

    /// <summary>
    /// Defaults to one run, so an Image with no RepeatBehavior set plays once in this stub. The
    /// WpfAnimatedGif package instead defaults to the repeat count stored in the GIF.
    /// </summary>
    public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.RegisterAttached(
        "RepeatBehavior", typeof(RepeatBehavior), typeof(ImageBehavior), new PropertyMetadata(new RepeatBehavior(1), OnRepeatBehaviorChanged));

    static readonly DependencyProperty AnimationControllerProperty = DependencyProperty.RegisterAttached(
        "AnimationController", typeof(ImageAnimationController), typeof(ImageBehavior));

    /// <summary>Raised on the Image when the animation has run its RepeatBehavior out.</summary>
    public static readonly RoutedEvent AnimationCompletedEvent = EventManager.RegisterRoutedEvent(
        "AnimationCompleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ImageBehavior));

    public static void SetAnimatedSource(Image image, ImageSource value) => image.SetValue(AnimatedSourceProperty, value);

    /// <summary>Unset: play once.</summary>
    internal static RepeatBehavior GetRepeatBehavior(Image image) => (RepeatBehavior)image.GetValue(RepeatBehaviorProperty);

    public static void SetRepeatBehavior(Image image, RepeatBehavior value) => image.SetValue(RepeatBehaviorProperty, value);

    /// <summary>Null when the source is not a GIF.</summary>
    public static ImageAnimationController GetAnimationController(Image image) => (ImageAnimationController)image.GetValue(AnimationControllerProperty);

    public static void AddAnimationCompletedHandler(Image image, RoutedEventHandler handler) => image.AddHandler(AnimationCompletedEvent, handler);

    static void OnAnimatedSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var image = (Image)d;
        GetAnimationController(image)?.Stop();
        image.ClearValue(AnimationControllerProperty);
        image.Source = e.NewValue as ImageSource;
        var frames = e.NewValue is BitmapImage bitmap ? ReadFrames(bitmap) : null;
        if (frames == null)
            return;
        var controller = new ImageAnimationController(image, frames);
        image.SetValue(AnimationControllerProperty, controller);
        if (image.IsLoaded)
            controller.Play();
        else
            image.Loaded += (s, a) =>
            {
                if (GetAnimationController(image) == controller)
                    controller.Play();
            };
    }

    static void OnRepeatBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var controller = GetAnimationController((Image)d);
        if (controller != null && controller.IsStarted)
        {
            controller.Stop();
            controller.Play();
        }
    }

    /// <summary>Whole frames, each laid over what the previous frame's disposal left, with their delays.</summary>
    static List<(BitmapSource Frame, TimeSpan Delay)> ReadFrames(BitmapImage bitmap)
    {
        BitmapDecoder decoder;
        if (bitmap.UriSource != null)
        {
            var uri = bitmap.UriSource.IsAbsoluteUri ? bitmap.UriSource : new Uri(bitmap.BaseUri ?? new Uri("pack://application:,,,/"), bitmap.UriSource);
            decoder = BitmapDecoder.Create(uri, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }
        else if (bitmap.StreamSource != null && bitmap.StreamSource.CanSeek)
        {
            bitmap.StreamSource.Position = 0;
            decoder = BitmapDecoder.Create(bitmap.StreamSource, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
        }
        else
            return null;
        if (decoder is not GifBitmapDecoder || decoder.Frames.Count == 0)
            return null;

        int width = Query<ushort>(decoder.Metadata, "/logscrdesc/Width", (ushort)decoder.Frames[0].PixelWidth);
        int height = Query<ushort>(decoder.Metadata, "/logscrdesc/Height", (ushort)decoder.Frames[0].PixelHeight);
        var full = new Rect(0, 0, width, height);
        var frames = new List<(BitmapSource, TimeSpan)>();
        BitmapSource under = null;
        foreach (var frame in decoder.Frames)
        {
            var meta = frame.Metadata as BitmapMetadata;
            var rect = new Rect(Query<ushort>(meta, "/imgdesc/Left", 0), Query<ushort>(meta, "/imgdesc/Top", 0), frame.PixelWidth, frame.PixelHeight);
            int delay = Query<ushort>(meta, "/grctlext/Delay", 0) * 10;
            byte disposal = Query<byte>(meta, "/grctlext/Disposal", 0);

            var whole = Render(width, height, dc =>
            {
                if (under != null)
                    dc.DrawImage(under, full);
                dc.DrawImage(frame, rect);
            });
            frames.Add((whole, TimeSpan.FromMilliseconds(delay > 0 ? delay : 100)));
            if (disposal == 2)
                under = Render(width, height, dc =>
                {
                    dc.PushClip(new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(full), new RectangleGeometry(rect)));
                    if (under != null)
                        dc.DrawImage(under, full);
                });
            else if (disposal != 3)
                under = whole;
        }
        return frames;
    }

    static BitmapSource Render(int width, int height, Action<DrawingContext> draw)
    {
        var visual = new DrawingVisual();
        using (var dc = visual.RenderOpen())
            draw(dc);
        var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        bitmap.Freeze();
        return bitmap;
    }

    static T Query<T>(BitmapMetadata meta, string query, T fallback)
    {
        try
        {
            return meta?.GetQuery(query) is T value ? value : fallback;
        }
        catch (NotSupportedException)
        {
            return fallback;
        }
    }
}
