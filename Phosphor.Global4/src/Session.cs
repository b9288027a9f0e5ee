using System.Web;

namespace Phosphor.Global4
{
    /// <summary>
    /// Session操作类
    /// </summary>
    public class Session
    {
        /// <summary>
        /// 设置Session
        /// </summary>
        /// <param name="key">会话属性名称</param>
        /// <param name="value">会话属性的值</param>
        public static void Set(string key, string value)
        {
            HttpContext.Current.Session[key] = value;
        }

        /// <summary>
        /// 获取Session
        /// </summary>
        /// <param name="key">会话属性名称</param>
        /// <returns>会话属性的值</returns>
        public static string Get(string key)
        {
            return System.Convert.ToString(HttpContext.Current.Session[key]);
        }    
    }
}
