using System;
using System.Security.Cryptography;
using System.Text;

namespace SportsData
{
    /// <summary>
    /// Short fixed-length keys for long strings (texture cache ids).
    /// </summary>
    public static class Hash
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes as 32 lowercase hex characters.
        /// </summary>
        public static string md5(string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
        }
    }
}
