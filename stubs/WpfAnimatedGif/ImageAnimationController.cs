// Stand-in for the WpfAnimatedGif package: drives the frame animation of one Image.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace WpfAnimatedGif;

public class ImageAnimationController
{
    readonly Image image;
    readonly List<(BitmapSource Frame, TimeSpan Begin)> frames = new();
    readonly TimeSpan duration;
    AnimationClock clock;

    internal ImageAnimationController(Image image, List<(BitmapSource Frame, TimeSpan Delay)> decoded)
    {
        this.image = image;
        foreach (var (frame, delay) in decoded)
        {
            frames.Add((frame, duration));
            duration += delay;
        }
    }

    public int FrameCount => frames.Count;

    internal bool IsStarted => clock != null;

    /// <summary>Shows frame <paramref name="index"/>; a running animation goes on from there.</summary>
    public void GotoFrame(int index)
    {
        if (clock == null)
            image.Source = frames[index].Frame;
        else
            clock.Controller.Seek(frames[index].Begin, TimeSeekOrigin.BeginTime);
    }

    public void Pause() => clock?.Controller.Pause();

    /// <summary>Starts the animation, resumes it when paused, or runs it again when it has ended.</summary>
    public void Play()
    {
        if (clock == null)
        {
            var animation = new ObjectAnimationUsingKeyFrames
            {
                Duration = duration,
                RepeatBehavior = ImageBehavior.GetRepeatBehavior(image)
            };
            foreach (var (frame, begin) in frames)
                animation.KeyFrames.Add(new DiscreteObjectKeyFrame(frame, begin));
            clock = animation.CreateClock();
            clock.Completed += (s, e) =>
            {
                if (s == clock)
                    image.RaiseEvent(new RoutedEventArgs(ImageBehavior.AnimationCompletedEvent, image));
            };
            image.ApplyAnimationClock(Image.SourceProperty, clock);
        }
        else if (clock.IsPaused)
            clock.Controller.Resume();
        else if (clock.CurrentState != ClockState.Active)
            clock.Controller.Begin();
    }

    internal void Stop()
    {
        clock?.Controller.Stop();
        image.ApplyAnimationClock(Image.SourceProperty, null);
        clock = null;
    }
}
