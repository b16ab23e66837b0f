// Stand-in for namespaces of the scanner software's UI libraries (outside code) that PxxDataCopy
// imports but takes no type from; each needs one type to exist.
namespace View.Infrastructure
{
    internal static class NamespaceMarker
    {
    }
}

namespace View.Infrastructure.Wpf
{
    internal static class NamespaceMarker
    {
    }
}

namespace Alrinor.Scanning.View.ViewModel
{
    internal static class NamespaceMarker
    {
    }
}
