/*
 * Contract with a single call that modifies a token, given the token, a device id and a key.
 */
using EvvaZo.Speedy.Model.Results;

namespace EvvaZo.Speedy.Protocol.Logic
{
    public interface ITokenService
    {
        ServiceResult Modify(string token, string deviceId, string key);
    }
}
