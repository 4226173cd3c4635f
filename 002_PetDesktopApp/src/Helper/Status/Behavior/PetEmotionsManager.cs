/*
 * Keeps the pet's current emotion in one shared instance and passes changes to PetStatusManager,
 * which stores them and sends an expression command. Push publishes a PetEmotionChangeEvent and
 * the subscriber added by Register writes Status, so Push does nothing to this state until
 * Register has run. The default NORMAL is set only on the field, so the packed status is not told
 * of it.
 */
using PetDesktopApp.Helper.EventBus;
using Prism.Events;
using Prism.Ioc;
using System;

namespace PetDesktopApp.Helper.Status.Behavior
{
    internal class PetEmotionsManager
    {
        private static PetEmotionsManager _instance;
        private static readonly object _lock = new object();

        private PetEmotionsManager()
        {
            _status = PetEmotions.NORMAL; // 设置默认状态
        }
        public static PetEmotionsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock) // 使用双重检查锁定  
                    {
                        if (_instance == null)
                        {
                            _instance = new PetEmotionsManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private PetEmotions _status;

        public PetEmotions Status
        {
            get { return _status; }
            set
            {
                // Repeating the current emotion is ignored, so publishing NORMAL right after
                // construction sends no expression command.
                if (_status != value)
                {
                    //只有当改变的时候才会更新
                    _status = value;
                    PetStatusManager.Instance.ChangePetEmotion(Status);
                }
            }
        }

        /// <summary>
        /// 用于监听情绪是否发生了变化
        /// </summary>
        public void Register()
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<PetEmotionChangeEvent>().Subscribe((x) =>
            {
                this.Status = x;
            });
        }

        public void Push(PetEmotions emotions)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<PetEmotionChangeEvent>().Publish(emotions);
        }
    }
}
