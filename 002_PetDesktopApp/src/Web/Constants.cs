namespace PetDesktopApp.Web
{
    /// <summary>
    /// 网页与埋点用的常量
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// 新角色弹窗标题图: Title + 类型 + "-" + 语言 + Saw
        /// </summary>
        public static class Common
        {
            /// <summary>
            /// Pack URI into the app's own resources; the trailing slash lets the type be appended
            /// directly.
            /// </summary>
            public const string Title = "pack://application:,,,/Assets/Images/NewCharacter/";
            public const string TabBarCharacter = "character";
            public const string TabBarSkin = "skin";
        }

        public static class messages
        {
            /// <summary>
            /// Extension that ends every title image path, so those images must be PNG files.
            /// </summary>
            public const string Saw = ".png";
        }

        public static class VolcConstants
        {
            public const string FROM = "from";
            public const string CHARACTER_ID = "character_id";
            public const string FIGURE_ID = "figure_id";
            public const string OPTIONS = "options";
        }
    }

    /// <summary>
    /// 网页回传的 HTTP 状态码
    /// </summary>
    public enum WebHttpCode
    {
        Code_410 = 410
    }
}
