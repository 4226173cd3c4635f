/*
 * Carries string commands, written as JSON text, to the UGC web side through CMDToUGCWebEvent in
 * the Prism event aggregator: Register and UnRegister add and remove handlers, and Push publishes
 * to them. The Push helper methods each build a JSON object of the form {"command": name, "param":
 * {...}} and send it through Push on the shared Instance. When the product channel is LZ, Push
 * also parses the same text and hands it to LZController. In that build every command sent here
 * must therefore be valid JSON.
 */
using Newtonsoft.Json.Linq;
using PetDesktopApp.Domain;
using PetDesktopApp.Domain.Business.Gardelor;
using PetDesktopApp.Helper;
using System.ComponentModel.Design;

namespace PetDesktopApp.Web
{
    using Prism.Ioc;
    using Prism.Events;
    using PetDesktopApp.Helper.EventBus;
    using System;

    public class UGCWebCmdManager
    {
        private static UGCWebCmdManager _instance;

        // 私有构造函数以防止外部实例化
        private UGCWebCmdManager()
        {
        }
        // 用于同步的锁定对象
        private static readonly object _lock = new object();

        // 静态访问点
        public static UGCWebCmdManager Instance
        {
            get
            {
                // 如果实例为null，则创建新实例，否则返回已有实例
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        // 双重检查锁定
                        if (_instance == null)
                        {
                            _instance = new UGCWebCmdManager();
                        }
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// 订阅WebCmd
        /// </summary>
        /// <param name="action"></param>
        public void Register(Action<string> action)
        {
            IContainerProviderExtensions.Resolve<IEventAggregator>(ContainerLocator
                .Container)
                .GetEvent<CMDToUGCWebEvent>()
                .Subscribe(action, ThreadOption.UIThread);
        }
        /// <summary>
        /// Unsubscribe needs the same delegate instance that was passed to Register; a new lambda
        /// with the same body is not removed.
        /// </summary>
        public void UnRegister(Action<string> action)
        {
            //取消订阅
            IContainerProviderExtensions.Resolve<IEventAggregator>(ContainerLocator
                .Container)
                .GetEvent<CMDToUGCWebEvent>()
                .Unsubscribe(action);
        }
        /// <summary>
        /// 推送事件
        /// </summary>
        /// <param name="cmd"></param>
        public void Push(string cmd)
        {
            //发布对象中的数据
            IContainerProviderExtensions.Resolve<IEventAggregator>(ContainerLocator
                .Container)
                .GetEvent<CMDToUGCWebEvent>()
                .Publish(cmd);

            // Subscribers are notified before this step. If JObject.Parse throws on text that is
            // not JSON, they have already received the command, and the exception reaches the
            // caller of Push.
            if(Config.ProductType == Config.ProductChannel.LZ)
            {
                LZController.Instance.NotifyToGardelorH5(JObject.Parse(cmd));
            }
        }

        /// <summary>
        /// 模型加载失败 ,推送事件
        /// </summary>
        /// <param name="id"></param>
        public void PushFailureCmdToUGC(int id)
        {
            // For id 7 the pushed text is
            // {"command":"model_end_load","param":{"is_done":false,"character_id":7,"message":"模型加载失败","figure_id":""}}.
            // It shares its command name with PushGetCmdToUGC and differs only in is_done and
            // message.
            JObject jObject = new JObject();
            jObject["command"] = "model_end_load";
            JObject jObject1 = new JObject()
            {
                ["is_done"] = false,
                ["character_id"] = id,
                ["message"] = "模型加载失败",
                ["figure_id"] = ""
            };
            jObject["param"] = jObject1;

            Instance.Push(jObject.ToString(Newtonsoft.Json.Formatting.None));
        }
        /// <summary>
        /// 模型获取成功 ,推送事件
        /// </summary>
        /// <param name="id"></param>
        public void PushGetCmdToUGC(int id)
        {
            //来自角色中心界面，所以不创建角色传参
            var jObject = new JObject();
            jObject["command"] = "model_end_load";
            var jObject1 = new JObject()
            {
                ["is_done"] = true,
                ["character_id"] = id,
                ["message"] = "模型获得成功",
                ["figure_id"] = ""
            };
            jObject["param"] = jObject1;

            Instance.Push(jObject.ToString(Newtonsoft.Json.Formatting.None));
        }

        /// <summary>
        /// 模型成功 ,推送事件
        /// </summary>
        /// <param name="id"></param>
        /// <param name="figureid"></param>
        public void PushSuccessCmdToUGC(int id, int figureid)
        {
            var jObject = new JObject();
            // Unlike the two load messages, this uses model_end_download and sends figure_id as a
            // number instead of an empty string.
            jObject["command"] = "model_end_download";
            var jObject1 = new JObject()
            {
                ["is_done"] = true,
                ["character_id"] = id,
                ["message"] = "模型下载成功",
                ["figure_id"] = figureid
            };
            jObject["param"] = jObject1;

            Instance.Push(jObject.ToString(Newtonsoft.Json.Formatting.None));
        }

        /// <summary>
        /// 正在使用新的角色，推送事件
        /// </summary>
        /// <param name="characterid"></param>
        /// <param name="figureid"></param>
        public void PushUseNewCharacterNowCmdToUGC(int characterid, int figureid)
        {
            var jObject = new JObject();
            jObject["command"] = "model_using_now";
            var jObject1 = new JObject()
            {
                ["character_id"] = characterid,
                ["figure_id"] = figureid
            };
            jObject["param"] = jObject1;
            // ToString() with no argument yields indented JSON, unlike the single-line text of the
            // load and download messages; the parsed content is the same.
            Instance.Push(jObject.ToString());
        }



        public void PushGameNotFoundCmdToGameLibrary(int gameid)
        {
            var jObject = new JObject();
            // Keeps the same command/param layout but carries only game_id, with no character or
            // figure ids.
            jObject["command"] = "NotFoundGameLaunchFile";
            var jObject1 = new JObject()
            {
                ["game_id"] = gameid
            };
            jObject["param"] = jObject1;

            Instance.Push(jObject.ToString());
        }
    }
}
