using PetDesktopApp.Assets.LanguageSourse;

namespace PetClient.Helper
{
    /// <summary>
    /// 按键名取当前界面语言的字符串
    /// </summary>
    public class CultureResource
    {
        /// <summary>
        /// Returns null for an unknown key. A null Language.Culture means the current UI culture.
        /// </summary>
        public string this[string key] => Language.ResourceManager.GetString(key, Language.Culture);
    }
}
