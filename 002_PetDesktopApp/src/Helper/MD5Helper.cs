using System.Security.Cryptography;

namespace PetDesktopApp.Helper
{
    /// <summary>
    /// MD5 摘要，小写十六进制
    /// </summary>
    public static class MD5Helper
    {
        public static string CalculateFileMD5(string filePath)
        {
            // The whole file is hashed, and it is closed even if hashing fails.
            using var stream = File.OpenRead(filePath);
            return CalculateMD5(stream);
        }

        /// <summary>
        /// 从流的当前位置读到末尾
        /// </summary>
        public static string CalculateMD5(Stream stream)
        {
            // Reads the stream to its end; a caller that needs the data again must rewind it.
            return Convert.ToHexStringLower(MD5.HashData(stream));
        }

        public static string CalculateStringMd5(string text)
        {
            return CryptographyHelper.GetMd5Hash(text);
        }
    }
}
