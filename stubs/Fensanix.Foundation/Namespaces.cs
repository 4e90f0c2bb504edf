// Namespaces of the framework that the add-on's using directives name but from which it takes no
// type.
namespace Fensanix.Foundation.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fensanix.Foundation.Data.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fensanix.Foundation.Externals
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fensanix.Foundation.Math
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fensanix.Foundation.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fensanix.Foundation.SboGui.Controls.Attributes
{
    internal static class NamespaceMarker
    {
    }
}
