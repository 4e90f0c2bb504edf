using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Convertors;

namespace Fensanix.Sbo.Logex.Data.BusinessObjects
{
    /// <summary>
    /// A type of report, identified by its code; a locked type cannot be changed by users.
    /// </summary>
    [SboTableDefinition("TORDENIA_RPTY")]
    public class TordeniaReportType : SboBusinessObject
    {
        [SboColumnDefinition("InternalKey")]
        public int? InternalKey { get; set; }

        [SboColumnDefinition("Code")]
        public string Code { get; set; }

        [SboColumnDefinition("Name")]
        public string Name { get; set; }

        [SboColumnDefinition("Locked", SboBOColumnConverterType = typeof(SboBooleanConvertor))]
        public bool Locked { get; set; }

        /// <summary>
        /// The layout a report of this type is printed with when none is chosen.
        /// </summary>
        [SboColumnDefinition("DefaultLayout", CanBeNull = true)]
        public string DefaultLayout { get; set; }
    }
}
