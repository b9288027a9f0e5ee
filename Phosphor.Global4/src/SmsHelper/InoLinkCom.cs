using System.Text;
using System.Web;

namespace Phosphor.Global4.SmsHelper {
    public class InoLinkCom : SmsHelperBase {

        public override string Send() {
            this.url = "http://inolink.com/ws/BatchSend.aspx?CorpID=" + HttpUtility.UrlEncode(this.Account, Encoding.GetEncoding("gb2312")) + "&Pwd=" + HttpUtility.UrlEncode(this.Pwd, Encoding.GetEncoding("gb2312")) + "&Mobile=" + HttpUtility.UrlEncode(this.MobiPhone, Encoding.GetEncoding("gb2312")) + "&Content="+HttpUtility.UrlEncode(this.Matter, Encoding.GetEncoding("gb2312"))+"&SendTime=";
            return  base.Send();
        }

        public override string QueryBalance() {
            this.url = "http://inolink.com/WS/SelSum.aspx?CorpID=" + HttpUtility.UrlEncode(this.Account, Encoding.GetEncoding("gb2312")) + "&Pwd=" + HttpUtility.UrlEncode(this.Pwd, Encoding.GetEncoding("gb2312"));
            return base.QueryBalance();
        }

        public override string Receive() {
            this.url = "http://inolink.com/ws/Get.aspx?CorpID=" + HttpUtility.UrlEncode(this.Account, Encoding.GetEncoding("gb2312")) + "&Pwd=" + HttpUtility.UrlEncode(this.Pwd, Encoding.GetEncoding("gb2312"));
            return base.Receive();
        }
    }
}
