using System.ComponentModel;

namespace PetDesktopApp.Helper.Chat
{
    /// <summary>
    /// 对话状态; Description 是提示文字的资源键
    /// </summary>
    public enum ChatState
    {
        /// <summary>
        /// Initial and PlayResponseVoiceComplete have no Description, so they have no hint key.
        /// Values are implicit ints in declaration order.
        /// </summary>
        Initial,
        [Description("while_listening_press_the_dialogue_button_again_to_stop_typing")]
        Recording,
        [Description("the_sound_is_too_small_causing_the_recording_to_fail")]
        RecordFailure,
        [Description("let_me_think")]
        Sending,
        [Description("send_failed")]
        SendFailed,
        [Description("let_me_think_1")]
        SendSucessWaitResponse,
        [Description("let_me_think_2")]
        ReciveResponse,
        [Description("response_failed")]
        ResponseFail,
        [Description("pull_audio_failed")]
        PullAudioFail,
        [Description("the_server_side_audio_is_played")]
        PlayVoice,
        PlayResponseVoiceComplete
    }
}
