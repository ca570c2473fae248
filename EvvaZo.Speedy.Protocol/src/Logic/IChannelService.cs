/*
 * Contract for loading the list of notice channels, each carrying its unread count and update
 * time, wrapped in a service result.
 */
using System.Collections.Generic;
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Protocol.Logic
{
    public interface IChannelService
    {
        ServiceResult<List<NoticeChannel>> GetBy(bool localOnly = false);
    }
}
