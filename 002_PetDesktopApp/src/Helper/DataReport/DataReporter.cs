/*
 * Sends analytics events and user-profile updates to a SensorsData endpoint through one lazily
 * created tracker. The static constructor picks the server URL from the area and environment
 * settings before any static member runs. This lets the private constructor pass that URL, with
 * the device id and a set of common properties, to SensorsDataTracker.Init. Each public static
 * method forwards to that single instance and skips the call when no server URL is set; the
 * instance is built on the first such call. The constructor also subscribes to the login event, so
 * every later login sends a sign-up with the current user id.
 */
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.EventBus;
using PetDesktopApp.Helper.Log;
using Prism.Events;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Windows;
using Application = System.Windows.Application;

namespace PetDesktopApp.Helper.DataReport
{
    public class DataReporter
    {
        /// <summary>
        /// Set by InitSensorsServerUrl; when it is empty, every public forwarding method returns
        /// before reading Instance, so the tracker is never created.
        /// </summary>
        private static string server;
        private SensorsDataTracker sensorsDataTracker;
        /// <summary>
        /// Lazy built from a factory defaults to thread-safe creation, so concurrent first calls
        /// still construct only one tracker.
        /// </summary>
        private static Lazy<DataReporter> _instance = new Lazy<DataReporter>(() =>
        {
            return new DataReporter();
        });
        private static DataReporter Instance => _instance.Value;

        /// <summary>
        /// Runs before the first static member access, so server already holds a URL when the
        /// constructor reads it.
        /// </summary>
        static DataReporter()
        {
            InitSensorsServerUrl();
        }

        private DataReporter()
        {
            //初始化神策
            sensorsDataTracker = new SensorsDataTracker();


            // Common properties are computed once here, so values such as screen size and culture
            // are the ones present at the first tracking call.
            var preDefinedInfoData = GetSensorPredefinedCommonProperties();
            sensorsDataTracker.Init(DeviceIdHelper.NativeDeviceId.Value, server, new OnFailedCallback(), "log.data", preDefinedInfoData);


            // If no container has been set, the null-conditional chain skips the subscription and
            // no sign-up is ever sent.
            var ea = Prism.Ioc.ContainerLocator.Container?.Resolve<IEventAggregator>();
            ea?.GetEvent<LogInEvent>()?.Subscribe(() =>
            {
                sensorsDataTracker.TrackSignUp(Global.UserId.ToString());
            });
        }

        public static async void InitSensorsServerUrl()
        {
            // The key joins area and environment; for example, area jp with environment online
            // gives jp_online. Any other pair logs an error and falls back to the cn development
            // project.
            switch (Config.AREA + "_" + Config.DevEnv)
            {
                case "cn_dev":
                    server = "https://sensors.example:8106/sa?project=default";
                    break;
                case "cn_online":
                    server = "https://sensors.example:8106/sa?project=production";
                    break;
                case "jp_dev":
                    server = "https://datasink.example/sa?project=default&token=YOUR_SENSORS_TOKEN";
                    break;
                case "jp_online":
                    server = "https://datasink.example/sa?project=production&token=YOUR_SENSORS_TOKEN";
                    break;
                default:
                    LogUtil.LogError("undefine sensor mode,use default cn_dev mode");
                    server = "https://sensors.example:8106/sa?project=default";
                    break;
            }
        }


        public static Dictionary<string, object> GetSensorPredefinedCommonProperties()
        {
            // For the culture zh-CN this gives zh and CN, which feed system_language and
            // system_region. A name without a hyphen leaves the region empty, and an empty name
            // gives an empty language.
            var culture_name_split = CultureInfo.CurrentCulture.Name.Split('-');
            string business_line = "brinoro";
            Dictionary<string, object> sensorPredefinedCommonProperties = new Dictionary<string, object>
            {
                ["business_line"] = business_line,
                ["product_channel"] = Config.ProductType.ToString(), //产品渠道
                ["app_channel"] = Global.Channel.Value,  //	商店列表
                ["$is_first_time"] = true,
                ["$app_id"] = $"windows.{business_line}.exe",
                ["data_appid"] = business_line == "brinoro" ? "302" : business_line == "hakko" ? "301" : "",
                ["$app_name"] = business_line == "brinoro" ? "逗逗游戏伙伴" : business_line == "hakko" ? "hakko" : "",  //	逗逗游戏伙伴 hakko
                ["$app_version"] = Global.Version,//	当前软件版本号
                ["brinoro_version_code"] = ConvertVersionToCode(Global.Version),//	逗逗游戏伙伴版本号，数字类型
                ["$os"] = "windows",
                ["$os_version"] = Global.GetOsVersion(),//	系统版本
                ["device_model"] = Global.GetMachineName(),//	设备机型
                ["language"] = Global.Language,        //	zh-CN
                ["system_language"] = culture_name_split.FirstOrDefault() ?? "",//	系统语言 CultureInfo.CurrentCulture.Name.Split('-')[0]  简体或繁体中文：zh 英语：en 日本语：ja
                ["brinoro_region"] = Config.AREA,//	软件所属地区 cn jp
                ["system_region"] = culture_name_split.Count() > 1 ? culture_name_split[1] : "",//	系统语言识别的地区CultureInfo.CurrentCulture.Name.Split('-')[1]
                ["$screen_width"] = Screen.PrimaryScreen.Bounds.Width,                   //	屏幕横向分辨率
                ["$screen_height"] = Screen.PrimaryScreen.Bounds.Height,                 //屏幕纵向分辨率
                ["computer_name"] = Environment.MachineName,    //电脑的名称（有时候能携带上个人信息比如中文姓名，就需要用于区分是否安装的本软件同一个用户多次安装。）
                ["platform_type"] = "PC",//	PC【跨端分析需要使用到固定值】
                ["$device_id"] = DeviceIdHelper.NativeDeviceId.Value,      //对属外部提供的deviceid
                ["volc_device_id"] = DeviceIdHelper.CSharpDeviceId.Value,  //对属本软件自行生成的deviceid
                ["host"] = Config.API_SERVER,
                ["dev_env"] = Config.DevEnv, //标识环境是测试还是生产
            };
            // Only these two channel types add their own extra device-id key; every other channel
            // sends the common set alone.
            if (Config.ProductType == Config.ProductChannel.LZ)
            {
                sensorPredefinedCommonProperties["gardelor_device_id"] = Global.GardelorDeviceID.Value;
            }
            else if (Config.ProductType == Config.ProductChannel.sydavik)
            {
                sensorPredefinedCommonProperties["sydavik_device_id"] = Global.SydavikDeviceID;
            }
            return sensorPredefinedCommonProperties;
        }

        public static async void TrackEvent(string eventName, Dictionary<string, object> props = null, Func<string> customDistinctIdFun = null)
        {
            // Exceptions thrown while building the tracker on first use or while tracking are
            // caught and logged, so callers never see them.
            try
            {
                if (string.IsNullOrEmpty(server)) { return; }
                Instance.sensorsDataTracker.TrackEvent(eventName, props, customDistinctIdFun);
            }
            catch (Exception ex)
            {
                string propsInfo = "";
                if (props != null)
                {
                    foreach (var item in props) { propsInfo = "\t" + propsInfo + item.Key; }
                }
                LogUtil.LogError(ex, "TrackEvent error");
            }
        }

        /// <summary>
        /// The four profile methods share TrackEvent's empty-server guard but not its exception
        /// logging.
        /// </summary>
        public static async void SetUserProfile(Dictionary<string, object> props)
        {
            if (!string.IsNullOrEmpty(server))
            {
                Instance.sensorsDataTracker.SetUserProfile(props);
            }
        }
        public static async void SetUserProfileOnce(Dictionary<string, object> props)
        {
            if (!string.IsNullOrEmpty(server))
            {
                Instance.sensorsDataTracker.SetUserProfileOnce(props);
            }
        }
        public static async void SetUserProfileAppend(Dictionary<string, object> props)
        {
            if (!string.IsNullOrEmpty(server))
            {
                Instance.sensorsDataTracker.SetUserProfileAppend(props);
            }
        }
        public static async void SetUserProfileIncrement(Dictionary<string, object> props)
        {
            if (!string.IsNullOrEmpty(server))
            {
                Instance.sensorsDataTracker.SetUserProfileIncrement(props);
            }
        }
        /// <summary>
        /// Calling this before any other method creates the instance first, which runs Init and the
        /// login subscription.
        /// </summary>
        public static async void Flush() 
        {
            try
            {
                if (!string.IsNullOrEmpty(server))
                {
                    Instance.sensorsDataTracker.Flush();
                }
            }
            catch (Exception e)
            {
                LogUtil.LogError(e, "Flush error");
            } 
        }

        /// <summary>
        /// Packs each dot-separated number into two decimal digits: 1.2.3 gives
        /// ((0*100+1)*100+2)*100+3 = 10203. A part of 100 or more spills into the next place, and
        /// int.Parse throws on a non-numeric part.
        /// </summary>
        private static int ConvertVersionToCode(string version)
        {
            int num = 0;
            int[] value = version.Split('.').Select(int.Parse).ToArray();

            for (int i = 0; i < value.Length; i++)
            {
                num = num * 100 + value[i];
            }
            return num;
        }
    }
}
