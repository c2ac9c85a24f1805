/*
 * Provides two Xamarin.Forms behaviors. OpenKeyboardBehaviour focuses an Entry as soon as it is
 * attached. EventToCommandBehavior finds the event named by EventName through reflection when it
 * is attached, hooks a delegate to OnEvent, and runs Command with the event args. It copies the
 * element's BindingContext, and follows later changes, so a Command binding resolves against the
 * element's data. EventName therefore has to be set before the behavior is attached.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Alvono.Forms.Behavior
{
    /// <summary>Puts the focus in the entry (opens the keyboard) when it is attached</summary>
    public class OpenKeyboardBehaviour : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Focus();
        }
    }

    /// <summary>Runs <see cref="Command"/> when the element raises the event named <see cref="EventName"/></summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        /// <summary>
        /// Bindable properties, so EventName and Command can be set or bound from XAML.
        /// </summary>
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private View _element;
        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _element = bindable;
            // Copied from the element so that a binding on Command has a context to resolve
            // against.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnElementBindingContextChanged;
            // GetRuntimeEvent also finds public events declared on base types; an unknown name
            // throws while attaching.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            // Builds a delegate of the event's own handler type pointing at OnEvent; its object
            // and EventArgs parameters let it bind to handler types whose argument type derives
            // from EventArgs.
            _handler = Delegate.CreateDelegate(_eventInfo.EventHandlerType, this, GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)));
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // The null check covers the case where attaching failed before the event was found.
            _eventInfo?.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnElementBindingContextChanged;
            _element = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnElementBindingContextChanged(object sender, EventArgs e)
        {
            // Keeps the behavior's context in step when the element gets new data.
            BindingContext = _element.BindingContext;
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            // Nothing runs when Command is null or CanExecute returns false; the raw event args
            // are the command parameter.
            if (Command?.CanExecute(eventArgs) == true)
            {
                Command.Execute(eventArgs);
            }
        }
    }
}
