using Prism.Events;

namespace PetDesktopApp.Helper.EventBus;

public class OPenGameDetailEvent : PubSubEvent<OPenGameDetailInfo>
{
}

/// <summary>
/// Ids are strings; the lowercase property names are kept as declared.
/// </summary>
public class OPenGameDetailInfo
{
    public string gameId { get; set; }
    public string gameName { get; set; }
}
