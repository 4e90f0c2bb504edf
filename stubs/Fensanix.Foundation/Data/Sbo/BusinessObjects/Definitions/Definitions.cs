// Working replacement for the vendor framework's data layer: field types and inherited table definitions.
namespace Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions
{
    /// <summary>
    /// User field types of the ERP.
    /// </summary>
    public enum SboFieldType
    {
        db_Alpha,
        db_Numeric,
        db_Float
    }

    /// <summary>
    /// User field sub types of the ERP; None and st_None are the same.
    /// </summary>
    public enum SboFieldSubType
    {
        st_None = 0,
        None = st_None,
        st_Quantity,
        st_Percentage
    }
}

namespace Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions.Tables
{
    /// <summary>
    /// Key columns inherited by tables whose rows have an internal key.
    /// </summary>
    public class TordeniaDataInternalKeyColumnsV2Table
    {
        public const string TableDefXml = @"<TableDefXml name=""TordeniaDataInternalKeyColumnsV2""><columnDef name=""InternalKey"" type=""INTEGER"" identity=""true"" propertyName=""InternalKey"" descr=""Internal key"" /><primaryKey><column name=""InternalKey"" /></primaryKey></TableDefXml>";

        public class Columns
        {
        }
    }

    /// <summary>
    /// Columns inherited by document header tables.
    /// </summary>
    public class TordeniaDocument2Table
    {
        public const string TableDefXml = @"<TableDefXml name=""TordeniaDocument2""><columnDef name=""DocEntry"" type=""INTEGER"" identity=""true"" propertyName=""DocEntry"" descr=""Document entry"" /><columnDef name=""Version"" type=""INTEGER"" default=""0"" propertyName=""Version"" descr=""Version of the record, increased on update"" /><primaryKey><column name=""DocEntry"" /></primaryKey></TableDefXml>";

        public class Columns
        {
        }
    }

    /// <summary>
    /// Columns inherited by document line tables.
    /// </summary>
    public class TordeniaDocumentLineTable
    {
        public const string TableDefXml = @"<TableDefXml name=""TordeniaDocumentLine""><columnDef name=""DocEntry"" type=""INTEGER"" propertyName=""DocEntry"" descr=""Document entry of the header"" /><columnDef name=""LineNum"" type=""INTEGER"" propertyName=""LineNum"" descr=""Line number"" /><primaryKey><column name=""DocEntry"" /><column name=""LineNum"" /></primaryKey></TableDefXml>";

        public class Columns
        {
        }
    }
}
