/*
 * Defines the article_list table in the shared database, with an id primary key column and a title
 * column.
 */
using Phosphor.Dal4;

namespace DataBaseHelper
{
    public class ArticleList : DataBase
    {
        public ArticleList() : base("article_list") { }

        /// <summary>
        /// 创建库结构
        /// </summary>
        /// <returns></returns>
        public override SqlHelper createTable()
        {
            base.createTable().tableField("id integer primary key desc", "title varchar(100)");
            // Returns this instance so callers can chain calls such as submit.
            return this;
        }
    }
}
