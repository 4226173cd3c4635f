using System;
using System.Text.Json;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Helper.Database;
using PetService.Http;

namespace PetClient.Helper
{
    /// <summary>
    /// 需要识别的游戏列表（每项含 process_name），按天缓存在本地库
    /// </summary>
    public static class GameEnterAndWatch
    {
        public const string GameInitInfoAPI = "/api/v1/game/init_info";

        public static async Task<JArray> GetGameInitInfo()
        {
            // The cache is keyed by local date, so the first call each day fetches a fresh list.
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            var cache = DatabaseHelper.GameWatchRead(today);
            // A missing or empty cache entry triggers a fetch.
            if (!string.IsNullOrEmpty(cache?.DataContent))
            {
                return JArray.Parse(cache.DataContent);
            }
            var res = await HttpManager.Instance.GetAsync<JsonElement>(GameInitInfoAPI, null, null);
            if (res.ErrorCode != 0 || res.Data.ValueKind != JsonValueKind.Array)
            {
                // Failures are not cached, so the next call retries; callers get an empty list
                // meanwhile.
                return new JArray();
            }
            // The same raw text is stored and parsed, so the cache and the returned list match.
            string text = res.Data.GetRawText();
            DatabaseHelper.GameWatchInsert(today, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), text);
            return JArray.Parse(text);
        }
    }
}
