/*
 * Declares path-based file operations: GetBitmap returning a BitmapImage, IsLeafDir, Exits,
 * ReadAllText, and GetFiles with a search pattern. What each check means is left to
 * implementations.
 */
using System.Runtime;
using System.Windows.Media.Imaging;

namespace PetDesktopApp.Helper
{
    /// <summary>
    /// 文件接口
    /// </summary>
    public interface IDllManager
    {
        /// <summary>
        /// 获取位图
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public BitmapImage GetBitmap(string path);

        public bool IsLeafDir(string path);

        public bool Exits(string path);

        public string ReadAllText(string path);

        public string[] GetFiles(string path, string searchPattern);
    }
}
