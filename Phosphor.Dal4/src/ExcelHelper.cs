/*
 * Opens an Excel workbook through OleDb so the inherited SqlHelper queries run against its sheets:
 * Jet 4.0 by default, ACE 12.0 with a header row when the path contains ".xlsx" after its first
 * character.
 */
using System;
using System.Data.OleDb;

namespace Phosphor.Dal4
{
    public class ExcelHelper : SqlHelper
    {
        public ExcelHelper(String path, String tablename)
            : base(tablename)
        {
            connstr = "Provider=Microsoft.Jet.OLEDB.4.0;Extended Properties=Excel 8.0;data source=" + path;
            if (path.LastIndexOf(".xlsx") > 0)
            {
                connstr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Extended Properties=\"Excel 14.0;HDR=YES\"";
            }
            conn = new OleDbConnection(connstr);
            da = new OleDbDataAdapter();
            cmd = new OleDbCommand();
        }
    }
}
