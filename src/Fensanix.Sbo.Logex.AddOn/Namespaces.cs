// A namespace of the warehouse product's add-on that the plug-in's using directives name but from
// which it takes no type.
namespace Fensanix.Sbo.Logex.AddOn.Utilities
{
    internal static class NamespaceMarker
    {
    }
}
