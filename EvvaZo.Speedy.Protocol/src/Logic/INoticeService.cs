/*
 * Contract for reading notice details per channel. It returns a list bounded by optional before
 * and after times, the unread details, a count, or the latest detail; the list and the count also
 * accept a localOnly flag.
 */
using System;
using System.Collections.Generic;
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Protocol.Logic
{
    public interface INoticeService
    {
        ServiceResult<List<NoticeDetail>> GetBy(ChannelType channelType, DateTime? before, DateTime? after,
            bool localOnly = false);

        ServiceResult<List<NoticeDetail>> GetUnreadsBy(ChannelType channelType);

        ServiceResult<int> CountBy(ChannelType channelType, bool localOnly = false);

        ServiceResult<NoticeDetail> GetLastBy(ChannelType channelType);
    }
}
