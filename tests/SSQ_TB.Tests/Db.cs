/*
 * Test helpers around a throwaway SQLite file. Create builds a fresh database from schema.sql in
 * its own temporary folder. Exec and Query run SQL against a given path. Run calls the program's
 * entry point with arguments and returns the printed lines, so the command tests can check console
 * output.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace SSQ_TB.Tests
{
    /// <summary>
    /// 在临时目录里用 src/schema.sql 建 排五采集数据.mdb
    /// </summary>
    static class Db
    {
        /// <summary>
        /// CodeBase is a URI, so LocalPath turns it into the folder of the test assembly;
        /// schema.sql is read from there and the Sites fixture starts its server there.
        /// </summary>
        public static readonly string Folder = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);

        public static string Create()
        {
            // The GUID in "N" form gives each call its own folder, so tests never share a database
            // or the log files written beside it.
            string dir = Path.Combine(Path.GetTempPath(), "ssq_tb_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "排五采集数据.mdb");
            Exec(path, File.ReadAllText(Path.Combine(Folder, "schema.sql")));
            return path;
        }

        public static void Exec(string path, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                // The whole schema goes in one command text, so System.Data.SQLite runs every
                // statement in it in turn.
                new SQLiteCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public static DataTable Query(string path, string sql)
        {
            DataTable dt = new DataTable();
            new SQLiteDataAdapter(sql, "Data Source=" + path).Fill(dt);
            return dt;
        }

        /// <summary>
        /// 以命令行参数运行程序入口，返回它打印的行
        /// </summary>
        public static string[] Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Output is redirected only for this call, and finally restores it even when Main
            // throws, so later tests still print to the real console.
            Console.SetOut(output);
            try
            {
                // Main is reached through the assembly's entry point; the string array is wrapped
                // in object[] so it is passed as the single args parameter.
                typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            // Empty entries are dropped, so blank printed lines and the trailing newline give no
            // elements.
            return output.ToString().Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
