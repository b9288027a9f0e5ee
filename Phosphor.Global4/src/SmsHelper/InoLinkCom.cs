/*
 * Talks to an SMS gateway by building GET URLs with gb2312-encoded parameters and handing them to
 * the base class. There is one URL each for sending, balance queries and receiving.
 */
using System.Text;
using System.Web;

namespace Phosphor.Global4.SmsHelper {
    public class InoLinkCom : SmsHelperBase {

        /// <summary>
        /// 参数按gb2312进行URL编码
        /// </summary>
        private static string Encode(string value) {
            return HttpUtility.UrlEncode(value, Encoding.GetEncoding("gb2312"));
        }

        public override string Send() {
            // SendTime is left empty in the URL. MobiPhone and Matter are checked in base.Send
            // only after this URL is built.
            this.url = "http://inolink.com/ws/BatchSend.aspx?CorpID=" + Encode(this.Account) + "&Pwd=" + Encode(this.Pwd) + "&Mobile=" + Encode(this.MobiPhone) + "&Content="+Encode(this.Matter)+"&SendTime=";
            return  base.Send();
        }

        public override string QueryBalance() {
            this.url = "http://inolink.com/WS/SelSum.aspx?CorpID=" + Encode(this.Account) + "&Pwd=" + Encode(this.Pwd);
            return base.QueryBalance();
        }

        public override string Receive() {
            this.url = "http://inolink.com/ws/Get.aspx?CorpID=" + Encode(this.Account) + "&Pwd=" + Encode(this.Pwd);
            return base.Receive();
        }
    }
}
