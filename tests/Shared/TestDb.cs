using System;
using MySql.Data.MySqlClient;
using RALRIRO.SrvKernel;

// The tests of one assembly share its database, so they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace RALRIRO.Tests
{
    /// <summary>
    /// The test database that test.sh prepares (TDM_DB_* variables): points SrvSettings at it and
    /// runs plain SQL for the tests' own setup and checks. Each test assembly has its own
    /// database, TDM_DB_NAME + "_" + the assembly's short name (kerneldb, datamngr, service).
    /// </summary>
    public static class TestDb
    {
        public static readonly string DatabaseName = Env("TDM_DB_NAME", "tdm_test") + "_" +
            typeof(TestDb).Assembly.GetName().Name.Replace(".Tests", "").ToLowerInvariant();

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
                    Database = DatabaseName,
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
            SrvSettings.DataBaseName = DatabaseName;
            SrvSettings.DataBaseUser = Env("TDM_DB_USER", "tdm");
            SrvSettings.DataBasePassword = Env("TDM_DB_PASSWORD", "tdm");
            SrvSettings.DataBaseAdditionalOptions = "";
        }

        public static int Exec(string sql, params object[] args)
        {
            return Run(sql, args, cmd => cmd.ExecuteNonQuery());
        }

        public static object Scalar(string sql, params object[] args)
        {
            return Run(sql, args, cmd => cmd.ExecuteScalar());
        }

        /// <summary>Runs sql on a new connection with args bound as ?p0, ?p1, ...</summary>
        private static T Run<T>(string sql, object[] args, Func<MySqlCommand, T> execute)
        {
            using (var c = new MySqlConnection(ConnectionString))
            using (var cmd = new MySqlCommand(sql, c))
            {
                for (int i = 0; i < args.Length; i++)
                    cmd.Parameters.AddWithValue("?p" + i, args[i]);
                c.Open();
                return execute(cmd);
            }
        }
    }
}
