// Stand-in for the Microsoft.AppCenter.Crashes package: AppCenter is not started here, so errors are not sent.
namespace Microsoft.AppCenter.Crashes;

public static class Crashes
{
    /// Sends nothing.
    public static void TrackError(Exception exception, IDictionary<string, string>? properties = null) { }
}
