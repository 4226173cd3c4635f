namespace PetDesktopApp.Domain.Business.Gardelor.Model;

/// <summary>
/// 环形菜单 0 度位置的按钮
/// </summary>
public enum CircleAngle0Model
{
    Set,
    Sleep,
    DeepSeek
}

/// <summary>
/// 角色上方面板: 数值面板或登录按钮
/// </summary>
public enum ValuePanelModel
{
    ValuePanel,
    LoginButton
}
