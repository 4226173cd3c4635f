using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;

namespace PetClient.Helper
{
    /// <summary>
    /// 读写 zip 包；带密码的条目内容为 salt(16) + iv(16) + AES-CBC 密文，密钥由密码经 PBKDF2 派生
    /// </summary>
    public class ZipHelper : IDisposable
    {
        private readonly ZipArchive zip;
        private readonly string password;

        /// <summary>
        /// 资源地址前缀，用于判断请求是否属于本包
        /// </summary>
        public string Key { get; }

        public ZipHelper(Stream stream, string password, string key)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            zip = new ZipArchive(ms, ZipArchiveMode.Read);
            this.password = password;
            Key = key;
        }

        /// <summary>
        /// 包内文件内容，不存在时返回 null
        /// </summary>
        public Stream GetStream(string path)
        {
            lock (zip)
            {
                return ReadEntry(zip, path, password);
            }
        }

        public void Dispose()
        {
            zip.Dispose();
        }

        public static Stream GetEntryStream(string zipFilePath, string entryName, string password)
        {
            try
            {
                using var zip = ZipFile.OpenRead(zipFilePath);
                return ReadEntry(zip, entryName, password);
            }
            catch (Exception e) when (e is InvalidDataException || e is CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// 把 content 加密后以 entryName 写入 zipFilePath（已有同名条目则替换）
        /// </summary>
        public static void AddZipFileToEncryptedZip(string entryName, MemoryStream content, string zipFilePath, string password)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(zipFilePath)));
            using var zip = ZipFile.Open(zipFilePath, ZipArchiveMode.Update);
            zip.GetEntry(entryName)?.Delete();
            using var entry = zip.CreateEntry(entryName).Open();
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            using var aes = CreateAes(password, salt);
            entry.Write(salt);
            entry.Write(aes.IV);
            entry.Write(aes.EncryptCbc(content.ToArray(), aes.IV));
        }

        private static MemoryStream ReadEntry(ZipArchive zip, string entryName, string password)
        {
            var entry = zip.GetEntry(entryName);
            if (entry == null)
            {
                return null;
            }
            var ms = new MemoryStream();
            using (var stream = entry.Open())
            {
                stream.CopyTo(ms);
            }
            if (string.IsNullOrEmpty(password))
            {
                ms.Position = 0;
                return ms;
            }
            byte[] data = ms.ToArray();
            using var aes = CreateAes(password, data[..16]);
            return new MemoryStream(aes.DecryptCbc(data.AsSpan(32), data.AsSpan(16, 16)));
        }

        private static Aes CreateAes(string password, byte[] salt)
        {
            var aes = Aes.Create();
            aes.Key = Rfc2898DeriveBytes.Pbkdf2(password, salt, 10000, HashAlgorithmName.SHA256, 32);
            return aes;
        }
    }
}
