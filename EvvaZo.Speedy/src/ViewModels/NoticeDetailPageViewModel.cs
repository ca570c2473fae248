/*
 * View model of one channel's notice list. The title is copied from the channel's name once,
 * TotalCount raises change notices, and NoticeDetailPage.Initialize fills Items.
 */
namespace EvvaZo.Speedy.ViewModels
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// A channel's notices, titled with the channel's name.
    /// </summary>
    internal class NoticeDetailPageViewModel : BindableBase
    {
        private int totalCount;

        public NoticeDetailPageViewModel(NoticeChannelViewModel channel)
        {
            this.Title = channel.Name;
        }

        public string Title { get; }

        public int TotalCount
        {
            get => this.totalCount;

            set => this.SetProperty(ref this.totalCount, value);
        }

        public ObservableCollection<NoticeDetailViewModel> Items { get; } = new ObservableCollection<NoticeDetailViewModel>();
    }
}
