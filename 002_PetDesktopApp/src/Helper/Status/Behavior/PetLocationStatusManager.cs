/*
 * Tracks where the pet sits, starting at CENTER, and passes each change to a caller-supplied
 * callback and to PetStatusManager. Register stores the callback and subscribes to
 * PetLocationChangeEvent; the subscriber assigns Statue, whose setter runs the callback and then
 * ChangePetLocation. Push records the value first and then publishes it, and PushLastLocation
 * republishes the stored value to replay it.
 */
using PetDesktopApp.Helper.EventBus;
using Prism.Events;
using Prism.Ioc;
using System;

namespace PetDesktopApp.Helper.Status.Behavior
{
    /// <summary>
    /// 判断是否是在显示屏幕的中心戓者是显示在Edge
    /// </summary>
    internal class PetLocationStatusManager
    {
        private static PetLocationStatusManager _instance;
        private PetLocationStatus _statue;
        public PetLocationStatus Statue
        {
            get { return _statue; }
            set
            {
                _statue = value;
                // Runs before the status update with no equality check, so every published
                // location, even a repeated one, reaches the callback; it is skipped while
                // Register has not been called.
                _update?.Invoke(value);
                PetStatusManager.Instance.ChangePetLocation(Statue);
            }
        }

        private Action<PetLocationStatus> _update;

        /// <summary>
        /// 构造函数，直接设置此为中心
        /// </summary>
        private PetLocationStatusManager()
        {
            _statue = PetLocationStatus.CENTER; // 设置默认状态
        }
        public static PetLocationStatusManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PetLocationStatusManager();
                }
                return _instance;
            }
        }

        public void Register(Action<PetLocationStatus> action)
        {
            // Each call replaces the stored callback but adds one more event subscription.
            _update = action;
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<PetLocationChangeEvent>().Subscribe((PetLocationStatus) =>
            {
                Statue = PetLocationStatus;
            });
        }

        public void Push(PetLocationStatus locationStatus)
        {
            _statue = locationStatus;
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<PetLocationChangeEvent>().Publish(locationStatus);
        }

        public PetLocationStatus PetLocationStatus
        {
            get { return _statue; }
        }

        public void PushLastLocation()
        {
            if (_statue != PetLocationStatus.NULL)
                ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<PetLocationChangeEvent>().Publish(_statue);
        }
    }
}
