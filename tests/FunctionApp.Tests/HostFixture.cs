/*
 * Gives the test class a fresh SQLite file built from schema.sql and a running stub host on it,
 * with a client rooted at /api/; disposal stops the host and deletes the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using Xunit;

namespace FunctionApp.Tests
{
    // One host for the run: the functions read ConnectionString once per process.
    public class HostFixture : IAsyncLifetime
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        private WebApplication host;

        public string ConnectionString => "Data Source=" + path;
        public HttpClient Client { get; private set; }

        public async Task InitializeAsync()
        {
            using (var conn = new SqliteConnection(ConnectionString))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"));
                cmd.ExecuteNonQuery();
            }
            // Set before Build, which keeps a variable already set, so local.settings.json cannot
            // point the host at another database.
            Environment.SetEnvironmentVariable("ConnectionString", ConnectionString);
            // Port 0 lets the system pick a free port; host.Urls holds the real address once
            // StartAsync has run.
            host = Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await host.StartAsync();
            Client = new HttpClient { BaseAddress = new Uri(host.Urls.First() + "/api/") };
        }

        public async Task DisposeAsync()
        {
            await host.StopAsync();
            // Pooled connections can hold the file open, which would make the delete fail.
            SqliteConnection.ClearAllPools();
            File.Delete(path);
        }
    }
}
