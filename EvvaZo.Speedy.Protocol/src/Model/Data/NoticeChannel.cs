/*
 * Data holder for one channel row: its type as a string, a body, an unread count and the time it
 * was last updated.
 */
using System;

namespace EvvaZo.Speedy.Protocol.Model.Data
{
    public class NoticeChannel
    {
        public string Type { get; set; }

        public string Body { get; set; }

        public int UnreadCount { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
