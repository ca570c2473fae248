using System.Collections.Generic;
using EvvaZo.Speedy.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EvvaZo.Speedy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoticeDetailPage : ContentPage
    {
        public NoticeDetailPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Puts the first notices in; the binding context must already be set.
        /// </summary>
        internal void Initialize(List<NoticeDetailViewModel> items)
        {
            var viewModel = (NoticeDetailPageViewModel)BindingContext;
            items.ForEach(viewModel.Items.Add);
        }
    }
}
