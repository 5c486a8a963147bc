/*
 * Compares each candidate digit string with the 号码 column of a given table of ticket entries.
 * DuiBi opens the SQLite file at path only to count all TaoBaoNo records. It then uses SameCount
 * to sort every entry by how many of the five positions agree with the candidate, and shows each
 * tally with its share of that record count, plus the united_id values of exact matches. DuiBi3
 * instead adds up 倍投数 for entries equal to the candidate after trimming. Both return a new table
 * with one row per candidate, in list order.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SQLite;
namespace SSQ_TB
{
    /// <summary>
    /// 号码对比类
    /// </summary>
    class HaoMaDuiBi
    {
        /// <summary>
        /// Database file path; it must be set before DuiBi is called, because it is joined into the
        /// SQLite connection string.
        /// </summary>
        public string path;
        /// <summary>
        /// 对比算法1
        /// 处理出现的次数
        /// </summary>
        public DataTable DuiBi(List<string> list1, DataTable yuandt)
        {
            string sqlconn = "Data Source=" + path;
            SQLiteConnection connection = new SQLiteConnection(sqlconn);
            connection.Open();
            string liststr2 = "select count(*) from [TaoBaoNo]";
            SQLiteDataAdapter sda1 = new SQLiteDataAdapter(liststr2, connection);
            DataSet ds = new DataSet();
            sda1.Fill(ds);
            // zsd is the row count of the whole TaoBaoNo table, not of yuandt, so the percentages
            // below are shares of all stored records. The connection is closed before the
            // comparison loop, which reads only yuandt.
            int zsd = int.Parse(ds.Tables[0].Rows[0][0].ToString());
            connection.Close();
            connection.Dispose();
            DataTable dt = new DataTable("www.sample.example");
            dt.Columns.Add("序号");//0
            dt.Columns.Add("号码");//1
            dt.Columns.Add("5红次数");//2
            dt.Columns.Add("4红次数");//3
            dt.Columns.Add("3红次数");//4
            dt.Columns.Add("2红次数");//5
            dt.Columns.Add("1红次数");//6
            dt.Columns.Add("0红次数");//7
            dt.Columns.Add("UnitedID");//8
            for (int a = 0; a < list1.Count; a++)
            {
                int wei5 = 0;
                int wei4 = 0;
                int wei3 = 0;
                int wei2 = 0;
                int wei1 = 0;
                int wei0 = 0;
                string unitedid = "";
                int sumtb = 0;
                string types = "";
                string Str = list1[a];
                for(int b=0;b<yuandt.Rows.Count;b++)
                {
                    string Str1 = yuandt.Rows[b]["号码"].ToString();
                    // SameCount only returns 0 to 5, so each entry lands in exactly one branch; it
                    // is recomputed for each test but gives the same result every time.
                    if (SameCount(Str, Str1) == 5)
                    {
                        // united_id values of exact matches are joined with trailing spaces; the
                        // Trim when the row is filled removes the last one.
                        unitedid = unitedid + yuandt.Rows[b]["united_id"].ToString() + " ";
                        sumtb += int.Parse(yuandt.Rows[b]["倍投数"].ToString());
                        types += yuandt.Rows[b]["类型"].ToString() + "\r\n";
                        wei5++;
                    }
                    else if (SameCount(Str, Str1) == 4)
                    {
                        wei4++;
                    }
                    else if (SameCount(Str, Str1) == 3)
                    {
                        wei3++;
                    }
                    else if (SameCount(Str, Str1) == 2)
                    {
                        wei2++;
                    }
                    else if (SameCount(Str, Str1) == 1)
                    {
                        wei1++;
                    }
                    else if (SameCount(Str, Str1) == 0)
                    {
                        wei0++;
                    }
                }
                DataRow row = dt.NewRow();
                row["序号"] = (a + 1).ToString();
                row["号码"] = Str;
                // Worked example: wei5 = 2 and zsd = 8 give 2*100f/8 = 25, shown as "2【25%】".
                // Because the division is in float, an empty TaoBaoNo table yields NaN or Infinity
                // rather than an exception.
                row["5红次数"] = wei5.ToString()+"【"+wei5*100f/zsd+"%】";
                row["4红次数"] = wei4.ToString() + "【" + wei4 * 100f / zsd + "%】";
                row["3红次数"] = wei3.ToString() + "【" + wei3 * 100f / zsd + "%】";
                row["2红次数"] = wei2.ToString() + "【" + wei2 * 100f / zsd + "%】";
                row["1红次数"] = wei1.ToString() + "【" + wei1 * 100f / zsd + "%】";
                row["0红次数"] = wei0.ToString() + "【" + wei0 * 100f / zsd + "%】";
                row["UnitedID"] = unitedid.Trim();
                dt.Rows.Add(row);
            }
            return dt;
        }
        /// <summary>
        /// 比较两组数，并返回相同数个数
        /// </summary>
        public int SameCount(string a, string b)
        {
            int[] s1 = new int[5];
            int[] s2 = new int[5];
            // Both strings must be digits only. The length of a sets the loop, so a may not exceed
            // five characters and b must be at least as long as a, or int.Parse or the array index
            // throws. If a is shorter, the unfilled slots stay 0 in both arrays and count as
            // equal.
            for (int c = 0; c < a.Length; c++)
            {
                s1[c] = int.Parse(a.Substring(c, 1));
                s2[c] = int.Parse(b.Substring(c, 1));
            }
            int count = 0;
            // Counts equal digits in the same position only: "12345" against "12354" gives 3.
            for (int d = 0; d < s1.Length; d++)
            {
                if (s1[d] == s2[d])
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// 对比算法2
        /// 处理出现的次数
        /// </summary>
        public DataTable DuiBi3(List<string> list1, DataTable yuandt)
        {
            DataTable dt = new DataTable("www.sample.example");
            dt.Columns.Add("序号");//0
            dt.Columns.Add("号码");//1
            dt.Columns.Add("出现次数");//2
            for (int a = 0; a < list1.Count; a++)
            {
                int wei3 = 0;
                int wei4 = 0;
                string Str = list1[a];
                for (int b = 0; b < yuandt.Rows.Count; b++)
                {
                    string Str1 = yuandt.Rows[b]["号码"].ToString();
                    // The whole trimmed strings must be equal; no position-by-position comparison
                    // is made here.
                    if (Str.Trim() == Str1.Trim())
                    {
                        // wei4 holds only the current entry's multiple, while wei3 adds up the
                        // multiples of all exact matches.
                        wei4=int.Parse(yuandt.Rows[b]["倍投数"].ToString());
                        wei3 +=wei4;
                    }
                }
                DataRow row = dt.NewRow();
                row["序号"] = (a + 1).ToString();
                row["号码"] = Str;
                // Totals below 10 are padded to two digits: multiples 3 and 4 sum to 7 and show as
                // "07", and no matches show as "00".
                if (wei3 < 10)
                {
                    row["出现次数"] = "0" + wei3.ToString();
                }
                else
                {
                    row["出现次数"] = wei3.ToString();
                }
                dt.Rows.Add(row);
            }
            return dt;
        }
    }
}
