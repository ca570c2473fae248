/*
 * Supplies app configuration: the API and image base URLs, the Facebook and Google OAuth settings,
 * and a user key and token kept in the "Setting" collection of config.db. Each stored setting is
 * one document whose _id names it ("UserKey" or "Token") and whose Value holds a string, so
 * upsert, read and delete all address it by that id. Every method opens and disposes its own
 * LiteDatabase, so no connection is shared between calls. DeleteMainDb removes the separate
 * speedy.db file that holds notice data.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using LiteDB;
using EvvaZo.Speedy.Protocol.Model.Data;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Physical
{
    public class ConfigurationDataAccess : IConfigurationDataAccess
    {
        public string BaseApiUrl => EvvaZoSpeedyConfig.Instance.BaseApiUrl;

        /// <summary>
        /// The SPEEDY_IMAGE_URL environment variable, read on every access, overrides the default
        /// when it is set.
        /// </summary>
        public string BaseImageUrl => Environment.GetEnvironmentVariable("SPEEDY_IMAGE_URL") ?? "https://img.evvazo.com";

        public string FacebookClientId => "<FACEBOOK_APP_ID>";

        /// <summary>
        /// The iOS client id is chosen only when runtimePlatform equals "iOS" exactly, with case
        /// counted; any other value, such as "Android" or "ios", gets the Android id.
        /// </summary>
        public OAuth GoogleOAuth(string runtimePlatform)
        {
            return new OAuth
            {
                ClientId = runtimePlatform.Equals("iOS") ? GoogleOAuthConfig.Instance.IOSClientId : GoogleOAuthConfig.Instance.AndroidClientId,
                AuthorizeUrl = GoogleOAuthConfig.Instance.AuthorizeUrl,
                RedirectUrl = GoogleOAuthConfig.Instance.RedirectUrl,
                AccessTokenUrl = GoogleOAuthConfig.Instance.AccessTokenUrl,
                Scope = GoogleOAuthConfig.Instance.Scope,
            };
        }

        public string ExtractUserKey()
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.ConfigDbConnectionString))
            {
                var setting = database.GetCollection("Setting").FindById("UserKey");

                // Returns null when no UserKey document has been stored yet.
                return setting == null ? null : setting["Value"].AsString;
            }
        }

        public void UpsertUserKey(string userKey)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.ConfigDbConnectionString))
            {
                database.GetCollection("Setting").Upsert(new BsonDocument { ["_id"] = "UserKey", ["Value"] = userKey });
            }
        }

        public void DeleteUserKey()
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.ConfigDbConnectionString))
            {
                database.GetCollection("Setting").Delete("UserKey");
            }
        }

        public Token ExtractToken()
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.ConfigDbConnectionString))
            {
                var setting = database.GetCollection("Setting").FindById("Token");

                // The token is kept as a JSON string written by UpsertToken, so it is deserialized
                // here, and null comes back when none is stored.
                return setting == null ? null : JsonConvert.DeserializeObject<Token>(setting["Value"]);
            }
        }

        public void UpsertToken(Token token)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.ConfigDbConnectionString))
            {
                database.GetCollection("Setting").Upsert(new BsonDocument { ["_id"] = "Token", ["Value"] = JsonConvert.SerializeObject(token) });
            }
        }

        public void DeleteMainDb()
        {
            // This path matches MainDbConnectionString, so deleting it removes all stored notice
            // details and preferences; a missing file is skipped.
            var dbPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "speedy.db");

            if (File.Exists(dbPath))
            {
                File.Delete(dbPath);
            }
        }
    }
}
