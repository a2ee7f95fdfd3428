/*
 * Provides building blocks for the WPF view models and events: property-change notification,
 * commands built from delegates, event args carrying one value, and adding a sequence of items to
 * an observable collection.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace VisualSafeMove2Common.GUI.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Starting with an empty delegate lets RaisePropertyChanged call the event without a null
        /// check, even when nothing is subscribed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void RaisePropertyChanged(string propertyName)
        {
            // Naming the property lets bindings re-read just that property.
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A command from an action and an optional test; WPF re-queries the test when
    /// CommandManager suggests it.
    /// </summary>
    public class Command : ICommand
    {
        private readonly Action<object> execute;
        private readonly Func<object, bool> canExecute;

        public Command(Action<object> execute, Func<object, bool> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are passed to CommandManager, which keeps only weak references to them, so
            // the command itself stores no subscriber list.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // When no test is given, the command is always enabled.
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // Runs the action without consulting canExecute.
            execute(parameter);
        }
    }

    public interface IUpdatableDataContext
    {
        void Update();
    }
}

namespace VisualSafeMove2Common.Events
{
    public class ValueEventArgs<T> : EventArgs
    {
        public T Value { get; private set; }

        public ValueEventArgs(T value)
        {
            Value = value;
        }
    }
}

namespace VisualSafeMove2Common.Extensions
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            // Items are added one at a time, so CollectionChanged fires once per item; an empty
            // sequence leaves the collection and its observers untouched.
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
