/*
 * Lets static code publish ChatMessage objects on ReciveServerMsgEvent through the
 * application-wide Prism event aggregator.
 */
using Prism.Events;
using Prism.Ioc;
using PetDesktopApp.Domain.Model;
namespace PetDesktopApp.Helper.EventBus
{
    /// <summary>
    ///  消息订阅发布管理类
    /// </summary>
    public class ReciveServerMsgEventController
    {
        /// <summary>
        /// Resolved once, when the type is first used, so the container must be set up before Push
        /// is first called.
        /// </summary>
        static ReciveServerMsgEvent eventPublisher = Prism.Ioc.ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<ReciveServerMsgEvent>();
        /// <summary>
        /// 发布消息
        /// </summary>
        /// <param name="chatMessage"></param>
        public static void Push(ChatMessage chatMessage)
        {
            eventPublisher.Publish(chatMessage);
        }
    }
}
