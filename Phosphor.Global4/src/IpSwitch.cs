/*
 * Converts between dotted IPv4 text and its 32-bit number, reads the caller's address from the
 * current request as that number, and looks up a location string for an address over HTTP. The
 * numeric forms put the first octet in the highest byte, so the numbers compare in address order.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Net;

namespace Phosphor.Global4 {
    public class IpSwitch {
        public static uint convert(string ip) {
            string[] arr = ip.Split('.');
            string addr = "";
            foreach (string _val in arr) {
                addr += Convert.ToInt32(_val).ToString("X2");
            }
            return uint.Parse(addr, System.Globalization.NumberStyles.HexNumber);
        }

        public static string convert(uint value) {
            // X8 pads to eight hex digits so leading zero octets survive. Example: 167772161
            // becomes 0A000001, which splits into 0A, 00, 00, 01 and prints as 10.0.0.1.
            string sAddr = value.ToString("X8");    //16进制的X
            MatchCollection matchArr = Regex.Matches(sAddr, "[A-Z0-9]{2}");
            string[] addrArr = new string[matchArr.Count];
            int arlen = addrArr.Length;
            for (int i = 0; i < arlen; i++) {
                addrArr[i] = byte.Parse(matchArr[i].Value, System.Globalization.NumberStyles.HexNumber).ToString();
            }
            return string.Join(".", addrArr);
        }
        public static string convert(long value) {
            string sAddr = value.ToString("X8");    //16进制的X
            MatchCollection matchArr = Regex.Matches(sAddr, "[A-Z0-9]{2}");
            string[] addrArr = new string[matchArr.Count];
            int arlen = addrArr.Length;
            for (int i = 0; i < arlen; i++) {
                addrArr[i] = byte.Parse(matchArr[i].Value, System.Globalization.NumberStyles.HexNumber).ToString();
            }
            return string.Join(".", addrArr);
        }

        public static uint useraddress() {
            //IPv6的本机地址按127.0.0.1，映射的IPv4取其IPv4，其他IPv6地址无法转成uint，返回0
            IPAddress addr = IPAddress.Parse(HttpContext.Current.Request.UserHostAddress);
            if (addr.Equals(IPAddress.IPv6Loopback)) addr = IPAddress.Loopback;
            return addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork || addr.IsIPv4MappedToIPv6 ? convert(addr.MapToIPv4().ToString()) : 0;
        }

        /// <summary>
        /// 直接取值法
        /// </summary>
        public static string location(string ip) {
            using (WebClient wc = new WebClient()) {
                // Returns the first <location>…</location> match including its tags, or an empty
                // string when the response has none; the using block disposes the WebClient.
                return Regex.Match(wc.DownloadString("http://www.youdao.com/smartresult-xml/search.s?type=ip&q=" + ip), "<location>.+</location>").Value;
            }
        }
    }
}
