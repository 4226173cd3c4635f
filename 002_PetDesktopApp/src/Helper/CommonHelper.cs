/*
 * Shared helpers for HTTP downloads and for OS and command-line checks. Each download method makes
 * up to two attempts. When an attempt fails with an HttpRequestException or IOException and the
 * url's host is one of the listed download hosts in the cn area, needRetryByVolceUrl rewrites the
 * url to a fixed alternate host and the next attempt uses it. Every failure is logged and posted
 * to both VolcDataRequestManager and DataReporter with a retry flag. The stream download, also
 * reached through the file-path overload, rethrows its final failure, while the overload taking
 * timeoutSeconds returns null instead.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using PetDesktopApp.Control.WaylandArmor;
using PetDesktopApp.Helper.DataReport;
using PetDesktopApp.Helper.Log;
using PetDesktopApp.Helper.Volc;
using PetDesktopApp.Helper.Volc.data;
using PetService.Http;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Policy;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using static System.Collections.Specialized.BitVector32;

namespace PetDesktopApp.Helper
{
    public class CommonHelper
    {
        /// <summary>
        /// Creates or truncates filePath and downloads into it with the default timeout. The file
        /// is closed when the download returns or throws, so a failed or cancelled download leaves
        /// whatever bytes were already written.
        /// </summary>
        public static async Task<(DownloadResultStatus status, string etag)> DonwnloadAsync(CancellationToken? cancelToken, string url, string filePath, Action<double>? reportProcess, string etag = null)
        {
            using (FileStream fileStream = File.Create(filePath))
            {
                return await DonwnloadAsync(cancelToken, url, fileStream, reportProcess, etag);
            }
        }

        /// <summary>
        /// Returns NotModified when the server answers 304 to the given etag, Canceled when the
        /// token is set or outStream is null, and Success once the whole body is copied. The etag
        /// returned is the response's ETag header, or null if that header is absent. Passing a null
        /// stream therefore only checks freshness and never reads the body.
        /// </summary>
        public static async Task<(DownloadResultStatus status, string etag)> DonwnloadAsync(CancellationToken? cancelToken, string url, Stream outStream, Action<double>? reportProcess, string etag = null, TimeSpan? timeout = null)
        {
            int maxRetryWhenRequestError = 2;
            // Remembered so that a retry can rewind a seekable stream and overwrite the partial
            // first attempt instead of appending after it.
            long startPosition = (outStream != null && outStream.CanSeek) ? outStream.Position : 0;
            for (int i = 0; i < maxRetryWhenRequestError; i++)
            {
                try
                {
                    // A new handler and client are built for each attempt, and certificate checks
                    // go through the shared callback from StatisticsHttpManager.
                    HttpClientHandler httpClientHandler = new HttpClientHandler()
                    {
                        ServerCertificateCustomValidationCallback = StatisticsHttpManager.IgnoreSslCertificateNotTimeValidCore,
                    };
                    HttpClient httpClient = new HttpClient(httpClientHandler)
                    {
                        Timeout = timeout == null ? TimeSpan.FromMinutes(65) : timeout.Value,
                    };
                    
                    using (HttpClient client =httpClient)
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
                    {
                        if (!string.IsNullOrEmpty(etag))
                        {
                            request.Headers.Add("If-None-Match", etag);
                        }
                        // ResponseHeadersRead returns as soon as the headers arrive, so the body
                        // is streamed below rather than buffered. Cancelling the caller's token
                        // during the send throws an OperationCanceledException, which the catch
                        // filter below does not retry.
                        using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancelToken ?? CancellationToken.None))
                        {
                            string rtnEtag = response.Headers.ETag?.Tag;
                            if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
                            {
                                return (DownloadResultStatus.NotModified, rtnEtag);
                            }

                            // This check runs before EnsureSuccessStatusCode, so a null stream or
                            // a cancelled token yields Canceled even when the status is an error.
                            if ((cancelToken.HasValue && cancelToken.Value.IsCancellationRequested) || outStream == null)
                            {
                                return (DownloadResultStatus.Canceled, rtnEtag);
                            }

                            // A non-success status throws HttpRequestException, which the filter
                            // below treats like a network error and may retry on the alternate
                            // host.
                            response.EnsureSuccessStatusCode(); // 确保响应是成功的

                            byte[] buffer = new byte[8192]; // 8KB buffer
                            long bytesRead = 0;
                            long bytesDownloaded = 0;
                            long? contentLength = response.Content.Headers.ContentLength;
                            long totalBytes = contentLength ?? -1; // 如果无法获取Content-Length，则设置为-1
                            TimeSpan timoutPerRead = TimeSpan.FromSeconds(10);
                            using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                            using (var cts = new CancellationTokenSource())
                            {
                                // The timeout applies per read, not to the whole body. CancelAfter
                                // is re-armed after each chunk, so a single read that stalls for
                                // 10 seconds cancels, while a slow but steady download keeps
                                // going.
                                cts.CancelAfter(timoutPerRead);
                                try
                                {
                                    while ((bytesRead = await contentStream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                                    {
                                        if (cancelToken != null && cancelToken!.Value.IsCancellationRequested)
                                        {
                                            return (DownloadResultStatus.Canceled, rtnEtag);
                                        }
                                        await outStream.WriteAsync(buffer, 0, (int)bytesRead);
                                        bytesDownloaded += bytesRead;
                                        // Progress is a fraction from 0 to 1; for example, 4096 of
                                        // 8192 bytes reports 0.5. Without a Content-Length header,
                                        // nothing is reported.
                                        if (totalBytes > 0)
                                        {
                                            double progress = (double)bytesDownloaded / totalBytes;
                                            if (reportProcess != null)
                                            {
                                                reportProcess(progress);
                                            }
                                        }
                                        cts.CancelAfter(timoutPerRead);
                                    }
                                }
                                catch (OperationCanceledException)
                                {
                                    // The read timeout becomes a plain Exception, which the
                                    // HttpRequestException/IOException filter does not catch. A
                                    // stalled read is therefore not retried and propagates to the
                                    // caller.
                                    throw new Exception("read response stream timeout,over 10 seconds.");
                                }
                                return (DownloadResultStatus.Success, rtnEtag);
                            }
                        }
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is IOException)
                {
                    // Only listed hosts in the cn area are retried, and only after the first
                    // attempt, since i must be below 1. The failure reports record the rewritten
                    // url.
                    var (newUrl, retry) = needRetryByVolceUrl(url);
                    if (retry && (i < maxRetryWhenRequestError - 1))
                    {
                        url = newUrl;
                        if (outStream != null && outStream.CanSeek)
                        {
                            outStream.Position = startPosition;
                        }
                        LogUtil.LogError(ex, "尝试更换域名重新下载");
                        VolcDataRequestManager.Instance.Post(VolcEvents.DOWNLOAD_FAILURE, new JObject
                        {
                            ["download_failure"] = url,
                            ["error_msg"] = ex.ToString(),
                            ["retry"] = true
                        });
                        DataReporter.TrackEvent(TrackEvents.DownloadFailure, new Dictionary<string, object>
                        {
                            ["download_failure"] = url,
                            ["error_msg"] = ex.ToString(),
                            ["retry"] = true
                        }); 
                        continue;
                    }

                    LogUtil.LogError(ex, "DonwnloadAsync error");
                    VolcDataRequestManager.Instance.Post(VolcEvents.DOWNLOAD_FAILURE, new JObject
                    {
                        ["download_failure"] = url,
                        ["error_msg"] = ex.ToString(),
                        ["retry"] = false
                    });
                    DataReporter.TrackEvent(TrackEvents.DownloadFailure, new Dictionary<string, object>
                    {
                        ["download_failure"] = url,
                        ["error_msg"] = ex.ToString(),
                        ["retry"] = false
                    });
                    throw;
                }
            }
            throw new Exception("DonwnloadAsync over max retry times.");
        }

        /// <summary>
        /// Downloads url into filePath within timeoutSeconds and returns filePath, or null on
        /// failure, without throwing for a failed download. The caller's token is linked with a
        /// timeout token, and the client timeout is set to the same span.
        /// </summary>
        public static async Task<string> DonwnloadAsync(CancellationToken? cancelToken, string url, string filePath, int timeoutSeconds)
        {
            int maxRetryWhenRequestError = 2;
            for (int i = 0; i < maxRetryWhenRequestError; i++)
            {
                try
                {
                    // The whole attempt runs on the thread pool, including the download-begin
                    // event, which is therefore posted once per attempt, retries included.
                    return await Task.Run(async () =>
                    {
                        VolcDataRequestManager.Instance.Post(VolcEvents.DOWNLOAD, new JObject
                        {
                            ["download_begin"] = url
                        });

                        TimeSpan timeout = TimeSpan.FromSeconds(timeoutSeconds);
                        using (var cts = new CancellationTokenSource(timeout))
                        using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cts.Token, cancelToken.GetValueOrDefault()))
                        {
                            HttpClientHandler httpClientHandler = new HttpClientHandler()
                            {
                                ServerCertificateCustomValidationCallback = StatisticsHttpManager.IgnoreSslCertificateNotTimeValidCore,
                            };
                            using (var client = new HttpClient(httpClientHandler) { Timeout = timeout })
                            using (var stream = await client.GetStreamAsync(url, linkedTokenSource.Token))
                            using (var fileStream = File.Create(filePath))
                            {
                                await stream.CopyToAsync(fileStream, linkedTokenSource.Token);
                                return filePath;
                            }
                        }
                    });
                }
                catch (TaskCanceledException ex)
                {
                    // A cancellation or timeout is only logged. The loop then starts the next
                    // attempt with the same url, and after the last attempt the method falls
                    // through and returns null.
                    LogUtil.LogWarning("download task was cancelled，" + filePath);
                }
                catch (Exception ex)
                {
                    // Network and IO errors may switch to the alternate host and retry, as in the
                    // stream overload. Any other exception, or a failure on the last attempt, is
                    // reported with retry false and ends the method with null.
                    if (ex is HttpRequestException || ex is IOException)
                    {
                        var (newUrl, retry) = needRetryByVolceUrl(url);
                        if (retry && (i < maxRetryWhenRequestError - 1))
                        {
                            url = newUrl;
                            LogUtil.LogError(ex, "尝试更换域名重新下载");
                            VolcDataRequestManager.Instance.Post(VolcEvents.DOWNLOAD_FAILURE, new JObject
                            {
                                ["download_failure"] = url,
                                ["error_msg"] = ex.ToString(),
                                ["retry"] = true
                            });
                            DataReporter.TrackEvent(TrackEvents.DownloadFailure, new Dictionary<string, object>
                            {
                                ["download_failure"] = url,
                                ["error_msg"] = ex.ToString(),
                                ["retry"] = true
                            });
                            continue;
                        }
                    }
                    VolcDataRequestManager.Instance.Post(VolcEvents.DOWNLOAD_FAILURE, new JObject
                    {
                        ["download_failure"] = url,
                        ["error_msg"] = ex.ToString(),
                        ["retry"] = false
                    });
                    DataReporter.TrackEvent(TrackEvents.DownloadFailure, new Dictionary<string, object>
                    {
                        ["download_failure"] = url,
                        ["error_msg"] = ex.ToString(),
                        ["retry"] = false
                    });
                    LogUtil.LogError(ex, "downloaded error:" + ex.Message);
                    return null;
                }
            }
            LogUtil.LogInfo("DonwnloadAsync over max retry times.");
            return null;
        }

        /// <summary>
        /// 是否windows7系统
        /// </summary>
        /// <returns></returns>
        public static bool IsWindows7()
        {
            // Version 6.1 is shared by Windows 7 and Windows Server 2008 R2, so both return true,
            // while any other major/minor pair returns false.
            Version winVersion = Environment.OSVersion.Version;
            return winVersion.Major == 6 && winVersion.Minor == 1;
        }

        /// <summary>
        /// Hosts whose failed downloads may be retried on the alternate host. Lookups compare
        /// against the lowercased host, so entries must be written in lowercase.
        /// </summary>
        static HashSet<string> volcReplaceHost = new HashSet<string>
        {
            "download.site.example",
            "download.cdn.example",
            "img.cdn.example",
        };
        private static (string newUrl,bool retry)  needRetryByVolceUrl(string url)
        {
            // Only the cn area rewrites urls. A relative or unparsable url is returned unchanged
            // with retry false.
            if (Config.AREA == "cn"&& Uri.TryCreate(url, UriKind.Absolute, out Uri parseUri))
            {
                //遇到下载失败的情况，看是不是七牛云的域名，如果是则尝试使用火山云的域名重新下载
                if (volcReplaceHost.Contains(parseUri.Host.ToLower()))
                {
                    // The path and query are kept and only the scheme and host change. For
                    // example, a url ending in /a/b.png?x=1 becomes the fixed host followed by
                    // /a/b.png?x=1, and any port or fragment of the original is dropped.
                    string volcUrl = parseUri.PathAndQuery;
                    url = "https://static-assets.tos-cn-beijing.volces.com" + volcUrl;
                    return (url,true);
                }
            }
            return (url, false);
        }

        public static bool IsUIMode() {
            // GetCommandLineArgs returns the executable path as element 0, so a length of 1 means
            // no arguments and UI mode. Each keyword must match a whole argument exactly, and any
            // other argument still means UI mode.
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length <= 1) return true;
            if (args.Contains("notify")) return false;
            if (args.Contains("report")) return false;
            if (args.Contains("lan")) return false;
            if (args.Contains("finishinstall")) return false;
            if (args.Contains("report_install_set")) return false;
            return true;
        }
    }
}
