using PetDesktopApp.Domain.Model;

namespace PetDesktopApp.Helper.Audio;

/// <summary>
/// 录音: 停止后得到录音信息
/// </summary>
public interface IRecordAudio
{
    /// <summary>
    /// The callback receives the RecordInfo task itself, not its awaited result.
    /// </summary>
    IRecordAudio Record(string outputFile, int inDeviceNumber, Func<Task<RecordInfo>, Task> onStopCallBack);

    Task<RecordInfo> StopRecordAsync();

    bool IsRecording();
}
