// Stand-in for ComponentOne WPF (C1.WPF.PropertyChangedEventArgs<T>), the arguments of
// C1NumericBox.ValueChanged. A plain stand-in written for this project from its callers.
using System;

namespace C1.WPF
{
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public PropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }
}
