/*
 * Reads a request cookie from the current HTTP context and gives its URL-decoded value, or null
 * when the cookie is absent.
 */
using System.Web;

namespace Phosphor.Global4 {
    /// <summary>
    /// Cookie操作类
    /// </summary>
    public class Cookie {
        /// <summary>
        /// 获取Cookie的值(URL解码)，不存在时为null
        /// </summary>
        public static string Get(string key) {
            HttpCookie ck = HttpContext.Current.Request.Cookies[key];
            return ck == null ? null : HttpContext.Current.Server.UrlDecode(ck.Value);
        }
    }
}
