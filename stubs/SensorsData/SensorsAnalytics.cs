// Stand-in for the SensorsData.Analytics package: analytics that send nothing.
namespace SensorsData.Analytics;

public interface IConsumer
{
}

public interface ICallback
{
    void OnFailed(FailedData failedData);
}

public class FailedData
{
    public const string TYPE_OTHER_ERROR = "OTHER_ERROR";

    public FailedData(string errorType, string failedMessage)
    {
        this.errorType = errorType;
        this.failedMessage = failedMessage;
    }

    public string errorType { get; }
    public string failedMessage { get; }
}

public enum ScheduledStyle
{
    Scheduled
}

/// Nothing is sent, so the callback is never called.
public class NewClientConsumer : IConsumer
{
    public NewClientConsumer(string serverUrl, string logFilePath, int bulkSize, int flushInterval, ICallback callback,
        ScheduledStyle style, int maxCacheSize)
    {
    }
}

/// Accepts events and profiles and sends nothing.
public class SensorsAnalytics
{
    public SensorsAnalytics(IConsumer consumer, bool enableTimeFree)
    {
    }

    public void RegisterSuperPropperties(Dictionary<string, object> properties) { }
    public void Track(string distinctId, string eventName, Dictionary<string, object> properties) { }
    public void TrackSignUp(string loginId, string anonymousId) { }
    public void ProfileSet(string distinctId, Dictionary<string, object> properties) { }
    public void ProfileSetOnce(string distinctId, Dictionary<string, object> properties) { }
    public void ProfileIncrement(string distinctId, Dictionary<string, object> properties) { }
    public void ProfileAppend(string distinctId, Dictionary<string, object> properties) { }
    public void Flush() { }
    public void Shutdown() { }
}
