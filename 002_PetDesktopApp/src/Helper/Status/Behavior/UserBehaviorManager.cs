/*
 * Records the user's latest interaction with the pet and hands it to PetStatusManager as the
 * operation field and a motion command. Push publishes a UserBehaviorChangeEvent and the
 * subscriber added by Register assigns Behavior, so Register must run first. Updates are refused
 * whenever PetBehaviorManager has CanTouch set to false.
 */
using PetDesktopApp.Helper.EventBus;
using Prism.Events;
using Prism.Ioc;
using System;

namespace PetDesktopApp.Helper.Status.Behavior
{
    public class UserBehaviorManager
    {
        private static UserBehaviorManager _instance;
        private static readonly object _lock = new object();

        private UserBehaviorManager()
        {
            _behavior = UserBehavior.NORMAL; // 设置默认状态
        }

        public static UserBehaviorManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock) // 使用双重检查锁定  
                    {
                        if (_instance == null)
                        {
                            _instance = new UserBehaviorManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private UserBehavior _behavior;

        public UserBehavior Behavior
        {
            get { return _behavior; }
            set
            {
                if (PetBehaviorManager.Instance.CanTouch == false) return;
                // The status manager is informed before the local field is written, and repeated
                // values are sent again since nothing compares them with the stored one.
                PetStatusManager.Instance.ChangePetOperation(value);
                _behavior = value;
            }
        }

        public void Register()
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<UserBehaviorChangeEvent>().Subscribe((x) =>
            {
                this.Behavior = x;
            });
        }

        public void Push(UserBehavior behavior)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<UserBehaviorChangeEvent>().Publish(behavior);
        }
    }
}
