/*
 * Hashes a string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters; "x2" pads each byte, so 10 becomes "0a".
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PetDesktopApp.Helper
{
    public class CryptographyHelper
    {
        public static string GetMd5Hash(string input)
        {
            StringBuilder sBuilder = new StringBuilder();
            byte[] data = MD5.HashData(Encoding.UTF8.GetBytes(input));
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }
    }
}
