namespace EvvaZo.Speedy.Behaviors
{
    using System;
    using System.Reflection;
    using System.Windows.Input;

    using Xamarin.Forms;

    /// <summary>
    /// Runs Command when the named event fires, with the event args' EventArgsParameterPath
    /// property as its parameter, or CommandParameter where no path is given.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        private View view;

        private EventInfo eventInfo;

        private Delegate handler;

        public string EventName { get; set; }

        public string EventArgsParameterPath { get; set; }

        public ICommand Command
        {
            get => (ICommand)this.GetValue(CommandProperty);
            set => this.SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => this.GetValue(CommandParameterProperty);
            set => this.SetValue(CommandParameterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            this.view = bindable;

            // The behavior takes the binding context of the view it is attached to.
            this.BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += this.OnViewBindingContextChanged;

            this.eventInfo = bindable.GetType().GetRuntimeEvent(this.EventName);
            this.handler = this.GetType().GetTypeInfo().GetDeclaredMethod(nameof(this.OnEvent)).CreateDelegate(this.eventInfo.EventHandlerType, this);
            this.eventInfo.AddEventHandler(bindable, this.handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            this.eventInfo.RemoveEventHandler(bindable, this.handler);
            bindable.BindingContextChanged -= this.OnViewBindingContextChanged;
            this.view = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            this.BindingContext = this.view.BindingContext;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            var parameter = string.IsNullOrEmpty(this.EventArgsParameterPath)
                ? this.CommandParameter
                : e.GetType().GetRuntimeProperty(this.EventArgsParameterPath).GetValue(e);

            // Runs after the change that raised the event is complete, so a two-way binding (such as
            // a Switch's IsToggled) has already written the new value back to the source.
            var command = this.Command;
            Device.BeginInvokeOnMainThread(() =>
            {
                if (command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            });
        }
    }
}
