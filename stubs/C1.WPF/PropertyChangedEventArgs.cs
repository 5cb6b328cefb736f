// Stand-in for ComponentOne WPF (C1.WPF.PropertyChangedEventArgs<T>), the arguments of
// C1NumericBox.ValueChanged. A plain stand-in written for this project from its callers, which
// read nothing from it.
using System;

namespace C1.WPF
{
    public class PropertyChangedEventArgs<T> : EventArgs
    {
    }
}
