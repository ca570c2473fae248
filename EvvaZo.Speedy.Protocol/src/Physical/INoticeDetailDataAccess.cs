/*
 * Local storage contract for notice details keyed by a channel type string. It supports batch
 * insert of new details, marking ids as read, counting and querying within optional time bounds,
 * fetching the latest detail, and deleting details older than a cutoff.
 */
using System;
using System.Collections.Generic;
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Protocol.Physical
{
    /// <summary>
    /// (本機資料存取) 推播內容資料
    /// </summary>
    public interface INoticeDetailDataAccess
    {
        void BatchInsertIfNotExist(string type, List<NoticeDetail> noticeDetails);

        void BatchUpdateToRead(string type, List<int> ids);

        int CountBy(string type, DateTime? before, DateTime? after);

        List<NoticeDetail> QueryBy(string type, DateTime? before, DateTime? after, int limit);

        NoticeDetail ExtractLastBy(string type);

        /// <summary>
        /// Unlike the count and query methods, DeleteBy takes a non-nullable before, so callers
        /// must always supply a cutoff.
        /// </summary>
        void DeleteBy(string type, DateTime before);
    }
}
