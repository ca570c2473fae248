/*
 * Service contract over configuration data: the image base URL, the user key, the Facebook client
 * id, Google OAuth settings chosen by runtime platform, and the stored Token. The user key and the
 * token each also have a save method.
 */
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Protocol.Logic
{
    public interface IConfigurationService
    {
        ServiceResult<string> GetBaseImageUrl();

        ServiceResult<string> GetUserKey();

        ServiceResult SaveUserKey(string userKey);

        ServiceResult<string> GetFacebookClientId();

        ServiceResult<OAuth> GetGoogleOAuth(string runtimePlatform);

        ServiceResult<Token> GetToken();

        ServiceResult SaveToken(Token token);
    }
}
