/*
 * Sends an SMS by issuing an HTTP GET to a gateway URL and returning the response body as a
 * string. Send appends each entry of the inherited dict as an escaped query parameter. The two
 * provider methods first overwrite the stored gateway URL with a fully built address and then call
 * Send, so any dict entries are appended to that address too.
 */
using System;
using System.Net;

namespace Phosphor.Global4
{
    /// <summary>
    /// SMS发送
    /// </summary>
    public class SmsExtend : DictionaryExtend
    {
        /// <summary>
        /// SMS发送Gateway
        /// </summary>
        private string url;

        /// <summary>
        /// SMS发送
        /// </summary>
        /// <param name="Url">SMS发送Gateway</param>
        public SmsExtend(string Url)
        {
            url = Url;
        }

        /// <summary>
        /// 发送
        /// </summary>
        /// <returns>发送结果</returns>
        public string Send()
        {
            //参数接在网关地址后，url本身不变，可以多次发送
            string requesturl = url;
            if (dict.Count > 0)
            {
                // Picks the separator so a gateway that already has a query string is extended
                // with "&" instead of a second "?".
                requesturl += requesturl.Contains("?") ? "&" : "?";

                foreach (var item in dict)
                {
                    // Every pair ends with "&", so a dict holding {a: "1 2"} gives "?a=1%202&".
                    requesturl = requesturl + Encode(item.Key) + "=" + Encode(item.Value) + "&";
                }
            }

            WebClient web = new WebClient();

            // Blocks until the response arrives; network or HTTP errors surface as exceptions from
            // WebClient.
            return web.DownloadString(requesturl);
        }

        /// <summary>
        /// 编码查询参数
        /// </summary>
        /// <param name="value">参数值</param>
        /// <returns>编码后的值</returns>
        private static string Encode(object value)
        {
            // Escapes reserved characters, so "a&b" becomes "a%26b" and cannot split into another
            // parameter; a null value becomes an empty one.
            return Uri.EscapeDataString(Convert.ToString(value) ?? string.Empty);
        }

        /// <summary>
        /// 调用http.c123.com
        /// </summary>
        /// <param name="Account">交易帐号</param>
        /// <param name="Pwd">交易密码</param>
        /// <param name="MobiPhone">被交易帐号</param>
        /// <param name="Matter">交易内容</param>
        /// <returns></returns>
        public string HttpC123Com(string Account, string Pwd, string MobiPhone, string Matter)
        {
            // Replaces the stored gateway, so later Send calls on this instance also target this
            // address.
            url = "http://http.c123.com/tx/?uid=" + Encode(Account) + "&pwd=" + Encode(Pwd) + "&mobile=" + Encode(MobiPhone) + "&content=" + Encode(Matter) + "&encode=utf8";

            return Send();
        }

        /// <summary>
        /// 调用mb345.com
        /// </summary>
        /// <param name="Account">交易帐号</param>
        /// <param name="Pwd">交易密码</param>
        /// <param name="MobiPhone">被交易帐号</param>
        /// <param name="Matter">交易内容</param>
        /// <returns></returns>
        public string Mb345Com(string Account, string Pwd, string MobiPhone, string Matter)
        {
            // Also sends empty Cell and SendTime parameters along with the escaped credentials and
            // message.
            url = "http://mb345.com:999/ws/batchSend.aspx?CorpID=" + Encode(Account) + "&Pwd=" + Encode(Pwd) + "&Mobile=" + Encode(MobiPhone) + "&Content=" + Encode(Matter) + "&Cell=&SendTime=";

            return Send();
        }
    }
}
