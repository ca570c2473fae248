/*
 * View model of one notice channel. Its type and its avatar from an embedded resource are fixed at
 * construction. Body, UnreadCount and UpdateTime raise PropertyChanged, so the channel list
 * updates when NoticePage refreshes them.
 */
namespace EvvaZo.Speedy.ViewModels
{
    using System;

    using Protocol.Model.Data;

    using Xamarin.Forms;

    /// <summary>
    /// One channel of the notice tab with its latest body, unread count and update time.
    /// </summary>
    internal class NoticeChannelViewModel : BindableBase
    {
        private string body;

        private int unreadCount;

        private DateTime updateTime;

        public NoticeChannelViewModel(ChannelType type, string imageResource)
        {
            this.Type = type;
            this.Avatar = ImageSource.FromResource(imageResource);
        }

        public ChannelType Type { get; }

        public ImageSource Avatar { get; }

        /// <summary>
        /// The name is the enum member's name, so renaming a ChannelType member changes the title
        /// shown.
        /// </summary>
        public string Name => this.Type.ToString();

        public string Body
        {
            get => this.body;

            set => this.SetProperty(ref this.body, value);
        }

        public int UnreadCount
        {
            get => this.unreadCount;

            set => this.SetProperty(ref this.unreadCount, value);
        }

        public DateTime UpdateTime
        {
            get => this.updateTime;

            set => this.SetProperty(ref this.updateTime, value);
        }
    }
}
