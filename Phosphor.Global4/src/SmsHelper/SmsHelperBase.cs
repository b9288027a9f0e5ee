/*
 * Shared base for SMS gateways. Subclasses put a full request URL in url and call these methods,
 * which fetch that URL with WebClient and return the response text.
 */
using System;
using System.Net;

namespace Phosphor.Global4.SmsHelper {
    /// <summary>
    /// 短信发送基类
    /// </summary>
    public abstract class SmsHelperBase {
        public string url;
        public string Account;
        public string Pwd;
        public string Matter;
        public string MobiPhone;

        /// <summary>
        /// 发送，必须重写此方法
        /// </summary>
        public virtual string Send() {
            if (string.IsNullOrEmpty(MobiPhone)) {
                throw new Exception("手机号码不能为空！");
            }
            if (string.IsNullOrEmpty(Matter)) {
                throw new Exception("内容不能为空！");
            }
            // The request runs only after both checks pass, and onSend runs only if the request
            // returns without throwing.
            string msg = request();
            onSend();
            return msg;
        }

        public virtual void onSend() {

        }

        private string request() {
            if (string.IsNullOrEmpty(url)) {
                throw new Exception("请求的URL不能为空！");
            }

            WebClient wc = new WebClient();
            return wc.DownloadString(this.url);
        }

        /// <summary>
        /// 查询余额
        /// </summary>
        public virtual string QueryBalance() {
          // Balance and receive requests skip the phone and content checks and need only url.
          return  request();
        }

        /// <summary>
        /// 接收短信
        /// </summary>
        public virtual string Receive() {
          return request();
        }
    }
}
