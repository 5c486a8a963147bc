/*
 * Collects the numbers of one joint purchase project from a second lottery website into NoList,
 * building page URLs directly from the project id and issue. InsertIntoTaoBaoNo downloads page 1
 * to read the page count and then calls charuhaoma for every page. charuhaoma reads two kinds of
 * rows from escaped JSON text: single entries, and compound entries that are expanded into every
 * five-digit combination. Proxies come from gproxy with type "360"; failures are only written to
 * 360.log beside the database, and no proxy is removed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using System.Data.OleDb;
namespace SSQ_TB
{
    class _360HaoMa
    {
        public List<No> NoList = new List<No>();

        public string issue = "";
        public string path = "";
        public GetProxy gproxy = new GetProxy();

        /// <summary>
        /// Reads the count from the text after "PageCount". For data containing PageCount":"3", the
        /// seven characters after the marker begin ":"3", and splitting them on the quote gives "",
        /// ":", "3", and so on; element 2 is 3. Without the marker, one page is assumed.
        /// </summary>
        public int GetPageNo(string data)
        {

            string p1 = "PageCount";


            Regex r1 = new Regex(p1);
            Match m1 = r1.Match(data);
            if (m1.Success)
            {
                
                string reee = data.Substring(m1.Index + p1.Length, 7);

                string g = reee.Split('"')[2];

                return Convert.ToInt32(g);
            }
            return 1;
        }

        public void InsertIntoTaoBaoNo(string Unitedid)
        {

            // Page 1 is requested here only for the count; the loop fetches it again.
            string urldetail = "http://cp.360.cn/proj/xcodebypage?LotID=110035&ProjID=" + Unitedid + "&CurPage=1&Issue="+issue;

            string proxy = gproxy.MyProxy(path, "360");

            WebClient client = new WebClient();

            string proxyIp = "";

            int proxyPort = 0;

            if (proxy != " : ")
            {
                proxyIp = proxy.Split(':')[0];
                proxyPort = int.Parse(proxy.Split(':')[1]);



               
                //实例化代理服务器 
                WebProxy wp = new WebProxy(proxyIp, proxyPort);
                //设置代理服务器
                client.Proxy = wp;
            }


            // 以上为代码控制




            try
            {
                string data = client.DownloadString(urldetail);

                client.Dispose();

                int count = GetPageNo(data);

                for (int i = 1; i < count + 1; i++)
                {

                    string urlinfo = "http://cp.360.cn/proj/xcodebypage?LotID=110035&ProjID=" + Unitedid + "&CurPage=" + i.ToString() + "&Issue=" + issue;




                    charuhaoma(urlinfo, i);




                }
            }
            catch (Exception ex)
            {
                client.Dispose();
                Error er = new Error();

                string path1 = path.Replace("排五采集数据.mdb", "")+"360.log";

                string erro = " 出错原因:" + ex.Message + "--插入合买号码:"+Unitedid;

                er.WriteErro(path1, erro);



            }

        }

        /// <summary>
        /// Each row the patterns find is turned into No entries; an exception aborts the rest of
        /// the page but keeps the entries already added.
        /// </summary>
        public void charuhaoma(string urldetail, int page)
        {
           


            //以下为代码控制

            string proxy = gproxy.MyProxy(path, "360");

            
            
            string proxyIp = "";

            int proxyPort = 0;

            WebClient client = new WebClient();

            if (proxy != " : ")
            {
                proxyIp = proxy.Split(':')[0];
                proxyPort = int.Parse(proxy.Split(':')[1]);



                //实例化代理服务器 
                WebProxy wp = new WebProxy(proxyIp, proxyPort);
                //设置代理服务器
                client.Proxy = wp;
            }


            // 以上为代码控制

            try
            {

                string data = client.DownloadString(urldetail);

                client.Dispose();

                // The C# text holds doubled backslashes, which the regex reads as one literal
                // backslash each, so the pattern matches the escaped form inside the response. The
                // match is therefore three characters shorter than p1, and the - 3 below lands
                // exactly at the end of the match.
                string p1 = "<td>\\\\u5355\\\\u5f0f<\\\\/td><td>";

                Regex r1 = new Regex(p1);
                Match m1 = r1.Match(data);

                while (m1.Success)
                {
                    // Takes fifty characters after the match, and the number runs up to the next
                    // '<'. Substring throws when fewer characters remain.
                    string y1 = data.Substring(m1.Index + p1.Length - 3, 50);

                    string haoma = y1.Split('<')[0];



                    string p2 = "u6ce8\\\\/";

                    Regex r2 = new Regex(p2);
                    Match m2 = r2.Match(y1);
                    if (m2.Success)
                    {

                        // p2 matches one character fewer than its length, so this starts right
                        // after the match; the multiple is the text up to the next backslash
                        // within ten characters. Rows whose window lacks p2 are skipped.
                        string texts = y1.Substring(m2.Index + p2.Length - 1, 10).Split('\\')[0];



                        No n = new No();

                        n.Issue = issue;

                        // Commas are removed, so "1,2,3,4,5" is stored as "12345".
                        n.haoma = haoma.Replace(",", "");

                        n.UnitedId = urldetail;

                        n.bts = texts;

                        n.leixing = "单式";

                        n.page = page;

                        for (int i = 0; i < int.Parse(texts); i++)
                        {
                            NoList.Add(n);
                        }



                    }



                    m1 = m1.NextMatch();
                }

                //复式号
                string p3 = "<td>\\\\u590d\\\\u5f0f<\\\\/td><td>";

                Regex r3 = new Regex(p3);
                Match m3 = r3.Match(data);

                while (m3.Success)
                {
                    // Unlike the single-entry pass, this takes all the remaining text, so the
                    // search for the multiple can reach past this row into later ones.
                    string y1 = data.Substring(m3.Index + p3.Length - 3);

                    string haoma = y1.Split('<')[0];



                    string p4 = "u6ce8\\\\/";

                    Regex r4 = new Regex(p4);
                    Match m4 = r4.Match(y1);
                    if (m4.Success)
                    {
                        string texts = "";

                        try
                        {
                            // Only four characters are read here, and running off the end of the
                            // text falls back to a multiple of 1.
                            texts = y1.Substring(m4.Index + p4.Length - 1, 4).Split('\\')[0];
                        }
                        catch
                        {
                            texts = "1";
                        }


                        // A compound entry needs at least five comma groups, and fewer throws.
                        // Each character of a group is one choice for that position.
                        string n1 = haoma.Split(',')[0];
                        string n2 = haoma.Split(',')[1];
                        string n3 = haoma.Split(',')[2];
                        string n4 = haoma.Split(',')[3];
                        string n5 = haoma.Split(',')[4];



                        // Every combination is produced: "12,3,4,5,67" yields 2×1×1×1×2 = 4
                        // numbers (13456, 13457, 23456 and 23457), each added once per unit of the
                        // multiple, with one object per number added repeatedly.
                        for (int x1 = 0; x1 < n1.Length; x1++)
                        {
                            for (int x2 = 0; x2 < n2.Length; x2++)
                            {
                                for (int x3 = 0; x3 < n3.Length; x3++)
                                {
                                    for (int x4 = 0; x4 < n4.Length; x4++)
                                    {
                                        for (int x5 = 0; x5 < n5.Length; x5++)
                                        {


                                            No n = new No();
                                            n.Issue = issue;
                                            n.haoma = n1[x1].ToString() + n2[x2].ToString() + n3[x3].ToString() + n4[x4].ToString() + n5[x5].ToString();

                                            n.UnitedId = urldetail;

                                            n.bts = texts;

                                            n.leixing = "复式";

                                            n.page = page;

                                            for (int i = 0; i < int.Parse(texts); i++)
                                            {
                                                NoList.Add(n);
                                            }

                                        }
                                    }
                                }
                            }
                        }

                    }

                    m3 = m3.NextMatch();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the page URL and page number, and the proxy row is kept.
                client.Dispose();
                Error er = new Error();

                string path1 = path.Replace("排五采集数据.mdb", "")+"360.log";

                string erro = " 出错原因:" + ex.Message + "--插入具体合买号码:" + urldetail + "页数："+page;

                er.WriteErro(path1, erro);
            }


        }





        //定义TaoBaoNumber

        public class No
        {
            /// <summary>
            /// Copied from the issue field at parse time.
            /// </summary>
            public string Issue { get; set; }

            /// <summary>
            /// Holds the page URL the entry came from, not the bare project id.
            /// </summary>
            public string UnitedId { get; set; }

            public string haoma { get; set; }

            /// <summary>
            /// The multiple as text; the number of copies in NoList equals its value.
            /// </summary>
            public string bts { get; set; }

            public int page { get; set; }

            public string leixing { get; set; }


        }
    }
}
