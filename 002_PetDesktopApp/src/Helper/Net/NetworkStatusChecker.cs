/*
 * Static network helpers: one reports whether any network interface is available, the other
 * resolves the machine's own host name through DNS and caches the first IPv4 address it finds.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace PetDesktopApp.Helper.Net
{
    public class NetworkStatusChecker
    {
        public static bool IsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Static, so it is shared by all callers for the life of the process and never refreshed
        /// after an address is found.
        /// </summary>
        static string ?cachedIpAddress;// 用于缓存IP地址，防止多次获取

        /// 获取本机的IP地址・・・
        /// <returns>本机IP地址</returns>
        public static string GetIp()
        {
            if (cachedIpAddress != null)
            {
                return cachedIpAddress;
            }
            else
            {
                IPHostEntry ipHostEntry = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ipAddress in ipHostEntry.AddressList)
                {
                    if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        cachedIpAddress = ipAddress.ToString();
                        return cachedIpAddress;
                    }
                }
                // When no IPv4 address is found, nothing is cached, so the next call repeats the
                // DNS lookup.
                return "0.0.0.0";
            }
        }
    }
}
