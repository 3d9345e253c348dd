using System.Security.Cryptography;
using System.Text;

namespace MShared.Common
{
    public static class Security
    {
        /// <summary>Lower-case hex of the MD5 of the text's UTF-8 bytes.</summary>
        public static string MD5Hash(string text) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        public static string Base64Encode(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }
}
