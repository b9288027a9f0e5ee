/*
 * Tests the DataBaseHelper table classes against the shared database.db: creating the file,
 * storing, updating, deleting, paging forward, back and past the end, and the play list held in
 * memory. Articles(n) drops the article table and refills it with ids 1 to n titled t1 to tn, so
 * each test starts from a known state. Helpers are mostly replaced after each statement, so values
 * set on one cannot leak into the next check.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DataBaseHelper;
using Xunit;

// The table classes share one file beside the program, so these tests run in one class, one after another.
public class DataBaseHelperTests
{
    /// <summary>
    /// The path is joined with a backslash, so it takes the Windows form.
    /// </summary>
    private static readonly string dbfile = Application.StartupPath + @"\database.db";

    private static ArticleList Articles(int count)
    {
        ArticleList articles = new ArticleList();
        articles.createDataBase();
        // Dropping throws when the table does not exist yet. The error is ignored so a first run
        // still works.
        try { articles.dropTable().submit(); } catch { }
        articles = new ArticleList();
        articles.createTable().submit();
        for (int id = 1; id <= count; id++)
        {
            articles.keyvalue("id", id).keyvalue("title", "t" + id);
            articles.append().submit();
        }
        // A new instance is returned, free of the values set while inserting.
        return new ArticleList();
    }

    [Fact]
    public void createDataBase_creates_the_file_only_when_absent()
    {
        // File.Delete does nothing when the file is absent, so this also works in a clean folder.
        File.Delete(dbfile);
        new UpdateConfig().createDataBase();
        Assert.True(File.Exists(dbfile));
        UpdateConfig config = new UpdateConfig();
        config.createTable().submit();
        config.keyvalue("item", "kept");
        config.append().submit();
        // A second createDataBase on an existing file must leave it alone, so the row stored
        // before is still there.
        new UpdateConfig().createDataBase();
        Assert.Equal("kept", new UpdateConfig().get_first_cell("select item from updateconfig"));
    }

    [Fact]
    public void ArticleList_stores_reads_and_pages()
    {
        Articles(25);
        ArticleList articles = new ArticleList();
        Assert.Equal("25", articles.select("count(*)").get_first_cell());
        articles.keyvalue("title", "third");
        articles.update().where("id=3").submit();
        articles = new ArticleList();
        Assert.Equal("third", articles.select("title").where("id=3").get_first_cell());
        articles.delete().where("id=25").submit();
        Assert.False(articles.select().where("id=25").isexist());
        Assert.True(articles.select().where("id>20").isexist());
        // 25 rows less the deleted id 25 leaves 24.
        Assert.Equal(24, articles.select().get_total_rows().totalrows);
        // The previous row before id 10 is the one with the next lower id, 9.
        Assert.True(articles.select().get_prev_rows("10"));
        Assert.Equal("9", articles["id"]);
        // The second argument adds a condition: from 20, the next row with id<22 is 21.
        Assert.True(new ArticleList().select().get_next_rows("20", "id<22"));
        // Id 24 is now the highest, so there is no next row.
        Assert.False(new ArticleList().select().get_next_rows("24"));
        articles = new ArticleList();
        // toDict keys by column 0 and stores column 1, so the indexer then gives the title stored
        // for id 3.
        articles.select("id, title").where("id<4").orderby("id desc").query().toDict(0, 1);
        Assert.Equal("third", articles["3"]);
        // Ids 1 and 2 have different titles, so grouping by title gives two rows.
        Assert.Equal("2", articles.select("count(*)").where("id<3").groupby("title").query().datatable.Rows.Count.ToString());
        // With one row per page in descending id order, the first page holds 24 alone.
        Assert.StartsWith("{'data':{\"24\":[\"t24\"]", new ArticleList().select().get_page_desc("id", 1).toJson());
        articles.createIndexUnique("ix_title", "title").submit();
        articles = new ArticleList();
        articles.keyvalue("id", 99).keyvalue("title", "t1");
        // Title t1 already exists, so the unique index refuses the insert even with the new id 99.
        Assert.Throws<Exception>(() => articles.append().submit());
        new ArticleList().createIndex("ix_id", "id").submit();
        new ArticleList().dropTable().submit();
        // After the drop, selecting from the missing table throws.
        Assert.Throws<Exception>(() => new ArticleList().select().query());
    }

    internal static string Ids(Phosphor.Dal4.SqlHelper page)
    {
        string ids = "";
        foreach (System.Data.DataRow dr in page.datatable.Rows) ids += dr["id"] + ",";
        return ids;
    }

    /// <summary>
    /// curpage and page_param are set as ordinary values before select. The paging call reads the
    /// wanted page and the state left by an earlier page from them.
    /// </summary>
    private static ArticleList Page(int curpage, string page_param, Func<ArticleList, ArticleList> paging)
    {
        ArticleList page = new ArticleList();
        page.keyvalue("curpage", curpage).keyvalue("page_param", page_param);
        page.select();
        return paging(page);
    }

    [Fact]
    public void paging_goes_forward_jumps_and_comes_back()
    {
        Articles(25);
        Func<ArticleList, ArticleList> desc = p => (ArticleList)p.get_page_desc("id");
        ArticleList first = Page(1, "", desc);
        // Ten rows per page by default: 25 rows make three pages, and the first page holds 25 down
        // to 16.
        Assert.Equal("25,24,23,22,21,20,19,18,17,16,", Ids(first));
        Assert.Equal(3, first.totalpage);
        ArticleList second = Page(2, first.page_param, desc);
        Assert.Equal("15,14,13,12,11,10,9,8,7,6,", Ids(second));
        ArticleList third = Page(3, first.page_param, desc);
        Assert.Equal("5,4,3,2,1,", Ids(third));
        // Going back to page 2 from page 3's state gives the same rows as stepping forward.
        Assert.Equal("15,14,13,12,11,10,9,8,7,6,", Ids(Page(2, third.page_param, desc)));
        // Page 9 is past the end and gives the last page, 5 to 1.
        Assert.Equal("5,4,3,2,1,", Ids(Page(9, second.page_param, desc)));

        Func<ArticleList, ArticleList> asc = p => (ArticleList)p.get_page_asc("id");
        ArticleList up = Page(1, "", asc);
        Assert.Equal("1,2,3,4,5,6,7,8,9,10,", Ids(up));
        Assert.Equal("21,22,23,24,25,", Ids(Page(3, up.page_param, asc)));
        Assert.Equal("11,12,13,14,15,16,17,18,19,20,", Ids(Page(2, Page(3, up.page_param, asc).page_param, asc)));
        // get_page_custom takes the whole order clause. With empty state, page 2 still holds the
        // second ten ids.
        Assert.Equal("15,14,13,12,11,10,9,8,7,6,", Ids(Page(2, "", p => (ArticleList)p.get_page_custom("id desc"))));
    }

    [Fact]
    public void ArticlePagination_rebuilds_its_table_empty()
    {
        ArticlePagination pages = new ArticlePagination();
        pages.createDataBase();
        try { pages.dropTable().submit(); } catch { }
        pages = new ArticlePagination();
        pages.createTable().submit();
        pages.keyvalue("page", 1).keyvalue("matter", "m");
        pages.append().submit();
        Assert.Equal("1", pages.get_first_cell("select count(*) from article_pagination"));
        pages = new ArticlePagination();
        // createTable on the table that already has a row leaves it empty, as the count of 0 below
        // shows.
        pages.createTable().submit();
        Assert.Equal("0", pages.get_first_cell("select count(*) from article_pagination"));
    }

    [Fact]
    public void ArticlePlayerList_keeps_the_play_list_in_memory()
    {
        ArticlePlayerList list = new ArticlePlayerList();
        // No submit is needed here, because the list lives only in memory.
        list.createTable();
        foreach (string matter in new[] { "a", "b", "c" })
        {
            list.keyvalue("matter", matter).keyvalue("isdown", "0").keyvalue("page", "1").keyvalue("startpoint", "0").keyvalue("length", "9");
            list.append().submit();
        }
        Assert.True(list.where("matter='b'").get_first_rows());
        // Ids are given from 1 in append order, so b gets 2.
        Assert.Equal("2", list["id"]);
        list.keyvalue("isdown", "1");
        list.update().where("id=2").submit();
        Assert.Equal(1, list.where("isdown=1").query().resultcount);
        // Moves over the rows of the last query. The first and only one is b, marked isdown=1.
        Assert.True(list.for_in_rows());
        Assert.Equal("b", list["matter"]);
        // Only c has isdown 0 and an id above 1.
        Assert.Equal("3", list.where("isdown=0 and id>1").query().datatable.Rows[0]["id"].ToString());
    }

    [Fact]
    public void SoftConfig_ensures_its_table_and_keeps_settings()
    {
        new SoftConfig().createDataBase();
        SoftConfig config = new SoftConfig();
        // Right after the drop an append still works. The checks below expect row myid 0 to hold
        // the account, the later fontsize and an autoupdate of 1 that no call here sets.
        config.dropTable().submit();
        config = new SoftConfig();
        config.keyvalue("account", "user");
        config.append().submit();
        config = new SoftConfig();
        config.keyvalue("fontsize", "14");
        config.update().where("myid=0").submit();
        config = new SoftConfig();
        Assert.True(config.select().where("myid=0").get_first_rows());
        Assert.Equal("user", config["account"]);
        Assert.Equal("14", config["fontsize"]);
        Assert.Equal("1", config["autoupdate"]);
    }

    [Fact]
    public void UpdateConfig_stores_items_with_values_and_summary()
    {
        UpdateConfig config = new UpdateConfig();
        config.createDataBase();
        try { config.dropTable().submit(); } catch { }
        config.createTable().submit();
        config.keyvalue("item", "version").keyvalue("value1", "1.10").keyvalue("value2", "007").keyvalue("value3", "y").keyvalue("summary", "notes");
        config.append().submit();
        config = new UpdateConfig();
        Assert.True(config.select().where("item='version'").get_first_rows());
        // Values come back as the text given, keeping 1.10 and the leading zeros of 007.
        Assert.Equal("1.10|007|y|notes", config["value1"] + "|" + config["value2"] + "|" + config["value3"] + "|" + config["summary"]);
    }
}
