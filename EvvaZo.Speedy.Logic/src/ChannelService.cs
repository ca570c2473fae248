/*
 * Gets the list of notice channels either from local storage or from the server, and always wraps
 * it in a successful ServiceResult. With localOnly set, it builds one channel per ChannelType
 * value from that type's last stored NoticeDetail. Otherwise it reads the stored user key and
 * issues GET /speedy?key=... through the REST helper. A non-200 reply still gives a success
 * result, but its value is null rather than a list.
 */
namespace EvvaZo.Speedy.Logic
{
    using Model.Results;
    using Protocol.Extensions;
    using Protocol.Model.Data;
    using Protocol.Physical;
    using Protocol.Logic;

    using System.Collections.Generic;
    using System;

    using Newtonsoft.Json;

    using RestSharp;

    public class ChannelService : IChannelService
    {
        readonly IConfigurationDataAccess configurationDataAccess;
        readonly IRestHelper restHelper;
        readonly INoticeDetailDataAccess noticeDetailDataAccess;

        public ChannelService(
            IConfigurationDataAccess configurationDataAccess,
            IRestHelper restHelper,
            INoticeDetailDataAccess noticeDetailDataAccess)
        {
            this.configurationDataAccess = configurationDataAccess;
            this.restHelper = restHelper;
            this.noticeDetailDataAccess = noticeDetailDataAccess;
        }

        public ServiceResult<List<NoticeChannel>> GetBy(bool localOnly = false)
        {
            var channels = new List<NoticeChannel>();
            if (localOnly)
            {
                // Walks every value of the enum, so a newly added ChannelType is picked up without
                // other changes; types with no stored notice are skipped, so the list can be
                // shorter than the enum or empty.
                foreach (ChannelType type in typeof(ChannelType).GetEnumValues())
                {
                    NoticeDetail noticeDetail = noticeDetailDataAccess.ExtractLastBy(type.GetTypeName());
                    if (noticeDetail != null)
                    {
                        // The stored notice's Title becomes the channel's Body, and its Time
                        // becomes UpdateTime.
                        var channel = new NoticeChannel
                        {
                            Type = type.GetTypeName(),
                            Body = noticeDetail.Title,
                            UpdateTime = noticeDetail.Time
                        };
                        channels.Add(channel);
                    }
                }
            }
            else
            {
                var key = configurationDataAccess.ExtractUserKey();
                #region speedy Get
                IRestResponse response = restHelper.Get("/speedy?key=" + key);

                // Replaces the empty list made above, so callers get null (not an empty list) when
                // the status is anything other than 200.
                channels = response.StatusCode == System.Net.HttpStatusCode.OK ?
                    JsonConvert.DeserializeObject<List<NoticeChannel>>(response.Content) : null;
                #endregion
            }

            return ServiceResult<List<NoticeChannel>>.Success(channels);
        }
    }
}
