using System;

namespace EvvaZo.Speedy.Protocol.Model.Data
{
    /// <summary>
    /// One notice of a channel. Id is the server's id and the LiteDB document id.
    /// </summary>
    public class NoticeDetail
    {
        public int Id { get; set; }

        public string Header { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public string Avatar { get; set; }

        public DateTime Time { get; set; }

        public bool IsRead { get; set; }
    }
}
