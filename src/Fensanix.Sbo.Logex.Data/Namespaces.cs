// Namespaces of the warehouse product that the add-on's using directives name but from which it
// takes no type.
namespace Fensanix.Sbo.Logex.Data.SearchObjects
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Tables.ManagedObjects
{
    internal static class NamespaceMarker
    {
    }
}
