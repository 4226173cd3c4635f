using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace PetClient.Helper
{
    /// <summary>
    /// 账号数据存于独立存储: DataContract 序列化后用当前用户的 DPAPI 加密（附加调用方的 entropy）
    /// </summary>
    public static class SecurityStorage
    {
        public static void EncryptToIsolated<T>(T data, string fileName, byte[] entropy)
        {
            using var ms = new MemoryStream();
            new DataContractSerializer(typeof(T)).WriteObject(ms, data);
            byte[] bytes = ProtectedData.Protect(ms.ToArray(), entropy, DataProtectionScope.CurrentUser);
            using var store = IsolatedStorageFile.GetUserStoreForAssembly();
            using var stream = store.OpenFile(fileName, FileMode.Create, FileAccess.Write);
            stream.Write(bytes);
        }

        /// <summary>
        /// 文件不存在或无法解密时返回 default
        /// </summary>
        public static T DecryptDataFromIsolate<T>(string fileName, byte[] entropy)
        {
            using var store = IsolatedStorageFile.GetUserStoreForAssembly();
            if (!store.FileExists(fileName))
            {
                return default;
            }
            using var ms = new MemoryStream();
            using (var stream = store.OpenFile(fileName, FileMode.Open, FileAccess.Read))
            {
                stream.CopyTo(ms);
            }
            try
            {
                byte[] bytes = ProtectedData.Unprotect(ms.ToArray(), entropy, DataProtectionScope.CurrentUser);
                return (T)new DataContractSerializer(typeof(T)).ReadObject(new MemoryStream(bytes));
            }
            catch (System.Exception e) when (e is CryptographicException || e is SerializationException)
            {
                return default;
            }
        }

        public static void DeleteIsolateFile(string fileName)
        {
            using var store = IsolatedStorageFile.GetUserStoreForAssembly();
            if (store.FileExists(fileName))
            {
                store.DeleteFile(fileName);
            }
        }
    }
}
