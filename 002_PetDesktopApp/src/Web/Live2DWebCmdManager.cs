/*
 * Gives the Live2D web side one shared command channel: Register subscribes a handler to
 * CMDToLive2dWebEvent in the Prism event aggregator taken from the container, and Push publishes a
 * Live2DWebCmd to those handlers. Separately, SendMsgAsync passes a string request to handlers
 * added through RegisterLive2dMsgCall and awaits a string reply.
 */
using Prism.Ioc;
using Prism.Events;
using PetDesktopApp.Helper.EventBus;

using System;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PetDesktopApp.Web
{
    public class Live2DWebCmdManager
    {
        private static Live2DWebCmdManager _instance;

        // 私有构造函数以防止外部实例化
        private Live2DWebCmdManager()
        {
        }
        private static readonly object _lock = new object();

        // 静态访问点
        public static Live2DWebCmdManager Instance
        {
            // The outer null check skips the lock once the instance exists; the inner check stops
            // a thread that waited on the lock from creating a second instance.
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
                            _instance = new Live2DWebCmdManager();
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
        public void Register(Action<Live2DWebCmd> action)
        {
            // ThreadOption.UIThread makes Prism call the handler on the UI thread, whichever
            // thread calls Push.
            IContainerProviderExtensions.Resolve<IEventAggregator>(ContainerLocator.Container).GetEvent<CMDToLive2dWebEvent>().Subscribe(action,ThreadOption.UIThread);
        }

        /// <summary>
        /// 推送事件
        /// </summary>
        /// <param name="cmd"></param>
        public void Push(Live2DWebCmd cmd)
        {
            //发布对象中的数据
            IContainerProviderExtensions.Resolve<IEventAggregator>(ContainerLocator.Container).GetEvent<CMDToLive2dWebEvent>().Publish(cmd);
        }

        public event Func<string, Task<string>> OnMsgToWebReceived;

        public void RegisterLive2dMsgCall<String>(Func<string, Task<string>> func)
        {
            this.OnMsgToWebReceived += func;
        }


        public async Task<string> SendMsgAsync(string cmd)
        {
            if (this.OnMsgToWebReceived != null)
            {
                // Only the first handler in the invocation list runs: its awaited reply is
                // returned at once and any later handlers are never called.
                foreach (var item in OnMsgToWebReceived.GetInvocationList())
                {
                    return await ((Func<string, Task<string>>)item)(cmd);
                }
            }
            // With no handler registered the reply is an empty string, not null.
            return "";
        }
    }
}
