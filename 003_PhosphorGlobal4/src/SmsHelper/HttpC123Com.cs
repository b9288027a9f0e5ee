using System.Text;
using System.Web;

namespace Phosphor.Global4.SmsHelper {
    public class HttpC123Com : SmsHelperBase {

        public override string Send() {
            this.url = "http://http.c123.com/tx/?uid="+this.Account+"&pwd="+this.Pwd+"&mobile="+this.MobiPhone+"&content=" + HttpUtility.UrlEncode(this.Matter, Encoding.UTF8) + "&encode=utf8";
            return base.Send();
        }
    }
}
