/*
 * Lists the five notice channels; ChannelTypeExtension maps each one to a type name, a topic key
 * and a resource path.
 */
namespace EvvaZo.Speedy.Protocol.Model.Data
{
    public enum ChannelType
    {
        飆股通知,

        百寶箱通知,

        社團通知,

        停損停利通知,

        好康通知
    }
}
