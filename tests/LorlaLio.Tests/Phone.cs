/*
 * Gives each test a fresh server and a fresh home folder: the constructor starts the Server,
 * Dispose stops it, and xUnit builds one instance per test. Run starts Device.exe under mono with
 * HOME set to that folder. It writes every command at once followed by quit, then returns all the
 * printed output. Scalar and Config afterwards read the SQLite files that the device and the
 * server left behind. The assembly attribute makes tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using SqlServerStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorlaLio.Tests
{
    /// <summary>
    /// Each test starts the stand-in server and runs the device (stubs/Device) as the README does,
    /// in a folder of its own, typing its commands and reading what the screen printed.
    /// </summary>
    public abstract class DeviceTest : IDisposable
    {
        /// <summary>
        /// Login ends with the PVsActivity wait, and failing logins take only its first three
        /// steps.
        /// </summary>
        protected static readonly string[] Login = { "type editTextUsuario vendedor1", "type editTextPass clave1", "tap buttonLog", "wait [activity] PVsActivity" };
        /// <summary>
        /// The button is waited for twice: first while it prints as disabled, then once its line
        /// carries a quoted label, so the menu is ready before the next command.
        /// </summary>
        protected static readonly string[] MenuReady = { "wait [activity] MenuMainActivity", "wait buttonReportarVenta Button (disabled)", "wait buttonReportarVenta Button \"" };
        protected static readonly string[] ToMenu = Login.Concat(new[] { "row lista_PVs 0" }).Concat(MenuReady).ToArray();
        /// <summary>
        /// Home and the server's folder come from separate Folder calls, so they are distinct
        /// directories.
        /// </summary>
        protected readonly string Home = Folder();
        protected readonly Server Server = new Server(Folder());
        /// <summary>
        /// Read only when Run starts the process, so a test must set it before its first Run.
        /// </summary>
        protected string Language = "es_CL.UTF-8";

        protected DeviceTest() { Server.Start(); }

        public void Dispose() { Server.Stop(); }

        static string Folder()
        {
            // A GUID in N format keeps the folder name unique for every call.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lorlalio-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>Starts the device, types the commands and quits; returns what it printed.</summary>
        protected string Run(params IEnumerable<string>[] commands)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Device.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            // With HOME pointing at the test folder, the device writes LorlaLio.db3, its log and
            // shared_prefs there. TZ is fixed so dates the device computes do not depend on the
            // host.
            start.EnvironmentVariables["HOME"] = Home;
            start.EnvironmentVariables["LANG"] = Language;
            start.EnvironmentVariables["TZ"] = "America/Santiago";
            using (var device = Process.Start(start))
            {
                // Disposing the writer closes standard input, so the device reaches the end of its
                // commands right after quit.
                using (var input = new StreamWriter(device.StandardInput.BaseStream, new UTF8Encoding(false)))
                    input.Write(string.Join("\n", commands.SelectMany(c => c)) + "\nquit\n");
                var output = device.StandardOutput.ReadToEnd();
                device.WaitForExit();
                // Every run fails its test if the device printed a crash marker.
                Assert.DoesNotContain("[crash]", output);
                return output;
            }
        }

        /// <summary>
        /// Only groups commands into an array, so they can be mixed with the predefined sequences
        /// in one Run call.
        /// </summary>
        protected static string[] Do(params string[] commands) { return commands; }

        protected string Config(string key) { return (string)Scalar(Path.Combine(Home, "LorlaLio.db3"), "SELECT Value FROM TblConfiguracion WHERE Clave = @p", key); }

        protected static object Scalar(string database, string sql, params object[] values)
        {
            using (var connection = new SqliteConnection("Data Source=" + database))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (var value in values)
                        command.Parameters.AddWithValue("@p", value);
                    // Returns the first column of the first row; counts come back as long, which
                    // is why tests compare with 3L or 0L.
                    return command.ExecuteScalar();
                }
            }
        }
    }
}
