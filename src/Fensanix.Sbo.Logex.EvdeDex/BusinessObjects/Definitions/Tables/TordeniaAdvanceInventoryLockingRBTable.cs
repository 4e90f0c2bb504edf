/*
 * Describes the TORDENIA_AINL table in two forms: an XML table definition string, and nested
 * constant classes that give each column's name, description and, for text columns, its length.
 * The table adds its own columns to those of TordeniaDataInternalKeyColumnsV2Table. That link is
 * declared in three places: InheritedType, the inherits element, and the base class of Columns,
 * which makes the inherited column constants reachable through the same nested type. The XML and
 * the constants are kept in step by hand, so renaming or resizing a column means editing both.
 */
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions.Tables;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions.Tables
{
   [SboCertificationDocGenColumnDescr(typeof(TordeniaDataInternalKeyColumnsV2Table.Columns))]
   public class TordeniaAdvanceInventoryLockingRBTable
   {
      #region Public members

      public const string NAME = "TORDENIA_AINL";
      public const string DESCR = "Advance inventory locking";
      /// <summary>
      /// This must name the same parent as the inherits element inside TableDefXml.
      /// </summary>
      public static System.Type InheritedType = typeof(TordeniaDataInternalKeyColumnsV2Table);
      /// <summary>
      /// Each columnDef binds a database column to a property through propertyName. The three base
      /// columns are stored under U_RB_ prefixed names while their properties drop the prefix, so
      /// column U_RB_BaseLine backs property BaseLine. Uom, CardCode, CardName and SboWhsCode are
      /// declared nullable, and the other columns carry no nullable attribute.
      /// </summary>
      public const string TableDefXml = @"<TableDefXml name=""TORDENIA_AINL"" objectName=""TordeniaAdvanceInventoryLockingRB"" descr=""Advance inventory locking""><inherits>TordeniaDataInternalKeyColumnsV2</inherits><columnDef name=""ItemCode"" type=""NVARCHAR"" length=""50"" propertyName=""ItemCode"" descr=""Reference to OITM.ItemCode"" /><columnDef name=""Quantity"" type=""DECIMAL"" precision=""19"" scale=""6"" propertyName=""Quantity"" descr=""The quantity"" /><columnDef name=""Uom"" type=""NVARCHAR"" length=""8"" nullable=""true"" propertyName=""Uom"" descr=""The uom"" /><columnDef name=""Sequence"" type=""INTEGER"" propertyName=""Sequence"" descr=""The sequence"" /><columnDef name=""CardCode"" type=""NVARCHAR"" length=""15"" nullable=""true"" propertyName=""CardCode"" descr=""The card code"" /><columnDef name=""CardName"" type=""NVARCHAR"" length=""100"" nullable=""true"" propertyName=""CardName"" descr=""The card name"" /><columnDef name=""SboWhsCode"" type=""NVARCHAR"" length=""8"" nullable=""true"" propertyName=""SboWhsCode"" descr=""Warehouse code"" /><columnDef name=""U_RB_BaseEntry"" type=""INTEGER"" propertyName=""BaseEntry"" descr=""The base entry"" /><columnDef name=""U_RB_BaseType"" type=""INTEGER"" propertyName=""BaseType"" descr=""The base type"" /><columnDef name=""U_RB_BaseLine"" type=""INTEGER"" propertyName=""BaseLine"" descr=""The base line"" /></TableDefXml>";

      #region Public members

      #region Inner classes

      /// <summary>
      /// Deriving from the parent table's Columns lets code reach inherited and own column
      /// constants through one type.
      /// </summary>
      public class Columns : TordeniaDataInternalKeyColumnsV2Table.Columns
      {
         #region Public members

         #region Inner classes

         /// <summary>
         /// LENGTH repeats the NVARCHAR length of 50 given for ItemCode in TableDefXml, and the two
         /// must stay equal.
         /// </summary>
         public class ItemCode
         {
            public const string NAME = "ItemCode";
            public const string DESCR = "Reference to OITM.ItemCode";
            public const int LENGTH = 50;
         }

         /// <summary>
         /// There is no LENGTH because the column is DECIMAL with precision 19 and scale 6, which
         /// allows up to 13 digits before the decimal point and 6 after it.
         /// </summary>
         public class Quantity
         {
            public const string NAME = "Quantity";
            public const string DESCR = "The quantity";
         }

         public class Uom
         {
            public const string NAME = "Uom";
            public const string DESCR = "The uom";
            public const int LENGTH = 8;
         }

         /// <summary>
         /// Sequence is an INTEGER column, so like Quantity it has no length constant.
         /// </summary>
         public class Sequence
         {
            public const string NAME = "Sequence";
            public const string DESCR = "The sequence";
         }

         /// <summary>
         /// This length of 15 and the one of 100 on CardName match the NVARCHAR lengths in
         /// TableDefXml.
         /// </summary>
         public class CardCode
         {
            public const string NAME = "CardCode";
            public const string DESCR = "The card code";
            public const int LENGTH = 15;
         }

         public class CardName
         {
            public const string NAME = "CardName";
            public const string DESCR = "The card name";
            public const int LENGTH = 100;
         }

         public class SboWhsCode
         {
            public const string NAME = "SboWhsCode";
            public const string DESCR = "Warehouse code";
            public const int LENGTH = 8;
         }

         /// <summary>
         /// NAME holds the database column U_RB_BaseEntry, not the property name BaseEntry, so
         /// queries must use this constant rather than the class name; the same holds for BaseType
         /// and BaseLine.
         /// </summary>
         public class BaseEntry
         {
            public const string NAME = "U_RB_BaseEntry";
            public const string DESCR = "The base entry";
         }

         public class BaseType
         {
            public const string NAME = "U_RB_BaseType";
            public const string DESCR = "The base type";
         }

         public class BaseLine
         {
            public const string NAME = "U_RB_BaseLine";
            public const string DESCR = "The base line";
         }
         #endregion Inner classes

         #endregion Public members
      }
      #endregion Inner classes

      #endregion Public members

      #endregion Public members
   }
}
