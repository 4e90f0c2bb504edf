// Stand-in for the ERP's DI API interop assembly (SAPbobsCOM): only the object interfaces the
// add-on's business objects are built on. The company database itself is reached through the
// framework replacement's connections (stubs/Fensanix.Foundation).
namespace SAPbobsCOM
{
    /// <summary>
    /// DI API business partner object.
    /// </summary>
    public interface IBusinessPartners
    {
    }

    /// <summary>
    /// DI API item object.
    /// </summary>
    public interface IItems
    {
    }

    /// <summary>
    /// DI API marketing document object.
    /// </summary>
    public interface IDocuments
    {
    }
}
