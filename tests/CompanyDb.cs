/*
 * Gives the tests one shared company database. The static constructor fixes the server setting and
 * the connection string before any member is used. Open runs the setup program once per test
 * process and then returns an open connection. RunProgram starts the built programs under mono
 * with the same server setting. Exec, Scalar and Query run SQL on a connection that the caller
 * passes in and keeps. The once-only flag is a plain static field, which relies on the
 * assembly-wide setting that turns off parallel test runs.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using Fensanix.Foundation.Data.Sbo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fensanix.Sbo.Logex.Tests
{
    /// <summary>
    /// The demo company of the database stand-in (stubs/db/companydb.sh), with the setup tool run
    /// once; tests add their own rows to it.
    /// </summary>
    public static class CompanyDb
    {
        public const string CONNECTION_STRING = "Server=sql-host.example;CompanyDB=SBODemo_US_182;DbUserName=sa;DbPassword=<DB_PASSWORD>;ServerType=MSSQL2012;DBCultureInfo=en-US";

        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));

        private static bool s_setupDone;

        static CompanyDb()
        {
            // A value that is already set is kept, so a run can point the tests at another server.
            // The default applies only when nothing is set.
            if (Environment.GetEnvironmentVariable(SboConnectionString.SERVER_SETTING) == null)
            {
                Environment.SetEnvironmentVariable(SboConnectionString.SERVER_SETTING, "127.0.0.1:54329");
            }
            TordeniaDbConnectionMgr.GI.ConnectionString = CONNECTION_STRING;
        }

        /// <summary>
        /// An open connection to the company, after the setup tool has run.
        /// </summary>
        public static TordeniaDbConnection Open()
        {
            // The setup program runs on the first call only. If its output lacks "Done ...", the
            // assertion throws and the flag stays false, so the next Open tries again.
            if (!s_setupDone)
            {
                Assert.Contains("Done ...", RunProgram("AddUpdateScript.exe", null));
                s_setupDone = true;
            }
            // The caller owns the returned connection.
            var connection = new SboConnection(CONNECTION_STRING);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Runs a program of the shared output folder under mono, as the README does, and returns
        /// what it printed.
        /// </summary>
        public static string RunProgram(string program, string serverSetting, params string[] args)
        {
            // Arguments are joined with single spaces and no quoting, so an argument must contain
            // no space to reach the program as one argument.
            var start = new ProcessStartInfo("mono", Path.Combine(Root, "bin", program) + " " + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // A null serverSetting means the child inherits this process's setting, which the
            // static constructor may have set.
            start.EnvironmentVariables[SboConnectionString.SERVER_SETTING] = serverSetting ?? Environment.GetEnvironmentVariable(SboConnectionString.SERVER_SETTING);
            using (Process process = Process.Start(start))
            {
                // The returned text is all of standard output followed by all of standard error,
                // not interleaved.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        public static void Exec(TordeniaDbConnection connection, string sql)
        {
            using (IDbCommand command = connection.CreateCommand(sql))
            {
                command.ExecuteNonQuery();
            }
        }

        public static object Scalar(TordeniaDbConnection connection, string sql)
        {
            using (IDbCommand command = connection.CreateCommand(sql))
            {
                return command.ExecuteScalar();
            }
        }

        public static DataTable Query(TordeniaDbConnection connection, string sql)
        {
            var table = new DataTable();
            using (IDbCommand command = connection.CreateCommand(sql))
            using (IDataReader reader = command.ExecuteReader())
            {
                table.Load(reader);
            }
            return table;
        }
    }
}
