/*
 * 替身：System.Data.OleDb 的 Jet 提供程序（Microsoft.Jet.OLEDB.4.0 只在 Windows 上有，Mono 的 OleDb 未实现）。
 * 只含本程序调用的成员，交给 System.Data.SQLite：连接串的 Data Source 是数据库文件（这里是 SQLite 文件），
 * 文件须已存在，如同 Jet；参数不论名字，按位置绑定到 ?；Jet 的 select top N … 改为 … limit N。
 * 只在非 Windows 上编入 SSQ_TB（见 SSQ_TB.csproj）。
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace System.Data.OleDb
{
    public class OleDbConnection : IDisposable
    {
        internal SQLiteConnection connection;

        /// <summary>
        /// Only the Data Source value is read, and Provider and every other keyword are ignored;
        /// real OleDb loads the provider that the connection string names.
        /// </summary>
        public OleDbConnection(string connectionString)
        {
            string path = Regex.Match(connectionString, "Data Source=([^;]*)").Groups[1].Value.Trim();
            SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder();
            builder.DataSource = path;
            builder.FailIfMissing = true;
            this.connection = new SQLiteConnection(builder.ToString());
        }

        public void Open()
        {
            this.connection.Open();
        }

        public void Close()
        {
            this.connection.Close();
        }

        public void Dispose()
        {
            this.connection.Dispose();
        }
    }

    public class OleDbParameterCollection
    {
        internal List<object> values = new List<object>();

        /// <summary>
        /// The parameter name is dropped and nothing is returned, while the real method returns the
        /// OleDbParameter it added.
        /// </summary>
        public void AddWithValue(string parameterName, object value)
        {
            this.values.Add(value);
        }
    }

    public class OleDbCommand
    {
        private string commandText;
        private OleDbConnection connection;
        public OleDbParameterCollection Parameters = new OleDbParameterCollection();

        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            this.commandText = commandText;
            this.connection = connection;
        }

        internal SQLiteCommand ToSQLite()
        {
            string sql = Regex.Replace(this.commandText, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            SQLiteCommand command = new SQLiteCommand(sql, this.connection.connection);
            foreach (object value in this.Parameters.values)
            {
                // 无名参数按位置绑定
                command.Parameters.Add(new SQLiteParameter { Value = value });
            }
            return command;
        }

        public int ExecuteNonQuery()
        {
            using (SQLiteCommand command = this.ToSQLite())
            {
                return command.ExecuteNonQuery();
            }
        }
    }

    public class OleDbDataAdapter : IDisposable
    {
        private OleDbCommand selectCommand;

        public OleDbDataAdapter(OleDbCommand selectCommand)
        {
            this.selectCommand = selectCommand;
        }

        public int Fill(DataSet dataSet)
        {
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(this.selectCommand.ToSQLite()))
            {
                return adapter.Fill(dataSet);
            }
        }

        public void Dispose()
        {
        }
    }
}
