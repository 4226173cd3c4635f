/*
 * Decides whether the user counts as focused for a named application, using a mode fixed at
 * construction. The constructor turns an integer into an AppFocusFactor, and CheckUserIsFocus
 * switches on it. ZERO always reports focused, INPUT and ALL ask InputFocusHelper about the stored
 * app name, and OTHER or any unnamed value reports not focused.
 */
namespace PetDesktopApp.Helper.FocusAnalysis //专注度分析
{
    // 是否聚焦  构造注入判别方法 
    //0 的时候为软件未运行  1 为进程在前台输入焦点在本应用上  2为进程在前台但输入焦点不在本应用 3为进程在后台
    //其中软件运行状态有 0无状态  1输入法状态(默认) 2全屏状态 3全屏和输入 4其他
    /// <summary>
    /// 专注情况由用户指定
    /// </summary>
    public class AppFocusChecker
    {
        AppFocusFactor appFocusFactor; // 专注情况
        string caseName = "";
        public AppFocusChecker(string app, int focusNum)
        {
            caseName = app;
            if (focusNum > 4 || focusNum < 0)
            {
                appFocusFactor = AppFocusFactor.OTHER;
            }
            else
            {
                // Value 2 has no enum member, so it stays unnamed and falls to the default branch,
                // giving false. By contrast, 7 fails the range check, becomes OTHER, and also
                // yields false.
                appFocusFactor = (AppFocusFactor)focusNum;
            }
        }
        public bool CheckUserIsFocus()
        {
            switch (appFocusFactor)
            {
                case AppFocusFactor.ZERO:
                    return ZeroFocus(); // 和软件未启动情况判断无异
                case AppFocusFactor.OTHER:
                    return TwoFocus();
                case AppFocusFactor.INPUT:
                    return OneFocus(); // 和软件未启动情况判断无异
                case AppFocusFactor.ALL:
                    return OneFocus();
                default:
                    return false;
            }
        }

        //无专注状态的判断
        bool ZeroFocus()
        {
            return true;
        }

        //输入法框架专注判断
        bool OneFocus()
        {
            return Focused.InputFocusHelper.IsInputFocused(caseName); //特定样式类名判断输入法框
        }

        //全屏焦点在程序上的判断
        bool TwoFocus()
        {
            return false;
        }
    }

}
