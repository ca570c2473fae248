/*
 * Fetches notices per channel from the server, caches them in local storage and serves reads from
 * that cache. GetBy asks the server only when the local store holds fewer than Limit notices in
 * the requested time window. It then always answers from local storage, marks the returned notices
 * read and deletes the channel's notices older than six months. Before storing, notices of two
 * channels have their very long link lists shortened by PruneResult. That step adds a link back to
 * the server for the full paragraph. GetUnreadsBy and CountBy go to the server directly, and
 * GetLastBy reads only the local store.
 */
namespace EvvaZo.Speedy.Logic
{
    using Extensions;
    using Model.Results;
    using Protocol.Extensions;
    using Protocol.Logic;
    using Protocol.Model.Data;
    using Protocol.Physical;

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Text.RegularExpressions;

    using Newtonsoft.Json;

    using RestSharp;

    public class NoticeService : INoticeService
    {
        /// <summary>
        /// Cap on links kept in one content line; lines with more href attributes than this are
        /// shortened in PruneResult.
        /// </summary>
        private static readonly int MaxResultCount = 25;
        /// <summary>
        /// Page size for local queries and also the threshold below which GetBy refetches from the
        /// server.
        /// </summary>
        private static readonly int Limit = 10;

        readonly IRestHelper restHelper;
        readonly IConfigurationDataAccess configurationDataAccess;
        readonly INoticeDetailDataAccess noticeDetailDataAccess;

        public NoticeService(IRestHelper restHelper, IConfigurationDataAccess configurationDataAccess, INoticeDetailDataAccess noticeDetailDataAccess)
        {
            this.restHelper = restHelper;
            this.configurationDataAccess = configurationDataAccess;
            this.noticeDetailDataAccess = noticeDetailDataAccess;
        }

        public ServiceResult<List<NoticeDetail>> GetBy(ChannelType channelType, DateTime? before, DateTime? after, bool localOnly = false)
        {
            var key = channelType.GetTypeName();

            List<NoticeDetail> result = null;
            // Example: with 4 stored notices in the window, 4 < 10 so the server is queried; with
            // 10 or more, the server is skipped.
            if (!localOnly && noticeDetailDataAccess.CountBy(key, before, after) < Limit)
            {
                var resource = channelType.GetResource();
                List<NoticeDetail> noticeDetails = GetNotices(resource, before, after);

                if (!noticeDetails.IsNullOrEmpty())
                {
                    SaveToLocal(channelType, noticeDetails, key);
                }
            }

            // Reads from local storage in both branches, so the server's reply only matters
            // through what SaveToLocal stored.
            result = noticeDetailDataAccess.QueryBy(key, before, after, Limit);

            SetRead(key, result);

            // Runs on every GetBy call and removes this channel's notices from before six months
            // ago.
            Purge(key);

            return ServiceResult<List<NoticeDetail>>.Success(result);
        }

        public ServiceResult<List<NoticeDetail>> GetUnreadsBy(ChannelType channelType)
        {
            var key = channelType.GetTypeName();

            #region speedy*/unreads GetBy
            // Neither before nor after is sent, so the server decides which unread notices to
            // return.
            var resource = channelType.GetResource() + "/unreads";

            List<NoticeDetail> noticeDetails = GetNotices(resource, null, null);

            if (!noticeDetails.IsNullOrEmpty())
            {
                SaveToLocal(channelType, noticeDetails, key);
            }

            // Returns the server list itself, which is null on a non-200 reply; SetRead tolerates
            // that.
            SetRead(key, noticeDetails);

            return ServiceResult<List<NoticeDetail>>.Success(noticeDetails);
            #endregion
        }

        public ServiceResult<int> CountBy(ChannelType channelType, bool localOnly = false)
        {
            var key = channelType.GetTypeName();

            if (localOnly)
            {
                return ServiceResult<int>.Success(noticeDetailDataAccess.CountBy(key, null, null));
            }

            string userKey = configurationDataAccess.ExtractUserKey();
            #region speedy*/count GetBy
            var resource = channelType.GetResource();
            #endregion

            IRestResponse response = restHelper.Get($"{resource}/count?key={userKey}");

            // A non-200 reply is a failure with the server's message; a 200 body is a bare integer.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return new ServiceResult<int> { IsFailure = true, Message = response.GetErrorMessage() };
            }

            return ServiceResult<int>.Success(JsonConvert.DeserializeObject<int>(response.Content));
        }

        public ServiceResult<NoticeDetail> GetLastBy(ChannelType channelType)
        {
            return
                ServiceResult<NoticeDetail>.Success(noticeDetailDataAccess.ExtractLastBy(channelType.GetTypeName()));
        }

        /// <summary>
        /// ParseQueryString on an empty string gives a collection whose ToString URL-encodes and
        /// joins pairs, e.g. before set and after null gives
        /// "before=&lt;ticks&gt;&amp;key=&lt;key&gt;".
        /// </summary>
        static string BuildQueryString(DateTime? before, DateTime? after, string key)
        {
            NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);

            if (before.HasValue)
            {
                // Dates travel as DateTime tick counts, not formatted strings.
                queryString.Add("before", before.Value.Ticks.ToString());
            }

            if (after.HasValue)
            {
                queryString.Add("after", after.Value.Ticks.ToString());
            }

            queryString.Add("key", key);
            return queryString.ToString();
        }

        /// <summary>
        /// Marks only the notices whose IsRead is false, by id, and makes no storage call when
        /// there are none.
        /// </summary>
        void SetRead(string type, IEnumerable<NoticeDetail> noticeDetails)
        {
            if (noticeDetails == null || !noticeDetails.Any())
            {
                return;
            }

            IEnumerable<NoticeDetail> unreads = noticeDetails.Where(x => !x.IsRead);
            if (!unreads.Any())
            {
                return;
            }

            noticeDetailDataAccess.BatchUpdateToRead(type, unreads.Select(x => x.Id).ToList());
        }

        /// <summary>
        /// Prunes the notices in place, so the caller's list holds the shortened content too, then
        /// inserts only notices not already stored.
        /// </summary>
        void SaveToLocal(ChannelType channelType, List<NoticeDetail> noticeDetails, string typeName)
        {
            // Only the 飆股通知 and 百寶箱通知 channels have their content shortened before storing.
            if (channelType == ChannelType.飆股通知 || channelType == ChannelType.百寶箱通知)
            {
                noticeDetails.ForEach(noticeDetail => {
                    noticeDetail.Content = PruneResult(noticeDetail, channelType.GetResource());
                });
            }

            noticeDetailDataAccess.BatchInsertIfNotExist(typeName, noticeDetails);
        }

        void Purge(string typeName)
        {
            noticeDetailDataAccess.DeleteBy(typeName, DateTime.Now.AddMonths(-6));
        }

        /// <summary>
        /// Rebuilds the notice content line by line, replacing overlong link lists with a truncated
        /// list plus a link to the full paragraph.
        /// </summary>
        string PruneResult(NoticeDetail noticeDetail, string resource)
        {
            var sb = new StringBuilder();

            string server = configurationDataAccess.BaseApiUrl;
            string userKey = configurationDataAccess.ExtractUserKey();
            // Lines are split on CRLF but rejoined with AppendLine, which uses
            // Environment.NewLine.
            string[] lines = noticeDetail.Content.Split("\r\n");

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];

                #region 比對訊息
                int hrefCount = Regex.Matches(line, "href=").Count;
                if (hrefCount > MaxResultCount)
                {
                    // Greedy pattern: matches from the first "<a" to the last "</a>" in the line,
                    // spanning every link.
                    string regex = "<a[\\s\\S]*</a>";

                    // 取出刪減過的字串
                    string matchText = Regex.Match(line, regex).Value;

                    // Example: 30 links separated by "、" keep the first 25, joined again and
                    // followed by "、...".
                    string[] headerTitles = matchText.Split("、").Take(MaxResultCount).ToArray();
                    string headerText = string.Join("、", headerTitles);
                    headerText += "、...";

                    line = Regex.Replace(line, regex, headerText);
                    // The paragraph index i lets the server point back to this exact line of the
                    // notice.
                    line += $"<p style=\"text-align:right;\"><big><b><a href=\"{server}{resource}/{noticeDetail.Id}?paragraph={i}&key={userKey}\">顯示更多結果</a></b></big></p>";
                }
                #endregion

                // Adds a line break only between lines, so no trailing newline is produced.
                if (sb.Length > 0)
                {
                    sb.AppendLine();
                }

                sb.Append(line);
            }

            return sb.ToString();
        }

        List<NoticeDetail> GetNotices(string resource, DateTime? before, DateTime? after)
        {
            string userKey = configurationDataAccess.ExtractUserKey();
            string queryString = BuildQueryString(before, after, userKey);
            #region speedy GetBy
            IRestResponse response = restHelper.Get($"{resource}?{queryString}");

            // Returns null instead of an empty list on failure, so callers check with
            // IsNullOrEmpty.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<List<NoticeDetail>>(response.Content);
            #endregion
        }
    }
}
