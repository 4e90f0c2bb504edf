// Working replacement for the vendor framework's data layer: business objects.
using System;
using System.Linq;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Convertors;
using Fensanix.Foundation.Data.Sbo.Utilities;

namespace Fensanix.Foundation.Data.Sbo.BusinessObjects
{
    /// <summary>
    /// Status of a document or document line, stored as O or C.
    /// </summary>
    public enum TordeniaDocumentStatus
    {
        Open,
        Closed
    }

    /// <summary>
    /// Base of the business objects: properties marked with SboColumnDefinition are stored in the
    /// columns they name, in the table of the class's SboTableDefinition.
    /// </summary>
    public class SboBusinessObject : IDisposable
    {
        #region Private members

        private SboBusinessObject m_selfClone;

        #endregion

        /// <summary>
        /// A copy of the object as it was last read from or written to the database; null for an
        /// object that was never stored.
        /// </summary>
        public object SelfCloneForDBUpdate
        {
            get { return m_selfClone; }
        }

        /// <summary>
        /// Copies the stored property values of the source into this object, for the properties
        /// this object has too.
        /// </summary>
        public void CopySboBusinesObjectFields(SboBusinessObject source)
        {
            foreach (var column in TordeniaInternalBusinessObjectHelper.GetColumns(source.GetType()).Where(c => c.Key.DeclaringType.IsInstanceOfType(this)))
            {
                column.Key.SetValue(this, column.Key.GetValue(source));
            }
        }

        public void Dispose()
        {
            m_selfClone = null;
        }

        #region Internal members

        /// <summary>
        /// Columns that identify a row; the first one is numbered by the database when it is
        /// empty on insert.
        /// </summary>
        internal virtual string[] KeyColumns
        {
            get { return new[] { "InternalKey" }; }
        }

        internal virtual bool KeyIsGenerated
        {
            get { return true; }
        }

        internal virtual SboBusinessObject Clone()
        {
            var clone = (SboBusinessObject)Activator.CreateInstance(GetType(), true);
            clone.CopySboBusinesObjectFields(this);
            return clone;
        }

        internal void MarkStored()
        {
            m_selfClone = Clone();
        }

        /// <summary>
        /// Reads what is stored beside the row itself, such as a document's lines.
        /// </summary>
        internal virtual void LoadDetails(TordeniaDbConnection connection)
        {
        }

        #endregion
    }

    /// <summary>
    /// A line of a business object.
    /// </summary>
    public class TordeniaBusinessObjectLine : SboBusinessObject
    {
    }

    /// <summary>
    /// A document line, identified by DocEntry and LineNum.
    /// </summary>
    public class TordeniaBasicDocumentLine : TordeniaBusinessObjectLine
    {
        public TordeniaBasicDocumentLine()
        {
            LineStatus = TordeniaDocumentStatus.Open;
        }

        [SboColumnDefinition("DocEntry")]
        public int? DocEntry { get; set; }

        [SboColumnDefinition("LineNum")]
        public int? LineNum { get; set; }

        [SboColumnDefinition("LineStatus", SboBOColumnConverterType = typeof(TordeniaDocumentStatusConvertor))]
        public TordeniaDocumentStatus LineStatus { get; set; }

        [SboColumnDefinition("Version")]
        public int Version { get; set; }

        internal override string[] KeyColumns
        {
            get { return new[] { "DocEntry", "LineNum" }; }
        }

        internal override bool KeyIsGenerated
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Business partner of the DI API (table OCRD).
    /// </summary>
    [SboTableDefinition("OCRD")]
    public class SboBusinessPartner : SboBusinessObject
    {
        protected SboBusinessPartner(SAPbobsCOM.IBusinessPartners businessPartner)
        {
        }
    }

    /// <summary>
    /// Item of the DI API (table OITM).
    /// </summary>
    [SboTableDefinition("OITM")]
    public class SboItem : SboBusinessObject
    {
        protected SboItem(SAPbobsCOM.IItems item)
        {
        }
    }

    /// <summary>
    /// Sales delivery note of the DI API (table ODLN).
    /// </summary>
    [SboTableDefinition("ODLN")]
    public class SboSalesDeliveryNote : SboBusinessObject
    {
        public SboSalesDeliveryNote(SAPbobsCOM.IDocuments doc, bool isNewDocument)
        {
        }
    }
}
