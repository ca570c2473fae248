/*
 * Exposes a stored click-action string through two reads, GetValue and PeekValue, each wrapped in
 * a service result.
 */
using EvvaZo.Speedy.Model.Results;

namespace EvvaZo.Speedy.Protocol.Logic
{
    public interface IClickActionService
    {
        ServiceResult<string> GetValue();

        ServiceResult<string> PeekValue();
    }
}
