// Plain stand-in for the DevExpress WPF libraries (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use them. It holds data and raises
// events; it draws nothing new.
//
// The program imports these namespaces with a using directive but uses no type of them. A
// using directive needs the namespace to exist, so each holds one internal marker and nothing
// else.

namespace DevExpress.Data.Filtering
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.Xpo.DB
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.XtraPrinting.BarCode
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.XtraPrinting.Export.Pdf
{
    internal static class NamespaceMarker { }
}

namespace DevExpress.Xpf.Core.Native
{
    internal static class NamespaceMarker { }
}
