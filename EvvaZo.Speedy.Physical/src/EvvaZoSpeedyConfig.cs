/*
 * Builds the base API URL and the LiteDB connection strings for two files in the user's Documents
 * folder: speedy.db for notice data and config.db for settings. Each value is recomputed on every
 * read.
 */
using System;
using System.IO;

namespace EvvaZo.Speedy.Physical
{
    internal class EvvaZoSpeedyConfig
    {
        private EvvaZoSpeedyConfig() { }

        public static readonly EvvaZoSpeedyConfig Instance = new EvvaZoSpeedyConfig();

        public string BaseApiUrl => Environment.GetEnvironmentVariable("SPEEDY_API_URL") ?? "https://www.evvazo.com";

        public string MainDbConnectionString => $"Filename={Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "speedy.db")}";

        public string ConfigDbConnectionString => $"Filename={Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "config.db")}";
    }
}
