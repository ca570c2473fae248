/*
 * Thin service layer over IConfigurationDataAccess. Each getter wraps a stored or configured value
 * (base image URL, user key, Facebook client id, Google OAuth settings, token) in a successful
 * ServiceResult. The two Save methods upsert into the same store and return a plain success. No
 * call checks the value it returns or catches a failure from the data access, so whatever the
 * store returns (including null) is passed back as a success.
 */
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Extensions;
using EvvaZo.Speedy.Protocol.Logic;
using EvvaZo.Speedy.Protocol.Model.Data;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Logic
{
    public class ConfigurationService : IConfigurationService
    {
        private readonly IConfigurationDataAccess configurationDataAccess;

        public ConfigurationService(IConfigurationDataAccess configurationDataAccess)
        {
            this.configurationDataAccess = configurationDataAccess;
        }

        public ServiceResult<string> GetBaseImageUrl()
        {
            return ServiceResult<string>.Success(configurationDataAccess.BaseImageUrl);
        }

        public ServiceResult<string> GetUserKey()
        {
            return ServiceResult<string>.Success(configurationDataAccess.ExtractUserKey());
        }

        public ServiceResult SaveUserKey(string userKey)
        {
            configurationDataAccess.UpsertUserKey(userKey);
            return ServiceResult.Success();
        }

        public ServiceResult<string> GetFacebookClientId()
        {
            return ServiceResult<string>.Success(configurationDataAccess.FacebookClientId);
        }

        /// <summary>
        /// The OAuth settings are chosen per runtime platform by the data access layer; this method
        /// only forwards the string.
        /// </summary>
        public ServiceResult<OAuth> GetGoogleOAuth(string runtimePlatform)
        {
            return ServiceResult<OAuth>.Success(configurationDataAccess.GoogleOAuth(runtimePlatform));
        }

        public ServiceResult<Token> GetToken()
        {
            return ServiceResult<Token>.Success(configurationDataAccess.ExtractToken());
        }

        public ServiceResult SaveToken(Token token)
        {
            configurationDataAccess.UpsertToken(token);
            return ServiceResult.Success();
        }
    }
}
