/*
 * Collects proxy addresses and manages a Proxy table in a password-protected Jet OLE DB database
 * file whose path each caller passes. Porxy resets the public address and port lists and fills
 * them by scraping one listing page through ProxyUrl. The database methods each open their own
 * connection from the same kind of connection string, so they share no state. MyProxy hands out
 * the row with the earliest Time for a given type, and DeleteProxy removes a row so that the next
 * MyProxy call returns a different one. MyProxy signals that nothing is available with the string
 * " : " instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.OleDb;

namespace SSQ_TB
{
    public class GetProxy
    {
        /// <summary>
        /// Filled by ProxyUrl with one entry per matched table row, and read by index together with
        /// proxyPort.
        /// </summary>
        public List<string> proxyIp;
        public List<int> proxyPort;

        /// <summary>
        /// Must run before ProxyUrl, because it creates the lists that ProxyUrl appends to and so
        /// discards anything collected earlier.
        /// </summary>
        public void Porxy()
        {
            proxyIp = new List<string>();
            proxyPort = new List<int>();
                   

            this.ProxyUrl("http://pachong.org/");
            
        }
        public void ProxyUrl(string url)
        {
            try
            {
                WebClient client = new WebClient();

                client.Encoding = Encoding.UTF8;

                string data = client.DownloadString(url);

                // Marker text that starts a table cell; it contains no regex metacharacters, so
                // the Regex built from it matches it literally.
                string t = " <td class=" + '"' + "tcenter" + '"' + ">&nbsp;";

                Regex r = new Regex(t);

                Match m = r.Match(data);

                while (m.Success)
                {

                    // Skips the marker plus 15 further characters and takes a fixed 100-character
                    // window expected to hold the address cell and then the port cell. Substring
                    // throws when fewer characters remain, which ends the scan through the catch
                    // below.
                    string ss = data.Substring(m.Index + t.Length + 15, 100);

                    string[] s = Regex.Split(ss, "</td>");

                    // Each value is the text after the first <td> in its piece: piece 0 gives the
                    // address and piece 1 the port. A piece without <td> makes index 1 throw.
                    string ip = Regex.Split(s[0], "<td>")[1];
                    string port = Regex.Split(s[1], "<td>")[1];

                    proxyIp.Add(ip);
                    // A port that is not a plain integer throws here, and the empty catch then
                    // stops the whole loop while keeping the entries added so far.
                    proxyPort.Add(int.Parse(port));

                    m = m.NextMatch();
                }

            }
            catch
            {
            }

            
        }

       
        /// <summary>
        /// Turns each character of a into the digit at the same index in n for the matching letter
        /// in o. The comparison uses exact one-character strings, so case matters and characters
        /// absent from o are dropped. The result can therefore be shorter than a, and it is empty
        /// for empty input.
        /// </summary>
        public string GetPort(string a)
        {
            string[] o = new string[13] { "z", "m", "k", "l", "d", "b", "i", "w", "r", "c", "a", "f", "x" };
            string[] n = new string[13] { "3", "4", "2", "9", "0", "5", "7", "6", "8", "1", "2", "0", "8" };



            string f = "";

            for (int i = 0; i < a.Length; i++)
            {
                for (int j = 0; j < o.Length; j++)
                {

                    if (a.Substring(i, 1) == o[j])
                    {
                        f += n[j];
                    }

                }


            }

            return f;
        }


        public void InsertIntoProxy(string path,string hostname, string port, string time, string leixing)
        {
            
              
                // The file path is placed in Data Source on every call, so each method here works
                // on whichever database file the caller names.
                string sqlstr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source= " + path + ";Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";

                OleDbConnection con = new OleDbConnection(sqlstr);

                con.Open();

             
                // OLE DB binds ? placeholders by position, not by parameter name, so the
                // AddWithValue calls must stay in the column order HostName, Port, Time, 类型. Null
                // arguments are stored as empty strings.
                string insertsql = "insert into [Proxy] ([HostName],[Port],[Time],[类型]) values (?,?,?,?)";
                OleDbCommand cmd = new OleDbCommand(insertsql, con);
                cmd.Parameters.AddWithValue("@HostName", hostname ?? "");
                cmd.Parameters.AddWithValue("@Port", port ?? "");
                cmd.Parameters.AddWithValue("@Time", time ?? "");
                cmd.Parameters.AddWithValue("@leixing", leixing ?? "");

                // There is no try block here, so a failing Open or insert throws to the caller.
                cmd.ExecuteNonQuery();


                con.Close();
                con.Dispose();



            
        }

        /// <summary>
        /// Returns "host:port" for the row of the given type with the smallest Time; for example,
        /// host h and port 8080 give "h:8080". Any failure, including having no matching row
        /// (Rows[0] then throws), returns the sentinel " : ", which callers compare against before
        /// splitting on ':'.
        /// </summary>
        public string MyProxy(string path, string leixing)
        {
            OleDbConnection con = null;

            try
            {

                string sqlstr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source= " + path + ";Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";

                string selectsql = "select top 1 [HostName],[Port] from [Proxy] where [类型]=? order by[Time] asc";

                con = new OleDbConnection(sqlstr);

                con.Open();

                OleDbCommand cmd = new OleDbCommand(selectsql, con);
                cmd.Parameters.AddWithValue("@leixing", leixing ?? "");
                OleDbDataAdapter adp = new OleDbDataAdapter(cmd);
                DataSet ds = new DataSet();



                adp.Fill(ds);

                DataTable dt = ds.Tables[0];

                string s1 = dt.Rows[0][0].ToString();
                string s2 = dt.Rows[0][1].ToString();

                con.Close();
                con.Dispose();
                ds.Dispose();
                adp.Dispose();


                return s1 + ":" + s2;
            }
            catch
            {
                if (con != null)
                {
                    con.Close();
                    con.Dispose();
                }
                return " : ";
            }
            
        }
        //判断是否有代理行数

        public int SelectProxy(string path, string leixing)
        {
                // Counts the rows of the given type by loading them all into a DataSet. Exceptions
                // from opening or filling propagate to the caller.
                string sqlstr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source= " + path + ";Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";

                string selectsql = "select * from [Proxy] where [类型]=?";

                OleDbConnection con = new OleDbConnection(sqlstr);

                con.Open();

                OleDbCommand cmd = new OleDbCommand(selectsql, con);
                cmd.Parameters.AddWithValue("@leixing", leixing ?? "");
                OleDbDataAdapter adp = new OleDbDataAdapter(cmd);
                DataSet ds = new DataSet();



                adp.Fill(ds);

               

                con.Close();
                con.Dispose();
                ds.Dispose();
                adp.Dispose();


                return ds.Tables[0].Rows.Count;
           
        }


        /// <summary>
        /// Removes every row that matches host, port text and type together; the port is compared
        /// as the string passed in. Callers that used no proxy pass a single space for host and
        /// port, which matches only rows storing exactly that. Any error is swallowed after the
        /// connection is closed.
        /// </summary>
        public void DeleteProxy(string path, string hostname, string port, string leixing)
        {
                string sqlstr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source= " + path + ";Jet OLEDB:Database Password=YOUR_DB_PASSWORD;";

               
                    string deletesql = "delete from [Proxy] where [HostName]=? and [Port]=? and [类型]=?";

                    OleDbConnection con = new OleDbConnection(sqlstr);
                    try
                    {
                        con.Open();

                        OleDbCommand cmd = new OleDbCommand(deletesql, con);
                        cmd.Parameters.AddWithValue("@HostName", hostname ?? "");
                        cmd.Parameters.AddWithValue("@Port", port ?? "");
                        cmd.Parameters.AddWithValue("@leixing", leixing ?? "");

                        cmd.ExecuteNonQuery();




                        con.Close();
                        con.Dispose();

                    }

                    catch
                    {
                        con.Close();
                        con.Dispose();
                    }
           
        }

    }
}
