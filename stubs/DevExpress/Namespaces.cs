// Plain stand-in for the DevExpress WPF libraries (not served by any package registry here),
// written for InventoryPlus from how its code and XAML use them.
//
// The program imports this namespace with a using directive but uses no type of it. A using
// directive needs the namespace to exist, so it holds one internal marker and nothing else.

namespace DevExpress.Xpf.RichEdit
{
    internal static class NamespaceMarker { }
}
