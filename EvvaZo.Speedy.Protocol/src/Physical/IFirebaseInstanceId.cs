/*
 * Exposes the current push token as a read-only property, plus a call that deletes the instance
 * id.
 */
namespace EvvaZo.Speedy.Protocol.Physical
{
    public interface IFirebaseInstanceId
    {
        string Token { get; }

        void DeleteInstanceId();
    }
}
