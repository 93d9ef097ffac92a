// Stand-in for System.Data.OleDb with the Jet provider, which works on Windows only: the members that
// DBOperation calls, handing the work on to Microsoft.Data.Sqlite. The connection string's Data Source
// names the database file; a file that does not exist is an error, as with Jet.
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        private readonly SqliteConnection sqlite;

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = (string)builder["Data Source"], Mode = SqliteOpenMode.ReadWrite }.ToString());
        }

        public void Open()
        {
            sqlite.Open();
        }

        // A command on a connection that is not open opens it, as the data adapter does.
        internal SqliteConnection Opened()
        {
            if (sqlite.State != ConnectionState.Open)
            {
                Open();
            }
            return sqlite;
        }
    }

    // OleDb's parameters are positional: each binds to the next "?" in the order it was added.
    public class OleDbParameterCollection
    {
        internal readonly List<object> Values = new List<object>();

        public void AddWithValue(string parameterName, object value)
        {
            Values.Add(value);
        }
    }

    public class OleDbCommand
    {
        private readonly string strSql;
        private readonly OleDbConnection connection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            strSql = cmdText;
            this.connection = connection;
        }

        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = ToSqlite())
            {
                return command.ExecuteNonQuery();
            }
        }

        internal SqliteCommand ToSqlite()
        {
            SqliteCommand command = connection.Opened().CreateCommand();
            int i = 0;
            command.CommandText = Regex.Replace(strSql, @"'[^']*'|\?", m => m.Value == "?" ? "@p" + i++ : m.Value);
            for (int iParam = 0; iParam < Parameters.Values.Count; iParam++)
            {
                command.Parameters.AddWithValue("@p" + iParam, Parameters.Values[iParam]);
            }
            return command;
        }
    }

    public class OleDbDataAdapter
    {
        private readonly OleDbCommand selectCommand;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            selectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public int Fill(DataTable dataTable)
        {
            using (SqliteCommand command = selectCommand.ToSqlite())
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                dataTable.Load(reader);
            }
            return dataTable.Rows.Count;
        }
    }
}
