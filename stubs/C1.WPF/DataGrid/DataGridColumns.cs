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
        // Editor bindings stay out of the row's BindingGroup: they are written when the cell is committed.
        private const string EditorBindingGroupName = "C1.WPF.DataGrid.CellEditor";

        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register(nameof(Name), typeof(string), typeof(DataGridColumn), new PropertyMetadata(null));

        /// <summary>The name the column is found by in C1DataGrid.Columns; by default the path of its Binding.</summary>
        public string Name
        {
            get
            {
                var name = (string)GetValue(NameProperty);
                return string.IsNullOrEmpty(name) ? DefaultName : name;
            }
            set { SetValue(NameProperty, value); }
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
            presenter.Loaded += (s, e) =>
            {
                var grid = DataGridOwner as C1DataGrid;
                if (grid != null)
                    grid.OnCellPresenterLoaded(this, presenter);
            };
            presenter.Unloaded += (s, e) =>
            {
                var grid = DataGridOwner as C1DataGrid;
                if (grid != null)
                    grid.OnCellPresenterUnloaded(this, presenter);
            };
            return presenter;
        }

        /// <summary>A copy of a binding with another mode and update trigger.</summary>
        internal static BindingBase CopyBinding(BindingBase binding, BindingMode mode, UpdateSourceTrigger trigger, bool forEditor)
        {
            var source = binding as Binding;
            if (source == null)
                return binding;
            var copy = new Binding
            {
                Path = source.Path,
                XPath = source.XPath,
                Converter = source.Converter,
                ConverterParameter = source.ConverterParameter,
                ConverterCulture = source.ConverterCulture,
                StringFormat = source.StringFormat,
                TargetNullValue = source.TargetNullValue,
                FallbackValue = source.FallbackValue,
                ValidatesOnDataErrors = source.ValidatesOnDataErrors,
                ValidatesOnExceptions = source.ValidatesOnExceptions,
                NotifyOnValidationError = source.NotifyOnValidationError,
                Mode = mode,
                UpdateSourceTrigger = trigger,
            };
            if (source.ElementName != null)
                copy.ElementName = source.ElementName;
            else if (source.RelativeSource != null)
                copy.RelativeSource = source.RelativeSource;
            else if (source.Source != null)
                copy.Source = source.Source;
            if (forEditor)
                copy.BindingGroupName = EditorBindingGroupName;
            return copy;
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
            BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(editingElement, EditingProperty);
            if (expression != null)
                expression.UpdateSource();
            if (Validation.GetHasError(editingElement) || !base.CommitCellEdit(editingElement))
                return false;
            var grid = DataGridOwner as C1DataGrid;
            if (grid != null)
                grid.OnCellCommitted(this, editingElement);
            return true;
        }

        protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
        {
            if (editingElement != null && EditingProperty != null)
            {
                BindingExpressionBase expression = BindingOperations.GetBindingExpressionBase(editingElement, EditingProperty);
                if (expression != null)
                    expression.UpdateTarget();
            }
            base.CancelCellEdit(editingElement, uneditedValue);
        }
    }

    /// <summary>A column that shows one value of the item, named by Binding.</summary>
    public abstract class DataGridBoundColumn : DataGridColumn
    {
        private BindingBase _binding;

        /// <summary>The binding to the item's value (written in XAML as Binding="{Binding path}").</summary>
        public BindingBase Binding
        {
            get { return _binding; }
            set
            {
                _binding = value;
                var binding = value as Binding;
                if (string.IsNullOrEmpty(SortMemberPath) && binding != null && binding.Path != null)
                    SortMemberPath = binding.Path.Path;
            }
        }

        internal override string DefaultName
        {
            get
            {
                var binding = _binding as Binding;
                return binding != null && binding.Path != null ? binding.Path.Path : null;
            }
        }

        internal void BindDisplay(FrameworkElement element, DependencyProperty property)
        {
            BindDisplay(element, property, null);
        }

        internal void BindDisplay(FrameworkElement element, DependencyProperty property, string defaultStringFormat)
        {
            if (_binding == null)
                return;
            BindingBase display = CopyBinding(_binding, BindingMode.OneWay, UpdateSourceTrigger.Default, false);
            var plain = display as Binding;
            if (plain != null && defaultStringFormat != null && string.IsNullOrEmpty(plain.StringFormat) && plain.Converter == null)
                plain.StringFormat = defaultStringFormat;
            BindingOperations.SetBinding(element, property, display);
        }

        internal void BindEditor(FrameworkElement element, DependencyProperty property)
        {
            if (_binding != null)
                BindingOperations.SetBinding(element, property, CopyBinding(_binding, BindingMode.TwoWay, UpdateSourceTrigger.Explicit, true));
        }

        internal FrameworkElement CreateTextPresenter(TextAlignment alignment, string defaultStringFormat)
        {
            var text = new TextBlock { Margin = new Thickness(2, 0, 2, 0), TextAlignment = alignment, VerticalAlignment = VerticalAlignment.Center };
            BindDisplay(text, TextBlock.TextProperty, defaultStringFormat);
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
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(DataGridNumericColumn),
                new PropertyMetadata(double.MaxValue));

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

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
            var editor = new C1NumericBox { BorderThickness = new Thickness(0) };
            BindingOperations.SetBinding(editor, C1NumericBox.MaximumProperty,
                new Binding { Source = this, Path = new PropertyPath(MaximumProperty), Mode = BindingMode.OneWay });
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
            // Dates are shown without their time unless the binding gives a format.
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

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGridComboBoxColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register(nameof(DisplayMemberPath), typeof(string), typeof(DataGridComboBoxColumn), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedValuePathProperty =
            DependencyProperty.Register(nameof(SelectedValuePath), typeof(string), typeof(DataGridComboBoxColumn), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }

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
            BindingOperations.SetBinding(comboBox, ItemsControl.ItemsSourceProperty,
                new Binding { Source = this, Path = new PropertyPath(ItemsSourceProperty) });
            BindingOperations.SetBinding(comboBox, ItemsControl.DisplayMemberPathProperty,
                new Binding { Source = this, Path = new PropertyPath(DisplayMemberPathProperty) });
            BindingOperations.SetBinding(comboBox, Selector.SelectedValuePathProperty,
                new Binding { Source = this, Path = new PropertyPath(SelectedValuePathProperty) });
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
        public static readonly DependencyProperty CellTemplateProperty =
            DependencyProperty.Register(nameof(CellTemplate), typeof(DataTemplate), typeof(DataGridTemplateColumn), new PropertyMetadata(null));

        public DataTemplate CellTemplate
        {
            get { return (DataTemplate)GetValue(CellTemplateProperty); }
            set { SetValue(CellTemplateProperty, value); }
        }

        public override bool IsEditable
        {
            get { return false; }
        }

        protected override FrameworkElement GenerateElement(WpfCell cell, object dataItem)
        {
            var content = new ContentPresenter();
            BindingOperations.SetBinding(content, ContentPresenter.ContentProperty, new Binding());
            BindingOperations.SetBinding(content, ContentPresenter.ContentTemplateProperty,
                new Binding { Source = this, Path = new PropertyPath(CellTemplateProperty) });
            return CreatePresenter(content);
        }

        protected override FrameworkElement GenerateEditingElement(WpfCell cell, object dataItem)
        {
            return GenerateElement(cell, dataItem);
        }
    }
}
