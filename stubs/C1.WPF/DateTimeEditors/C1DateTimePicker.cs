// Stand-in for ComponentOne WPF (C1.WPF.DateTimeEditors.C1DateTimePicker). A plain stand-in
// written for this project from its callers: the WPF DatePicker under the C1 name (the program's
// XAML places it and sets nothing of its own; the date is SelectedDate).
using System.Windows.Controls;

namespace C1.WPF.DateTimeEditors
{
    public class C1DateTimePicker : DatePicker
    {
    }
}
