/*
 * Settings table that builds itself on construction, with each setting stored as a column and
 * autoupdate defaulting to 1.
 */
using Phosphor.Dal4;
namespace DataBaseHelper
{
    /// <summary>
    /// 软件配置表
    /// </summary>
    public class SoftConfig : DataBase
    {
        public SoftConfig() : base("softconfig")
        {
            // Every new instance submits the create statement first and then calls keyvalue with
            // myid and 0.
            createTable().submit();
            keyvalue("myid", 0);
        }

        /// <summary>
        /// 创建库结构
        /// </summary>
        /// <returns></returns>
        public override SqlHelper createTable()
        {
            base.createTable().tableField("myid integer","account","password","autologin","fontsize","fontfamily","fontstyle","forecolor","backcolor","lineheight","loopread","sidebar", "autoupdate default 1");
            return this;
        }
    }
}
