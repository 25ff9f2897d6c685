// Stand-in for the plant back end at api.timestudy.example (https :443 and http :80) and for AWS
// S3 (http or https :9000). Env: PELVOFEN_SEED (seed file), PELVOFEN_TZ (server zone), PELVOFEN_PFX /
// PELVOFEN_PFX_PASSWORD (certificate from stubs/setup.sh), PELVOFEN_HTTP_PORT, PELVOFEN_HTTPS_PORT,
// PELVOFEN_S3_PORT, PELVOFEN_HOST_IP (listen address, default 127.0.0.1), PELVOFEN_CLOCK (HH:mm: the server's time of
// day at start, for tests).
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ApiServer
{
    public static class Program
    {
        static int Port(string name, int fallback)
        {
            return int.TryParse(Environment.GetEnvironmentVariable(name), out int p) ? p : fallback;
        }

        public static void Main(string[] args)
        {
            int httpPort = Port("PELVOFEN_HTTP_PORT", 80);
            int httpsPort = Port("PELVOFEN_HTTPS_PORT", 443);
            int s3Port = Port("PELVOFEN_S3_PORT", 9000);
            var ip = IPAddress.Parse(Environment.GetEnvironmentVariable("PELVOFEN_HOST_IP") ?? "127.0.0.1");
            string pfx = Environment.GetEnvironmentVariable("PELVOFEN_PFX") ?? "/var/lib/pelvofen-standin/server.pfx";
            string pfxPassword = Environment.GetEnvironmentVariable("PELVOFEN_PFX_PASSWORD") ?? "standin";

            Clock.Set(Environment.GetEnvironmentVariable("PELVOFEN_CLOCK"));
            Db.Load();
            var certificate = X509CertificateLoader.LoadPkcs12FromFile(pfx, pfxPassword);

            var builder = WebApplication.CreateSlimBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(k =>
            {
                k.Limits.MaxRequestBodySize = null;
                k.AllowSynchronousIO = true;
                if (httpPort > 0)
                {
                    k.Listen(ip, httpPort);
                }
                if (httpsPort > 0)
                {
                    k.Listen(ip, httpsPort, o => o.UseHttps(certificate));
                }
                k.Listen(ip, s3Port, o => o.UseHttpOrHttps(certificate));
            });
            var app = builder.Build();

            // The S3 port answers S3 requests only.
            app.MapWhen(c => c.Connection.LocalPort == s3Port, s3 => s3.Run(S3.Handle));

            // Test hook: a fresh state from the seed, with the clock pinned to ?clock=HH:mm (else the real time).
            app.MapPost("/_standin/reset", (string clock = null) =>
            {
                Clock.Set(clock);
                Db.Load();
                return Results.Json(Api.Status("Reset"), Api.Json);
            });

            // Test hook: one app setting's value until the next reset (e.g. a short autosave interval).
            app.MapPost("/_standin/setting", (string name, string value) =>
            {
                lock (Api.Gate)
                {
                    Db.Current.Settings.First(s => Api.Same(s.Name, name)).Value = value;
                }
                return Results.Json(Api.Status("Set"), Api.Json);
            });

            UsersApi.Map(app);
            SettingsApi.Map(app);
            WorkCentersApi.Map(app);
            AttendanceApi.Map(app);
            BreaksApi.Map(app);
            TimeStudiesApi.Map(app);
            ACardsApi.Map(app);
            InventoryApi.Map(app);
            DropsApi.Map(app);
            ObmetixApi.Map(app);
            ReportsApi.Map(app);
            DiagnosticsApi.Map(app);
            ServerTimeApi.Map(app);

            Console.WriteLine($"stand-in back end: http :{httpPort}, https :{httpsPort}, S3 :{s3Port}, zone {Clock.Zone.Id}, seed {Db.SeedPath}");
            app.Run();
        }
    }
}
