// Stand-in for ComponentOne WPF (C1.WPF): the XAML namespace and theme location of the stand-in
// assembly. A plain stand-in written for this project from its callers.
using System.Windows;
using System.Windows.Markup;

// The program's XAML names the ComponentOne controls through this URL (xmlns:c1="...").
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF")]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.DataGrid")]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.DateTimeEditors")]

// Themes/Generic.xaml holds the templates of C1NumericBox and C1ComboBox.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
