/*
 * Returns item-name suggestions for an autocomplete box from the shared item collection, at most
 * 20 names per call.
 */
using AutoComplete.provider;
using Business.Entities.Entities;
using static InventoryPlus.Library.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InventoryPlus.Views
{
    class ItemSuggestionProvider : IAutoCompleteDataProvider
    {
        public ItemSuggestionProvider()
        {
        }
        public IEnumerable<string> GetItems(string textPattern)
        {
            // A pattern of zero or one character skips matching and gives the first 20 names in
            // collection order, unsorted.
            if (textPattern.Length <= 1) return Instance.ItemsColl.Select(s => s.name).Take(20);

            // Name and alias match as case-insensitive substrings, while barcode and code must
            // equal the whole pattern, so "12" finds code "12" but not code "120".
            return Instance.ItemsColl.Where(s => s.name.ToUpper().Contains(textPattern.ToUpper()) || (!string.IsNullOrWhiteSpace(s.barcode) && string.Equals(s.barcode, textPattern, StringComparison.CurrentCultureIgnoreCase))  || (!string.IsNullOrWhiteSpace(s.alias) && s.alias.ToUpper().Contains(textPattern.ToUpper())) || string.Equals(s.code, textPattern, StringComparison.CurrentCultureIgnoreCase)).Select(s => s.name).OrderBy(s => s).Take(20);
        }
    }
}
