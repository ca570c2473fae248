/*
 * Keeps a local store of notice preferences in step with the remote preference endpoints,
 * addressing each request with the user key read from configuration. Reading can first refresh the
 * local store from the server, then returns whatever is stored locally. Switching a channel
 * updates the server first and writes locally only after an OK reply.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;
using EvvaZo.Speedy.Logic.Extensions;
using EvvaZo.Speedy.Model.Results;
using EvvaZo.Speedy.Protocol.Extensions;
using EvvaZo.Speedy.Protocol.Model.Data;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Logic
{
    public class PreferenceService : Protocol.Logic.IPreferenceService
    {
        private readonly IRestHelper restHelper;
        private readonly IConfigurationDataAccess configurationDataAccess;
        private readonly INoticePreferenceDataAccess noticePreferenceDataAccess;

        public PreferenceService(IRestHelper restHelper, IConfigurationDataAccess configurationDataAccess, INoticePreferenceDataAccess noticePreferenceDataAccess)
        {
            this.restHelper = restHelper;
            this.configurationDataAccess = configurationDataAccess;
            this.noticePreferenceDataAccess = noticePreferenceDataAccess;
        }

        public ServiceResult<List<NoticePreference>> GetBy(bool localOnly = false)
        {
            if (!localOnly)
            {
                var userKey = this.configurationDataAccess.ExtractUserKey();
                var response = this.restHelper.Get($"/speedy/preferences?key={userKey}");
                // A non-OK status yields null, which IsNullOrEmpty treats like an empty list. A
                // failed or empty fetch therefore leaves the local store untouched, and the stored
                // rows are still returned.
                var preferences = response.StatusCode == System.Net.HttpStatusCode.OK ? JsonConvert.DeserializeObject<List<NoticePreference>>(response.Content) : null;
                if (!preferences.IsNullOrEmpty())
                {
                    this.noticePreferenceDataAccess.BatchUpsert(preferences);
                }
            }

            return ServiceResult<List<NoticePreference>>.Success(this.noticePreferenceDataAccess.QueryAll());
        }

        public ServiceResult Switch(ChannelType channelType, bool isActive)
        {
            var userKey = this.configurationDataAccess.ExtractUserKey();
            var response = this.restHelper.Patch($"/speedy/preferences/{channelType.GetTypeName().ToLowerInvariant()}?key={userKey}" , new { isActive });
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // Only reached on an OK reply, so a rejected switch leaves the local row
                // unchanged. In that case the failure carries the response body as its message.
                this.noticePreferenceDataAccess.Upsert(new NoticePreference { ChannelType = channelType.GetTypeName(), IsActive = isActive });
                return ServiceResult.Success();
            }

            return ServiceResult.Failure(response.Content);
        }
    }
}
