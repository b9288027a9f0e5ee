/*
 * Defines the updateconfig table: an item column, three text value columns and a text summary.
 */
using Phosphor.Dal4;
namespace DataBaseHelper
{
    /// <summary>
    /// 更新配置表
    /// </summary>
    public class UpdateConfig : DataBase
    {
        public UpdateConfig() : base("updateconfig") { }

        /// <summary>
        /// 创建库结构
        /// </summary>
        /// <returns></returns>
        public override SqlHelper createTable()
        {
            // Nothing in this class calls createTable itself, unlike SoftConfig.
            base.createTable().tableField("item", "value1 text", "value2 text", "value3 text", "summary text");
            return this;
        }
    }
}
