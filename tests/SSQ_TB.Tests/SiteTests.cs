/*
 * Tests that reach a local HTTP server started from sites.py with the data in sites.json. The
 * Sites fixture starts the server once for the test class, makes it the process-wide default web
 * proxy, and kills it on disposal. Pool gives each test a fresh database whose proxy pool holds
 * the server's own address under one type, so both the default proxy and the pooled one point at
 * that server. The tests cover proxy list parsing, united ID paging, how each number collector
 * expands bets and drops proxies on failures, the haoma command, and QZ filling its grid inside a
 * separate AppDomain.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace SSQ_TB.Tests
{
    /// <summary>
    /// 在空闲端口上启动 stubs/sites.py（数据为 stubs/sites.json），并把系统代理指向它
    /// </summary>
    public class Sites : IDisposable
    {
        public int Port;
        private Process process;

        public Sites()
        {
            // Binding to port 0 lets the system pick a free port; the listener is stopped at once
            // so the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The working directory is the test assembly folder, so the relative sites.py and
            // sites.json names resolve there; the port is passed as the last argument.
            ProcessStartInfo info = new ProcessStartInfo("python3", "sites.py sites.json " + this.Port);
            info.WorkingDirectory = Db.Folder;
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            this.process = Process.Start(info);
            // This blocks until the server writes its first line, so no test sends a request
            // before then.
            this.process.StandardOutput.ReadLine();
            // DefaultWebProxy is process-wide, so every WebRequest that sets no proxy of its own
            // goes through the server for the rest of the run.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", this.Port);
        }

        /// <summary>
        /// 新库，代理池里有该类型的一个代理：本替身
        /// </summary>
        public string Pool(string leixing)
        {
            string path = Db.Create();
            // The only row of this type in the new database, so it is the one handed out; its port
            // is the server's.
            new GetProxy().InsertIntoProxy(path, "127.0.0.1", this.Port.ToString(), "2012-10-01 08:00:00", leixing);
            return path;
        }

        public void Dispose()
        {
            // xunit disposes the class fixture after the last test of the class, and the server
            // process is killed then.
            this.process.Kill();
        }
    }

    /// <summary>
    /// The class fixture gives every test in this class the same Sites instance through the
    /// constructor, so the server starts only once.
    /// </summary>
    public class SiteTests : IClassFixture<Sites>
    {
        private Sites sites;

        public SiteTests(Sites sites)
        {
            this.sites = sites;
        }

        private static string Log(string path, string name)
        {
            string log = Path.Combine(Path.GetDirectoryName(path), name);
            // A missing log file reads as "", so Contains checks fail as assertions rather than
            // throwing.
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        [Fact]
        public void PorxyReadsEveryRowOfTheProxyList()
        {
            GetProxy gproxy = new GetProxy();
            gproxy.Porxy();
            Assert.Equal(new string[] { "127.0.0.1" }, gproxy.proxyIp);
            Assert.Equal(new int[] { 8123 }, gproxy.proxyPort);
        }

        [Fact]
        public void UnitedIdsOfTheIssueAreGatheredOnceOverEveryPage()
        {
            SSQUnitedID united = new SSQUnitedID();
            united.path = this.sites.Pool("TaoBao");
            united.issue = "2012001";
            united.leixing = "0";
            Assert.Equal(2, united.HDHMZYS(united.leixing));
            united.GetUnitedId(1);
            united.GetUnitedId(2);
            // Fetching page 1 again adds nothing: the list keeps three distinct IDs in the order
            // first seen.
            united.GetUnitedId(1);
            Assert.Equal(new string[] { "TB2012001A0000000000000001", "TB2012001A0000000000000002", "TB2012001A0000000000000507" }, united.UnitedList);

            // 列表页总是 507：重试几次后放弃，得 0 页、没有 ID
            united.issue = "2012507";
            // For this issue the listing keeps answering 507, so the page count is 0 and fetching
            // page 1 still leaves three IDs.
            Assert.Equal(0, united.HDHMZYS(united.leixing));
            united.GetUnitedId(1);
            Assert.Equal(3, united.UnitedList.Count);
        }

        [Fact]
        public void TaoBaoListingGivesEachBetItsOwnMultipleAnd507DropsTheProxy()
        {
            SSQHaoMa haoma = new SSQHaoMa();
            haoma.path = this.sites.Pool("TaoBao");
            haoma.issue = "2012001";
            haoma.InsertIntoTaoBaoNo("TB2012001A0000000000000001");
            // There are five items but only three distinct objects, so 12345 and 019 are each one
            // entry repeated once per unit of its multiple; the page values show the third entry
            // came from page 2.
            Assert.Equal(new string[] { "12345", "12345", "678", "019", "019" }, haoma.NoList.Select(n => n.haoma));
            Assert.Equal(new string[] { "直选", "组三", "组六" }, haoma.NoList.Distinct().Select(n => n.leixing));
            Assert.Equal(new int[] { 1, 1, 2 }, haoma.NoList.Distinct().Select(n => n.page));

            // A 507 reply adds nothing, writes "(507)" to TaoBao.log and removes the only pooled
            // proxy of the type, leaving a count of 0.
            haoma.InsertIntoTaoBaoNo("TB2012001A0000000000000507");
            Assert.Equal(5, haoma.NoList.Count);
            Assert.Contains("(507)", Log(haoma.path, "TaoBao.log"));
            Assert.Equal(0, haoma.gproxy.SelectProxy(haoma.path, "TaoBao"));
        }

        [Fact]
        public void _360ListingExpandsFuShiPerMultiple()
        {
            _360HaoMa haoma = new _360HaoMa();
            haoma.path = this.sites.Pool("360");
            haoma.issue = "2012001";
            haoma.InsertIntoTaoBaoNo("36001");
            // Nine items come from three distinct entries: one single bet and two that are
            // expanded, each repeated by its multiple.
            Assert.Equal(new string[] { "12345", "12345", "12345", "12345", "12345", "12345", "32345", "32345", "32345" }, haoma.NoList.Select(n => n.haoma));
            Assert.Equal(new string[] { "单式", "复式", "复式" }, haoma.NoList.Distinct().Select(n => n.leixing));

            // 号码很长的复式也全部展开，倍数照样
            haoma.InsertIntoTaoBaoNo("36002");
            // The long entry expands to 400 numbers with multiple 2, adding 800 items to the
            // earlier 9.
            Assert.Equal(9 + 400 * 2, haoma.NoList.Count);
        }

        [Fact]
        public void CaiPiaoBaoListingExpandsInPositionOrderOnce()
        {
            CaiPiaoBaoHaoMa haoma = new CaiPiaoBaoHaoMa();
            haoma.path = this.sites.Pool("CaiPiaoBao");
            haoma.issue = "2012001";
            // GetMulNo gives a multiple of 5, and three distinct entries times 5 give 15 items;
            // asking for cp1001 a second time adds none.
            Assert.Equal(5, haoma.GetMulNo("cp1001"));
            haoma.InsertIntoTaoBaoNo("cp1001");
            haoma.InsertIntoTaoBaoNo("cp1001");
            Assert.Equal(15, haoma.NoList.Count);
            Assert.Equal(new string[] { "12345", "12345", "32345" }, haoma.NoList.Distinct().Select(n => n.haoma));

            // Neither failing ID adds items or is recorded in YiyongUnited, so a later call can
            // retry them. cp404 is logged, and the pool keeps its one proxy.
            haoma.InsertIntoTaoBaoNo("cp404");
            haoma.InsertIntoTaoBaoNo("cp1002");
            Assert.Equal(15, haoma.NoList.Count);
            Assert.DoesNotContain("cp404", haoma.YiyongUnited);
            Assert.DoesNotContain("cp1002", haoma.YiyongUnited);
            Assert.Contains("cp404", Log(haoma.path, "CaiPiaoBao.log"));
            Assert.Equal(1, haoma.gproxy.SelectProxy(haoma.path, "CaiPiaoBao"));

            // cp1500 is the reply that removes the pooled proxy, leaving 0 of the type.
            haoma.InsertIntoTaoBaoNo("cp1500");
            Assert.Equal(0, haoma.gproxy.SelectProxy(haoma.path, "CaiPiaoBao"));
        }

        [Fact]
        public void HaomaCommandStoresEachDistinctEntryOnce()
        {
            string path = this.sites.Pool("CaiPiaoBao");
            string[] lines = Db.Run("haoma", path, "2012001", "CaiPiaoBao", "cp1001");
            // The 15 collected items become 3 rows and 3 printed lines. The two equal cp1001 rows
            // are distinct objects, so both are stored.
            Assert.Equal(3, lines.Length);
            DataTable dt = Db.Query(path, "select [united_id], [号码], [倍投数] from [TaoBaoNo]");
            Assert.Equal(new string[] { "cp1001 12345 5", "cp1001 12345 5", "cp1001 32345 5" }, dt.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
        }

        [Fact]
        public void QZButtonFillsTheGridFromTheWeightsList()
        {
            // QZ 在新的应用程序域里运行，它的配置文件把 qz 设置指向本替身
            string config = Path.Combine(Path.GetDirectoryName(Db.Create()), "SSQ_TB.exe.config");
            File.WriteAllText(config, "<configuration><appSettings><add key=\"qz\" value=\"http://127.0.0.1:" + this.sites.Port + "/my/plwcjq/qz.xml\" /></appSettings></configuration>");
            // ApplicationBase is the test folder so the new domain loads the same assemblies; only
            // its configuration file differs.
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = Db.Folder;
            setup.ConfigurationFile = config;
            AppDomain domain = AppDomain.CreateDomain("QZ", null, setup);
            // The callback runs in the new domain, and the row comes back as a string through
            // SetData and GetData.
            domain.DoCallBack(ClickQZ);
            Assert.Equal("67890 1", domain.GetData("row"));
        }

        private static void ClickQZ()
        {
            QZ qz = new QZ();
            qz.Show();
            // This WinForms timer ticks only while a message loop runs on this thread, such as a
            // modal one started during the click. Every 300 ms it closes each open form except qz,
            // so PerformClick can return.
            Timer timer = new Timer();
            timer.Interval = 300;
            timer.Tick += delegate
            {
                // 关掉“权重列表读取完成！”的消息框
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form != qz)
                    {
                        form.Close();
                    }
                }
            };
            timer.Start();
            ((Button)qz.Controls.Find("hqqz_btn", true)[0]).PerformClick();
            // The timer is stopped once the click returns, so it cannot close forms afterwards.
            timer.Stop();
            DataGridView grid = (DataGridView)qz.Controls.Find("result_dgv", true)[0];
            // Rows[1] is the second grid row; the cells are read by the column names 号码 and 权重.
            AppDomain.CurrentDomain.SetData("row", grid.Rows[1].Cells["号码"].Value + " " + grid.Rows[1].Cells["权重"].Value);
            qz.Close();
        }
    }
}
