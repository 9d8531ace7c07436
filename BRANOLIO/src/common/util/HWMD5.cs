using System.Security.Cryptography;
using System.Text;

namespace BRANOLIO.common.util
{
    public class HWMD5
    {
        /// <summary>
        /// 文本（UTF-8）的MD5，小写十六进制
        /// </summary>
        public static string HashString(string str)
        {
            using (MD5 md5 = MD5.Create())
            {
                StringBuilder sb = new StringBuilder();
                // UTF-8 bytes make non-ASCII text hash the same on every locale; 16 bytes give 32
                // characters.
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(str)))
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
