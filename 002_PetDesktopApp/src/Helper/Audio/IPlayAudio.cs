using PetDesktopApp.Control;

namespace PetDesktopApp.Helper.Audio;

/// <summary>
/// 播放回复音频, 播放时回调显示文字
/// </summary>
public interface IPlayAudio
{
    /// <summary>
    /// The text callback fires during playback; the token lets the caller cancel the await.
    /// </summary>
    Task PlayAsync(AudioInfo audioInfo, EventHandler<RichText> TextDiaplayCallback, int deviceNumber, CancellationToken cancellationToken);

    void Stop();

    void ChangeVolume(float volume);
}
