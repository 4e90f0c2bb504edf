// Namespaces of the framework that the add-on's using directives name but from which it takes no
// type.
namespace Fensanix.Foundation.Extensions
{
    internal static class NamespaceMarker
    {
    }
}
