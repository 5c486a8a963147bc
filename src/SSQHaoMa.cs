/*
 * Collects the numbers of one joint purchase order from a lottery website, page by page, into
 * NoList. InsertIntoTaoBaoNo drives the work: GetUnitedIdDetail finds the order's detail URL, the
 * first page supplies the page count through GetPageNo, and charuhaoma parses every page and
 * appends one No per bet per unit of its multiple. Callers set path (the database file, also used
 * to place the log) and issue before calling. Each download asks gproxy for the oldest stored
 * proxy of this site's type, and when an error message contains "(507)" that proxy row is deleted
 * so the next download uses another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Data.OleDb;
namespace SSQ_TB
{
    public class SSQHaoMa
    {
        /// <summary>
        /// Shared by all pages and never cleared here, so repeated calls keep adding to it.
        /// </summary>
        public List<No> NoList=new List<No>();
        public string issue = "";
        public string path = "";
        public GetProxy gproxy = new GetProxy();

        /// <summary>
        /// Reads the total from pager text of the form "1/N&lt;". Example: "...1/12&lt;/span&gt;"
        /// yields the five characters "12&lt;/s", which are cut at '&lt;' to "12", giving 12.
        /// Without the marker, the order is treated as one page; non-numeric text makes Convert
        /// throw to the caller's catch.
        /// </summary>
        public int GetPageNo(string data)
        {

           


            string p1 = " <span class=" + '\"' + "page-info" + '\"' + ">1/";


            Regex r1 = new Regex(p1);
            Match m1 = r1.Match(data);
            if (m1.Success)
            {
                string reee = data.Substring(m1.Index + p1.Length, 5);

                return Convert.ToInt32(reee.Split('<')[0]);
            }

            return 1;

        }

        public void InsertIntoTaoBaoNo(string Unitedid)
        {
            string data = "";
            string urldetail = GetUnitedIdDetail(Unitedid);


            //以下为代码控制

            
            string proxy=gproxy.MyProxy(path,"TaoBao");

            WebClient client = new WebClient();

            string proxyIp = "";

            int proxyPort=0;

            // " : " is the MyProxy sentinel for no proxy; in that case the client keeps its
            // default proxy settings.
            if (proxy != " : ")
            {
                proxyIp = proxy.Split(':')[0];
                // Splitting "h:8080" on ':' gives the host and then the port.
                proxyPort = int.Parse(proxy.Split(':')[1]);


               
                WebProxy wp = new WebProxy(proxyIp, proxyPort);
                //设置代理服务器
                client.Proxy = wp;
               
            }


            // 以上为代码控制

            try
            {
                data = client.DownloadString(urldetail);

                client.Dispose();

                // Page 1 is downloaded here only for its page count; the loop below fetches it
                // again.
                int count = GetPageNo(data);

                for (int i = 1; i < count + 1; i++)
                {

                    // Puts the page number right after the '?', so "A?B" becomes "A?&page=2&B" for
                    // page 2. Only the text between the first and second '?' is kept, and a URL
                    // without any '?' throws here.
                    string urltaobao = urldetail.Split('?')[0] + "?&page=" + i.ToString() + "&" + urldetail.Split('?')[1];




                    charuhaoma(urltaobao, i);




                }
            }
            catch (Exception ex)
            {
                client.Dispose();
                Error er = new Error();

                // The log goes next to the database: removing the file name from "dir\排五采集数据.mdb"
                // leaves "dir\", which gives "dir\TaoBao.log".
                string path1 = path.Replace("排五采集数据.mdb", "")+"TaoBao.log";

                string erro = "UnitedId=" + Unitedid + " 出错原因:" + ex.Message + "--获得号码";


                er.WriteErro(path1, erro);

                //出现问题则删除当前代理
                if (ex.Message.Contains("(507)"))
                {

                    // With no proxy in use, the delete targets a row whose host and port are a
                    // single space.
                    if (proxy == " : ")
                    {
                        gproxy.DeleteProxy(path, " ", " ", "TaoBao");
                    }
                    else
                    {
                        gproxy.DeleteProxy(path, proxyIp, proxyPort.ToString(), "TaoBao");
                    }
                }


                


               
            }

        }
        /// <summary>
        /// Builds the URL of the order's number-detail page. The order id is used as a regex
        /// pattern; its first occurrence in the summary page is skipped and the text after the
        /// second occurrence is used. Returns an empty string, after logging any error, when there
        /// is no second occurrence or anything fails.
        /// </summary>
        public string GetUnitedIdDetail(string unitedid)
        {

            string data = "";

            string urldetail = "";


            //以下为代码控制


            string proxy=gproxy.MyProxy(path,"TaoBao");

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

                data = client.DownloadString("http://caipiao.taobao.com/lottery/order/united_detail_szc.htm?united_id=" + unitedid);

                client.Dispose();
               


                Regex r1 = new Regex(unitedid);
                Match m1 = r1.Match(data);
                m1 = m1.NextMatch();
                if (m1.Success)
                {
                    string p2 = "http://caipiao.taobao.com/lottery/order/united_order_detail_szc.htm?tb_united_id=";
                    string p3 = "查看选号方案";
                    // Takes the 300 characters following the id, keeps what comes before 查看选号方案
                    // and drops the last 30 characters of that; the remainder becomes the query
                    // text appended after the id. Fewer than 300 remaining characters, or a
                    // remainder shorter than 30, throws into the catch.
                    string p4 = data.Substring(m1.Index + unitedid.Length, 300).Split(new string[] { p3 }, StringSplitOptions.None)[0];

                    p4 = p4.Remove(p4.Length - 30, 30);

                    urldetail = p2 + unitedid + p4;

                }


            }
            catch(Exception ex)
            {
                client.Dispose();
                Error er=new Error();

                string path1 = path.Replace("排五采集数据.mdb", "")+"TaoBao.log";

                string erro = " 出错原因:" + ex.Message + "--获得United的选号详情";

                er.WriteErro(path1, erro);

                //出现问题则删除当前代理
                if (ex.Message.Contains("(507)"))
                {

                    if (proxy == " : ")
                    {
                        gproxy.DeleteProxy(path, " ", " ", "TaoBao");
                    }
                    else
                    {
                        gproxy.DeleteProxy(path, proxyIp, proxyPort.ToString(), "TaoBao");
                    }
                
                
                
                }
            }


            return urldetail;
        }

        /// <summary>
        /// Parses one page into NoList in three passes, for the 直选, 组三 and 组六 markers. For each
        /// marker, the number is read from just before it and the multiple from the first 倍 at or
        /// after it. An exception stops parsing the rest of the page, but entries already added
        /// stay in NoList.
        /// </summary>
        public void charuhaoma(string urldetail, int page)
        {
            //累加，最终我需要全部的数据
           
            string data = "";

            //以下为代码控制
            string proxy = gproxy.MyProxy(path, "TaoBao");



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
                data = client.DownloadString(urldetail);
                client.Dispose();


                string p1 = "直选";

                Regex r1 = new Regex(p1);
                Match m1 = r1.Match(data);

                string p2 = "组三";

                Regex r2 = new Regex(p2);
                Match m2 = r2.Match(data);

                string p3 = "组六";

                Regex r3 = new Regex(p3);
                Match m3 = r3.Match(data);

                string p4 = "倍";

                Regex r4 = new Regex(p4);



                while (m1.Success)
                {
                    // p1 is two characters long, so this window starts 6 characters before the
                    // marker; its first five characters are the number, which ends one character
                    // before 直选.
                    string haoma = data.Substring(m1.Index + p1.Length - 8, 50);

                    //每注的倍数是它后面的第一个“倍”
                    Match m4 = r4.Match(data, m1.Index);

                    // Takes the 5 characters before 倍 through the 4 after it, trims them, then
                    // strips 倍; int.Parse below needs what remains to be digits only, so "    3倍
                    // " becomes "3". If no 倍 follows, the failed match has Index 0 and this
                    // Substring throws.
                    string texts = data.Substring(m4.Index + p4.Length - 6, 10).Trim();

                    string slect1 = haoma.Substring(0, 5);


                    string slect2 = texts.Replace("倍", "");




                    //不包含Of的为正确答案
                    if (!haoma.Contains("Of"))
                    {
                        No n = new No();

                        n.Issue = issue;

                        n.haoma = slect1;
                        
                        // UnitedId holds the page URL here, not the bare order id.
                        n.UnitedId = urldetail;

                        n.bts = slect2;

                        n.leixing = "直选";

                        n.page = page;


                        // The same No object is added once per unit of the multiple: a multiple of
                        // 3 puts one reference into NoList three times, and a multiple of 0 adds
                        // none.
                        for (int i = 0; i < int.Parse(slect2); i++)
                        {
                            NoList.Add(n);
                        }
                        

                    }


                    m1 = m1.NextMatch();
                }

               
              

                while (m2.Success)
                {
                    // Here the window starts 4 characters before 组三, and the number is its first
                    // three characters, which again end one character before the marker.
                    string haoma = data.Substring(m2.Index + p2.Length - 6, 50);

                    Match m4 = r4.Match(data, m2.Index);

                    string texts = data.Substring(m4.Index + p4.Length - 6,10).Trim();

                    string slect1 = haoma.Substring(0, 3);

                    string slect2 = texts.Replace("倍", "");

                   

                    if (!haoma.Contains("Of"))
                    {
                        No n = new No();

                        n.Issue = issue;

                        n.haoma = slect1;

                        n.bts = slect2;

                        n.UnitedId = urldetail;

                        n.leixing = "组三";

                        n.page = page;

                        for (int i = 0; i < int.Parse(slect2); i++)
                        {
                            NoList.Add(n);
                        }

                    }

                    m2 = m2.NextMatch();
                }

                while (m3.Success)
                {
                    // Uses the same offsets as the 组三 pass.
                    string haoma = data.Substring(m3.Index + p3.Length - 6, 50);

                    Match m4 = r4.Match(data, m3.Index);

                    string texts = data.Substring(m4.Index + p4.Length - 6,10).Trim();

                  
                    string slect1 = haoma.Substring(0, 3);



                    string slect2 = texts.Replace("倍", "");

                   

                    if (!haoma.Contains("Of"))
                    {
                        No n = new No();

                        n.Issue = issue;
                        n.page = page;
                        n.haoma = slect1;

                        n.bts = slect2;

                        n.UnitedId = urldetail;

                        n.leixing = "组六";




                        for (int i = 0; i < int.Parse(slect2); i++)
                        {
                            NoList.Add(n);
                        }
                    }

                    m3 = m3.NextMatch();
                }
                     
                
                

            }
            catch(Exception ex)
            {
                client.Dispose();
                Error er=new Error();

                string path1 = path.Replace("排五采集数据.mdb", "")+"TaoBao.log";

                string erro = " 出错原因:"+ex.Message+"--插入号码出错:" + urldetail +"-页数："+ page;

                er.WriteErro(path1, erro);


                // Only this error text triggers removal of the proxy; other failures leave it in
                // use.
                if (ex.Message.Contains("(507)"))
                {

                    if (proxy == " : ")
                    {
                        gproxy.DeleteProxy(path, " ", " ", "TaoBao");
                    }
                    else
                    {
                        gproxy.DeleteProxy(path, proxyIp, proxyPort.ToString(), "TaoBao");
                    }
                }
            }
           

         
        }





        //定义TaoBaoNumber

        public class No
        {
            /// <summary>
            /// Copied from the issue field at parse time.
            /// </summary>
            public string Issue { get; set; }

            public string UnitedId { get; set; }

            public string haoma { get; set; }

            /// <summary>
            /// The multiple as parsed text; the number of copies in NoList equals its value.
            /// </summary>
            public string bts { get; set; }

            public int page { get; set; }

            /// <summary>
            /// The marker kind that produced the entry.
            /// </summary>
            public string leixing { get; set; }
            

        }


    }
}
