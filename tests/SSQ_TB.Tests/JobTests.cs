/*
 * Tests that need no network, each on a fresh database from Db.Create. They cover how the proxy
 * pool orders, counts and deletes entries, reading stored united IDs, the two HaoMaDuiBi
 * comparisons and SameCount, GetPort, the error log line format, and the duibi command run through
 * Db.Run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace SSQ_TB.Tests
{
    public class JobTests
    {
        [Fact]
        public void ProxyPoolGivesOldestOfTypeCountsTypeAndDeletesOneRow()
        {
            string path = Db.Create();
            GetProxy gproxy = new GetProxy();
            // An empty pool gives " : ", and so does a database file that does not exist, without
            // throwing.
            Assert.Equal(" : ", gproxy.MyProxy(path, "TaoBao"));
            Assert.Equal(" : ", gproxy.MyProxy(Path.Combine(Path.GetDirectoryName(path), "无.mdb"), "TaoBao"));
            gproxy.InsertIntoProxy(path, "127.0.0.2", "8002", "2012-10-02 08:00:00", "TaoBao");
            gproxy.InsertIntoProxy(path, "127.0.0.1", "8001", "2012-10-01 08:00:00", "TaoBao");
            gproxy.InsertIntoProxy(path, "127.0.0.3", "8003", "2012-09-01 08:00:00", "360");
            // The earliest insert time of the asked type wins: 8001 (2012-10-01) comes before 8002
            // (2012-10-02). The 360 row is older still but has the wrong type.
            Assert.Equal("127.0.0.1:8001", gproxy.MyProxy(path, "TaoBao"));
            Assert.Equal(2, gproxy.SelectProxy(path, "TaoBao"));
            // Only the named row is deleted, so the next oldest, 8002, comes up and the count
            // drops to 1, while the other type keeps its row.
            gproxy.DeleteProxy(path, "127.0.0.1", "8001", "TaoBao");
            Assert.Equal("127.0.0.2:8002", gproxy.MyProxy(path, "TaoBao"));
            Assert.Equal(1, gproxy.SelectProxy(path, "TaoBao"));
            Assert.Equal(1, gproxy.SelectProxy(path, "360"));
        }

        [Fact]
        public void UnitedIdListReadsStoredIds()
        {
            string path = Db.Create();
            Db.Exec(path, "insert into [United] ([united_id]) values ('A1'), ('B2')");
            SSQUnitedID united = new SSQUnitedID();
            united.path = path;
            DataTable dt = united.UnitedIdList("2012001");
            Assert.Equal(new string[] { "A1", "B2" }, dt.Rows.Cast<DataRow>().Select(r => r["united_id"].ToString()));
        }

        /// <summary>
        /// The database holds four rows, one more (d, 99999) than the in-memory table that the
        /// DuiBi test compares against.
        /// </summary>
        private static string TaoBaoNo()
        {
            string path = Db.Create();
            Db.Exec(path, "insert into [TaoBaoNo] values ('a', '12345', '2', '直选'), ('b', '12345', '13', '直选'), ('c', '12354', '1', '直选'), ('d', '99999', '4', '直选')");
            return path;
        }

        [Fact]
        public void DuiBiTalliesEqualPositionsAsSharesOfAllRows()
        {
            HaoMaDuiBi duibi = new HaoMaDuiBi();
            duibi.path = TaoBaoNo();
            DataTable yuandt = new DataTable();
            yuandt.Columns.Add("united_id");
            yuandt.Columns.Add("号码");
            yuandt.Columns.Add("倍投数");
            yuandt.Columns.Add("类型");
            yuandt.Rows.Add("a", "12345", "2", "直选");
            yuandt.Rows.Add("b", "12345", "13", "直选");
            yuandt.Rows.Add("c", "12354", "1", "直选");
            // Counts come from yuandt, but shares are over the four database rows at path. a and b
            // match 12345 at all five positions, giving 2 (50%), and c (12354) at three, giving 1
            // (25%). For 10000, every row matches only the first digit, giving 3 (75%). The last
            // cell lists the IDs of the exact matches.
            DataTable dt = duibi.DuiBi(new List<string> { "12345", "10000" }, yuandt);
            Assert.Equal(new object[] { "1", "12345", "2【50%】", "0【0%】", "1【25%】", "0【0%】", "0【0%】", "0【0%】", "a b" }, dt.Rows[0].ItemArray);
            Assert.Equal(new object[] { "2", "10000", "0【0%】", "0【0%】", "0【0%】", "0【0%】", "3【75%】", "0【0%】", "" }, dt.Rows[1].ItemArray);

            DataTable dt3 = duibi.DuiBi3(new List<string> { "12345", "12354", "00000" }, yuandt);
            Assert.Equal(new string[] { "15", "01", "00" }, dt3.Rows.Cast<DataRow>().Select(r => r["出现次数"].ToString()));

            // Positions with equal digits are counted: 12345 and 12354 agree in their first three,
            // while 12345 and 54321 share only the middle 3.
            Assert.Equal(3, duibi.SameCount("12345", "12354"));
            Assert.Equal(1, duibi.SameCount("12345", "54321"));
        }

        [Fact]
        public void GetPortDecodesLetters()
        {
            Assert.Equal("1802", new GetProxy().GetPort("crdk"));
        }

        [Fact]
        public void WriteErroAppendsTimedLine()
        {
            string log = Path.Combine(Path.GetDirectoryName(Db.Create()), "TaoBao.log");
            // The line written beforehand shows that the log is appended to, not replaced; the
            // message carries its own leading space because WriteErro adds none.
            File.WriteAllText(log, "旧的一行" + Environment.NewLine);
            new Error().WriteErro(log, " 出错原因:超时");
            string[] lines = File.ReadAllLines(log);
            Assert.Equal(2, lines.Length);
            Assert.Equal("旧的一行", lines[0]);
            Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d 出错原因:超时$"), lines[1]);
        }

        [Fact]
        public void DuibiCommandPrintsBothComparisons()
        {
            string[] lines = Db.Run("duibi", TaoBaoNo(), "12345");
            // The command compares against the whole table, so row d (99999), with no equal
            // position, adds 1【25%】 to the last tally column; the second line is the DuiBi3 row.
            Assert.Equal(new string[] { "1\t12345\t2【50%】\t0【0%】\t1【25%】\t0【0%】\t0【0%】\t1【25%】\ta b", "1\t12345\t15" }, lines);
        }
    }
}
