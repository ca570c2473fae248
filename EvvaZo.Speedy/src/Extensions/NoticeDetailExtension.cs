/*
 * Converts notice details into view models for one channel, choosing between a server avatar URL
 * and the channel's own bundled image. GenerateNoticeDetailViewModels looks up the base URL once
 * for the whole list and hands it to the per-item converter, which also swaps in a fixed header
 * for one channel type.
 */
namespace EvvaZo.Speedy.Extensions
{
    using Logic;

    using Physical;

    using Protocol.Logic;
    using Protocol.Model.Data;

    using System.Collections.Generic;
    using System.Linq;

    using ViewModels;

    using Xamarin.Forms;

    internal static class NoticeDetailExtension
    {
        /// <summary>
        /// Built once and shared by every call that reads the configured base image URL.
        /// </summary>
        private static readonly IConfigurationService ConfigurationService
            = new ConfigurationService(new ConfigurationDataAccess());

        /// <summary>
        /// Only 社團通知 channels get a base image URL, so only their messages load avatars from the
        /// server.
        /// </summary>
        public static List<NoticeDetailViewModel> GenerateNoticeDetailViewModels(this List<NoticeDetail> me, NoticeChannelViewModel channel)
        {
            var baseImageUrl = channel.Type == ChannelType.社團通知
                ? ConfigurationService.GetBaseImageUrl().Value
                : null;

            return me.Select(x => x.GenerateNoticeDetailViewModel(channel.Type, baseImageUrl, channel.Avatar))
                .ToList();
        }

        private static NoticeDetailViewModel GenerateNoticeDetailViewModel(
            this NoticeDetail me,
            ChannelType channelType,
            string baseImageUrl,
            ImageSource resourceImage)
        {
            // 好康通知 messages always show a fixed header in place of their own.
            var header = channelType == ChannelType.好康通知
                ? "速報好康報"
                : me.Header;

            // A null or empty base URL, which every channel other than 社團通知 gets, falls back to
            // the channel avatar image. Example: base B and avatar a.png give
            // B/EvvaZoFiles/uploadfiles/a.png.
            if (!string.IsNullOrEmpty(baseImageUrl))
            {
                return new NoticeDetailViewModel(
                    id: me.Id,
                    avatarUrl: baseImageUrl + "/EvvaZoFiles/uploadfiles/" + me.Avatar,
                    header: header,
                    content: me.Content,
                    isRead: me.IsRead,
                    createdTime: me.Time);
            }

            return new NoticeDetailViewModel(
                id: me.Id,
                avatar: resourceImage,
                header: header,
                content: me.Content,
                isRead: me.IsRead,
                createdTime: me.Time);
        }
    }
}
