/*
 * Holds the pet's current behavior as one shared instance and forwards each accepted change to
 * PetStatusManager, which packs it and sends a motion command. Changes travel through the Prism
 * event aggregator: Push publishes a PetBehaviorChangeEvent, and the handler added by Register
 * assigns Status, so Register must run before Push has any effect. The CanTouch flag gates Status,
 * and UserBehaviorManager reads the same flag.
 */
using PetDesktopApp.Helper.EventBus;
using Prism.Events;
using Prism.Ioc;
using System;

namespace PetDesktopApp.Helper.Status.Behavior
{
    public class PetBehaviorManager
    {
        private static PetBehaviorManager _instance;
        private static readonly object _lock = new object();

        private PetBehaviorManager()
        {
            _status = PetBehavior.BREATHING; // 设置默认状态
        }

        public static PetBehaviorManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock) // 使用双重检查锁定  
                    {
                        if (_instance == null)
                        {
                            _instance = new PetBehaviorManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private PetBehavior _status;
        bool _CanTouch = true;

        public bool CanTouch { get { return _CanTouch; } set { _CanTouch = value; } }

        public PetBehavior Status
        {
            get { return _status; }
            set
            {
                // While CanTouch is false, new behaviors are dropped silently; there is no
                // equality check, so setting the same value again resends the motion command.
                if (CanTouch == false) return;
                _status = value;
                PetStatusManager.Instance.ChangePetBehavior(Status);
            }
        }

        /// <summary>
        /// 对桌宠的枚举进行监视
        /// </summary>
        public void Register()
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<PetBehaviorChangeEvent>().Subscribe((x) =>
            {
                this.Status = x;
            });
        }
        public void Push(PetBehavior petBehavior)
        {
            ContainerLocator.Container.Resolve<IEventAggregator>().GetEvent<PetBehaviorChangeEvent>().Publish(petBehavior);
        }
    }
}
