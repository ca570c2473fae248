/*
 * Records whether one channel, named by a string rather than the enum, is active.
 */
namespace EvvaZo.Speedy.Protocol.Model.Data
{
    public class NoticePreference
    {
        public string ChannelType { get; set; }

        public bool IsActive { get; set; }
    }
}
