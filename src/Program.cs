/*
 * Runs as a window or as a console job, chosen by the arguments. With no arguments it shows the QZ
 * form. Otherwise args[0] names a job (proxy, united, haoma or duibi), and each job must get
 * enough arguments. Every job takes the database file path as args[1] and prints its results to
 * the console. The tests call this entry point through Db.Run and read those printed lines. A name
 * that is not known, or a wrong argument count, prints the usage line.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows.Forms;

namespace SSQ_TB
{
    static class Program
    {
        /// <summary>
        /// 程序入口：无参数时打开权重列表窗口，否则执行命令
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Application.Run blocks until the QZ form closes, and WinForms needs the STAThread
            // mark on Main for this.
            if (args.Length == 0)
            {
                Application.Run(new QZ());
            }
            else if (args[0] == "proxy" && args.Length == 3)
            {
                //采集代理并存入代理池
                GetProxy gproxy = new GetProxy();
                gproxy.Porxy();
                // proxyIp and proxyPort are read with the same index, so entry i of one list goes
                // with entry i of the other.
                for (int i = 0; i < gproxy.proxyIp.Count; i++)
                {
                    // args[1] is the database path and args[2] the proxy type; each proxy is
                    // stamped with the current time.
                    gproxy.InsertIntoProxy(args[1], gproxy.proxyIp[i], gproxy.proxyPort[i].ToString(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), args[2]);
                }
                // SelectProxy gives the number of pooled proxies of that type, as JobTests shows,
                // so the job ends by printing the pool size.
                Console.WriteLine(gproxy.SelectProxy(args[1], args[2]));
            }
            else if (args[0] == "united" && args.Length == 4)
            {
                //采集合买的UnitedId
                SSQUnitedID united = new SSQUnitedID();
                united.path = args[1];
                united.issue = args[2];
                united.leixing = args[3];
                // HDHMZYS gives the page count, and pages run from 1 up to that count inclusive. A
                // count of 0 fetches nothing; SiteTests shows 0 when the listing keeps answering
                // 507.
                int totalPage = united.HDHMZYS(united.leixing);
                for (int page = 1; page <= totalPage; page++)
                {
                    united.GetUnitedId(page);
                }
                // UnitedList gathers IDs over every page fetched; SiteTests shows that fetching a
                // page again adds no duplicates.
                foreach (string id in united.UnitedList)
                {
                    Console.WriteLine(id);
                }
            }
            else if (args[0] == "haoma" && args.Length >= 4 && Array.IndexOf(new string[] { "TaoBao", "360", "CaiPiaoBao" }, args[3]) >= 0)
            {
                //采集合买号码并存入TaoBaoNo
                dynamic haoma;
                if (args[3] == "TaoBao")
                {
                    haoma = new SSQHaoMa();
                }
                else if (args[3] == "360")
                {
                    haoma = new _360HaoMa();
                }
                else
                {
                    haoma = new CaiPiaoBaoHaoMa();
                }
                haoma.path = args[1];
                haoma.issue = args[2];
                // IDs given after the type are used as they are. For example, "haoma db 2012001
                // CaiPiaoBao cp1001" gives ["cp1001"]. With exactly four arguments the list is
                // empty, and the stored IDs are read instead.
                List<string> ids = new List<string>(args).GetRange(4, args.Length - 4);
                if (ids.Count == 0)
                {
                    SSQUnitedID united = new SSQUnitedID();
                    united.path = args[1];
                    foreach (DataRow row in united.UnitedIdList(args[2]).Rows)
                    {
                        ids.Add(row["united_id"].ToString());
                    }
                }
                foreach (string id in ids)
                {
                    haoma.InsertIntoTaoBaoNo(id);
                }
                // The set uses the entry type's own equality. SiteTests stores two cp1001 rows
                // with equal fields, so separate objects are each kept; only repeats of the same
                // object are dropped.
                HashSet<object> stored = new HashSet<object>();
                // One connection serves every insert and is closed after the loop.
                SQLiteConnection connection = new SQLiteConnection("Data Source=" + args[1]);
                connection.Open();
                foreach (dynamic no in haoma.NoList)
                {
                    //同一对象按倍数重复出现，只存一次
                    if (!stored.Add(no))
                    {
                        continue;
                    }
                    SQLiteCommand cmd = new SQLiteCommand("insert into [TaoBaoNo] ([united_id],[号码],[倍投数],[类型]) values (@united_id,@haoma,@bts,@leixing)", connection);
                    cmd.Parameters.AddWithValue("@united_id", no.UnitedId);
                    cmd.Parameters.AddWithValue("@haoma", no.haoma);
                    cmd.Parameters.AddWithValue("@bts", no.bts);
                    cmd.Parameters.AddWithValue("@leixing", no.leixing);
                    cmd.ExecuteNonQuery();
                    // One tab-separated line is printed per stored row, so the output line count
                    // equals the number of rows inserted.
                    Console.WriteLine(no.UnitedId + "\t" + no.haoma + "\t" + no.bts + "\t" + no.leixing);
                }
                connection.Close();
            }
            else if (args[0] == "duibi" && args.Length >= 3)
            {
                //候选号码与TaoBaoNo对比
                HaoMaDuiBi duibi = new HaoMaDuiBi();
                duibi.path = args[1];
                // Every argument from index 2 on is a candidate number to compare.
                List<string> list1 = new List<string>(args).GetRange(2, args.Length - 2);
                DataTable yuandt = new DataTable();
                // The whole TaoBaoNo table is compared, including rows from every earlier haoma
                // run.
                new SQLiteDataAdapter("select * from [TaoBaoNo]", "Data Source=" + args[1]).Fill(yuandt);
                // The DuiBi rows are printed first, then the DuiBi3 rows, each row's cells joined
                // by tabs.
                foreach (DataTable dt in new DataTable[] { duibi.DuiBi(list1, yuandt), duibi.DuiBi3(list1, yuandt) })
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        Console.WriteLine(string.Join("\t", row.ItemArray));
                    }
                }
            }
            else
            {
                Console.WriteLine("用法: SSQ_TB.exe [proxy DB TYPE | united DB ISSUE CONFIDENTIAL | haoma DB ISSUE TaoBao|360|CaiPiaoBao [ID ...] | duibi DB NUMBER ...]");
            }
        }
    }
}
