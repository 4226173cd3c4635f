namespace PetDesktopApp.Control.WaylandArmor
{
    /// <summary>
    /// 下载结果, 成功为 0
    /// </summary>
    public enum DownloadResultStatus
    {
        Success,
        NotModified,
        Canceled
    }
}
