/*
 * Sends an SMS by building a GET URL whose account, password, number and text are URL-encoded as
 * UTF-8. The base class then validates the message and requests that URL.
 */
using System.Text;
using System.Web;

namespace Phosphor.Global4.SmsHelper {
    public class HttpC123Com : SmsHelperBase {

        public override string Send() {
            this.url = "http://http.c123.com/tx/?uid="+HttpUtility.UrlEncode(this.Account, Encoding.UTF8)+"&pwd="+HttpUtility.UrlEncode(this.Pwd, Encoding.UTF8)+"&mobile="+HttpUtility.UrlEncode(this.MobiPhone, Encoding.UTF8)+"&content=" + HttpUtility.UrlEncode(this.Matter, Encoding.UTF8) + "&encode=utf8";
            return base.Send();
        }
    }
}
