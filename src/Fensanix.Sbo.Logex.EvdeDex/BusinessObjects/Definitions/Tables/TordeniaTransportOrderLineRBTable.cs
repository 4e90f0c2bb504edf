/*
 * Defines the TORDENIA_TOLI_RB table of transport order lines, both as XML and as nested column
 * constants, on top of the TordeniaDocumentLine columns. The XML marks the table as archivable,
 * with ARCHIVE_NAME naming the archive table. A foreign key on DocEntry ties each line to a header
 * row in TORDENIA_TOHE_RB. A unique index on DocEntry plus LineNum means one order cannot hold two
 * lines with the same number.
 */
using System;
using System.Linq;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions.Tables;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions.Tables
{
   [SboCertificationDocGenColumnDescr(typeof(TordeniaDocumentLineTable.Columns))]
   public class TordeniaTransportOrderLineRBTable
   {
      #region Public members

      public const string NAME = "TORDENIA_TOLI_RB";
      public const string DESCR = "The lines of the transport order";
      public const string ARCHIVE_NAME = "TORDENIA_AR_TOLI_RB";
      public static System.Type InheritedType = typeof(TordeniaDocumentLineTable);
      /// <summary>
      /// The primary key is declared non-clustered, and besides the unique index there is a plain
      /// index on LineStatus.
      /// </summary>
      public const string TableDefXml = @"<TableDefXml name=""TORDENIA_TOLI_RB"" objectName=""TordeniaTransportOrderLineRB"" descr=""The lines of the transport order"" archivable=""true""><primaryKey clustered=""false"" /><inherits>TordeniaDocumentLine</inherits><columnDef name=""LineStatus"" type=""CHAR"" length=""1"" default=""O"" propertyName=""LineStatus"" descr=""Status of the line: O - Open, C - Closed"" /><columnDef name=""Version"" type=""INTEGER"" propertyName=""Version"" descr=""Version of the record, increased on update"" /><columnDef name=""BaseType"" type=""NVARCHAR"" length=""20"" propertyName=""BaseType"" descr=""The base type"" /><columnDef name=""BaseEntry"" type=""INTEGER"" propertyName=""BaseEntry"" descr=""The base entry"" /><foreignKey referencedTable=""TORDENIA_TOHE_RB"" flags=""Default""><column from=""DocEntry"" to=""DocEntry"" /></foreignKey><index unique=""true""><column name=""DocEntry"" /><column name=""LineNum"" /></index><index><column name=""LineStatus"" /></index></TableDefXml>";

      #region Public members

      #region Inner classes

      public class Columns : TordeniaDocumentLineTable.Columns
      {
         #region Public members

         #region Inner classes

         public class LineStatus
         {
            public const string NAME = "LineStatus";
            public const string DESCR = "Status of the line: O - Open, C - Closed";
            public const int LENGTH = 1;
            /// <summary>
            /// This matches default="O" in TableDefXml, so a line inserted without a status starts
            /// as open.
            /// </summary>
            public const string DEFAULT_VALUE = "O";
         }

         public class Version
         {
            public const string NAME = "Version";
            /// <summary>
            /// The XML describes Version as being raised on each update.
            /// </summary>
            public const string DESCR = "Version of the record, increased on update";
         }

         public class BaseType
         {
            public const string NAME = "BaseType";
            public const string DESCR = "The base type";
            /// <summary>
            /// BaseType here is text of up to 20 characters and BaseEntry is an INTEGER; unlike in
            /// the advance inventory locking table, neither column carries the U_RB_ prefix.
            /// </summary>
            public const int LENGTH = 20;
         }

         public class BaseEntry
         {
            public const string NAME = "BaseEntry";
            public const string DESCR = "The base entry";
         }
         #endregion Inner classes

         #endregion Public members
      }
      #endregion Inner classes

      #endregion Public members

      #endregion Public members
   }
}
