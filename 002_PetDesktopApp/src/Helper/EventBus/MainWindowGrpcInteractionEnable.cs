/*
 * Prism pub-sub event that delivers a single bool payload to its subscribers.
 */
using Prism.Events;

namespace PetDesktopApp.Helper.EventBus
{
    public class MainWindowGrpcInteractionEnable : PubSubEvent<bool>
    {
    }

}
