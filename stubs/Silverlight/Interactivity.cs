// Stand-in for Blend's System.Windows.Interactivity: Interaction.Triggers, EventTrigger and
// trigger actions that find their target by TargetName.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : DependencyObject
    {
        public DependencyObject AssociatedObject { get; internal set; }

        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter) { Invoke(parameter); }
    }

    public abstract class TargetedTriggerAction<T> : TriggerAction where T : class
    {
        public string TargetName { get; set; }

        protected T Target
        {
            get { return ((FrameworkElement)AssociatedObject).FindName(TargetName) as T; }
        }
    }

    [ContentProperty("Actions")]
    public class EventTrigger : DependencyObject
    {
        public string EventName { get; set; }
        public List<TriggerAction> Actions { get; } = new List<TriggerAction>();

        internal void Attach(DependencyObject associatedObject)
        {
            // Actions get the associated object only here, when the trigger is added to a
            // collection, so an action added to Actions afterwards keeps a null AssociatedObject;
            // Blend's triggers also attach actions added later.
            foreach (TriggerAction action in Actions)
                action.AssociatedObject = associatedObject;
            EventInfo info = associatedObject.GetType().GetEvent(EventName);
            MethodInfo handler = GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            info.AddEventHandler(associatedObject, Delegate.CreateDelegate(info.EventHandlerType, this, handler));
        }

        void OnEvent(object sender, EventArgs e)
        {
            foreach (TriggerAction action in Actions)
                action.CallInvoke(e);
        }
    }

    public class TriggerCollection : Collection<EventTrigger>
    {
        readonly DependencyObject _owner;

        internal TriggerCollection(DependencyObject owner) { _owner = owner; }

        protected override void InsertItem(int index, EventTrigger item)
        {
            item.Attach(_owner);
            base.InsertItem(index, item);
        }
    }

    public static class Interaction
    {
        static readonly ConditionalWeakTable<DependencyObject, TriggerCollection> Triggers = new ConditionalWeakTable<DependencyObject, TriggerCollection>();

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return Triggers.GetValue(obj, o => new TriggerCollection(o));
        }
    }
}
