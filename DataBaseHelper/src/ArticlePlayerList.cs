/*
 * Describes downloadable items as an in-memory DataTable built through DataTableHelper rather than
 * SQL. Its columns are an auto-numbered id, content, download URL, file name, download flag, start
 * point, length and position within the page.
 */
using System;
using System.Data;
using Phosphor.Dal4;

namespace DataBaseHelper
{
    public class ArticlePlayerList : DataTableHelper
    {
        public ArticlePlayerList() : base("article_player_list") { }
        
        /// <summary>
        /// 创建库结构
        /// </summary>
        /// <returns></returns>
        public override SqlHelper createTable()
        {
            // Each call replaces Table with a new empty DataTable, so rows from any earlier call
            // are lost.
            Table = new DataTable(this.tablename);
            DataColumn dtCoumnsID = new DataColumn("id", Type.GetType("System.Int32"));
            // New rows get ids 1, 2, 3 and so on, because the seed is 1 and the default step is 1.
            dtCoumnsID.AutoIncrement = true;
            dtCoumnsID.AutoIncrementSeed = 1;
            Table.Columns.Add(dtCoumnsID);
            Table.Columns.Add("matter", Type.GetType("System.String"));
            Table.Columns.Add("downurl", Type.GetType("System.String"));
            Table.Columns.Add("filename", Type.GetType("System.String"));
            Table.Columns.Add("isdown", Type.GetType("System.Int32"));
            Table.Columns.Add("startpoint", Type.GetType("System.Int32"));
            Table.Columns.Add("length", Type.GetType("System.Int32"));
            Table.Columns.Add("page", Type.GetType("System.Int32"));//当前网页内的序号
            return this;
        }
    }
}
