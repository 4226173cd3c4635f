using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace PetService.Http
{
    /// <summary>
    /// 接口请求: 服务地址 + 路径，带公共请求头与 token，JSON 收发
    /// </summary>
    public class HttpManager
    {
        public static HttpManager Instance { get; set; } = new HttpManager();

        /// <summary>
        /// IncludeFields makes public fields serialize as well as properties. The same options are
        /// used for requests, replies and query building.
        /// </summary>
        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// One client is shared by all calls. The 30-second timeout surfaces as
        /// TaskCanceledException, which is mapped to SocketError.TimedOut.
        /// </summary>
        private readonly HttpClient _client = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = StatisticsHttpManager.IgnoreSslCertificateNotTimeValidCore,
        }) { Timeout = TimeSpan.FromSeconds(30) };

        private string _serverIp;

        public void SetServerIp(string serverIp)
        {
            _serverIp = serverIp?.TrimEnd('/');
        }

        public Task<HttpBaseResponse<T>> GetAsync<T>(string url, object param, object header)
        {
            var query = ToDictionary(param);
            if (query.Count > 0)
            {
                // The query is appended with "&" when the path already has "?". For example, {a=1,
                // b="x y"} gives "?a=1&b=x%20y".
                url += (url.Contains('?') ? "&" : "?") + string.Join("&", query.Select(kv => $"{Uri.EscapeDataString(kv.Key)}={Uri.EscapeDataString(kv.Value)}"));
            }
            return SendAsync<T>(HttpMethod.Get, url, null, header);
        }

        public Task<HttpBaseResponse<T>> PostAsync<T>(string url, object body, object header)
        {
            return SendAsync<T>(HttpMethod.Post, url, body, header);
        }

        private async Task<HttpBaseResponse<T>> SendAsync<T>(HttpMethod method, string url, object body, object header)
        {
            try
            {
                using var request = new HttpRequestMessage(method, _serverIp + url);
                // Common headers go first, then the caller's. Removing before adding lets a later
                // key replace an earlier one instead of adding a second value.
                foreach (var kv in AuthorizeManager.Instance.GetCommonHeader().Concat(ToDictionary(header)))
                {
                    request.Headers.Remove(kv.Key);
                    request.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                }
                if (AuthorizeManager.Instance.Authorization != null)
                {
                    request.Headers.TryAddWithoutValidation("Authorization", AuthorizeManager.Instance.Authorization);
                }
                if (body != null)
                {
                    // Serializing with the runtime type keeps every member of anonymous and
                    // derived objects.
                    request.Content = new StringContent(JsonSerializer.Serialize(body, body.GetType(), JsonOptions), Encoding.UTF8, "application/json");
                }
                using var response = await _client.SendAsync(request);
                string text = await response.Content.ReadAsStringAsync();
                HttpBaseResponse<T> result = null;
                try
                {
                    // A body that does not parse is ignored only for a non-2xx status, so an HTML
                    // error page becomes a status-code reply. On a 2xx status, the JsonException
                    // reaches the outer catch and gives -1.
                    result = JsonSerializer.Deserialize<HttpBaseResponse<T>>(text, JsonOptions);
                }
                catch (JsonException) when (!response.IsSuccessStatusCode)
                {
                }
                // A non-2xx reply whose body parses with code 0 still counts as a failure. For
                // example, a 502 with "{}" gives ErrorCode 502.
                if (result == null || (!response.IsSuccessStatusCode && result.ErrorCode == 0))
                {
                    return new HttpBaseResponse<T> { ErrorCode = (int)response.StatusCode, ErrorMessage = result?.ErrorMessage ?? response.ReasonPhrase };
                }
                return result;
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is JsonException || ex is InvalidOperationException)
            {
                // A socket failure gives its SocketError number, a timeout gives TimedOut, and
                // anything else gives -1.
                int code = ex.InnerException is SocketException se ? (int)se.SocketErrorCode
                    : ex is TaskCanceledException ? (int)SocketError.TimedOut : -1;
                return new HttpBaseResponse<T> { ErrorCode = code, ErrorMessage = ex.Message };
            }
        }

        private static Dictionary<string, string> ToDictionary(object obj)
        {
            var dic = new Dictionary<string, string>();
            if (obj == null)
            {
                return dic;
            }
            // Only top-level members are read. Nested objects and arrays become raw JSON text,
            // bools become "true" or "false", and nulls are dropped.
            foreach (var prop in JsonSerializer.SerializeToElement(obj, obj.GetType(), JsonOptions).EnumerateObject())
            {
                if (prop.Value.ValueKind != JsonValueKind.Null)
                {
                    dic[prop.Name] = prop.Value.ValueKind == JsonValueKind.String ? prop.Value.GetString() : prop.Value.GetRawText();
                }
            }
            return dic;
        }
    }
}
