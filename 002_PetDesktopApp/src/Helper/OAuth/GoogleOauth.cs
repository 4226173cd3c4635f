using System.Net;
using System.Net.Sockets;
using Microsoft.Web.WebView2.Core;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using PetDesktopApp.Helper.Log;

namespace PetDesktopApp.Helper.OAuth
{
    /// <summary>
    /// Loopback-redirect OAuth with PKCE. It opens the system browser, waits for one redirect on a
    /// local HttpListener, and returns what the token exchange needs.
    /// </summary>
    public class GoogleOauth
    {
        private const string clientId = "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
        private const string AuthorizationEndpoint = "https://accounts.google.com/o/oauth2/v2/auth";

        /// <summary>
        /// 启动一个临时的 Http 服务,然后打开默认的浏览器，引导登录，获取到认证信息之后(OAuthResult)，交由其他业务接口(需要token等参数)
        /// </summary>
        /// <param name="ct"></param>
        /// <returns></returns>
        public static async Task<OAuthResult> DoOAuthAsync(CancellationToken ct)
        {
            // Every path returns this object. Failure is signalled by ErrorMsg with Code left
            // null, never by a thrown exception.
            OAuthResult oAuthResult = new OAuthResult();
            try
            {
                //// Generates a secure random state value. This is our CSRF token and it prevents the caller
                //// from requesting a code on behalf of a malicious third party.
                string state = GenerateRandomDataBase64url(32);
                // Creates a redirect URI using an available port on the loopback address.
                string redirectUri = $"http://{IPAddress.Loopback}:{GetRandomUnusedPort()}/";
                // Creates an HttpListener to listen for requests on that redirect URI.
                var httpServer = new HttpListener();
                // HttpListener prefixes must end with "/". The same string is sent as redirect_uri
                // and must match it exactly.
                httpServer.Prefixes.Add(redirectUri);
                // If another process takes the port between probing and Start, Start throws and
                // the general catch returns an error result.
                httpServer.Start();

                //// PKCE : Proof Key for Code Exchange https://tools.ietf.org/html/rfc7636
                /// PKCE动态创建机制；
                // 桌面程序生成一个CSRF token令牌（身份认证效果）- > 拼接到Url，打开浏览器 - > google返回code和state，用于CSRF校验 - >桌面程序拿code请求获取accessToken。
                var codeVerifier = GenerateRandomDataBase64url(32);

                // 获取 CodeChallenge
                string codeChallenge = Base64UrlEncodeNoPadding(Sha256Ascii(codeVerifier));
                // ===**启动默认的浏览器去打开google的oauth登录页面**===
                // Build a sample URL from existing parts.
                // scope 填写 Oauth 参考：https://developers.google.com/identity/protocols/oauth2/scopes
                string authorizationRequest = string.Format("{0}?response_type=code&scope=openid%20profile%20email&redirect_uri={1}&client_id={2}&state={3}&code_challenge={4}&code_challenge_method={5}", AuthorizationEndpoint, Uri.EscapeDataString(redirectUri), clientId, state, codeChallenge, "S256");
                // UseShellExecute must be true to open a URL in the default browser. Otherwise
                // Process.Start treats the URL as an executable.
                var psi = new ProcessStartInfo(authorizationRequest);
                psi.UseShellExecute = true;
                // 打开系统自带的浏览器
                Process.Start(psi);

                // An infinite delay bound to ct turns cancellation into a completed task, so
                // WhenAny can race it against the redirect.
                var delayTask = Task.Delay(Timeout.Infinite, ct);
                var getContextTask = httpServer.GetContextAsync();
                if (await Task.WhenAny(getContextTask, delayTask) == delayTask)
                {
                    // The listener is stopped and closed on cancel. No further request is
                    // accepted.
                    httpServer.Stop();
                    httpServer.Close();
                    oAuthResult.ErrorMsg = $"google oauth is cancelled.";
                    return oAuthResult;
                }
                // The task has already completed here. Awaiting only unwraps the context or
                // rethrows its failure.
                var context = await getContextTask;
                // Sends an HTTP response to the browser.
                HttpListenerResponse response = context.Response;
                // The browser page is sent before the query is validated, so the user sees it even
                // when the result is an error. It redirects after 2 seconds.
                string responseString = string.Format("<html>" +
                "<head><meta http-equiv='refresh' content='2;url=https://petapp.example'></head>" +
                "<body>Please return to the app.</body></html>");
                var buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                // The length must be set before anything is written to the output stream.
                response.ContentLength64 = buffer.Length;
                var responseOutput = response.OutputStream;
                await responseOutput.WriteAsync(buffer, 0, buffer.Length);
                responseOutput.Close();
                // Only the first request is served. Later hits on the redirect URI get nothing.
                httpServer.Stop();
                // Checks for errors.
                if (context.Request.QueryString.Get("error") is string error)
                {
                    // The provider reports a refused or failed authorisation through the error
                    // query parameter.
                    oAuthResult.ErrorMsg = $"google oauth authorization error: {error}.";
                    return oAuthResult;
                }
                // Both code and state must be present. The whole query string is echoed into
                // ErrorMsg for diagnosis.
                if (context.Request.QueryString.Get("code") is not string || context.Request.QueryString.Get("state") is not string)
                {
                    oAuthResult.ErrorMsg = $"google malformed authorization response. {context.Request.QueryString}";
                    return oAuthResult;
                }
                // extracts the code
                var returned_code = context.Request.QueryString.Get("code")!;
                // State is compared exactly. A mismatch means the redirect did not come from the
                // request built above.
                var returned_state = context.Request.QueryString.Get("state")!;

                // Compares the receieved state to the expected value, to ensure that
                // this app made the request which resulted in authorization.
                if (returned_state != state)
                {
                    oAuthResult.ErrorMsg = $"google oauth received request with invalid state ({returned_state})";
                    return oAuthResult;
                }
                // CodeVerifier and RedirectUri must be sent unchanged in the token exchange, or
                // the provider rejects the code.
                oAuthResult.State = state;
                oAuthResult.Code = returned_code;
                oAuthResult.CodeVerifier = codeVerifier;
                oAuthResult.RedirectUri = redirectUri;
                return oAuthResult;
            }
            catch (TaskCanceledException)
            {
                // Cancellation raised as an exception ends with the same result as the WhenAny
                // cancel path.
                LogUtil.LogWarning($"google oauth is cancelled.");
                oAuthResult.ErrorMsg = $"google oauth is cancelled.";
                return oAuthResult;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its exception but returned with the same
                // message as a cancel.
                LogUtil.LogError(ex, "google DoOAuthAsync error");
                oAuthResult.ErrorMsg = $"google oauth is cancelled.";
                return oAuthResult;
            }
        }

        /// <summary>
        /// Returns an unused port number on the loopback address.
        /// </summary>
        /// <returns></returns>
        public static int GetRandomUnusedPort()
        {
            // Port 0 lets the OS choose a free port. The listener is stopped at once so
            // HttpListener can bind that port next.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// 生成随机数据
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string GenerateRandomDataBase64url(uint length)
        {
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            byte[] bytes = new byte[length];
            rng.GetBytes(bytes);
            // 32 bytes give 44 Base64 characters with one '=' pad. Stripping it leaves 43, the
            // minimum PKCE verifier length.
            return Base64UrlEncodeNoPadding(bytes);
        }

        /// <summary>
        /// Base64url no-padding 编码规范：https://datatracker.ietf.org/doc/html/rfc4648#section-5
        /// 返回一个有效的标准Base64编码；替换特殊字符；
        /// </summary>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static string Base64UrlEncodeNoPadding(byte[] buffer)
        {
            // 有效的标准Base64编码
            var bytesValueBase64 = Convert.ToBase64String(buffer);
            // Base64url form: "+" becomes "-", "/" becomes "_", and padding is dropped, e.g.
            // "Ab+/cd==" becomes "Ab-_cd".
            return bytesValueBase64.Replace("+", "-").Replace("/", "_").Replace("=", "");
        }

        /// <summary>
        /// Encode value as ASCII bytes, then SHA256 hash
        /// </summary>
        private static byte[] Sha256Ascii(string text)
        {
            // ASCII suffices because the verifier holds only Base64url characters. The 32-byte
            // hash encodes to a 43-character S256 challenge.
            var bytes = Encoding.ASCII.GetBytes(text);
            using var shaHash = SHA256.Create();
            return shaHash.ComputeHash(bytes);
        }
    }
}
