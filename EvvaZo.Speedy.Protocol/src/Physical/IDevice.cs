/*
 * Reports the runtime platform name, the device id, and whether a network is available.
 */
namespace EvvaZo.Speedy.Protocol.Physical
{
    public interface IDevice
    {
        string RuntimePlatform { get; }

        string DeviceId { get; }

        bool IsNetworkAvailable { get; }
    }
}
