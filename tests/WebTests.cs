/*
 * Runs HttpRequestHelper, the cookie and session helpers, the JavaScript writers and
 * IpSwitch.useraddress inside a real ASP.NET application domain, with a hand-built request in
 * HttpContext.Current. TestWebHost.Run creates that domain once, by copying the test binaries into
 * a temporary bin folder next to a web.config, and every later call reuses it. TestRequest
 * supplies the query string, an optional form body and header lines, and the response output is
 * captured. Each test compares a single string: the job's return value, a pipe, then the response
 * text, or "error:" and the message when the job throws.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Phosphor.Global4;
using Xunit;

// A request with headers, a form body and a client address, for an ASP.NET application domain.
public class TestRequest : SimpleWorkerRequest
{
    /// <summary>
    /// URL-encoded form body; null makes the request a GET with no body.
    /// </summary>
    private readonly string body;
    /// <summary>
    /// Header lines in "Name: value" form; the line "Remote: ::1" is not sent as a header but
    /// switches the client address.
    /// </summary>
    private readonly string[] headers;

    public TestRequest(string query, string body, string[] headers, TextWriter output) : base("page.aspx", query, output)
    {
        this.body = body;
        this.headers = headers;
    }

    public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
    /// <summary>
    /// Any request without the "Remote: ::1" line reports the fixed private IPv4 address.
    /// </summary>
    public override string GetRemoteAddress() { return Array.Exists(headers, h => h == "Remote: ::1") ? "::1" : "10.1.2.3"; }
    public override byte[] GetPreloadedEntityBody() { return body == null ? null : Encoding.UTF8.GetBytes(body); }
    /// <summary>
    /// GetPreloadedEntityBody already holds the whole body, so ASP.NET has nothing further to read.
    /// </summary>
    public override bool IsEntireEntityBodyIsPreloaded() { return true; }

    public override string GetKnownRequestHeader(int index)
    {
        foreach (string header in headers)
            if (header.StartsWith(GetKnownRequestHeaderName(index) + ": ")) return header.Substring(header.IndexOf(": ") + 2);
        if (body == null) return null;
        return index == HeaderContentType ? "application/x-www-form-urlencoded" : index == HeaderContentLength ? body.Length.ToString() : null;
    }
}

// Runs a job inside an ASP.NET application domain, with HttpContext.Current set for one request and a session.
public class TestWebHost : MarshalByRefObject
{
    /// <summary>
    /// One application host shared by all tests; it is created on the first Run and reused after
    /// that.
    /// </summary>
    private static TestWebHost host;

    public static string Run(string query, string body, string[] headers, Func<string> job)
    {
        if (host == null)
        {
            // A new folder each time the host is created, so files from earlier runs cannot mix
            // in.
            string dir = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            // ASP.NET loads assemblies from bin, so everything in the test output folder,
            // including the library under test, is copied there.
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(file, Path.Combine(dir, "bin", Path.GetFileName(file)));
            // With requestValidationMode 2.0, request validation applies only to pages, so reading
            // a query that holds a script tag from a job does not throw, and the helper's own
            // stripping is what gets tested.
            File.WriteAllText(Path.Combine(dir, "web.config"), "<configuration><system.web><httpRuntime requestValidationMode=\"2.0\" /></system.web></configuration>");
            // The object returned is a proxy into the new domain, which is why the class derives
            // from MarshalByRefObject, and Execute runs inside that domain.
            host = (TestWebHost)ApplicationHost.CreateApplicationHost(typeof(TestWebHost), "/", dir);
        }
        return host.Execute(query, body, headers, job);
    }

    /// <summary>
    /// Builds a new context on every call, so nothing in Request, Response or Session carries over
    /// between runs.
    /// </summary>
    public string Execute(string query, string body, string[] headers, Func<string> job)
    {
        StringWriter output = new StringWriter();
        HttpContext.Current = new HttpContext(new TestRequest(query, body, headers, output));
        // Attaches an empty in-process session so that Session and SessionHelper have a store;
        // without it HttpContext.Current.Session would be null.
        SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        try
        {
            string result = job();
            // Flushing moves buffered output, such as hidden inputs and script tags, into the
            // StringWriter before it is read.
            HttpContext.Current.Response.Flush();
            return result + "|" + output;
        }
        catch (Exception e)
        {
            // Only the message is kept, so tests compare the exception text directly.
            return "error:" + e.Message;
        }
    }
}

public class WebTests
{
    /// <summary>
    /// Empty header list for requests that need no headers.
    /// </summary>
    private static readonly string[] none = new string[0];

    /// <summary>
    /// Renders the helper's fields in fieldlist order as key=value; pairs; for example, fields a
    /// and b give "a=1;b=2;".
    /// </summary>
    private static string Fields(HttpRequestHelper helper)
    {
        string text = "";
        foreach (string key in helper.fieldlist) text += key + "=" + helper[key] + ";";
        return text;
    }

    [Fact]
    public void request_reads_form_and_query_and_strips_script()
    {
        // Form fields come first, then query fields; b loses its script element, action is left
        // out, and page_param comes back empty even though the query sets it to 3.
        Assert.Equal("f=3;a=1;b=2;page_param=;|", TestWebHost.Run("a=1&b=<script>x</script>2&action=search&page_param=3", "f=3", none, () => Fields(new HttpRequestHelper().request())));
        // Naming keys limits the result to those keys.
        Assert.Equal("a=1;|", TestWebHost.Run("a=1&b=2", null, none, () => Fields(new HttpRequestHelper().request("a"))));
    }

    [Fact]
    public void request_refuses_foreign_sources_and_wrong_signs()
    {
        string[] outside = { "Referer: http://evil.test/x" };
        string[] inside = { "Referer: http://www.example.org/x" };
        // A Referer whose host is outside the allowed domain fails with or without a leading dot
        // in sourceverify, and the message ends with that host.
        Assert.Equal("error:来源认证失败！evil.test", TestWebHost.Run("a=1", null, outside, () => Fields(new HttpRequestHelper { sourceverify = ".example.org" }.request())));
        Assert.Equal("error:来源认证失败！evil.test", TestWebHost.Run("a=1", null, outside, () => Fields(new HttpRequestHelper { sourceverify = "example.org" }.request())));
        Assert.Equal("a=1;|", TestWebHost.Run("a=1", null, inside, () => Fields(new HttpRequestHelper { sourceverify = ".example.org" }.request())));
        Assert.Equal("a=1;|", TestWebHost.Run("a=1", null, inside, () => Fields(new HttpRequestHelper { sourceverify = "example.org" }.request())));

        // The client builds the expected sign from the same key and fields, while the query lists
        // them in the other order, so the sign cannot depend on parameter order.
        HttpRequestHelper client = new HttpRequestHelper { secretkey = "k" };
        client.keyvalue("a", "1").keyvalue("b", "2");
        string query = "b=2&a=1&sign=" + client.sign();
        // A valid sign lets the request through despite a foreign Referer, and sign itself stays
        // in the fields.
        Assert.Equal("b=2;a=1;sign=" + client.sign() + ";|", TestWebHost.Run(query, null, outside, () => Fields(new HttpRequestHelper { secretkey = "k", sourceverify = "example.org" }.request())));
        // Changing a value after signing has to fail verification.
        Assert.Equal("error:签名验证失败！", TestWebHost.Run(query.Replace("a=1", "a=9"), null, none, () => Fields(new HttpRequestHelper { secretkey = "k" }.request())));
        // The sign is still checked when only a is requested.
        Assert.Equal("error:签名验证失败！", TestWebHost.Run("a=1&sign=bad", null, outside, () => Fields(new HttpRequestHelper { secretkey = "k", sourceverify = "example.org" }.request("a"))));
    }

    [Fact]
    public void cookie_session_and_hidden_inputs()
    {
        string[] cookies = { "Cookie: c1=v%201; c2=two" };
        // Cookie values come back URL-decoded, with %20 becoming a space.
        Assert.Equal("c1=v 1;c2=two;|", TestWebHost.Run("", null, cookies, () => Fields(new HttpRequestHelper().cookie())));
        // A requested cookie that is absent still appears, with an empty value.
        Assert.Equal("c2=two;none=;|", TestWebHost.Run("", null, cookies, () => Fields(new HttpRequestHelper().cookie("c2", "none"))));
        // Session and SessionHelper share one store: a value set through either is read through
        // the other, and a missing key adds nothing to the output.
        Assert.Equal("x=1;y=2;/y=2;/2/1|", TestWebHost.Run("", null, none, () =>
        {
            Session.Set("x", "1");
            SessionHelper.Set("y", "2");
            return Fields(new HttpRequestHelper().session()) + "/" + Fields(new HttpRequestHelper().session("y")) + "/" + Session.Get("y") + "/" + SessionHelper.Get("x") + SessionHelper.Get("none") + Session.Get("none");
        }));
        // Hidden inputs are written to the response, not returned; values are HTML-encoded, so an
        // apostrophe becomes &#39;, and naming b writes only that field.
        Assert.Equal("|<input type='hidden' name='a' value='1' /><input type='hidden' name='b' value='2&#39;' /><input type='hidden' name='b' value='2&#39;' />",
            TestWebHost.Run("a=1&b=2%27", null, none, () =>
            {
                HttpRequestHelper helper = new HttpRequestHelper().request();
                helper.createhiddeninput();
                helper.createhiddeninput("b");
                return "";
            }));
    }

    [Fact]
    public void JavaScript_writes_its_scripts_and_useraddress_reads_the_client()
    {
        string script = "<script type=\"text/javascript\">";
        // Each JavaScript call writes one script element; alert escapes text for a single-quoted
        // literal, so it's becomes it\'s, a newline becomes \n and each backslash is doubled.
        Assert.Equal("167838211|" + script + "alert('it\\'s\\nok')</script>" + script + @"alert('C:\\new\\table\\')</script>" + script + "location.href='/x'</script>" + script + "window.close();</script>"
            + script + "if(SexyLightbox) { SexyLightbox.close(); }</script>" + script + "if(parent.SexyLightbox) { parent.SexyLightbox.close(); }</script>"
            + script + "window.returnValue=true</script>" + script + "window.returnValue={}</script>" + script + "history.back(-1);</script>",
            TestWebHost.Run("", null, none, () =>
            {
                JavaScript.alert("it's\nok");
                JavaScript.alert(@"C:\new\table\");
                JavaScript.location("/x");
                JavaScript.close();
                JavaScript.lightboxclose();
                JavaScript.parentlightboxclose();
                JavaScript.returnValue();
                JavaScript.returnValue("{}");
                JavaScript.back();
                return IpSwitch.useraddress().ToString();
            }));
        // With the "Remote: ::1" line the client address is ::1 instead of the private IPv4
        // address, so a different number is expected.
        Assert.Equal("2130706433|", TestWebHost.Run("", null, new[] { "Remote: ::1" }, () => IpSwitch.useraddress().ToString()));
    }
}
