// Namespaces that files import but use nothing from. Each needs one type to exist.

namespace Alrinor.Interop.RpsState
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Alrinor.Interop.RpsState.Plugin
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Alrinor.Xml
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Alrinor.Trace
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Alrinor.Emd
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Emd.Mathematics
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Scancontrol
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Mathematics
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Measurement
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Alrinor.Scanning.Setups
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Alrinor.Scanning.Tools
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Alrinor.Scanning.Library.DataSet
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Alrinor.Scanning.Data.ProxyModel
{
    internal static class NamespaceAnchor
    {
    }
}

// Imported only by the data copy tool (002), so these must be visible outside this assembly.
namespace Alrinor.Scanning.Data.Schema
{
    public static class NamespaceAnchor
    {
    }
}

namespace Alrinor.Scanning.Common.Logging
{
    public static class NamespaceAnchor
    {
    }
}
