using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace PetClient.Helper
{
    /// <summary>
    /// 本地目录: 用户数据在 %AppData%/PetDesktopApp/Data 下按需创建，随程序安装的网页在程序目录 Web 下
    /// </summary>
    public static class FileHelper
    {
        private static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PetDesktopApp", "Data");

        public static string DataPath
        {
            // Created on every read, so callers never get a missing directory.
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            // The setter does not create the directory; the next read does.
            set { dataPath = value; }
        }

        private static string GetDir(params string[] names)
        {
            // For example, ("Cache", "Model") gives DataPath\Cache\Model, which is created if
            // missing.
            var dir = Path.Combine(DataPath, Path.Combine(names));
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static string GetWebDir(string name)
        {
            // Located under the program directory and never created here.
            return Path.Combine(AppContext.BaseDirectory, "Web", name);
        }

        public static string GetLogDir() => GetDir("Log");

        public static string GetModelResDir() => GetDir("Cache", "Model");

        public static string GetGIFResDir() => GetDir("Cache", "GIF");

        public static string GetMusicDir() => GetDir("Cache", "Music");

        public static string GetLoginPicDir() => GetDir("Cache", "Img");

        public static string GetLive2dLocalUrl() => new Uri(Path.Combine(GetWebDir("live2d"), "index.html")).AbsoluteUri;

        public static string GetSydaVikWebLocalUrl() => new Uri(Path.Combine(GetWebDir("sydavik"), "index.html")).AbsoluteUri;

        /// <summary>
        /// 图片查看页目录，以 / 结尾
        /// </summary>
        public static string GetImgZoomDisplayerDir() => GetWebDir("ImgZoomDisplayer").Replace('\\', '/') + "/";

        /// <summary>
        /// A missing file is a no-op.
        /// </summary>
        public static void Delete(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 解压到目录，overwrite 时覆盖已有文件；失败返回 false
        /// </summary>
        public static async Task<bool> ExtractToDirectoryWithOverwrite(string zipPath, string destDir, bool overwrite)
        {
            try
            {
                // Task.Run keeps the extraction off the calling thread.
                await Task.Run(() => ZipFile.ExtractToDirectory(zipPath, destDir, overwrite));
                return true;
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                // FileNotFoundException is an IOException and also gives false; other exceptions,
                // such as ArgumentException, propagate.
                return false;
            }
        }
    }
}
