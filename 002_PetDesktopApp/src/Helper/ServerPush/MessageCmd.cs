/*
 * Base class that holds the cmd field shared by the push message types.
 */
using System.Text.Json.Serialization;

namespace PetDesktopApp.Helper.ServerPush
{
    public class MessageCmd
    {
        [JsonPropertyName("cmd")]
        public string Cmd { get; set; }
    }
}
