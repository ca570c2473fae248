/*
 * Storage contract for one click-action string, with a setter and two readers, Get and Peek.
 */
namespace EvvaZo.Speedy.Protocol.Physical
{
    public interface IClickActionValue
    {
        void Set(string value);

        string Get();

        string Peek();
    }
}
