/*
 * Reports device state through ServiceResult: network availability becomes IsSuccess, and the
 * device id is wrapped as a successful string result.
 */
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Logic;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Logic
{
    public class DeviceService : IDeviceService
    {
        private readonly IDevice device;

        public DeviceService(IDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Builds a fresh result on each read, so it reflects the device's availability at the
        /// moment of access.
        /// </summary>
        public ServiceResult NetworkConnection => new ServiceResult { IsSuccess = device.IsNetworkAvailable };

        public ServiceResult<string> DeviceId => ServiceResult<string>.Success(device.DeviceId);
    }
}
