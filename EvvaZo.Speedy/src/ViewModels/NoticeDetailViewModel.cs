namespace EvvaZo.Speedy.ViewModels
{
    using System;

    using Helpers;

    using Xamarin.Forms;

    /// <summary>
    /// One notice as the detail page shows it; its content is repaired into a whole HTML document.
    /// </summary>
    internal class NoticeDetailViewModel
    {
        /// <summary>
        /// The avatar is loaded from avatarUrl; only 社團通知 notices carry one, so its channel image
        /// is the default.
        /// </summary>
        public NoticeDetailViewModel(int id, string avatarUrl, string header, string content, bool isRead, DateTime createdTime,
            string defaultAvatar = "EvvaZo.Speedy.Resources.images.item-03.png")
            : this(id, AvatarHelper.GetAvatarImage(avatarUrl, defaultAvatar), header, content, isRead, createdTime)
        {
        }

        public NoticeDetailViewModel(int id, ImageSource avatar, string header, string content, bool isRead, DateTime createdTime)
        {
            this.Id = id;
            this.Avatar = avatar;
            this.Header = header;
            this.Content = new HtmlWebViewSource { Html = HtmlRepairman.Instance.Repair(content) };
            this.IsRead = isRead;
            this.CreatedTime = createdTime;
        }

        public int Id { get; }

        public ImageSource Avatar { get; }

        public string Header { get; }

        public HtmlWebViewSource Content { get; }

        public bool IsRead { get; }

        public DateTime CreatedTime { get; }
    }
}
