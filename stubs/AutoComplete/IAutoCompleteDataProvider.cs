// Stand-in for the WPF text-box autocomplete library (AutoComplete.provider.IAutoCompleteDataProvider).
// A plain stand-in written for this project from its callers.
using System.Collections.Generic;

namespace AutoComplete.provider
{
    /// <summary>Gives the suggestions for the text typed so far.</summary>
    public interface IAutoCompleteDataProvider
    {
        IEnumerable<string> GetItems(string textPattern);
    }
}
