/*
 * Resolves the machine's own host name through DNS and returns its addresses as a dictionary keyed
 * by address-family name, such as "InterNetwork" for IPv4 or "InterNetworkV6" for IPv6, with at
 * most one address per family.
 */
namespace PetDesktopApp.Helper.LocalInfoHelper
{
    using System.Collections.Generic;
    using System.Net;

    /// <summary>
    /// 获取本地计算机的IP地址
    /// </summary>
    public class LocalInfo:SingletonBase<LocalInfo>
    {
        /// <summary>
        /// 获取本地计算机的IP地址
        /// </summary>
        /// <param name="netType">获取的IP地址类型</param>
        /// <returns>IP地址的键值对，键为地址族名称</returns>
        public static Dictionary<string, string> GetLocalIpAddress(string netType)
        {
            string hostName = Dns.GetHostName();//本机名   

            var addressList = Dns.GetHostAddresses(hostName);//会返回所有地址，包括IPv4和IPv6   
            Dictionary<string, string> result = new Dictionary<string, string>();

            // An empty netType takes every family. Any other value must equal an AddressFamily
            // name exactly, so null or an unknown name yields an empty dictionary.
            if (netType == string.Empty)
            {
                for (int i = 0; i < addressList.Length; i++)
                {
                    // Only the first address of each family is kept: if DNS returns two IPv4
                    // addresses, the second is skipped because its key already exists.
                    if (!result.ContainsKey(addressList[i].AddressFamily.ToString()))
                    {
                        result.Add(addressList[i].AddressFamily.ToString(), addressList[i].ToString());
                    }
                }
            }
            else
            {
                for (int i = 0; i < addressList.Length; i++)
                {
                    //AddressFamily.InterNetwork = IPv4,AddressFamily.InterNetworkV6 = IPv6       
                    if (addressList[i].AddressFamily.ToString() == netType)
                    {
                        if (!result.ContainsKey(addressList[i].AddressFamily.ToString()))
                        {
                            result.Add(addressList[i].AddressFamily.ToString(), addressList[i].ToString());
                        }
                    }
                }
            }

            return result;
        }

    }
}
