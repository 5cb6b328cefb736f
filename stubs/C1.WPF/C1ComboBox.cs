// Stand-in for ComponentOne WPF (C1.WPF.C1ComboBox). A plain stand-in written for this project
// from its callers: a WPF ComboBox whose editable text box is a C1TextBoxBase (Themes/Generic.xaml),
// because the program casts KeyDown's OriginalSource to that type.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    public class C1ComboBox : ComboBox
    {
        static C1ComboBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1ComboBox), new FrameworkPropertyMetadata(typeof(C1ComboBox)));
        }

        /// <summary>
        /// How typed text is matched against the items. The stand-in only keeps the value: the
        /// text search of the WPF ComboBox underneath matches from the start of the text.
        /// </summary>
        public Condition Condition { get; set; }
    }
}
