// Stand-in for the plant back end's database: every table lives in memory, loaded from seed.json
// (env PELVOFEN_SEED overrides the path). The tables themselves are declared beside their domain
// (one partial file per group of routes).
using System;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace ApiServer
{
    /// <summary>
    /// The in-memory state. Field names are the seed.json keys.
    /// </summary>
    public partial class Db
    {
        /// <summary>The state every handler works on (replaced by a reset).</summary>
        public static Db Current;

        /// <summary>Path of the seed file: PELVOFEN_SEED, else ./seed.json, else the copy beside the program.</summary>
        public static string SeedPath => Environment.GetEnvironmentVariable("PELVOFEN_SEED")
            ?? (File.Exists("seed.json") ? Path.GetFullPath("seed.json") : Path.Combine(AppContext.BaseDirectory, "seed.json"));

        /// <summary>Loads (or reloads) the seed; "D-1 08:00" dates resolve against today.</summary>
        public static void Load()
        {
            var db = JsonSerializer.Deserialize<Db>(File.ReadAllText(SeedPath), Api.Json);
            db.AfterLoad();
            lock (Api.Gate)
            {
                Current = db;
                S3.Reset(db.Apps.Select(a => a.appBucket).Where(b => !string.IsNullOrEmpty(b)));
                foreach (var o in db.S3Objects)
                {
                    S3.Put(o.bucket, o.key, System.Text.Encoding.UTF8.GetBytes(o.text));
                }
            }
        }

        void AfterLoad()
        {
            AfterLoadACards();
            AfterLoadInventory();
            AfterLoadTimeStudies();
        }
    }
}
