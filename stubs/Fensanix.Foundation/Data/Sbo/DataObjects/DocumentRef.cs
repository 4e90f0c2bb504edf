// Working replacement for the vendor framework's data layer: document references.
namespace Fensanix.Foundation.Data.Sbo.DataObjects
{
    /// <summary>
    /// Reference to a document by object type and DocEntry; two references to the same document
    /// are equal.
    /// </summary>
    public class DocumentRef
    {
        public DocumentRef(string docType, int docEntry)
        {
            DocType = docType;
            DocEntry = docEntry;
        }

        public string DocType { get; private set; }

        public int DocEntry { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as DocumentRef;
            return other != null && other.DocType == DocType && other.DocEntry == DocEntry;
        }

        public override int GetHashCode()
        {
            return (DocType ?? "").GetHashCode() ^ DocEntry;
        }
    }
}
