using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace PetService.Http
{
    /// <summary>
    /// 数据上报服务的请求
    /// </summary>
    public class StatisticsHttpManager : HttpManager
    {
        /// <summary>
        /// 只放过证书不在有效期内(本机时间不准)的错误
        /// </summary>
        public static Func<HttpRequestMessage, X509Certificate2?, X509Chain?, SslPolicyErrors, bool> IgnoreSslCertificateNotTimeValidCore { get; set; } = (request, cert, chain, errors) =>
        {
            // A clean handshake always passes.
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }
            // Otherwise it passes only when chain errors are the sole error and every status is
            // NotTimeValid. Name mismatches fail. An empty ChainStatus also passes, since All over
            // no items is true.
            return errors == SslPolicyErrors.RemoteCertificateChainErrors && chain != null
                && chain.ChainStatus.All(s => s.Status == X509ChainStatusFlags.NotTimeValid);
        };

        /// <summary>
        /// Hides HttpManager.Instance. Code calling HttpManager.Instance still gets the base
        /// manager, not this one.
        /// </summary>
        public static new StatisticsHttpManager Instance { get; set; } = new StatisticsHttpManager();
    }
}
