using System.Text.Json.Serialization;

namespace PetService.Http
{
    /// <summary>
    /// 接口回复: 服务端的 code/msg/data，网络失败时 ErrorCode 为套接字错误码
    /// </summary>
    public class HttpBaseResponse<T>
    {
        /// <summary>
        /// 0 means success. A failure with no server code carries an HTTP status, a socket error
        /// code, or -1.
        /// </summary>
        [JsonPropertyName("code")]
        public int ErrorCode { get; set; }

        [JsonPropertyName("msg")]
        public string ErrorMessage { get; set; }

        [JsonPropertyName("data")]
        public T Data { get; set; }
    }
}
