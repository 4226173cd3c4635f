using PetClient.Helper;
using PetDesktopApp.Domain.Model;
using PetDesktopApp.Helper.Volc.data;

namespace PetDesktopApp.Domain.Business.ConversionBack;

/// <summary>
/// 转化回传: 每次启动上报 StartUp, 首次安装上报 install, 版本变化上报 upgrade (带渠道和 WebID)
/// </summary>
public class ConversionBackReporter
{
    private const string VersionKey = "ConversionBackVersion";

    public ConversionBackReporter()
    {
        // Read before saving, so install versus upgrade is decided from the previous run.
        var lastVersion = ConfigManager.Read(VersionKey);
        // No stored version means install. A different version means upgrade. The same version
        // sends only START_UP.
        if (lastVersion == null)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.INSTALL);
        }
        else if (lastVersion != Global.Version)
        {
            VolcDataRequestManager.Instance.Post(VolcEvents.UPGRADE);
        }
        ConfigManager.Save(VersionKey, Global.Version);
        VolcDataRequestManager.Instance.Post(VolcEvents.START_UP);
    }
}
