/*
 * Creates the database and table, reads the row count, appends one row per argument and then
 * prints the first page. SoftConfig gets a row only when none exists.
 */
using System;
using DataBaseHelper;

// 示例：建表，保存命令行给出的标题，输出第一页的JSON和一项软件配置
class Program
{
    static void Main(string[] args)
    {
        ArticleList articles = new ArticleList();
        articles.createDataBase();
        articles.createTable().submit();
        // id为降序主键(不是rowid别名)，由程序给出：接在已有行之后
        articles.select().get_total_rows();
        foreach (string title in args)
        {
            // The prefix increment raises totalrows before use, so with 3 stored rows the first
            // new title gets id 4.
            articles.keyvalue("id", ++articles.totalrows).keyvalue("title", title);
            articles.append().submit();
        }
        articles.select().get_page_desc("id");
        Console.WriteLine(articles.toJson());

        SoftConfig config = new SoftConfig();
        if (!config.select().isexist())
        {
            config.append().submit();
        }
        config.select().get_first_rows();
        Console.WriteLine("autoupdate=" + config["autoupdate"]);
    }
}
