using System;
using System.Web;

namespace Phosphor.Global4 {
    public class SessionHelper {

        /// <summary>
        /// 设置session的键为key，值为value
        /// </summary>
        /// <param name="key">session的键</param>
        /// <param name="value">session的值</param>
        public static void Set(string key, string value) {
            HttpContext.Current.Session[key] = value;
        }
        /// <summary>
        /// 通过session键获取session值
        /// </summary>
        /// <param name="key">session名称</param>
        /// <returns>session的值的字符串格式</returns>
        public static string Get(string key) {
            // A missing key gives an empty string rather than null, because Convert.ToString(null)
            // returns "".
            return Convert.ToString(HttpContext.Current.Session[key]);
        }
    }
}
