/*
 * Image control that reports a BitmapSource's download state through the visual states
 * Downloading, DownloadCompleted and DownloadFailed on the template's RootGrd grid, and through
 * IsLoadComplete. When Source changes, download events are unhooked from the old bitmap and hooked
 * on the new one. OnApplyTemplate does the same for the template image's current source, because
 * Source changes made before the template exists are ignored. Frozen bitmaps raise no download
 * events and are treated as already loaded.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PetDesktopApp.Control;

/// <summary>
///     增强版的Image组件，跟踪图片的下载状态
/// </summary>
public class ImageEx : System.Windows.Controls.Control
{
    #region Fields

    private System.Windows.Controls.Image InnerImg;

    private System.Windows.Controls.Grid InnerGrd;

    #endregion

    /// <summary>
    /// Starts as true, so a control with no source, or one whose source is not a BitmapSource,
    /// reports loaded.
    /// </summary>
    public static readonly DependencyProperty IsLoadCompleteProperty =
        DependencyProperty.Register("IsLoadComplete", typeof(bool), typeof(ImageEx), new PropertyMetadata(true));

    public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
        "Source",
        typeof(ImageSource),
        typeof(ImageEx),
        new PropertyMetadata(null, OnSourceChanged));

    /// <summary>
    /// Shares Image's Stretch property and its metadata instead of registering a new one.
    /// </summary>
    public static DependencyProperty StretchProperty = Image.StretchProperty.AddOwner(typeof(ImageEx));

    static ImageEx()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageEx),
            new FrameworkPropertyMetadata(typeof(ImageEx)));
    }

    /// <summary>
    ///     是否加载完成
    /// </summary>
    public bool IsLoadComplete
    {
        get => (bool)GetValue(IsLoadCompleteProperty);
        set => SetValue(IsLoadCompleteProperty, value);
    }

    /// <summary>
    ///     图片源
    /// </summary>
    public ImageSource Source
    {
        get => (ImageSource)GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    /// <summary>Gets or sets a value that describes how an <see cref="T:System.Windows.Controls.Image" /> should be stretched to fill the destination rectangle.</summary>
    /// <returns>One of the <see cref="T:System.Windows.Media.Stretch" /> values. The default is <see cref="F:System.Windows.Media.Stretch.Uniform" />.</returns>
    public Stretch Stretch
    {
        get => (Stretch)GetValue(StretchProperty);
        set => SetValue(StretchProperty, value);
    }

    public static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var imgEX = (ImageEx)d;
        // Without the template's grid there is nothing to switch states on, so changes before
        // OnApplyTemplate are dropped.
        if (imgEX.InnerGrd == null)
            return;
        // Only unfrozen bitmaps had handlers attached, so only those are unhooked; an old bitmap
        // finishing later then cannot change this control's state.
        if (e.OldValue != null && e.OldValue is BitmapSource && !(e.OldValue as BitmapSource).IsFrozen)
        {
            (e.OldValue as BitmapSource).DownloadCompleted -= imgEX.BmpSourceDownloadCompleted;
            (e.OldValue as BitmapSource).DownloadFailed -= imgEX.BmpSourceDownloadFailed;
        }

        if (e.NewValue != null && e.NewValue is BitmapSource)
        {
            var newValue = e.NewValue as BitmapSource;
            if (!newValue.IsFrozen)
            {
                newValue.DownloadCompleted += imgEX.BmpSourceDownloadCompleted;
                newValue.DownloadFailed += imgEX.BmpSourceDownloadFailed;
                // A bitmap that is not downloading keeps whatever visual state was last set, yet
                // IsLoadComplete becomes true; for example, IsDownloading false gives !false,
                // which is true.
                if (newValue.IsDownloading)
                    VisualStateManager.GoToElementState(imgEX.InnerGrd, "Downloading", true);
                imgEX.IsLoadComplete = !newValue.IsDownloading;
            }
            else
            {
                // A frozen bitmap cannot raise download events, so it goes straight to the
                // completed state.
                VisualStateManager.GoToElementState(imgEX.InnerGrd, "DownloadCompleted", true);
                imgEX.IsLoadComplete = true;
            }
        }
    }

    private void BmpSourceDownloadFailed(object sender, ExceptionEventArgs e)
    {
        VisualStateManager.GoToElementState(InnerGrd, "DownloadFailed", true);
        IsLoadComplete = false;
    }

    private void BmpSourceDownloadCompleted(object sender, EventArgs e)
    {
        VisualStateManager.GoToElementState(InnerGrd, "DownloadCompleted", true);
        IsLoadComplete = true;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        #region Fields

        InnerImg = GetTemplateChild("InnerImg") as Image;
        InnerGrd = GetTemplateChild("RootGrd") as Grid;

        #endregion
        if (InnerImg != null)
        {
            InnerImg.ImageFailed += InnerImageFailed;
            // Checks the source the template's image actually shows and, if it is still
            // downloading, hooks the same handlers as OnSourceChanged.
            if (InnerImg.Source != null && InnerImg.Source is BitmapSource)
            {
                var bmpSource = InnerImg.Source as BitmapSource;
                if (bmpSource.IsDownloading)
                {
                    bmpSource.DownloadCompleted += BmpSourceDownloadCompleted;
                    bmpSource.DownloadFailed += BmpSourceDownloadFailed;
                    VisualStateManager.GoToElementState(InnerGrd, "Downloading", true);
                }

                IsLoadComplete = !bmpSource.IsDownloading;
            }
        }
    }

    private void InnerImageFailed(object sender, ExceptionRoutedEventArgs e)
    {
        // Unlike the download-failed handler, this changes only the visual state and leaves
        // IsLoadComplete as it was.
        VisualStateManager.GoToElementState(InnerGrd, "DownloadFailed", true);
    }
}
