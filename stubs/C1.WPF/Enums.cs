// Stand-in for ComponentOne WPF (C1.WPF): enumerations the program names.
// A plain stand-in written for this project from its callers.
namespace C1.WPF
{
    /// <summary>How C1ComboBox matches typed text against its items.</summary>
    public enum Condition
    {
        Contains,
    }

    /// <summary>Whether C1NumericBox selects its text when it receives focus.</summary>
    public enum SelectOnFocusCondition
    {
        /// <summary>The text is left as it is.</summary>
        Default,
        /// <summary>The whole text is selected every time the box receives focus.</summary>
        Always,
    }
}
