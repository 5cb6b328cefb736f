// Stand-in for ComponentOne WPF (C1.WPF.C1TextBoxBase), the text box inside the C1 editors.
// A plain stand-in written for this project from its callers.
//
// The program compares the focused element's type name with "C1.WPF.C1TextBoxBase" to tell a C1
// editor from the rest of the page, and casts KeyDown's OriginalSource of an editable C1ComboBox
// to this type: so the text box inside C1NumericBox, C1ComboBox and the grid's text editors is
// exactly this class.
using System.Windows.Controls;

namespace C1.WPF
{
    public class C1TextBoxBase : TextBox
    {
        /// <summary>The text typed into the box.</summary>
        public string C1Text
        {
            get { return Text; }
        }
    }
}
