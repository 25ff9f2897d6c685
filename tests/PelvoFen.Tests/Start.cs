using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelvoFen.Tests
{
    /// <summary>
    /// The back-end stand-in for the tests: started once (unless already running) and reset to its
    /// seed before each run of the app.
    /// </summary>
    public sealed class BackEnd : IDisposable
    {
        public static readonly string Root = FindRoot();
        /// <summary>
        /// The back end's client, for the tests' own requests.
        /// </summary>
        public static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("https://api.timestudy.example/") };
        readonly Process server;

        public BackEnd()
        {
            if (Reachable())
                return;
            var info = new ProcessStartInfo("dotnet", Path.Combine(Root, "stubs/ApiServer/bin/Debug/net10.0/ApiServer.dll"))
            {
                WorkingDirectory = Path.Combine(Root, "stubs/ApiServer"),
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            server = Process.Start(info);
            server.OutputDataReceived += (s, e) => { };
            server.ErrorDataReceived += (s, e) => { };
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            for (int i = 0; i < 100 && !Reachable(); i++)
                Thread.Sleep(200);
        }

        /// <summary>
        /// Puts the back end back to its seed, with its clock at a time of day today (06:30 unless a
        /// test needs another), so that the seed's "today" reads alike whenever the tests run.
        /// </summary>
        public void Reset(string clock = "06:30")
        {
            Http.PostAsync("_standin/reset?clock=" + clock, null).Result.EnsureSuccessStatusCode();
        }

        /// <summary>
        /// A GET on the back end, for checking what a job stored.
        /// </summary>
        public string Get(string path) => Http.GetStringAsync(path).Result;

        /// <summary>
        /// A request to the back end, for setting up or checking what a job rests on: a string
        /// body is sent as it is, any other as JSON. Returns the reply's text.
        /// </summary>
        public static string Send(string method, string path, object body = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), path);
            if (body != null)
                request.Content = new StringContent(body as string ?? System.Text.Json.JsonSerializer.Serialize(body), System.Text.Encoding.UTF8, "application/json");
            return Http.Send(request).Content.ReadAsStringAsync().Result;
        }

        static bool Reachable()
        {
            try
            {
                return Http.GetAsync("api/Workcenter").Result.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "PelvoFen.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }

        public void Dispose()
        {
            if (server != null && !server.HasExited)
                server.Kill(true);
        }
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<BackEnd>
    {
    }

    /// <summary>
    /// The tablet: runs the app from its start, as the start command does, with the console
    /// screen driven by a script; returns everything the screen printed.
    /// </summary>
    public static class Tablet
    {
        public static string Run(string script, string deviceDir = null)
        {
            deviceDir ??= Directory.CreateTempSubdirectory("pelvofen-device").FullName;
            var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(BackEnd.Root, "stubs/Launcher/bin/Debug/net10.0/Launcher.dll")}\" --device-dir \"{deviceDir}\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            info.Environment["AWS_ENDPOINT_URL_S3"] = "http://127.0.0.1:9000";
            info.Environment["PELVOFEN_DEVICE_ID"] = "test-tablet";
            using var launcher = Process.Start(info);
            var error = launcher.StandardError.ReadToEndAsync();
            launcher.StandardInput.Write(script.Replace("\r", "") + "\nquit\n");
            launcher.StandardInput.Close();
            var output = launcher.StandardOutput.ReadToEndAsync();
            if (!launcher.WaitForExit(180000))
                launcher.Kill(true);
            return output.Result + error.Result;
        }

        /// <summary>
        /// The last screen printed.
        /// </summary>
        public static string Last(string screen) => screen.Substring(screen.LastIndexOf("\n=== ", StringComparison.Ordinal));

        /// <summary>
        /// Logs in as a user and waits for Home.
        /// </summary>
        public static string Login(string user) => $"pick Users \"{user}\"\ntap Login\n";
    }
}
