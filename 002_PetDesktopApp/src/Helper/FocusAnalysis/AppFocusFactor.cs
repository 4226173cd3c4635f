using System.Reflection.Metadata.Ecma335;

namespace PetDesktopApp.Helper.FocusAnalysis
{
    public enum AppFocusFactor
    {
        //0 的时候为软件未运行  1 为进程在前台输入焦点在本应用上  2为进程在前台但输入焦点不在本应用 3为进程在后台
        //0 注意响应需要进程已在  打开    和听灵相同
        ZERO = 0,//无专注度(默认)
        /// <summary>
        /// Values are not contiguous; 2 is not defined.
        /// </summary>
        INPUT = 1,//输入法框聚焦
        ALL = 3,//全部聚焦的话这个界面有输入才算不持续
        OTHER = 4//其他情况
    }
}
