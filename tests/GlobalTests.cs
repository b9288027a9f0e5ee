/*
 * Checks the Phosphor.Global4 helpers: JSON built from DataTables and dictionaries, the four
 * LiXiJiSuan repayment schedules and their argument checks, IP address conversion, and the
 * hardware fingerprint and connection check. The last two are judged against this machine's own
 * network interfaces.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using Phosphor.Global4;
using Xunit;

public class GlobalTests
{
    [Fact]
    public void JsonExtend_writes_objects_arrays_and_rows()
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("id", typeof(int));
        dt.Columns.Add("title");
        dt.Rows.Add(1, "a\"b\\");
        dt.Rows.Add(2, "c");
        Assert.Equal("\"x\",\"y\"", JsonExtend.toString(new object[] { "x", "y" }));
        // Values are escaped as by ReplaceDoubleQuotes, with the quote becoming &#34; and the
        // backslash doubled. Column 0 gives the key and the other columns form the array.
        Assert.Equal("{\"1\":[\"a&#34;b\\\\\"],\"2\":[\"c\"]}", dt.toObject(0));
        Assert.Equal("[[\"a&#34;b\\\\\"],[\"c\"]]", dt.toArray(0));
        Assert.Equal("[{\"id\":\"1\",\"title\":\"a&#34;b\\\\\"},{\"id\":\"2\",\"title\":\"c\"}]", JsonExtend.toKeyValue(dt));
        Assert.Equal("{\"1\":\"a&#34;b\\\\\",\"2\":\"c\"}", JsonExtend.toObject(dt, 0, 1));
        Assert.Equal("{\"k\":\"v&#34;\"}", JsonExtend.toKeyValue(new Dictionary<string, object> { { "k", "v\"" } }));
        Assert.Equal("{\"id\":\"2\",\"title\":\"c\"}", JsonExtend.toKeyValue(dt, 1));
        // Row index 2 is past the two rows and gives an empty object.
        Assert.Equal("{}", JsonExtend.toKeyValue(dt, 2));
        Assert.Equal("[\"2\",\"c\"]", JsonExtend.toArrayRow(dt, 1));
        Assert.Equal("{\"k\":\"v&#34;\"}", JsonExtend.toObject(new Dictionary<string, string> { { "k", "v\"" } }));
    }

    private static List<double[]> Run(Action<LiXiJiSuan> mode, List<DateTime> dates)
    {
        // The expected rows below show what these arguments produce: interest-first pays 120 a
        // month, and the one-time mode pays 1440 interest on 12000.
        LiXiJiSuan calc = new LiXiJiSuan(12000, 12, 12, 20240115UL);
        List<double[]> rows = new List<double[]>();
        // Records each payment as period, amount, principal and interest, with its date in a
        // separate list.
        calc.yuehuankuan = (q, amount, principal, interest, day) => { rows.Add(new[] { q, amount, principal, interest }); dates.Add(day); };
        mode(calc);
        return rows;
    }

    [Fact]
    public void LiXiJiSuan_four_modes_pay_back_the_loan()
    {
        List<DateTime> dates = new List<DateTime>();
        foreach (Action<LiXiJiSuan> mode in new Action<LiXiJiSuan>[] { c => c.dengebenxi(), c => c.dengebenjin(), c => c.xianxihouben(), c => c.yicibenxi() })
        {
            dates.Clear();
            List<double[]> rows = Run(mode, dates);
            double principal = 0;
            foreach (double[] r in rows)
            {
                // Each amount must equal principal plus interest to three decimal places.
                Assert.Equal(r[1], r[2] + r[3], 3);
                Assert.True(r[3] >= 0);
                principal += r[2];
            }
            Assert.Equal(12000, principal, 1);
            // Every mode ends on 2025-01-15, twelve months after the start.
            Assert.Equal(new DateTime(2025, 1, 15), dates[dates.Count - 1]);
        }
        List<double[]> once = Run(c => c.yicibenxi(), dates);
        Assert.Equal(new[] { 1, 13440, 12000, 1440.0 }, once[0]);
        dates.Clear();
        List<double[]> interestFirst = Run(c => c.xianxihouben(), dates);
        Assert.Equal(new[] { 1, 120, 0, 120.0 }, interestFirst[0]);
        Assert.Equal(new[] { 12, 12120, 12000, 120.0 }, interestFirst[11]);
        Assert.Equal(new DateTime(2024, 2, 15), dates[0]);
    }

    [Fact]
    public void LiXiJiSuan_refuses_non_positive_arguments()
    {
        Assert.Throws<Exception>(() => new LiXiJiSuan(0, 12, 12, DateTime.Today));
        Assert.Throws<Exception>(() => new LiXiJiSuan(100, 0, 12, DateTime.Today));
        Assert.Throws<Exception>(() => new LiXiJiSuan(100, 12, 0, DateTime.Today));
    }

    [Fact]
    public void IpSwitch_converts_both_ways()
    {
        Assert.Equal(3232235777u, IpSwitch.convert("192.168.1.1"));
        Assert.Equal("192.168.1.1", IpSwitch.convert(3232235777u));
        // The long overload: 167772415 is 0x0A0000FF, which gives 10.0.0.255.
        Assert.Equal("10.0.0.255", IpSwitch.convert(167772415L));
    }

    /// <summary>
    /// Interfaces that are up, are not loopback and have an address. Both hardware tests compare
    /// against this list.
    /// </summary>
    private static readonly NetworkInterface[] up = NetworkInterface.GetAllNetworkInterfaces()
        .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback && n.GetIPProperties().UnicastAddresses.Count > 0).ToArray();

    [Fact]
    public void GetHardWareID_gives_this_machines_fingerprint()
    {
        string id = GetHardWareID.regencrypt();
        Assert.Matches("^[0-9a-f]{32}$", id);
        Assert.Equal(id, GetHardWareID.regencrypt());
        // The fingerprint must differ from Md532 of empty input only when such an interface has a
        // nonzero MAC.
        if (up.Any(n => n.GetPhysicalAddress().GetAddressBytes().Any(b => b != 0)))
            Assert.NotEqual(Encrypt.Md532(""), id);
    }

    [Fact]
    public void NetExtend_isconn_sees_this_machines_interfaces()
    {
        // isconn must agree with whether that list has any entries.
        Assert.Equal(up.Length > 0, NetExtend.isconn());
    }
}
