/*
 * Local storage contract for configuration. It offers read-only base URLs and the Facebook client
 * id, and Google OAuth settings per runtime platform. It also has extract, upsert and delete
 * operations for the user key, extract and upsert for the token, and a call that deletes the main
 * database.
 */
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Protocol.Physical
{
    /// <summary>
    /// (本機資料存取) 設定資料
    /// </summary>
    public interface IConfigurationDataAccess
    {
        string BaseApiUrl { get; }

        string BaseImageUrl { get; }

        string FacebookClientId { get; }

        OAuth GoogleOAuth(string runtimePlatform);

        string ExtractUserKey();

        void UpsertUserKey(string userKey);

        void DeleteUserKey();

        Token ExtractToken();

        void UpsertToken(Token token);

        void DeleteMainDb();
    }
}
