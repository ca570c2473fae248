/*
 * Contract for reading notice preferences and for turning a single channel on or off.
 */
using System.Collections.Generic;
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Protocol.Logic
{
    public interface IPreferenceService
    {
        ServiceResult<List<NoticePreference>> GetBy(bool localOnly = false);

        /// <summary>
        /// Switch takes the ChannelType enum, while NoticePreference stores the channel as a
        /// string.
        /// </summary>
        ServiceResult Switch(ChannelType channelType, bool isActive);
    }
}
