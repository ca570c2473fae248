/*
 * Base for the view models. SetProperty stores a new value and raises PropertyChanged with the
 * caller's property name. SetBindingPage records the page that subclasses use for alerts and
 * navigation.
 */
namespace EvvaZo.Speedy.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    using Xamarin.Forms;

    /// <summary>
    /// Base of the view models: raises PropertyChanged and keeps the page that shows it.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        protected Page page;

        public event PropertyChangedEventHandler PropertyChanged;

        public void SetBindingPage(Page page)
        {
            this.page = page;
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the current one under the
        /// type's default comparer. CallerMemberName fills in the name, so setters do not pass it.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
