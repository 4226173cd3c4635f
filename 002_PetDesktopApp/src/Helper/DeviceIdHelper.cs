using DeviceId;
using PetClient.Helper;
using System.Runtime.InteropServices;

namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 本机标识，同一台机器上不变
    /// </summary>
    public static class DeviceIdHelper
    {
        /// <summary>
        /// 对外提供的设备 id: 机器名、处理器与系统平台的散列
        /// </summary>
        public static Lazy<string> NativeDeviceId { get; } = new(() =>
            MD5Helper.CalculateStringMd5($"{Environment.MachineName}|{Environment.ProcessorCount}|{RuntimeInformation.OSArchitecture}|{Environment.OSVersion.Platform}"));

        /// <summary>
        /// 本软件自行生成的设备 id: 机器名加上首次生成后存在数据目录的随机标记
        /// </summary>
        public static Lazy<string> CSharpDeviceId { get; } = new(() =>
            new DeviceIdBuilder().AddMachineName().AddFileToken(Path.Combine(FileHelper.DataPath, "device_id.token")).ToString());
    }
}
