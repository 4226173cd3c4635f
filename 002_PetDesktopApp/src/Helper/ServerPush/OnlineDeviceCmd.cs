/*
 * Maps a push that lists the currently online devices as strings, with the event time as a long
 * timestamp.
 */
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.ServerPush
{
    public class OnlineDeviceCmd : MessageCmd
    {
        [JsonPropertyName("payload")]
        public OnlineDeviceInfo Payload { get; set; }
    }

    public class OnlineDeviceInfo
    {
        [JsonPropertyName("online_devices")]
        public string[] OnlineDevices { get; set; }
        [JsonPropertyName("event_timestamp")]
        public long EventTimeStamp { get; set; }   

    }
}
