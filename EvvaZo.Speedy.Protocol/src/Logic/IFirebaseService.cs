/*
 * Contract for getting and removing a push token; GetToken takes an optional previous value, which
 * defaults to null.
 */
using EvvaZo.Speedy.Model.Results;

namespace EvvaZo.Speedy.Protocol.Logic
{
    public interface IFirebaseService
    {
        ServiceResult<string> GetToken(string oldValue = null);

        ServiceResult RemoveToken();
    }
}
