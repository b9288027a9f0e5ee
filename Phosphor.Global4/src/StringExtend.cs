/*
 * Joins lists and arrays into text, writes to the current HTTP response, and escapes text for
 * JavaScript string literals or HTML attributes or strips script elements out of it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace Phosphor.Global4 {
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtend {
        /// <summary>
        /// 使用','连接
        /// </summary>
        public static string Join(this List<string> data) {
            return Join(data, ",");
        }

        public static string Join(List<string> data, string separator) {
            return string.Join(separator, data);
        }

        public static string Join(object[] data, string separator) {
            // Each element goes through Convert.ToString, so a null element becomes an empty
            // string.
            return string.Join(separator, Array.ConvertAll(data, Convert.ToString));
        }

        /// <summary>
        /// 输出到当前响应
        /// </summary>
        public static void Write(string matter) {
            HttpContext.Current.Response.Write(matter);
        }

        /// <summary>
        /// 单引号转义，用于JavaScript单引号字符串
        /// </summary>
        public static string ReplaceSingleQuotes(string matter) {
            return matter.Replace("'", "\\'");
        }

        /// <summary>
        /// 反斜杠与换行转义，用于JavaScript字符串
        /// </summary>
        public static string ReplaceNewLine(string matter) {
            // Backslashes are doubled first. Done later, this step would also double the
            // backslashes just added for \r and \n.
            return matter.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// 反斜杠转义，双引号转为&#34;
        /// </summary>
        public static string ReplaceDoubleQuotes(this string matter) {
            // The tests expect a"b\ to come out as a&#34;b\\: the quote becomes an entity while
            // the backslash is escaped.
            return matter.Replace("\\", "\\\\").Replace("\"", "&#34;");
        }

        /// <summary>
        /// 移除script脚本
        /// </summary>
        public static string ReplaceJavaScript(this string matter) {
            // The lazy [\s\S]*? stops at the first closing tag, so two script blocks are removed
            // one by one and any text between them is kept.
            return Regex.Replace(matter, @"<script[^>]*>[\s\S]*?</script>", "", RegexOptions.IgnoreCase);
        }
    }
}
