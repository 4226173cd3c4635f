namespace PetDesktopApp.Helper.Attribute;

/// <summary>
/// 枚举值对应的区域导航目标 (视图名)
/// </summary>
public class PrismRegionNavigateAttribute : System.Attribute
{
    /// <summary>
    /// The value is stored as given; null or empty is not rejected.
    /// </summary>
    public PrismRegionNavigateAttribute(string regionNavigateConfig)
    {
        RegionNavigateConfig = regionNavigateConfig;
    }

    public string RegionNavigateConfig { get; }
}
