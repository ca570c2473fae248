/*
 * Resolves avatar images through a process-wide cache backed by files under an Images folder in
 * the documents directory. GetAvatarImage checks the cache, then the saved file, and only then
 * downloads the URL, caching whatever image source results.
 */
namespace EvvaZo.Speedy.Helpers
{
    using RestSharp.Extensions;

    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Http;

    using Xamarin.Forms;

    internal class AvatarHelper
    {
        /// <summary>
        /// Keyed by file name alone, so two URLs ending in the same name share one entry; a
        /// fallback default is cached too and is not retried.
        /// </summary>
        private static readonly Dictionary<string, ImageSource> AvatarCache = new Dictionary<string, ImageSource>();

        public static ImageSource GetAvatarImage(string avatarUrl, string defaultAvatar)
        {
            var path = Path.GetFileName(avatarUrl);

            var filePath = Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
                "Images",
                path);

            if (!AvatarCache.ContainsKey(path))
            {
                ImageSource avatarImage = File.Exists(filePath)
                    ? ImageSource.FromFile(filePath)
                    : DownloadAvatar(avatarUrl, filePath, defaultAvatar);

                AvatarCache.Add(path, avatarImage);
            }

            return AvatarCache[path];
        }

        /// <summary>
        /// Waits synchronously for the response; a non-OK status or any exception, including a
        /// failed folder creation or file write, yields the default embedded resource.
        /// </summary>
        private static ImageSource DownloadAvatar(string url, string imagePath, string defaultPath)
        {
            using var client = new HttpClient();

            try
            {
                if (!Directory.Exists(Path.GetDirectoryName(imagePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(imagePath));
                }

                using var response = client.GetAsync(url).Result;

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    response.Content.ReadAsByteArrayAsync().Result.SaveAs(imagePath);

                    return ImageSource.FromFile(imagePath);
                }

                return ImageSource.FromResource(defaultPath);
            }
            catch
            {
                return ImageSource.FromResource(defaultPath);
            }
        }
    }
}
