using Newtonsoft.Json.Linq;
using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

/// <summary>
/// Raw JObject payload; subscribers read fields without a typed shape.
/// </summary>
public class ReciveUpdateImMessageEvent : PubSubEvent<JObject>
{
}
