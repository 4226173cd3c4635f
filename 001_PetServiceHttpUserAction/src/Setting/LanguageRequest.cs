using System.Text.Json.Serialization;

namespace PetService.Http.Setting
{
    /// <summary>
    /// 角色可用的回复语言
    /// </summary>
    public static class LanguageRequest
    {
        /// <summary>
        /// GET with no query or body. LanguageList is null if the reply has no "language_list".
        /// </summary>
        public static Task<HttpBaseResponse<LanguageListResponse>> LoadLanguageList()
        {
            return HttpManager.Instance.GetAsync<LanguageListResponse>(SettingHttpUrl.LanguageListAPI, null, null);
        }
    }

    public class LanguageListResponse
    {
        [JsonPropertyName("language_list")]
        public List<CharacterLanguage> LanguageList { get; set; }
    }

    public class CharacterLanguage
    {
        [JsonPropertyName("language_value")]
        public string LanguageValue { get; set; }
    }
}
