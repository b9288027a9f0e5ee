/*
 * Hashes text to lowercase hex MD5 and builds signatures from sorted key=value pairs followed by a
 * secret.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Phosphor.Global4 {
    /// <summary>
    /// 加密
    /// </summary>
    public static class Encrypt {
        /// <summary>
        /// 32位MD5(UTF-8)
        /// </summary>
        public static string Md532(string text) {
            using (MD5 md5 = MD5.Create()) {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text))) {
                    // x2 writes two lowercase hex digits per byte, so 16 bytes make 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 签名：除sign外的键按键排序，key=value以&amp;连接，后接密钥，取Md532
        /// </summary>
        public static string md5sign(Dictionary<string, object> dict, string secretkey) {
            List<string> items = new List<string>();
            // Ordinal order sorts by character code, so "B" comes before "a". For example {b:2,
            // a:1, sign:x} with secret s hashes "a=1&b=2s".
            foreach (string key in dict.Keys.Where(k => k != "sign").OrderBy(k => k, System.StringComparer.Ordinal)) {
                items.Add(key + "=" + dict[key]);
            }
            return Md532(StringExtend.Join(items, "&") + secretkey);
        }
    }
}
