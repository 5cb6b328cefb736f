// Stand-in for ComponentOne WPF (C1.WPF.DataGrid): the columns of C1DataGrid. A plain stand-in
// written for this project from its callers. Each column is a WPF DataGridColumn (so the WPF grid
// underneath shows it) with the C1 names: Name (by default the path of its Binding), Index and
// IsEditable. A cell is shown in a DataGridCellPresenter; it is edited in a C1TextBoxBase,
// C1NumericBox, C1DateTimePicker or C1ComboBox whose value reaches the item when the edit is
// committed, after which C1DataGrid.CommittedEdit is raised.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using C1.WPF.DateTimeEditors;
using WpfCell = System.Windows.Controls.DataGridCell;
using WpfColumn = System.Windows.Controls.DataGridColumn;

namespace C1.WPF.DataGrid
{
    public abstract class DataGridColumn : WpfColumn
    {
        private string _name;

        /// <summary>The name the column is found by in C1DataGrid.Columns; by default the path of its Binding.</summary>
        public string Name
        {
            get { return _name ?? DefaultName; }
            set { _name = value; }
        }

        /// <summary>Position of the column in C1DataGrid.Columns, or -1.</summary>
        public int Index
        {
            get { return DataGridOwner == null ? -1 : DataGridOwner.Columns.IndexOf(this); }
        }

        /// <summary>Whether a cell of the column can be put into edit mode.</summary>
        public virtual bool IsEditable
        {
            get
            {
                return !IsReadOnly && Visibility == Visibility.Visible
                    && (DataGridOwner == null || !DataGridOwner.IsReadOnly);
            }
        }

        internal virtual string DefaultName
        {
            get { return null; }
        }

        /// <summary>The property of the editor that is bound to the item, or null.</summary>
        internal virtual DependencyProperty EditingProperty
        {
            get { return null; }
        }

        /// <summary>Wraps a display element in the cell presenter that the grid's cell events report.</summary>
        internal FrameworkElement CreatePresenter(UIElement content)
        {
            var presenter = new DataGridCellPresenter { Content = content };
            presenter.Loaded += (s, e) => (DataGridOwner as C1DataGrid)?.OnCellPresenter(this, presenter, true);
            presenter.Unloaded += (s, e) => (DataGridOwner as C1DataGrid)?.OnCellPresenter(this, presenter, false);
            return presenter;
        }

        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            if (editingElement != null && EditingProperty != null)
                C1DataGrid.FocusEditor(editingElement, editingEventArgs);
            return null;
        }

        protected override bool CommitCellEdit(FrameworkElement editingElement)
        {
            if (editingElement == null || EditingProperty == null)
                return base.CommitCellEdit(editingElement);
            BindingOperations.GetBindingExpressionBase(editingElement, EditingProperty)?.UpdateSource();
            if (Validation.GetHasError(editingElement) || !base.CommitCellEdit(editingElement))
                return false;
            (DataGridOwner as C1DataGrid)?.OnCellCommitted(this, editingElement);
            return true;
        }

        protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            if (editingElement != null && EditingProperty != null)
                BindingOperations.GetBindingExpressionBase(editingElement, EditingProperty)?.UpdateTarget();
            base.CancelCellEdit(editingElement, uneditedValue);
        }
    }

    /// <summary>A column that shows one value of the item, named by Binding.</summary>
    public abstract class DataGridBoundColumn : DataGridColumn
    {
        // Editor bindings stay out of the row's BindingGroup: they are written when the cell is committed.
        private const string EditorBindingGroupName = "C1.WPF.DataGrid.CellEditor";

        private Binding _binding;

        /// <summary>The binding to the item's value (written in XAML as Binding="{Binding path}").</summary>
        public Binding Binding
        {
            get { return _binding; }
            set
            {
                _binding = value;
                SortMemberPath = value.Path.Path;
            }
        }

        internal override string DefaultName
        {
            get { return _binding?.Path.Path; }
        }

        /// <summary>Shows the item's value in the element (one way), with the given format if any.</summary>
        internal void BindDisplay(FrameworkElement element, DependencyProperty property, string stringFormat = null)
        {
            BindingOperations.SetBinding(element, property, new Binding(_binding.Path.Path) { Mode = BindingMode.OneWay, StringFormat = stringFormat });
        }

        /// <summary>Edits the item's value in the element; the value is written when the cell is committed.</summary>
        internal void BindEditor(FrameworkElement element, DependencyProperty property)
        {
            BindingOperations.SetBinding(element, property, new Binding(_binding.Path.Path)
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
                BindingGroupName = EditorBindingGroupName,
            });
        }

        internal FrameworkElement CreateTextPresenter(TextAlignment alignment, string stringFormat)
        {
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0), TextAlignment = alignment, VerticalAlignment = VerticalAlignment.Center };
            BindDisplay(text, TextBlock.TextProperty, stringFormat);
            return CreatePresenter(text);
        }
    }

    /// <summary>Text; edited in a C1TextBoxBase.</summary>
    public class DataGridTextColumn : DataGridBoundColumn
    {
        internal override DependencyProperty EditingProperty
        {
            get { return TextBox.TextProperty; }
        }

        protected override FrameworkElement GenerateElement(WpfCell cell, object dataItem)
        {
            return CreateTextPresenter(TextAlignment.Left, null);
        }

        protected override FrameworkElement GenerateEditingElement(WpfCell cell, object dataItem)
        {
            var editor = new C1TextBoxBase { BorderThickness = new Thickness(0), Padding = new Thickness(0) };
            BindEditor(editor, TextBox.TextProperty);
            return editor;
        }
    }

    /// <summary>A number; edited in a C1NumericBox, which takes Maximum from the column.</summary>
    public class DataGridNumericColumn : DataGridBoundColumn
    {
        /// <summary>Upper bound of the value typed; read when a cell is put into edit mode.</summary>
        public double Maximum { get; set; } = double.MaxValue;

        internal override DependencyProperty EditingProperty
        {
            get { return C1NumericBox.ValueProperty; }
        }

        protected override FrameworkElement GenerateElement(WpfCell cell, object dataItem)
        {
            return CreateTextPresenter(TextAlignment.Right, null);
        }

        protected override FrameworkElement GenerateEditingElement(WpfCell cell, object dataItem)
        {
            var editor = new C1NumericBox { BorderThickness = new Thickness(0), Maximum = Maximum };
            BindEditor(editor, C1NumericBox.ValueProperty);
            return editor;
        }
    }

    /// <summary>A date; edited in a C1DateTimePicker.</summary>
    public class DataGridDateTimeColumn : DataGridBoundColumn
    {
        internal override DependencyProperty EditingProperty
        {
            get { return DatePicker.SelectedDateProperty; }
        }

        protected override FrameworkElement GenerateElement(WpfCell cell, object dataItem)
        {
            // Dates are shown without their time.
            return CreateTextPresenter(TextAlignment.Left, "d");
        }

        protected override FrameworkElement GenerateEditingElement(WpfCell cell, object dataItem)
        {
            var editor = new C1DateTimePicker { BorderThickness = new Thickness(0) };
            BindEditor(editor, DatePicker.SelectedDateProperty);
            return editor;
        }
    }

    /// <summary>A value picked from ItemsSource; edited in a C1ComboBox.</summary>
    public class DataGridComboBoxColumn : DataGridBoundColumn
    {
        private static ControlTemplate _displayTemplate;

        /// <summary>Set by the program after the grid is shown, so cells follow it through a binding.</summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGridComboBoxColumn), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMemberPath { get; set; }

        public string SelectedValuePath { get; set; }

        internal override DependencyProperty EditingProperty
        {
            get { return Selector.SelectedValueProperty; }
        }

        protected override FrameworkElement GenerateElement(WpfCell cell, object dataItem)
        {
            // A combo box drawn as its selected item only, so the cell shows DisplayMemberPath.
            var display = new ComboBox { Template = DisplayTemplate, Focusable = false, IsHitTestVisible = false };
            BindLists(display);
            BindDisplay(display, Selector.SelectedValueProperty);
            return CreatePresenter(display);
        }

        protected override FrameworkElement GenerateEditingElement(WpfCell cell, object dataItem)
        {
            var editor = new C1ComboBox();
            BindLists(editor);
            BindEditor(editor, Selector.SelectedValueProperty);
            return editor;
        }

        private void BindLists(ComboBox comboBox)
        {
            BindingOperations.SetBinding(comboBox, ItemsControl.ItemsSourceProperty, new Binding { Source = this, Path = new PropertyPath(ItemsSourceProperty) });
            comboBox.DisplayMemberPath = DisplayMemberPath;
            comboBox.SelectedValuePath = SelectedValuePath;
        }

        private static ControlTemplate DisplayTemplate
        {
            get
            {
                if (_displayTemplate == null)
                {
                    var content = new FrameworkElementFactory(typeof(ContentPresenter));
                    content.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(ComboBox.SelectionBoxItemProperty));
                    content.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(ComboBox.SelectionBoxItemTemplateProperty));
                    content.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 2, 0));
                    content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                    var template = new ControlTemplate(typeof(ComboBox)) { VisualTree = content };
                    template.Seal();
                    _displayTemplate = template;
                }
                return _displayTemplate;
            }
        }
    }

    /// <summary>A column whose cells are made from CellTemplate, with the item as content. It does not edit.</summary>
    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataTemplate CellTemplate { get; set; }

        public override bool IsEditable
        {
            get { return false; }
        }

        protected override FrameworkElement GenerateElement(WpfCell cell, object dataItem)
        {
            var content = new ContentPresenter { ContentTemplate = CellTemplate };
            BindingOperations.SetBinding(content, ContentPresenter.ContentProperty, new Binding());
            return CreatePresenter(content);
        }

        protected override FrameworkElement GenerateEditingElement(WpfCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}
