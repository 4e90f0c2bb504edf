// Working replacement for the vendor framework's data layer: column convertors.
namespace Fensanix.Foundation.Data.Sbo.BusinessObjects.Convertors
{
    /// <summary>
    /// Stores a boolean as Y or N.
    /// </summary>
    public class SboBooleanConvertor : ISboBOPropertyColumnConvertor
    {
        public object ConvertColumnToBOProperty(object columnValue)
        {
            return (string)columnValue == "Y";
        }

        public object ConvertBOPropertyToColumn(object propertyValue)
        {
            return (bool)propertyValue ? "Y" : "N";
        }
    }

    /// <summary>
    /// Stores a document status as O (open) or C (closed).
    /// </summary>
    public class TordeniaDocumentStatusConvertor : ISboBOPropertyColumnConvertor
    {
        public object ConvertColumnToBOProperty(object columnValue)
        {
            return (string)columnValue == "C" ? TordeniaDocumentStatus.Closed : TordeniaDocumentStatus.Open;
        }

        public object ConvertBOPropertyToColumn(object propertyValue)
        {
            return (TordeniaDocumentStatus)propertyValue == TordeniaDocumentStatus.Closed ? "C" : "O";
        }
    }
}
