using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc.data;
using PetDesktopApp.Helper.Volc.TOS;

namespace PetDesktopApp.Helper.Audio;

/// <summary>
/// 角色语音: 切换角色时从 TOS 取该角色的语音清单 audio/{角色id}/voices.json，
/// 按动作挑一条交给 AudioManager 播放
/// </summary>
public class VoiceManager
{
    private class Voice
    {
        [JsonProperty("action")] public string Action { get; set; }
        /// <summary>需要的亲密度等级</summary>
        [JsonProperty("level")] public int Level { get; set; }
        [JsonProperty("category")] public int Category { get; set; }
        /// <summary>TOS 上的音频 key</summary>
        [JsonProperty("audio")] public string Audio { get; set; }
        [JsonProperty("text")] public string Text { get; set; }
    }

    /// <summary>
    /// The list is replaced whole, never edited, so readers see either the old list or the new one.
    /// </summary>
    private static List<Voice> _voices = new();
    private static long _characterId = -1;
    private static int _level;
    private static readonly Dictionary<string, int> _turns = new();

    /// <summary>
    /// This is async void, so callers cannot await it. _characterId changes at once, but _voices
    /// keeps the previous character's list until the download finishes.
    /// </summary>
    public static async void LoadAudioResFromTOS(long characterId, int level)
    {
        _characterId = characterId;
        _level = level;
        string key = $"audio/{characterId}/voices.json";
        VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_LOAD, new JObject { ["key"] = key });
        try
        {
            // A null download result is treated as a missing file and goes to the catch.
            using var stream = await TosHelper.Instance.Download(nameof(LoadAudioResFromTOS), key, retryWhen404: 0) ?? throw new FileNotFoundException(key);
            // A JSON body of null gives an empty list instead of null.
            _voices = JsonConvert.DeserializeObject<List<Voice>>(new StreamReader(stream).ReadToEnd()) ?? new();
            VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_LOAD_SUCESS, new JObject { ["key"] = key, ["count"] = _voices.Count });
        }
        catch (Exception ex)
        {
            // Cleared so a failed load never plays the previous character's voices.
            _voices = new();
            LogUtil.LogError(ex, "load voices failed: " + key);
            VolcDataRequestManager.Instance.Post(VolcEvents.AUDIO_INFOS_LOAD_FAILURE, new JObject { ["key"] = key, ["msg"] = ex.Message });
        }
    }

    /// <summary>
    /// 播放动作对应的一条语音。characterId/level 为 -1 时用当前角色与等级，category 为 -1 时不限类别；
    /// loop 为 true 时依次轮流，否则随机
    /// </summary>
    public static void RandomPlayVoice(string action, bool loop = false, int characterId = -1, int level = -1, int category = -1)
    {
        // Requests aimed at a character other than the current one are dropped silently.
        if (characterId != -1 && characterId != _characterId)
        {
            return;
        }
        level = level == -1 ? _level : level;
        // Level works as a ceiling. At level 3, voices of levels 0 to 3 qualify.
        var voices = _voices.Where(v => v.Action == action && v.Level <= level && (category == -1 || v.Category == category)).ToList();
        if (voices.Count == 0)
        {
            LogUtil.LogInfo("no voice for " + action);
            return;
        }
        Voice voice;
        if (loop)
        {
            lock (_turns)
            {
                // Each action has its own counter, starting at 0. With 3 voices, turns 0, 1, 2, 3
                // pick 0, 1, 2, 0. Counters survive a character change.
                _turns.TryGetValue(action, out int turn);
                voice = voices[turn % voices.Count];
                _turns[action] = turn + 1;
            }
        }
        else
        {
            // Random.Shared is thread-safe, so no lock is needed here.
            voice = voices[Random.Shared.Next(voices.Count)];
        }
        VolcDataRequestManager.Instance.Post(VolcEvents.AudioFind, new JObject { ["action"] = action, ["audio"] = voice.Audio });
        AudioManager.PullNewAudioToQueue(voice.Audio, voice.Text);
    }
}
