/*
 * Defines the article_pagination table with id, page, matter and length columns. Any existing copy
 * is dropped first, so each createTable call starts from an empty table.
 */
using Phosphor.Dal4;

namespace DataBaseHelper
{
    public class ArticlePagination : DataBase
    {
        public ArticlePagination() : base("article_pagination") { }
        
        /// <summary>
        /// 创建库结构
        /// </summary>
        /// <returns></returns>
        public override SqlHelper createTable()
        {
            try
            {
                base.dropTable().submit();
            }
            catch
            {
            }
            base.createTable().tableField("id integer primary key","page integer","matter", "length");
            return this;
        }
    }
}
