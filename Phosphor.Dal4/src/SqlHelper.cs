/*
 * Builds SQL text step by step in the sql field and runs it through the DbConnection, DbCommand
 * and DbDataAdapter that a subclass supplies. select, append, update and delete start a new
 * statement and reset the where state; where, orderby and groupby append to it, so they must be
 * called in SQL clause order. submit and get_first_cell execute the statement, while query fills
 * datatable, which for_in_rows walks row by row, copying each column into the inherited
 * dictionary. Paging methods combine a count query, the curpage and page_param request values and
 * a rewritten select, then write page_param back for the next request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Phosphor.Global4;

namespace Phosphor.Dal4
{
    public abstract class SqlHelper : DictionaryExtend
    {
        public String action;
        public String tablename;
        protected String connstr;
        public String sql;
        public DataTable datatable;
        protected DbConnection conn;
        protected DbDataAdapter da;
        protected DbCommand cmd;

        public delegate void EeventHandle();

        /// <summary>
        /// Called by submit(String) after the statement has run and before the connection is
        /// closed.
        /// </summary>
        public EeventHandle onsubmit;
        public void empty_event()
        {
        }
        public String page_param;

        /// <summary>
        /// Returns the stored value as a string, or null when the key holds null; the setter stores
        /// the value unchanged.
        /// </summary>
        public String this[String field]
        {
            get
            {
                return base[field] != null ? base[field].ToString() : null;
            }
            set
            {
                base[field] = value;
            }
        }

        //构造函数
        public SqlHelper(String host, String username, String password, String database)
        {
        }
        public SqlHelper(String tablename)
        {
            this.tablename = tablename;
        }
        public String prikey = "id";
        public Int64 autoid = 0;
        public int pagesize = 10; //每页显示条数
        public int curpage = 1; //第几页
        public Int64 totalrows = 0; //总条数
        public int totalpage = 0; //总页数
        /// <summary>
        /// True once the current statement has a where clause; builders reset it, and where(String,
        /// String) appends only while it is set.
        /// </summary>
        protected Boolean _where = false;

        private String formatvalue(Object value)
        {
            // Wraps a value in single quotes and turns embedded quotes into the &#39; entity, e.g.
            // O'Brien becomes 'O&#39;Brien'.
            return "'" + value.ToString().Replace("'", "&#39;") + "'";
        }
        /// <summary>
        /// Fields named here are written unquoted by update; entries stay in the list for later
        /// calls on this instance.
        /// </summary>
        private List<String> columnvaluelist = new List<String>();

        public SqlHelper adddt()
        {
            adddt(DateTime.Now);
            return this;
        }
        public SqlHelper adddt(UInt64 value)
        {
            return adddt(DateTimeExtend.timestamp(value));
        }
        public SqlHelper adddt(String dt)
        {
            return adddt(DateTimeExtend.timestamp(dt));
        }
        public SqlHelper adddt(DateTime dt)
        {
            // Stores the date and time parts under the keys "date" and "time" via the
            // DateTimeExtend helpers, so a following append or update writes both.
            keyvalue("date", dt.date()).keyvalue("time", dt.time());
            return this;
        }
        //插入语句时，操作数据库函数
        public SqlHelper columnvalue(String field, Object value)
        {
            keyvalue(field, value);
            columnvaluelist.Add(field);
            return this;
        }
        public virtual SqlHelper append()
        {
            _where = false;
            int fieldlen = this.fieldlist.Count;

            List<String> insertfield = new List<String>();
            List<String> insertvalue = new List<String>();

            foreach (String field in fieldlist)
            {
                // Fields whose value converts to null or an empty string are left out of the
                // statement.
                if (String.IsNullOrEmpty(System.Convert.ToString(dict[field]))) continue;
                insertfield.Add(field);
                insertvalue.Add(formatvalue(dict[field]));
            }
            // Column and value lists stay aligned because both are filled in the same pass.
            sql = "insert into " + tablename + "(" + insertfield.Join() + ") values(" + insertvalue.Join() + ")";
            return this;
        }
        //插入后执行本地成员
        public virtual void onappend()
        {
        }
        //修改语句时，操作数据库函数
        public virtual SqlHelper update()
        {
            _where = false;
            List<String> updatefield = new List<String>();

            foreach (String field in fieldlist)
            {
                if (String.IsNullOrEmpty(System.Convert.ToString(dict[field]))) continue;

                updatefield.Add(field + "=" + (columnvaluelist.Contains(field) ? dict[field] : formatvalue(dict[field])));
            }
            // No where clause is added here; chain where after update to restrict the rows.
            sql = "update " + tablename + " set " + updatefield.Join();
            return this;
        }
        //修改后执行本地成员
        public virtual void onupdate()
        {
        }
        //删除语句时，操作数据库函数
        public virtual SqlHelper delete()
        {
            _where = false;
            sql = "delete from " + tablename;
            return this;
        }
        //判断数据是否已经存在
        public Boolean isexist(String sql)
        {
            // A null or DBNull first cell converts to an empty string, so such a result counts as
            // not existing.
            return String.IsNullOrEmpty(get_first_cell(sql)) ? false : true;
        }
        public Boolean isexist()
        {
            return isexist(sql);
        }
        //条件语句
        public virtual SqlHelper where(String where)
        {
            // Later calls join with "and", e.g. select().where("a=1").where("b=2") gives "select *
            // from t where a=1 and b=2".
            if (_where)
            {
                this.where(where, "and");
            }
            else
            {
                _where = true;
                sql += " where " + where;
            }

            return this;
        }
        public SqlHelper where(String where, String join)
        {
            // When no where clause exists yet, the condition is dropped and sql stays unchanged.
            if (_where)
            {
                sql += " " + join + " " + where;
            }
            return this;
        }
        //增删改数据操作
        public virtual void submit()
        {
            submit(sql);
        }
        public virtual void submit(String sql)
        {
            try
            {
                cmd.CommandText = sql;
                cmd.Connection = conn;
                conn.Open();
                // ExecuteScalar runs the statement; its result is discarded.
                cmd.ExecuteScalar();

                if (onsubmit != null)
                {
                    onsubmit();
                }
                conn.Close();
            }
            catch (Exception e)
            {
                // The connection is closed on failure too, including a failure inside onsubmit,
                // and the error is rethrown with the SQL text in front of the message.
                conn.Close();
                throw new Exception(sql + "," + e.Message);
            }
        }
        //释放资源
        public void Dispose()
        {
            if (conn != null) conn.Dispose();
        }

        //查询用数据操作
        public virtual SqlHelper query()
        {
            return query(sql);
        }
        public SqlHelper query(String sql)
        {
            try
            {
                // Resetting the cursor makes the next for_in_rows start at the first row of the
                // new result.
                for_in_idx = 0;
                DataSet DS = new DataSet();
                cmd.CommandText = sql;
                cmd.Connection = conn;
                conn.ConnectionString = connstr;
                conn.Open();
                da.SelectCommand = cmd;
                da.Fill(DS);
                // Only the first result set is kept; resultcount is the bound for_in_rows checks
                // against.
                datatable = DS.Tables[0];
                resultcount = datatable.Rows.Count;
                conn.Close();
            }
            catch (Exception e)
            {
                conn.Close();
                throw new Exception(sql + "," + e.Message);
            }
            return this;
        }
        //查询语句时操作数据函数
        public virtual SqlHelper select()
        {
            return select("*");
        }
        public virtual SqlHelper select(String field)
        {
            _where = false;
            sql = "select " + field + " from " + tablename;
            return this;
        }

        //查询指定的话，返回字符
        public String get_first_cell()
        {
            return get_first_cell(sql);
        }
        public String get_first_cell(String sql)
        {
            try
            {
                // Returns the first column of the first row as a string, or an empty string when
                // there is none.
                conn.Open();
                cmd.CommandText = sql;
                cmd.Connection = conn;
                Object Res = cmd.ExecuteScalar();
                conn.Close();
                return System.Convert.ToString(Res);
            }
            catch (Exception e)
            {
                conn.Close();
                throw new Exception(sql + "," + e.Message);
            }
        }
        public SqlHelper orderby(String orderby)
        {
            // Appends directly, so call it after where; a later where would land after the order
            // by.
            sql += " order by " + orderby;
            return this;
        }
        //分组排序
        public SqlHelper groupby(String groupby)
        {
            sql += " group by " + groupby;
            return this;
        }
        //返回是否有第一行
        public virtual Boolean get_first_rows()
        {
            return get_first_rows(sql);
        }
        public Boolean get_first_rows(String sql)
        {
            // Returns true and loads the first row into the dictionary when the query yields any
            // row.
            return query(sql).for_in_rows();
        }
        //总数
        public SqlHelper get_total_rows()
        {
            return get_total_rows(sql);
        }
        public SqlHelper get_total_rows(String sql)
        {
            // The rewrite below changes only the parameter, so the sql field keeps the original
            // select for the page query that follows.
            if (String.IsNullOrEmpty(sql)) throw new Exception("SQL语句不能为空！");
            // The non-greedy match replaces everything from the first "select " to the first "from
            // ", e.g. "select id,name from t where a=1" becomes "select count(*) from t where
            // a=1"; lowercase keywords are needed because the match is case-sensitive.
            sql = Regex.Replace(sql, "select .+?from ", "select count(*) from ");
            if (sql.IndexOf("group by") > -1)
            {
                // With grouping a plain count would be per group, so the grouped query is wrapped
                // and its rows are counted instead.
                sql = "select count(*) FROM (" + sql + ") as temp";
            }
            totalrows = System.Convert.ToInt64(get_first_cell(sql));
            // Rounds up, e.g. 25 rows with pagesize 10 give 3 pages; pagesize must be positive.
            totalpage = System.Convert.ToInt32(Math.Ceiling(totalrows * 1.0 / pagesize));
            return this;
        }
        //替换where条件
        public SqlHelper where_replace(String where)
        {
            // Does nothing when the condition text is already present.
            if (sql.IndexOf(where) == -1)
            {
                // An existing where becomes an and, then the new condition goes right after the
                // table name, e.g. "select * from t where a=1" with "id<50" becomes "select * from
                // t where id<50 and a=1"; sql must contain "from " plus tablename.
                sql = sql.Replace("from " + tablename + " where", "from " + tablename + " and ").Replace("from " + tablename, "from " + tablename + " where " + where);
            }
            return this;
        }
        //降序分页
        public virtual SqlHelper get_page_desc(String sortkey)
        {
            // Key-set paging on a numeric sortkey, using the previous page's key range from
            // page_param; the count must come first because get_page_param clamps curpage against
            // totalpage.
            get_total_rows();
            get_page_param();
            // N is pagesize, or the row distance when jumping, e.g. from page 1 to page 3 with
            // pagesize 10 the offset is 20, so top 20 is used.
            sql = Regex.Replace(sql, "^select", "select top " + (offset == 0 ? pagesize : Math.Abs(offset)));
            // No saved range means the first page; offset 0 with a range reloads the same page by
            // its keys; positive offsets move to lower keys, negative ones to higher keys read
            // ascending.
            if (pagemax == 0 && pagemin == 0 && offset == 0)
            {
                sql += " order by " + sortkey + " desc";
            }
            else if (offset == 0)
            {
                where_replace(sortkey + " between " + pagemin + " and " + pagemax);
            }
            else if (offset > 0)
            {
                where_replace(sortkey + "<" + pagemin);
                sql += " order by " + sortkey + " desc";
            }
            else
            {
                where_replace(sortkey + ">" + pagemax);
                sql += " order by " + sortkey + " asc";
            }
            query();
            //top取到目标页为止，去掉前面跳过的页
            for (int i = Math.Abs(offset) - pagesize; i > 0 && datatable.Rows.Count > 0; i--)
            {
                datatable.Rows.RemoveAt(0);
            }
            resultcount = datatable.Rows.Count;
            // Sorting descending puts the largest key first, so the new pagemax and pagemin come
            // from the first and last rows.
            data_table_sort(sortkey + " desc");
            if (resultcount > 0)
            {
                pagemax = System.Convert.ToInt64(datatable.Rows[0][sortkey]);
                pagemin = System.Convert.ToInt64(datatable.Rows[resultcount - 1][sortkey]);
            }
            page_param = "";
            set_page_param();
            return this;
        }
        public SqlHelper get_page_desc(String sortkey, int pagesize)
        {
            this.pagesize = pagesize;
            return get_page_desc(sortkey);
        }
        //自定义排列顺序
        public virtual SqlHelper get_page_custom(String orderby)
        {
            get_total_rows();
            get_page_param();
            // Top covers every page up to the current one, e.g. page 3 with pagesize 10 uses top
            // 30, and all those rows stay in datatable.
            sql = Regex.Replace(sql, "^select", "select top " + (pagesize * curpage));
            sql += " order by " + orderby;
            query();
            set_page_param();
            return this;
        }
        public SqlHelper get_page_custom(String orderby, int pagesize)
        {
            this.pagesize = pagesize;
            return get_page_custom(orderby);
        }
        public virtual SqlHelper get_page_asc(String sortkey)
        {
            return this;
        }
        public SqlHelper get_page_asc(String sortkey, int pagesize)
        {
            this.pagesize = pagesize;
            return get_page_asc(sortkey);
        }
        //返回一个前一条数据
        public Boolean get_prev_rows(String id)
        {
            return get_prev_rows(id, null);
        }
        public Boolean get_prev_rows(String id, String condition)
        {
            if (!String.IsNullOrEmpty(condition))
            {
                condition = " and " + condition;
            }
            // Picks the row whose key is the largest below @id; id is passed as a command
            // parameter, condition is joined as raw SQL, and sql must already hold a select
            // because this goes through where.
            return get_around_rows(prikey + "=(select max(" + prikey + ") from " + tablename + " where " + prikey + "<@id" + condition + ")", id);
        }
        //返回一个后一条数据
        public Boolean get_next_rows(String id)
        {
            return get_next_rows(id, null);
        }
        public Boolean get_next_rows(String id, String condition)
        {
            if (!String.IsNullOrEmpty(condition))
            {
                condition = " and " + condition;
            }
            return get_around_rows(prikey + "=(select min(" + prikey + ") from " + tablename + " where " + prikey + ">@id" + condition + ")", id);
        }
        //id作为参数传给前后一条数据的查询
        private Boolean get_around_rows(String where, String id)
        {
            DbParameter param = cmd.CreateParameter();
            param.ParameterName = "@id";
            param.Value = id;
            // The parameter lives on the shared cmd, so the finally below removes it even when the
            // query throws.
            cmd.Parameters.Add(param);
            try
            {
                return this.where(where).query().for_in_rows();
            }
            finally
            {
                cmd.Parameters.Remove(param);
            }
        }
        public virtual Boolean get_around_desc(String sortkey)
        {
            return true;
        }

        public Int64 pagemin = 0;
        public Int64 pagemax = 0;
        public int offset = 0;
        public Boolean page_param_reset = false;

        //获取分页参数
        protected SqlHelper get_page_param()
        {
            // A reset ignores the request values and returns to page 1 with no saved range; offset
            // keeps its current value.
            if (page_param_reset)
            {
                pagemax = 0;
                pagemin = 0;
                curpage = 1;
                return this;
            }
            if (!String.IsNullOrEmpty(this["curpage"]))
            {
                // The requested page is clamped to 1..max(totalpage, 1), so get_total_rows must
                // have run first.
                curpage = System.Convert.ToInt32(this["curpage"]);
                if (curpage <= 1)
                {
                    curpage = 1;
                }
                if (curpage >= totalpage)
                {
                    curpage = Math.Max(totalpage, 1);
                }
            }
            if (!String.IsNullOrEmpty(this["page_param"]))
            {
                // page_param holds "pagemin_pagemax_frompage", e.g. "120_111_1" with curpage 3 and
                // pagesize 10 gives offset 20; without page_param offset keeps its current value.
                String[] param_array = this["page_param"].Split('_');
                pagemin = System.Convert.ToInt64(param_array[0]);
                pagemax = System.Convert.ToInt64(param_array[1]);
                int from_curpage = System.Convert.ToInt32(param_array[2]);
                offset = (curpage - from_curpage) * pagesize;
            }
            return this;
        }
        protected SqlHelper set_page_param()
        {
            // Written in the format get_page_param parses on the next request.
            page_param = pagemin + "_" + pagemax + "_" + curpage;
            return this;
        }
        public SqlHelper data_table_sort(String sort)
        {
            DataView dataview = new DataView(datatable);
            dataview.Sort = sort;
            // The sorted copy replaces datatable; resultcount and for_in_idx are left as they
            // were.
            datatable = dataview.ToTable();
            return this;
        }
        public SqlHelper toDict(int key, int idx)
        {
            foreach (DataRow dr in datatable.Rows)
            {
                // Later rows with the same key overwrite earlier ones.
                dict[System.Convert.ToString(dr[key])] = System.Convert.ToString(dr[idx]);
            }
            return this;
        }
        public int resultcount = 0;
        public int for_in_idx = 0;
        public Boolean for_in_rows()
        {
            // Past the last row the cursor returns to 0 along with false, so a while loop over
            // for_in_rows can run again without a reset.
            if (for_in_idx >= resultcount)
            {
                for_in_idx = 0;
                return false;
            }
            DataRow dr = datatable.Rows[for_in_idx++];
            foreach (DataColumn field in datatable.Columns)
            {
                // Each row's columns overwrite the dictionary values left by the previous row.
                keyvalue(field.ColumnName, dr[field.ColumnName]);
            }
            return true;
        }
        public Boolean for_in_rows(int idx)
        {
            for_in_idx = idx;
            return for_in_rows();
        }
        public virtual SqlHelper Factory(String identity)
        {
            return this;
        }
        public override String gettype(String field)
        {
            // Reads from the last result, so a query must have run and the column must exist in
            // it.
            return datatable.Columns[field].DataType.Name;
        }
        public enum JsonFormat { //格式化类型
            obj = 1, arr = 2
        };
        public String toJson()
        {
            return toJson(0);
        }
        public String toJson(int idx)
        {
            return toJson(idx, JsonFormat.obj);
        }
        public String toJson(int idx, JsonFormat jsonformat)
        {
            String tjson = "";
            switch (jsonformat)
            {
                case JsonFormat.arr:
                    tjson = datatable.toArray(idx);
                    break;

                default:
                    tjson = datatable.toObject(idx);
                    break;
            }
            // Wraps the serialized rows with the paging state; keys and page_param are
            // single-quoted.
            return "{'data':" + tjson + ",'totalrows':" + totalrows + ",'resultcount':" + resultcount + ",'page_param':'" + page_param + "','curpage':" + curpage + ",'totalpage':" + totalpage + "}";
        }
        //创建数据库
        public virtual SqlHelper createDataBase()
        {
            return this;
        }
        //=============定义表字段=============
        public SqlHelper tableField(params String[] fieldInfo)
        {
            // Expects sql ending in "()" from createTable or alterTable, e.g. "create table if not
            // exists t()" with "id integer", "name text" becomes "create table if not exists t(id
            // integer,name text)".
            sql = sql.Replace(")", "," + String.Join(",", fieldInfo) + ")").Replace("(,", "(");
            return this;
        }
        //=============创建表=============
        public virtual SqlHelper createTable()
        {
            sql = "create table if not exists " + tablename + "()";
            return this;
        }
        //=============ALTER表=============
        public virtual SqlHelper alterTable()
        {
            // The "()" is filled by tableField; SqlLiteHelper.submit splits the result into one
            // statement per column.
            sql = "alter table " + tablename + "()";
            return this;
        }
        //=============删除表=============
        public SqlHelper dropTable()
        {
            sql = "drop table " + tablename;
            return this;
        }
        //=============创建索引=============
        public SqlHelper createIndex(String idxname, String idxfield)
        {
            sql = "CREATE INDEX " + idxname + " ON " + tablename + "(" + idxfield + ")";
            return this;
        }
        //=============创建唯一约束=============
        public SqlHelper createIndexUnique(String idxname, String idxfield)
        {
            sql = "CREATE UNIQUE INDEX " + idxname + " ON " + tablename + "(" + idxfield + ")";
            return this;
        }
    }
}
