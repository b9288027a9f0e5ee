/*
 * Builds JSON-like text by string concatenation from arrays, lists, dictionaries and DataTables.
 * Most array outputs go through the private Join and Quotes pair. These join values with a ','
 * marker, escape double quotes with ReplaceDoubleQuotes and then turn each marker into ",", so
 * wrapping the result in ["..."] gives a string array. The object forms write keys as given and
 * build separators by trimming a leading or trailing comma. Two of the overloads are DataTable
 * extension methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;

namespace Phosphor.Global4 {
    public static class JsonExtend {
        /// <summary>
        /// 使用','脱引号
        /// </summary>
        private static string Join(object[] data) {
            // Example: { "a", "b" } is joined to a','b and then becomes a","b; callers add the
            // outer quotes and brackets.
            return Quotes(StringExtend.Join(data, "','"));
        }

        /// <summary>
        /// 使用','脱引号
        /// </summary>
        private static string Join(List<string> data) {
            return Quotes(StringExtend.Join(data, "','"));
        }

        /// <summary>
        /// 反斜杠转义，引号转真双引号(因为里边有HTML字符串)
        /// </summary>
        private static string Quotes(string json) {
            // ReplaceDoubleQuotes runs before the marker swap, so the double quotes that the swap
            // introduces are not touched by it.
            return json.ReplaceDoubleQuotes().Replace("','", "\",\"");
        }

        /// <summary>
        /// 2.4	toString;桥接对象整理为以"分割的数据
        /// </summary>
        public static string toString(object[] data) {
            // Produces a quoted, comma-separated list such as "a","b", not a single JSON string.
            return "\"" + Join(data) + "\"";
        }

        /// <summary>
        /// 2.5	toString;桥接DataTable整理为以"分割的数据
        /// </summary>
        public static string toString(DataTable dt) {
            DataRow dr = null;
            int len = dt.Rows.Count;
            List<string> data = new List<string>();
            for (int i = 0; i < len; i++) {
                dr = dt.Rows[i];
                data.Add(Join(dr.ItemArray));
            }

            // Each row is already a quoted list from Join, and joining the rows runs that text
            // through Quotes again. Row text is therefore escaped a second time, and rows are
            // separated by "," just like cells.
            return  "\"" + Join(data) + "\"";
        }

        /// <summary>
        /// 2.5	toString;桥接DataTable整理为以"分割的数据
        /// </summary>
        public static string toString(DataTable dt, int idx) {
            DataRow dr = null;
            int len = dt.Rows.Count;
            List<string> data = new List<string>();
            for (int i = 0; i < len; i++) {
                dr = dt.Rows[i];
                // Only column idx is taken from each row; Convert.ToString turns DBNull into an
                // empty string.
                data.Add(Convert.ToString(dr[idx]));
            }
            return "\"" + Join(data) + "\"";
        }

        /// <summary>
        /// 2.6	toString;桥接List<object> 整理为以"分割的数据
        /// </summary>
        public static string toString(List<object> data) {
            return toString(data.ToArray());
        }

        /// <summary>
        /// 2.7	移除指定的项
        /// </summary>
        public static object[] remove(object[] data, int idx) {
            List<object> LIS = new List<object>();
            LIS.AddRange(data);
            // RemoveAt throws ArgumentOutOfRangeException when idx is negative or not below the
            // array length; the input array itself is left unchanged.
            LIS.RemoveAt(idx);
            return LIS.ToArray();
        }

        /// <summary>
        /// 2.9	以Object输出json
        /// </summary>
        public static string toObject( Dictionary<string, object> data) {
            string json = "";
            foreach (KeyValuePair<string, object> item in data) {
                // Keys are written unescaped, and Convert.ToString turns a null value into an
                // empty string before quoting.
                json += "\"" + item.Key + "\":\"" + Convert.ToString(item.Value).ReplaceDoubleQuotes() + "\",";
            }

            // The trailing comma is cut off, and an empty dictionary yields {}.
            return "{" + (json.Length > 0 ? json.Substring(0, json.Length - 1) : "") + "}";
        }

        /// <summary>
        /// 2.10	以Object输出json
        /// </summary>
        public static string toObject(Dictionary<string, string> data) {
            string json = "";
            foreach (KeyValuePair<string, string> item in data) {
                json += "\"" + item.Key + "\":\"" + item.Value.ReplaceDoubleQuotes() + "\",";
            }

            return "{" + (json.Length > 0 ? json.Substring(0, json.Length - 1) : "") + "}";
        }

        /// <summary>
        /// 2.10	以Object输出json
        /// </summary>
        public static string toObject(Dictionary<string, decimal> data) {
            string json = "";
            foreach (KeyValuePair<string, decimal> item in data) {
                // Values are written as bare numbers using their default ToString, without quotes.
                json += "\"" + item.Key + "\":" + item.Value + ",";
            }

            return "{" + (json.Length > 0 ? json.Substring(0, json.Length - 1) : "") + "}";
        }

        /// <summary>
        /// 2.10	以Object输出json
        /// </summary>
        public static string toObject(Dictionary<string, int> data) {
            string json = "";
            foreach (KeyValuePair<string, int> item in data) {
                json += "\"" + item.Key + "\":" + item.Value + ",";
            }

            return "{" + (json.Length > 0 ? json.Substring(0, json.Length - 1) : "") + "}";
        }

        /// <summary>
        /// toObject;以Object输出json
        /// </summary>
        public static string toObject(Dictionary<object, object[]> data) {
            string json = "";
            foreach (KeyValuePair<object, object[]> item in data) {
                // Each value array is written with toArray. Example: key k with { 1, 2 } gives
                // "k":["1","2"].
                json += "\"" + item.Key + "\":" + toArray(item.Value) + ",";
            }

            return "{" + (json.Length > 0 ? json.Substring(0, json.Length - 1) : "") + "}";
        }

        /// <summary>
        /// toKeyValue;以Object格式输出
        /// </summary>
        public static string toKeyValue(DataTable dt) {
            List<string> json = new List<string>();

            DataColumnCollection dc = dt.Columns;
            DataRowCollection drs = dt.Rows;
            int dlen = dc.Count;
            string dataitem = "";
            foreach (DataRow dr in drs) {
                for (int i = 0; i < dlen; i++) {
                    // Every value is emitted as a string whatever the column type. Example: a row
                    // with Id 5 and Name x gives {"Id":"5","Name":"x"}, and Substring(1) drops the
                    // leading comma.
                    dataitem += ",\"" + dc[i].ColumnName + "\":\"" + dr[i].ToString().ReplaceDoubleQuotes() + "\"";
                }
                json.Add("{" + dataitem.Substring(1) + "}");
                // dataitem is reset so the next row starts empty.
                dataitem = "";
            }
            return "[" + StringExtend.Join(json) + "]";
        }

        /// <summary>
        /// toKeyValue;以Object格式输出
        /// </summary>
        public static string toKeyValue(DataTable dt, int index) {
            // An index at or past the row count returns {}; a negative index still reaches Rows
            // and throws.
            if (dt.Rows.Count <= index) {
                return "{}";
            }
            List<string> json = new List<string>();

            DataColumnCollection dc = dt.Columns;
            DataRow dr = dt.Rows[index];
            int dlen = dc.Count;
            string dataitem = "";
                for (int i = 0; i < dlen; i++) {
                    dataitem += ",\"" + dc[i].ColumnName + "\":\"" + dr[i].ToString().ReplaceDoubleQuotes() + "\"";
                }
               
            return "{" + dataitem.Substring(1) + "}";
        }

        /// <summary>
        /// toKeyValue;以Object格式输出
        /// </summary>
        public static string toKeyValue(Dictionary<string, object> dict) {
            string dataitem = "";
            foreach (KeyValuePair<string, object> item in dict) {
                dataitem += ",\"" + item.Key + "\":\"" + Convert.ToString(item.Value).ReplaceDoubleQuotes() + "\"";
            }
            return "{" + (dataitem.Length > 0 ? dataitem.Substring(1) : "") + "}";
        }

        /// <summary>
        /// 2.11	toObject;以Object格式输出，因为现在是DataTable作为一个属性值了,以行号作为Key
        /// </summary>
        /// <param name="dt"></param>
        public static string toObject(DataTable dt) {
            List<string> json = new List<string>();
            int count = 0;
            foreach (DataRow dr in dt.Rows) {
                // Keys are the zero-based row positions, for example
                // {"0":["a","b"],"1":["c","d"]}.
                json.Add("\"" + count + "\":[\"" + Join(dr.ItemArray) + "\"]");
                count++;
            }
            return "{" + StringExtend.Join(json) + "}";
        }

        /// <summary>
        /// 2.12	toObject;以Object格式输出，因为现在是DataTable作为一个属性值了
        /// </summary>
        /// <param name="dt"></param>
        public static string toObject(this DataTable dt, int idx) {
            List<string> json = new List<string>();
            foreach (DataRow dr in dt.Rows) {
                // Column idx becomes the key and the remaining columns form the array; rows
                // sharing a key value produce repeated keys in the text.
                json.Add("\"" + dr[idx].ToString().ReplaceDoubleQuotes() + "\":[\"" + Join(remove(dr.ItemArray, idx)) + "\"]");
            }
            return "{" + StringExtend.Join(json) + "}";
        }

        /// <summary>
        /// 2.12	toObject;以Object格式输出，因为现在是DataTable作为一个属性值了
        /// </summary>
        /// <param name="dt"></param>
        public static string toObject(DataTable dt, int idx,int value) {
            List<string> json = new List<string>();
            foreach (DataRow dr in dt.Rows) {
                // Builds a flat map from column idx to column value, both written as strings.
                json.Add("\"" + dr[idx].ToString().ReplaceDoubleQuotes() + "\":\"" + dr[value].ToString().ReplaceDoubleQuotes() + "\"");
            }
            return "{" + StringExtend.Join(json) + "}";
        }

        /// <summary>
        /// 2.1	toArray;整理为[]数组数组的数据
        /// </summary>
        public static string toArray(object[] data) {
            return "[\"" + Join(data) + "\"]";
        }

        /// <summary>
        /// 2.2	toArray;整理为[]数组数组的数据
        /// </summary>
        public static string toArray(DataTable dt) {
            List<string> json = new List<string>();
            foreach (DataRow dr in dt.Rows) {
                json.Add("[\"" + Join(dr.ItemArray) + "\"]");
            }
            return "[" + StringExtend.Join(json) + "]";
        }

        /// <summary>
        /// 2.13	toArray	指定返回表中某行数据为json格式
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="index"></param>
        public static string toArrayRow(DataTable dt, int index) {
            // An out-of-range index returns []. Cells here are escaped one by one with
            // ReplaceDoubleQuotes rather than through Join.
            if (dt.Rows.Count <= index) {
                return "[]";
            }

            string json = "";
            DataRow dr = dt.Rows[index];
            int collen = dt.Columns.Count;
            for (int j = 0; j < collen; j++) {
                json += ",\"" + dr[j].ToString().ReplaceDoubleQuotes() + "\"";
            }

            return "[" + json.Substring(1) + "]";
        }

        /// <summary>
        /// 2.3	toArray;整理为[]数组数组的数据
        /// </summary>
        public static string toArray(this DataTable dt, int idx) {
            List<string> json = new List<string>();
            foreach (DataRow dr in dt.Rows) {
                // Same output as toArray(DataTable), except that remove drops column idx from
                // every row.
                json.Add("[\"" + Join(remove(dr.ItemArray, idx)) + "\"]");
            }
            return "[" + StringExtend.Join(json) + "]";
        }
    }
}
