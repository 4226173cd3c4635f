// Stand-in for the Facepunch.Steamworks package: no Steam client runs here, so the client never becomes valid.
namespace Steamworks;

public struct SteamId
{
    public ulong Value;

    public override string ToString() => Value.ToString();
}

public static class SteamClient
{
    public static bool IsValid { get; private set; }
    public static SteamId SteamId { get; private set; }
    public static string Name { get; private set; } = "";

    /// Looks for a running Steam client; there is none here, so IsValid stays false.
    public static void Init(uint appid, bool asyncCallbacks = true) => IsValid = false;

    /// No client, so no callbacks are pending.
    public static void RunCallbacks() { }
}

public static class SteamFriends
{
    public static void OpenWebOverlay(string url)
    {
        if (!SteamClient.IsValid)
        {
            throw new InvalidOperationException("Steam client is not running");
        }
    }
}
