using System;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel;

namespace RALRIRO.Tests
{
    /// <summary>
    /// The test database that test.sh prepares (TDM_DB_* variables): points SrvSettings at it and
    /// runs plain SQL for the tests' own setup and checks.
    /// </summary>
    public static class TestDb
    {
        public static string Env(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        public static string ConnectionString
        {
            get
            {
                return new MySqlConnectionStringBuilder
                {
                    Server = Env("TDM_DB_HOST", "127.0.0.1"),
                    Port = Convert.ToUInt32(Env("TDM_DB_PORT", "3306")),
                    Database = Env("TDM_DB_NAME", "tdm_test"),
                    UserID = Env("TDM_DB_USER", "tdm"),
                    Password = Env("TDM_DB_PASSWORD", "tdm"),
                    AllowUserVariables = true
                }.ToString();
            }
        }

        /// <summary>Points the service settings at the test database.</summary>
        public static void UseTestDatabase()
        {
            SrvSettings.DataBaseHost = Env("TDM_DB_HOST", "127.0.0.1");
            SrvSettings.DataBasePort = Env("TDM_DB_PORT", "3306");
            SrvSettings.DataBaseName = Env("TDM_DB_NAME", "tdm_test");
            SrvSettings.DataBaseUser = Env("TDM_DB_USER", "tdm");
            SrvSettings.DataBasePassword = Env("TDM_DB_PASSWORD", "tdm");
            SrvSettings.DataBaseAdditionalOptions = "";
        }

        public static int Exec(string sql, params object[] args)
        {
            using (var c = new MySqlConnection(ConnectionString))
            using (var cmd = new MySqlCommand(sql, c))
            {
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("?p" + i, args[i]);
                c.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        public static object Scalar(string sql, params object[] args)
        {
            using (var c = new MySqlConnection(ConnectionString))
            using (var cmd = new MySqlCommand(sql, c))
            {
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("?p" + i, args[i]);
                c.Open();
                return cmd.ExecuteScalar();
            }
        }
    }
}
