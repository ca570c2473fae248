/*
 * Wraps device facts as service results: the network connection state as a plain result and the
 * device id as a string.
 */
using EvvaZo.Speedy.Model.Results;

namespace EvvaZo.Speedy.Protocol.Logic
{
    public interface IDeviceService
    {
        ServiceResult NetworkConnection { get; }

        ServiceResult<string> DeviceId { get; }
    }
}
