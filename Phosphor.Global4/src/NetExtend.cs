/*
 * Holds two unrelated helpers: a connectivity probe that calls the WinINet API, and a mail sender.
 * The sender turns its public fields into an HTML MailMessage and sends it over SMTP with the
 * configured account. Send validates the addresses, sends either blocking or asynchronously, and
 * then calls the onSend hook.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Sockets;
using System.Net.Mail;

namespace Phosphor.Global4 {
    public class NetExtend {
        /// <summary>
        /// 获取网络状态
        /// </summary>
        [DllImport("winInet.dll")]
        private static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);
        /// <summary>
        /// 获取网络是否有连接 
        /// </summary>        
        public static bool isconn() {
            int i = 0;
            // The connection-state flags written into i are discarded; only the returned bool is
            // used.
            return InternetGetConnectedState(ref i, 0);
        }
    }

    /// <summary>
    /// 邮件业务类
    /// </summary>
    public class MailExtend {

        private MailMessage mm = null;
        public string smtpHost = "localhost";
        public string pop3host = "localhost";

        public string Signature = "";   //签名
        public string HostAccount = "";//账户名
        public string HostPwd = "";//账户密码
        public bool Async = false;

        public string From = "";
        public string To = "";

        public string Subject = "";
        public string Body = "";

        public MailExtend() {
        }

        public MailExtend(string FromMail, string ToMail, string Subject, string Body) {
            this.From = FromMail;
            this.To = ToMail;
            this.Subject = Subject;
            this.Body = Body;
        }

        /// <summary>
        /// 发送邮件
        /// </summary>
        public void Send() {
            try {
                if (string.IsNullOrEmpty(From)) {
                    throw new Exception("发件人地址不能为空！");
                }
                if (string.IsNullOrEmpty(To)) {
                    throw new Exception("收件人地址不能为空！");
                }

                // Signature is appended after a <br /> line break, and IsBodyHtml is set because
                // of that markup.
                mm = new MailMessage(From, To, Subject, Body + "<br />" + Signature);
                mm.IsBodyHtml = true;
                SmtpClient sc = new SmtpClient(smtpHost);

                sc.DeliveryMethod = SmtpDeliveryMethod.Network;
                // Credentials are always attached, even when HostAccount and HostPwd are empty.
                sc.Credentials = new NetworkCredential(this.HostAccount, this.HostPwd);
                if (Async) {
                    sc.SendCompleted += new SendCompletedEventHandler(sc_SendCompleted);
                    // In async mode the client is disposed in sc_SendCompleted, and onSend below
                    // runs as soon as the send has started rather than after delivery.
                    sc.SendAsync(mm, null);
                } else {
                    sc.Send(mm);
                    sc.Dispose();
                    mm.Dispose();
                }
                onSend();
            } catch (Exception e) {
                // Every failure, including the empty-address checks above, is rethrown with a
                // prefixed message and the original exception as the inner exception.
                throw new Exception("邮件发送失败！" + e.Message, e);
            }
        }

        public virtual void onSend() {
        }

        private void sc_SendCompleted(object sender, AsyncCompletedEventArgs e) {
            ((SmtpClient)sender).Dispose();
        }

        #region POP3实现

        public void receive() {
            TcpClient tc = new TcpClient(this.pop3host, 110);
            NetworkStream ns = tc.GetStream();
            ns.Close();
            tc.Close();
        }
        #endregion
    }
}
