// Stand-in for ComponentOne WPF (C1.WPF.DataGrid): the collection behind C1DataGrid.Columns.
// A plain stand-in written for this project from its callers: a view over the WPF DataGrid's own
// column collection, which adds lookup by column name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WpfColumn = System.Windows.Controls.DataGridColumn;

namespace C1.WPF.DataGrid
{
    public class DataGridColumnCollection : IList<DataGridColumn>, IList
    {
        private readonly ObservableCollection<WpfColumn> _inner;

        internal DataGridColumnCollection(ObservableCollection<WpfColumn> inner)
        {
            _inner = inner;
        }

        public int Count
        {
            get { return _inner.Count; }
        }

        public DataGridColumn this[int index]
        {
            get { return _inner[index] as DataGridColumn; }
            set { _inner[index] = value; }
        }

        /// <summary>The column whose Name is the given name, or null.</summary>
        public DataGridColumn this[string name]
        {
            get
            {
                foreach (WpfColumn column in _inner)
                {
                    var c1Column = column as DataGridColumn;
                    if (c1Column != null && string.Equals(c1Column.Name, name, StringComparison.Ordinal))
                        return c1Column;
                }
                return null;
            }
        }

        public void Add(DataGridColumn column)
        {
            _inner.Add(column);
        }

        public void Insert(int index, DataGridColumn column)
        {
            _inner.Insert(index, column);
        }

        public bool Remove(DataGridColumn column)
        {
            return _inner.Remove(column);
        }

        public void RemoveAt(int index)
        {
            _inner.RemoveAt(index);
        }

        public void Clear()
        {
            _inner.Clear();
        }

        public bool Contains(DataGridColumn column)
        {
            return _inner.Contains(column);
        }

        public int IndexOf(DataGridColumn column)
        {
            return _inner.IndexOf(column);
        }

        public void CopyTo(DataGridColumn[] array, int arrayIndex)
        {
            foreach (DataGridColumn column in this)
                array[arrayIndex++] = column;
        }

        public IEnumerator<DataGridColumn> GetEnumerator()
        {
            foreach (WpfColumn column in _inner)
                yield return column as DataGridColumn;
        }

        bool ICollection<DataGridColumn>.IsReadOnly
        {
            get { return false; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        // Non-generic IList, used by XAML to add the columns written inside <C1DataGrid.Columns>.
        object IList.this[int index]
        {
            get { return _inner[index]; }
            set { _inner[index] = (WpfColumn)value; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        int IList.Add(object value)
        {
            _inner.Add((WpfColumn)value);
            return _inner.Count - 1;
        }

        bool IList.Contains(object value)
        {
            return value is WpfColumn && _inner.Contains((WpfColumn)value);
        }

        int IList.IndexOf(object value)
        {
            return value is WpfColumn ? _inner.IndexOf((WpfColumn)value) : -1;
        }

        void IList.Insert(int index, object value)
        {
            _inner.Insert(index, (WpfColumn)value);
        }

        void IList.Remove(object value)
        {
            if (value is WpfColumn)
                _inner.Remove((WpfColumn)value);
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)_inner).SyncRoot; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_inner).CopyTo(array, index);
        }
    }
}
