// Stand-in for the Welririx data layer: opens the "Billing" connection string of Web.config over SQLite.
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using Mono.Data.Sqlite;

namespace Welririx.Utility
{
    public static class Database
    {
        /// <summary>Runs a query with its parameters given as name, value pairs; the first column of the first row, or null.</summary>
        public static object Scalar(string p_sSql, params object[] p_Parameters)
        {
            using (SqliteConnection connection = Open())
            {
                object value = NewCommand(connection, p_sSql, p_Parameters).ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        public static int Execute(string p_sSql, params object[] p_Parameters)
        {
            using (SqliteConnection connection = Open())
                return NewCommand(connection, p_sSql, p_Parameters).ExecuteNonQuery();
        }

        public static DataTable Fill(DataTable p_Table, string p_sSql, params object[] p_Parameters)
        {
            using (SqliteConnection connection = Open())
                new SqliteDataAdapter(NewCommand(connection, p_sSql, p_Parameters)).Fill(p_Table);
            return p_Table;
        }

        private static SqliteCommand NewCommand(SqliteConnection p_Connection, string p_sSql, object[] p_Parameters)
        {
            SqliteCommand command = new SqliteCommand(p_sSql, p_Connection);
            for (int i = 0; i < p_Parameters.Length; i += 2)
                command.Parameters.AddWithValue((string)p_Parameters[i], p_Parameters[i + 1]);
            return command;
        }

        private static SqliteConnection Open()
        {
            // WELRIRIX_DATA points a test run at a database folder of its own.
            string connectionString = ConfigurationManager.ConnectionStrings["Billing"].ConnectionString
                .Replace("|DataDirectory|", Environment.GetEnvironmentVariable("WELRIRIX_DATA") ?? Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data"));
            SqliteConnection connection = new SqliteConnection(connectionString);
            connection.Open();
            return connection;
        }
    }
}
