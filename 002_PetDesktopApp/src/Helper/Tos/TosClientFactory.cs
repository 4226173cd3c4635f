/*
 * Chooses the storage client: the Aliyun adapter when Config.AREA is "jp" in a non-debug build,
 * and the Volc TOS adapter otherwise, passing every argument through unchanged.
 */
namespace PetDesktopApp.Helper.Tos;

class TosClientFactory
{
    private TosClientFactory()
    {
    }

    public static ITosClient Build(string endpoint, string accessKeyId, string accessKeySecret, string securityToken,
        string region, int timeout)
    {
        if (Config.AREA == "jp" && !Config.IsDebug)
        {
            return new AliTosClient(endpoint, accessKeyId, accessKeySecret, securityToken, region, timeout);
        }
        else
        {
            return new VolcTosClient(endpoint, accessKeyId, accessKeySecret, securityToken, region, timeout);
        }
    }
}
