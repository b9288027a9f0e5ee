/*
 * Tests the Phosphor.Dal4 helpers on real SQLite files and on in-memory DataTables. Covered are
 * insert and read with dates, column expressions, error messages, next and previous lookups,
 * alterTable, paging and the DataTable-backed helper. Each test works in its own temp file or
 * folder and removes it at the end. Most steps use a fresh helper on the same file, so a check
 * sees only what earlier statements stored and nothing left in a helper's memory.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text.RegularExpressions;
using Phosphor.Dal4;
using Xunit;

// SqlHelper's own paging writes "select top n" (as for Excel); this helper runs it on SQLite as "limit n".
public class TopHelper : SqlHelper
{
    public TopHelper(string path) : base("t")
    {
        // Puts SQLite connection, adapter and command objects into the base class's fields, so the
        // statements it builds run on the file at path.
        conn = new SQLiteConnection();
        connstr = conn.ConnectionString = "Data Source=" + path;
        da = new SQLiteDataAdapter();
        cmd = new SQLiteCommand();
    }
    public override SqlHelper query()
    {
        // Only a statement that starts with "select top n" is changed. "select top 3 * from t
        // order by id desc" becomes "select * from t order by id desc limit 3". Anything else
        // passes unchanged.
        return query(Regex.Replace(sql, @"^select top (\d+)(.*)$", "select$2 limit $1"));
    }
    public override SqlHelper createDataBase()
    {
        // Does nothing and returns the helper so calls can still chain.
        return this;
    }
}

public class Dal4Tests
{
    /// <summary>
    /// Each call gives a new helper on the same file. The wrong-key case below shows that a
    /// different second argument makes reading fail.
    /// </summary>
    private static SqlLiteHelper Log(string dir)
    {
        return new SqlLiteHelper(Path.Combine(dir, "log.db"), "secret", "log");
    }

    [Fact]
    public void SqlHelper_on_SQLite_dates_column_values_and_errors()
    {
        string dir = Path.Combine(Path.GetTempPath(), "dal4-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        SqlLiteHelper log = Log(dir);
        log.createDataBase();
        log.createTable().tableField("id integer primary key", "n integer", "date integer", "time integer").submit();
        log.keyvalue("n", 1);
        // 86400 + 3661 seconds is 1970-01-02 01:01:01 UTC. The date and time columns are expected
        // to hold that instant in local time.
        log.adddt(86400UL + 3661).append().submit();
        Assert.True(log.select().where("id=1").get_first_rows());
        DateTime dt = new DateTime(1970, 1, 2, 1, 1, 1, DateTimeKind.Utc).ToLocalTime();
        // Time is stored as a number, so the expected HHmmss text loses its leading zeros, as
        // 010101 becomes 10101.
        Assert.Equal(dt.ToString("yyyyMMdd") + "|" + dt.ToString("HHmmss").TrimStart('0'), log["date"] + "|" + log["time"]);

        log = Log(dir);
        // columnvalue puts an SQL expression, not a quoted value, on the right of the assignment,
        // so n becomes 1+41.
        log.columnvalue("n", "n+41").update().where("id=1").submit();
        Assert.Equal("42", Log(dir).select("n").get_first_cell());
        // toJson keys each row by its first column, here id 1, and puts the other columns in an
        // array.
        Assert.Contains("\"1\":[\"42\"", Log(dir).select("id, n").query().toJson());

        // A failing statement's message starts with its SQL text and a comma, so the expected
        // prefix shows the full statement that was built.
        Exception e = Assert.Throws<Exception>(() => Log(dir).select("nothing").query());
        Assert.StartsWith("select nothing from log,", e.Message);
        log = Log(dir);
        e = Assert.Throws<Exception>(() => log.delete().where("nothing=1").submit());
        Assert.StartsWith("delete from log where nothing=1,", e.Message);
        e = Assert.Throws<Exception>(() => Log(dir).submit("insert into nosuch values(1)"));
        Assert.StartsWith("insert into nosuch values(1),", e.Message);
        Assert.Throws<Exception>(() => new SqlLiteHelper(Path.Combine(dir, "log.db"), "wrong", "log").select().query());

        SqlLiteHelper codes = new SqlLiteHelper(Path.Combine(dir, "log.db"), "secret", "codes");
        codes.createTable().tableField("code text primary key").submit();
        foreach (string code in new[] { "a1", "b2", "c3" })
        {
            codes.keyvalue("code", code);
            codes.append().submit();
        }
        // Setting prikey makes the next and previous lookups go by code. From a1 the next row is
        // b2, and from c3 the previous row is b2.
        codes.prikey = "code";
        Assert.True(codes.select().get_next_rows("a1"));
        Assert.Equal("b2", codes["code"]);
        Assert.True(codes.select().get_prev_rows("c3"));
        Assert.Equal("b2", codes["code"]);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void alterTable_adds_each_column_on_SQLite()
    {
        string dir = Path.Combine(Path.GetTempPath(), "dal4-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Log(dir).createTable().tableField("id integer primary key").submit();
        // Both fields in one call must become columns, because the insert below fills note and
        // price.
        Log(dir).alterTable().tableField("note text", "price decimal(10,2)").submit();
        SqlLiteHelper log = Log(dir);
        log.keyvalue("id", 1).keyvalue("note", "n").keyvalue("price", 2.5);
        log.append().submit();
        // In SQLite, || joins text, and 2.5 in the decimal(10,2) column reads back as 2.5.
        Assert.Equal("n|2.5", Log(dir).get_first_cell("select note || '|' || price from log"));
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Gives the ids on the fetched page, then the page_param the helper holds afterwards, which is
    /// the state passed on to request another page.
    /// </summary>
    private static string Page(string db, int curpage, string page_param)
    {
        TopHelper page = new TopHelper(db);
        page.keyvalue("curpage", curpage).keyvalue("page_param", page_param);
        page.select().get_page_desc("id", 3);
        return DataBaseHelperTests.Ids(page) + page.page_param;
    }

    [Fact]
    public void top_paging_jumps_over_pages()
    {
        string db = Path.GetTempFileName();
        new TopHelper(db).submit("create table t(id integer primary key)");
        for (int i = 1; i <= 10; i++) new TopHelper(db).submit("insert into t values(" + i + ")");
        // Ten rows at three per page: page 3 in descending order holds 4,3,2, even though the
        // given page_param came from elsewhere, so paging can jump past pages.
        Assert.Equal("4,3,2,2_4_3", Page(db, 3, "8_10_1"));
        // Page 2 holds 7,6,5 whatever page_param was passed in.
        Assert.Equal("7,6,5,5_7_2", Page(db, 2, "1_1_4"));
        File.Delete(db);
    }

    [Fact]
    public void DataTableHelper_runs_the_calls_on_a_DataTable()
    {
        // The helper's Table is a DataTable in memory. Its columns must exist before the first
        // append.
        DataTableHelper helper = new DataTableHelper("memo");
        helper.Table.Columns.Add("id", typeof(int));
        helper.Table.Columns.Add("name");
        for (int i = 1; i <= 3; i++)
        {
            helper.keyvalue("id", i.ToString()).keyvalue("name", "n" + i);
            helper.append().submit();
        }
        Assert.True(helper.where("id=2").get_first_rows());
        helper.keyvalue("name", "changed");
        helper.update().where("id=2").submit();
        // The first 36 characters cover exactly rows 1 and 2 of the data object, so row 2 must
        // show the new name.
        Assert.Equal("{'data':{\"1\":[\"n1\"],\"2\":[\"changed\"]}", helper.where("id<3").query().toJson().Substring(0, 36));
        // resultcount is the row count of the last query, here ids 1 and 2.
        Assert.Equal(2, helper.resultcount);
        Assert.True(helper.select("name").where("id=3").get_first_rows());
        Assert.Equal("n3", helper["name"]);
    }

    [Fact]
    public void DataTableHelper_deletes_the_matching_rows_and_select_clears_the_filter()
    {
        DataTableHelper helper = new DataTableHelper("memo");
        helper.Table.Columns.Add("id", typeof(int));
        for (int i = 1; i <= 4; i++)
        {
            helper.keyvalue("id", i.ToString());
            helper.append().submit();
        }
        helper.keyvalue("id", "2");
        // The update writes the same id back to row 2, so only the delete changes the count: four
        // rows less one leaves three.
        helper.update().where("id=2").submit();
        helper.delete().where("id=4").submit();
        // select with no condition reads every row again, so the id=4 filter used by the delete no
        // longer applies.
        Assert.Equal(3, helper.select().query().resultcount);
        Assert.False(helper.where("id=4").get_first_rows());
    }
}
