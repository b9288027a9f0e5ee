/*
 * Integration tests for the SMS, IP-location and mail helpers, whose network calls the static
 * constructor sends through a local HTTP proxy on port 8880. Each helper's result is checked
 * against what the receiving side records under the record folder: the last line of sms.log for
 * SMS sends, one file per message in the mail folder, and one line per connection in pop3.log.
 * Message texts carry a fresh GUID, so a match can only come from this run's send.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Phosphor.Global4;
using Phosphor.Global4.SmsHelper;
using Xunit;

// Runs against the stand-ins of stubs/server.py (started by .ci/run), reached through the proxy setting.
public class OutsideTests
{
    /// <summary>
    /// Folder where the receiving side writes its records; every check about a delivered message
    /// reads from here.
    /// </summary>
    private const string record = "/tmp/phosphor-stubs";

    static OutsideTests()
    {
        // Setting the default proxy in the static constructor puts it in place before any test's
        // first request, so requests that use WebRequest's default proxy reach the local port.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:8880");
    }

    private static string LastSms()
    {
        // Only the last line is read, so each send has to be checked before the next one appends
        // another line.
        return File.ReadAllLines(Path.Combine(record, "sms.log")).Last();
    }

    [Fact]
    public void SmsExtend_sends_through_the_gateways()
    {
        // The Chinese characters and the ampersand exercise the encoding of non-ASCII and reserved
        // characters, and the GUID ties the log line to this send.
        string text = "你好 & " + Guid.NewGuid().ToString("N");
        SmsExtend sms = new SmsExtend("http://http.c123.com/tx/");
        sms.keyvalue("uid", "demo").keyvalue("pwd", "demo-pwd").keyvalue("mobile", "13800000001").keyvalue("content", text);
        Assert.Equal("1", sms.Send());
        Assert.Equal("c123\tdemo\t13800000001\t" + text, LastSms());
        // The second send on the same object is expected to log only the new content, so setting
        // an existing key again has to replace its value.
        sms.keyvalue("content", text + "2");
        Assert.Equal("1", sms.Send());
        Assert.Equal("c123\tdemo\t13800000001\t" + text + "2", LastSms());
        // The direct gateway methods take uid, password, mobile and content as arguments, so the
        // constructor's URL can be null here.
        Assert.Equal("1", new SmsExtend(null).HttpC123Com("demo", "demo-pwd", "13800000002", text));
        Assert.Equal("c123\tdemo\t13800000002\t" + text, LastSms());
        Assert.Equal("1", new SmsExtend(null).Mb345Com("demo", "demo-pwd", "13800000003", text));
        Assert.Equal("mb345.com\tdemo\t13800000003\t" + text, LastSms());
        // A wrong password is expected to come back as the result "-1" rather than as an
        // exception.
        Assert.Equal("-1", new SmsExtend(null).Mb345Com("demo", "wrong", "13800000003", text));
    }

    [Fact]
    public void SmsHelper_sends_queries_balance_and_receives()
    {
        string text = "内容 " + Guid.NewGuid().ToString("N");
        Assert.Equal("1", new HttpC123Com { Account = "demo", Pwd = "demo-pwd", MobiPhone = "13800000004", Matter = text }.Send());
        Assert.Equal("c123\tdemo\t13800000004\t" + text, LastSms());

        InoLinkCom ino = new InoLinkCom { Account = "demo", Pwd = "demo-pwd", MobiPhone = "13800000005", Matter = text };
        // The balance is read before and after one send and has to drop by exactly one; for
        // example, 10 before gives 9 after.
        int balance = int.Parse(ino.QueryBalance());
        Assert.Equal("1", ino.Send());
        Assert.Equal("inolink.com\tdemo\t13800000005\t" + text, LastSms());
        Assert.Equal(balance - 1, int.Parse(ino.QueryBalance()));
        // The first Receive has to return a mobile,content entry for the message just sent, and
        // the second no longer holds it, so a receive consumes what it returns.
        Assert.Contains("13800000005," + text, ino.Receive());
        Assert.DoesNotContain(text, ino.Receive());
    }

    [Fact]
    public void SmsHelper_refuses_empty_mobile_content_and_url()
    {
        // InoLinkCom with content but no mobile fails on the mobile, HttpC123Com with a mobile but
        // no content fails on the content, and QueryBalance with no URL set fails on the URL.
        Exception e = Assert.Throws<Exception>(() => new InoLinkCom { Matter = "x" }.Send());
        Assert.Equal("手机号码不能为空！", e.Message);
        e = Assert.Throws<Exception>(() => new HttpC123Com { MobiPhone = "13800000006" }.Send());
        Assert.Equal("内容不能为空！", e.Message);
        e = Assert.Throws<Exception>(() => new HttpC123Com().QueryBalance());
        Assert.Equal("请求的URL不能为空！", e.Message);
    }

    [Fact]
    public void IpSwitch_location_asks_the_service()
    {
        // Each expected value is the whole XML element the location service answers with, so
        // location has to pass the response back unchanged.
        Assert.Equal("<location>loopback (this machine)</location>", IpSwitch.location("127.0.0.1"));
        Assert.Equal("<location>private network 192.168.0.0/16</location>", IpSwitch.location("192.168.3.4"));
        Assert.Equal("<location>public network 8.0.0.0/8</location>", IpSwitch.location("8.8.4.4"));
    }

    [Fact]
    public void MailExtend_sends_and_connects_to_pop3()
    {
        string folder = Path.Combine(record, "mail");
        // Counting files before and after proves exactly one message arrived, because the send
        // with an empty sender has to throw and add nothing.
        int before = Directory.GetFiles(folder).Length;
        string subject = "Report " + Guid.NewGuid().ToString("N");
        new MailExtend("a@example.org", "b@example.org", subject, "Body text") { Signature = "Sig", smtpHost = "127.0.0.1" }.Send();
        Exception e = Assert.Throws<Exception>(() => new MailExtend("", "b@example.org", subject, "none") { smtpHost = "127.0.0.1" }.Send());
        Assert.Equal("邮件发送失败！发件人地址不能为空！", e.Message);
        // The newest message is taken to be the last file in name order.
        string[] mails = Directory.GetFiles(folder).OrderBy(f => f).ToArray();
        Assert.Equal(before + 1, mails.Length);
        string mail = File.ReadAllText(mails.Last());
        Assert.Contains("From: a@example.org", mail);
        Assert.Contains("To: b@example.org", mail);
        Assert.Contains("Subject: " + subject, mail);
        // The body and the signature are expected to be joined by an HTML line break.
        Assert.Contains("Body text<br />Sig", mail);

        string log = Path.Combine(record, "pop3.log");
        // pop3.log may not exist before the first connection, so a missing file counts as zero
        // lines.
        int connections = File.Exists(log) ? File.ReadAllLines(log).Length : 0;
        new MailExtend { pop3host = "127.0.0.1" }.receive();
        // The pause gives the receiving side time to append its log line after receive returns.
        System.Threading.Thread.Sleep(200);
        Assert.Equal(connections + 1, File.ReadAllLines(log).Length);
    }
}
