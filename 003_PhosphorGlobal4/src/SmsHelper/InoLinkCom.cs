using System.Text;
using System.Web;

namespace Phosphor.Global4.SmsHelper {
    public class InoLinkCom : SmsHelperBase {

        public override string Send() {
            this.url = "http://inolink.com/ws/BatchSend.aspx?CorpID=" + this.Account + "&Pwd=" + this.Pwd + "&Mobile=" + this.MobiPhone + "&Content="+HttpUtility.UrlEncode(this.Matter, Encoding.GetEncoding("gb2312"))+"&SendTime=";
            return  base.Send();
        }

        public override string QueryBalance() {
            this.url = "http://inolink.com/WS/SelSum.aspx?CorpID=" + this.Account + "&Pwd=" + this.Pwd;
            return base.QueryBalance();
        }

        public override string Receive() {
            this.url = "http://inolink.com/ws/Get.aspx?CorpID=" + this.Account + "&Pwd=" + this.Pwd;
            return base.Receive();
        }
    }
}
