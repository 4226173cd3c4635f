using System.Runtime.InteropServices;

namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 本机标识: 由机器信息散列得到，同一台机器上不变
    /// </summary>
    public static class DeviceIdHelper
    {
        /// <summary>
        /// 对外提供的设备 id (机器名、处理器、系统平台)
        /// </summary>
        public static Lazy<string> NativeDeviceId { get; } = new(() =>
            MD5Helper.CalculateStringMd5($"{Environment.MachineName}|{Environment.ProcessorCount}|{RuntimeInformation.OSArchitecture}|{Environment.OSVersion.Platform}"));

        /// <summary>
        /// 本软件自行生成的设备 id (机器名、用户、系统平台)
        /// </summary>
        public static Lazy<string> CSharpDeviceId { get; } = new(() =>
            MD5Helper.CalculateStringMd5($"{Environment.MachineName}|{Environment.UserName}|{Environment.OSVersion.Platform}"));
    }
}
