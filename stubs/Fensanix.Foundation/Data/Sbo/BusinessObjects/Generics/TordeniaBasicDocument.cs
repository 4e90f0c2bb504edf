// Working replacement for the vendor framework's data layer: documents.
using System.Collections.ObjectModel;
using System.Linq;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Convertors;
using Fensanix.Foundation.Data.Sbo.Utilities;
using Fensanix.Foundation.Data.SqlClient;

namespace Fensanix.Foundation.Data.Sbo.BusinessObjects.Generics
{
    /// <summary>
    /// A document: a header identified by DocEntry with its lines.
    /// </summary>
    public class TordeniaBasicDocument<TLine> : SboBusinessObject where TLine : TordeniaBasicDocumentLine
    {
        public TordeniaBasicDocument()
        {
            Lines = new Collection<TLine>();
            DocStatus = TordeniaDocumentStatus.Open;
        }

        [SboColumnDefinition("DocEntry")]
        public int? DocEntry { get; set; }

        [SboColumnDefinition("DocStatus", SboBOColumnConverterType = typeof(TordeniaDocumentStatusConvertor))]
        public TordeniaDocumentStatus DocStatus { get; set; }

        /// <summary>
        /// The object type of the class's SboObjectType attribute.
        /// </summary>
        [SboColumnDefinition("ObjType", CanBeNull = true)]
        public string ObjType { get; set; }

        /// <summary>
        /// Increased each time the document is updated.
        /// </summary>
        [SboColumnDefinition("Version")]
        public int Version { get; set; }

        public Collection<TLine> Lines { get; private set; }

        internal override string[] KeyColumns
        {
            get { return new[] { "DocEntry" }; }
        }

        internal override SboBusinessObject Clone()
        {
            var clone = (TordeniaBasicDocument<TLine>)base.Clone();
            foreach (TLine line in Lines)
            {
                clone.Lines.Add((TLine)line.Clone());
            }
            return clone;
        }

        internal override void LoadDetails(TordeniaDbConnection connection)
        {
            Lines.Clear();
            foreach (TLine line in TordeniaInternalBusinessObjectHelper.Select(connection, typeof(TLine), SqlCommandHelper.EscapeColumnName("DocEntry") + " = @p0", SqlCommandHelper.EscapeColumnName("LineNum"), 0, DocEntry))
            {
                Lines.Add(line);
            }
        }
    }
}
