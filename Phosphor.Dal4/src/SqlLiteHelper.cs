/*
 * Runs the SqlHelper statements against a SQLite database file and pages with LIMIT clauses
 * instead of top. get_page_desc and get_page_asc keep the base key-range paging driven by
 * page_param, while get_page_custom pages by row position. submit splits a multi-column alter
 * table built by alterTable and tableField into separate add column statements.
 */
using System;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace Phosphor.Dal4
{
    public class SqlLiteHelper : SqlHelper
    {
        protected String dbpath = null;
        public SqlLiteHelper(String path,String password,String tablename)
            : base(tablename)
        {
            dbpath = path;
            //初始化连接对象
            conn = new SQLiteConnection();

            //定义连接字符串
            SQLiteConnectionStringBuilder scsb = new SQLiteConnectionStringBuilder();
            {
                scsb.DataSource = path;
                // With FailIfMissing false, opening the connection creates the database file when
                // it does not exist.
                scsb.FailIfMissing = false;
                scsb.UseUTF16Encoding = true;
                if (!String.IsNullOrEmpty(password))
                {
                    scsb.Password = password;
                }
                //连接字符串
                connstr = conn.ConnectionString = scsb.ToString();
            }
            da = new SQLiteDataAdapter();
            cmd = new SQLiteCommand();
            // Commands time out after 60 seconds.
            cmd.CommandTimeout = 60;
        }
        //生成数据库
        public override SqlHelper createDataBase()
        {
            // Creates the database file at the path given to the constructor.
            SQLiteConnection.CreateFile(dbpath);
            return this;
        }
        //降序分页
        public override SqlHelper get_page_desc(String sortkey)
        {
            get_total_rows();
            get_page_param();
            if (pagemax == 0 && pagemin == 0 && offset == 0)
            {
                sql += " order by " + sortkey + " desc limit " + pagesize;
            }
            else if (offset == 0)
            {
                where_replace(sortkey + " between " + pagemin + " and " + pagemax);
            }
            else if (offset > 0)
            {
                where_replace(sortkey + "<" + pagemin);
                // LIMIT skip,count: jumping from page 1 to page 3 with pagesize 10 gives offset
                // 20, so rows below pagemin are read descending, 10 are skipped and 10 taken.
                sql += " order by " + sortkey + " desc limit " + Math.Abs(offset - pagesize) + "," + pagesize;
            }
            else
            {
                where_replace(sortkey + ">" + pagemax);
                // Moving back, e.g. from page 3 to page 1, offset is -20: rows above pagemax are
                // read ascending, 10 skipped and 10 taken, then sorted descending below.
                sql += " order by " + sortkey + " asc limit " + Math.Abs(offset + pagesize) + "," + pagesize;
            }
            // After sorting descending the first and last rows give the new pagemax and pagemin.
            query().data_table_sort(sortkey + " desc");
            if (resultcount > 0)
            {
                pagemax = System.Convert.ToInt64(datatable.Rows[0][sortkey]);
                pagemin = System.Convert.ToInt64(datatable.Rows[resultcount - 1][sortkey]);
            }
            set_page_param();
            return this;
        }
        //自定义排列顺序
        public override SqlHelper get_page_custom(String orderby)
        {
            get_total_rows();
            get_page_param();
            // Position from page number, e.g. page 3 with pagesize 10 gives limit 20,10; never
            // below 0.
            long position = (curpage - 1) * pagesize;
            if (position < 0)
            {
                position = 0;
            }
            sql += " order by " + orderby + " limit " + position + "," + pagesize ;
            query();
            set_page_param();
            return this;
        }
        //升序分页
        public override SqlHelper get_page_asc(String sortkey)
        {
            get_total_rows();
            get_page_param();
            // Mirror of get_page_desc with ascending keys: moving forward reads above pagemax,
            // moving back reads below pagemin in descending order, then everything is sorted
            // ascending so pagemin is the first row's key.
            if (pagemax == 0 && pagemin == 0 && offset == 0)
            {
                sql += " order by " + sortkey + " limit " + pagesize;
            }
            else if (offset == 0)
            {
                where_replace(sortkey + " between " + pagemin + " and " + pagemax);
            }
            else if (offset > 0)
            {
                where_replace(sortkey + ">" + pagemax);
                sql += " order by " + sortkey + " asc limit " + Math.Abs(offset - pagesize) + "," + pagesize;
            }
            else
            {
                where_replace(sortkey + "<" + pagemin);
                sql += " order by " + sortkey + " desc limit " + Math.Abs(offset + pagesize) + "," + pagesize;
            }
            query().data_table_sort(sortkey + " asc");
            if (resultcount > 0)
            {
                pagemin = System.Convert.ToInt64(datatable.Rows[0][sortkey]);
                pagemax = System.Convert.ToInt64(datatable.Rows[resultcount - 1][sortkey]);
            }
            set_page_param();
            return this;
        }
        //SQLite的alter table每句只加一列
        public override void submit(String sql)
        {
            // Matches only the whole "alter table name(...)" form; any other statement runs
            // unchanged.
            Match m = Regex.Match(sql, @"^alter table (\S+)\((.+)\)$");
            if (!m.Success)
            {
                base.submit(sql);
                return;
            }
            // The split skips commas inside parentheses, e.g. "a text,b decimal(10,2)" gives "a
            // text" and "b decimal(10,2)"; each runs as its own statement with its own open, close
            // and onsubmit call.
            foreach (String field in Regex.Split(m.Groups[2].Value, @",(?![^(]*\))"))
            {
                base.submit("alter table " + m.Groups[1].Value + " add column " + field);
            }
        }
        public override Boolean get_around_desc(String sortkey)
        {
            // Applies the request's curpage and page_param, then runs the current sql and loads
            // its first row, returning false when there is none.
            get_page_param();
            return query().for_in_rows();
        }
    }
}
