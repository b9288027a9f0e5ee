/*
 * Collects values from the current ASP.NET request, cookies or session into the inherited
 * dictionary, and renders them back as hidden inputs. request checks the referrer against
 * sourceverify unless a sign parameter is present. It then copies the chosen values and verifies
 * sign as an MD5 signature over the dictionary using secretkey. cookie and session add to the same
 * dictionary, so values read earlier are part of what a later request call checks.
 */
using System.Collections.Specialized;
using System.Web;
using System;

namespace Phosphor.Global4 {
    /// <summary>
    /// request、cookie、session帮助类
    /// </summary>
    public class HttpRequestHelper : DictionaryExtend {
        //检测来源域名，不设置来源验证则设置null
        public string sourceverify = null;
        //签名密钥
        public string secretkey = "";

        public HttpRequestHelper() {
        }
      
        /// <summary>
        /// 通过request获取一个或多个值
        /// </summary>
        /// <param name="keys">获取一个或多个值</param>
        public virtual HttpRequestHelper request(params string[] keys) {
            HttpRequest req = HttpContext.Current.Request;
            // The referrer check runs only when there is no sign value and sourceverify is
            // non-empty; a missing referrer then fails the same way as a non-matching host.
            if (string.IsNullOrEmpty(req["sign"]) && !string.IsNullOrEmpty(sourceverify) && (req.UrlReferrer == null || !issourcehost(req.UrlReferrer.Host))) {
                throw new Exception("来源认证失败！" + (req.UrlReferrer == null ? "" : req.UrlReferrer.Host));
            }
            if (keys.Length == 0) {
                // Form values are added before query-string values. NameValueCollection keeps both
                // values for a key found in each, and its indexer returns them joined by a comma.
                NameValueCollection requestLis = new NameValueCollection();
                requestLis.Add(req.Form);
                requestLis.Add(req.QueryString);
                foreach (string key in requestLis) {
                    // Only this read-everything path passes values through ReplaceJavaScript; the
                    // named-key path stores raw values.
                    keyvalue(key, requestLis[key].ReplaceJavaScript());
                }
            } else {
                foreach (string key in keys) {
                    // Request[key] searches the query string, form, cookies and server variables
                    // in that order, so a named key can come from any of them.
                    keyvalue(key, System.Web.HttpContext.Current.Request[key]);
                }
            }

            //带sign的请求不做来源认证，所以只要请求带了sign就验证（签名取所读取的键）
            if (!string.IsNullOrEmpty(req["sign"]) && req["sign"] != Encrypt.md5sign(this.dict, secretkey)) {
                // Reached when sign is present but differs from the MD5 signature of the
                // dictionary. The check runs before action is removed, so action is part of the
                // signed data.
                throw new Exception("签名验证失败！");
            }
            // action is dropped after this check in every case, so later readers of the dictionary
            // never see it.
            if (this["action"] == "search") {//如果是搜索功能，默认设置page_param为空，采用第一页搜索
                keyvalue("page_param", "");
            }
            remove("action");
            return this;
        }

        public string sign() {
            return Encrypt.md5sign(this.dict, secretkey);
        }

        private bool issourcehost(string host) {
            // A leading dot means suffix-only: the host must end with the dot and the text after
            // it, so the bare parent domain does not match. Without the dot, the same host or any
            // subdomain matches. The added dot in the second test keeps a host that merely ends
            // with the same letters from matching.
            if (sourceverify.StartsWith(".")) {
                return host.EndsWith(sourceverify, StringComparison.OrdinalIgnoreCase);
            }
            return host.Equals(sourceverify, StringComparison.OrdinalIgnoreCase)
                || host.EndsWith("." + sourceverify, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 通过cookie获取一个或多个值
        /// </summary>
        /// <param name="keys">获取一个或多个值</param>
        public HttpRequestHelper cookie(params string[] keys) {
            if (keys.Length == 0) {
                HttpCookieCollection ckLis = HttpContext.Current.Request.Cookies;
                foreach (string key in ckLis) {
                    // When reading all cookies, each value is URL-decoded here; named keys go
                    // through Cookie.Get instead.
                    keyvalue(key, HttpContext.Current.Server.UrlDecode(ckLis[key].Value));
                }
            } else {
                foreach (string key in keys) {
                    keyvalue(key, Cookie.Get(key));
                }
            }
            return this;
        }
        /// <summary>
        /// 通过session获取一个或多个值
        /// </summary>
        /// <param name="keys">获取一个或多个值</param>
        public HttpRequestHelper session(params string[] keys) {
            if (keys.Length == 0) {
                NameObjectCollectionBase.KeysCollection LIS = HttpContext.Current.Session.Keys;
                foreach (string key in LIS) {
                    // Session values are stored as objects, and the string indexers convert them
                    // with ToString when read.
                    keyvalue(key, HttpContext.Current.Session[key]);
                }
            } else {
                foreach (string key in keys) {
                    keyvalue(key, HttpContext.Current.Session[key]);
                }
            }
            return this;
        }
        /// <summary>
        /// 通过键设置或获取键的对应值
        /// </summary>
        /// <param name="field">HttpRequestHelper.dict的字段</param>
        public string this[string field] {
            // A missing field, or one holding null, yields null rather than an empty string.
            get { return base[field] != null ? base[field].ToString() : null; }
            set { base[field] = value; }
        }

        /// <summary>
        /// 通过键的索引设置或获取键的对应值
        /// </summary>
        /// <param name="field">HttpRequestHelper.dict的索引</param>
        public string this[int field] {
            get { return base[field] != null ? base[field].ToString() : null; }
            set { base[field] = value; }
        }

        /// <summary>
        /// 创建隐藏域
        /// </summary>
        /// <param name="keys">字段名称</param>
        public void createhiddeninput(params string[] keys) {
            if (keys.Length > 0) {
                foreach (string key in keys) {
                    // Name and value are both HTML-encoded because they sit inside single-quoted
                    // attributes; with no keys, every field in fieldlist is written.
                    Phosphor.Global4.StringExtend.Write("<input type='hidden' name='" + HttpUtility.HtmlEncode(key) + "' value='" + HttpUtility.HtmlEncode(this[key]) + "' />");
                }
            } else {
                foreach (string key in fieldlist) {
                    Phosphor.Global4.StringExtend.Write("<input type='hidden' name='" + HttpUtility.HtmlEncode(key) + "' value='" + HttpUtility.HtmlEncode(this[key]) + "' />");
                }
            }
        }
    }
}
