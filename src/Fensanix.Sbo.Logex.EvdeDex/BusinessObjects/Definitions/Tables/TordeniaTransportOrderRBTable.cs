/*
 * Describes the transport order header table in two parallel forms: the TableDefXml string, which
 * declares the table, its base document and each column's type, size, nullability and default, and
 * the nested Columns classes, which repeat each column's name, description and, for text columns,
 * length as constants. The business object maps its properties through the Columns NAME constants,
 * so every constant has to agree with its matching columnDef in the XML. Nothing here checks that
 * agreement, so a column renamed or resized in one place must be changed in the other by hand.
 */
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions.Tables;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions.Tables
{
   /// <summary>
   /// Column descriptions for generated documentation come from the second document header table.
   /// </summary>
   [SboCertificationDocGenColumnDescr(typeof(TordeniaDocument2Table.Columns))]
   public class TordeniaTransportOrderRBTable
   {
      #region Public members

      /// <summary>
      /// The lines table's foreign key names this table, so renaming it requires changing
      /// TordeniaTransportOrderLineRBTable too.
      /// </summary>
      public const string NAME = "TORDENIA_TOHE_RB";
      /// <summary>
      /// Equal to the descr attribute of the root TableDefXml element, trailing space included, so
      /// editing one means editing the other.
      /// </summary>
      public const string DESCR = "Transport order header. ";
      /// <summary>
      /// Separate name for the archive copy; the XML marks the table archivable, and this name
      /// differs from NAME only by the inserted AR segment.
      /// </summary>
      public const string ARCHIVE_NAME = "TORDENIA_AR_TOHE_RB";
      /// <summary>
      /// Names the same base table as the inherits element in the XML, so the header carries the
      /// base document columns in addition to the ones declared here.
      /// </summary>
      public static System.Type InheritedType = typeof(TordeniaDocument2Table);
      /// <summary>
      /// Creates the header table; amounts use DECIMAL(19,6), so values kept as double are stored
      /// to six decimals, for example 12.3456789 becomes 12.345679.
      /// </summary>
      public const string TableDefXml = @"<TableDefXml name=""TORDENIA_TOHE_RB"" objectName=""TordeniaTransportOrderRB"" descr=""Transport order header. "" archivable=""true""><inherits>TordeniaDocument2</inherits><columnDef name=""DocStatus"" type=""CHAR"" length=""1"" default=""O"" propertyName=""DocStatus"" descr=""The document status. O - Open, C - Closed"" /><columnDef name=""ObjType"" type=""NVARCHAR"" length=""20"" nullable=""true"" propertyName=""ObjType"" descr=""The type of this document. For Fensanix documents this is the table name where the header is stored. For SAP documents this is the object type (BoObjectTypes)"" /><columnDef name=""DocNum"" type=""NVARCHAR"" length=""54"" nullable=""true"" propertyName=""DocNum"" descr=""The route number."" /><columnDef name=""TransportStatus"" type=""CHAR"" length=""1"" default=""U"" propertyName=""TransportStatus"" descr=""The transport status. (U)nknown/(N)ot picked up/((P)icked up; Default: U"" /><columnDef name=""TotalVolume"" type=""DECIMAL"" precision=""19"" scale=""6"" propertyName=""TotalVolume"" descr=""The total volume"" /><columnDef name=""TotalWeight"" type=""DECIMAL"" precision=""19"" scale=""6"" propertyName=""TotalWeight"" descr=""The total weight"" /><columnDef name=""LoadingLength"" type=""DECIMAL"" precision=""19"" scale=""6"" propertyName=""LoadingLength"" descr=""The loading length"" /><columnDef name=""TransporterCardCode"" type=""NVARCHAR"" length=""15"" nullable=""true"" propertyName=""TransporterCardCode"" descr=""The transporter card code"" /><columnDef name=""EstimatedCost"" type=""DECIMAL"" precision=""19"" scale=""6"" propertyName=""EstimatedCost"" descr=""The estimated cost"" /><columnDef name=""ShipToAddress"" type=""NVARCHAR"" length=""254"" propertyName=""ShipToAddress"" descr=""The ship to address"" /><columnDef name=""Remarks"" type=""NVARCHAR"" length=""254"" nullable=""true"" propertyName=""Remarks"" descr=""The remarks"" /><columnDef name=""LoadDate"" type=""TIMESTAMP"" nullable=""true"" propertyName=""LoadDate"" descr=""The load date"" /><columnDef name=""InvoiceDocEntry"" type=""INTEGER"" nullable=""true"" propertyName=""InvoiceDocEntry"" descr=""The Invoice Doc Entry"" /><columnDef name=""InvoiceDocNum"" type=""NVARCHAR"" length=""54"" nullable=""true"" propertyName=""InvoiceDocNum"" descr=""The Invoice DocNum"" /><columnDef name=""TotalAmount"" type=""DECIMAL"" precision=""19"" scale=""6"" nullable=""true"" propertyName=""TotalAmount"" descr=""The total amount"" /><columnDef name=""SecondDelivery"" type=""NVARCHAR"" length=""254"" nullable=""true"" propertyName=""SecondDelivery"" descr=""The second delivery"" /><columnDef name=""Amount"" type=""DECIMAL"" precision=""19"" scale=""6"" nullable=""true"" propertyName=""Amount"" descr=""The amount"" /><columnDef name=""DieselTax"" type=""DECIMAL"" precision=""19"" scale=""6"" nullable=""true"" propertyName=""DieselTax"" descr=""The desel tax"" /><columnDef name=""Insurance"" type=""DECIMAL"" precision=""19"" scale=""6"" nullable=""true"" propertyName=""Insurance"" descr=""The insurance"" /><columnDef name=""Vertolling"" type=""DECIMAL"" precision=""19"" scale=""6"" nullable=""true"" propertyName=""Vertolling"" descr=""The vertolling"" /><columnDef name=""DeliveryToIsland"" type=""DECIMAL"" precision=""19"" scale=""6"" nullable=""true"" propertyName=""DeliveryToIsland"" descr=""The delivery to islands"" /><columnDef name=""ExtraCosts"" type=""DECIMAL"" precision=""19"" scale=""6"" nullable=""true"" propertyName=""ExtraCosts"" descr=""The amount"" /><columnDef name=""SmallVehicle"" type=""CHAR"" length=""1"" propertyName=""SmallVehicle"" descr=""Is small vehicle"" /><columnDef name=""CashOnDelivery"" type=""DECIMAL"" precision=""19"" scale=""6"" nullable=""true"" propertyName=""CashOnDelivery"" descr=""Cash on delivery"" /></TableDefXml>";

      #region Public members

      #region Inner classes

      /// <summary>
      /// Deriving from the base table's Columns class makes the inherited column constants
      /// reachable through this class too, so callers can name every header column from one place.
      /// Each nested class holds NAME, which is both the column name and the propertyName in the
      /// XML, plus DESCR, and LENGTH only for text columns.
      /// </summary>
      public class Columns : TordeniaDocument2Table.Columns
      {
         #region Public members

         #region Inner classes

         /// <summary>
         /// One letter, O or C, defaulting to O so new documents start open.
         /// </summary>
         public class DocStatus
         {
            public const string NAME = "DocStatus";
            public const string DESCR = "The document status. O - Open, C - Closed";
            public const int LENGTH = 1;
            /// <summary>
            /// Matches default="O" in the XML, so a row inserted without a status reads back as
            /// open.
            /// </summary>
            public const string DEFAULT_VALUE = "O";
         }

         /// <summary>
         /// Nullable text of up to 20 characters, as in the XML.
         /// </summary>
         public class ObjType
         {
            public const string NAME = "ObjType";
            public const string DESCR = "The type of this document. For Fensanix documents this is the table name where the header is stored. For SAP documents this is the object type (BoObjectTypes)";
            public const int LENGTH = 20;
         }

         /// <summary>
         /// Stored as nullable text rather than a number. Its LENGTH of 54 equals InvoiceDocNum's,
         /// so a value copied between the two columns fits, while a 60-character value exceeds the
         /// declared size.
         /// </summary>
         public class DocNum
         {
            public const string NAME = "DocNum";
            public const string DESCR = "The route number.";
            public const int LENGTH = 54;
         }

         /// <summary>
         /// The stored letter must be one the status convertor reads; U, N and P are mapped, and
         /// any other letter reads back as Unknown.
         /// </summary>
         public class TransportStatus
         {
            public const string NAME = "TransportStatus";
            public const string DESCR = "The transport status. (U)nknown/(N)ot picked up/((P)icked up; Default: U";
            public const int LENGTH = 1;
            /// <summary>
            /// Same letter as the XML default; a row inserted without a status stores U, which
            /// ConvertColumnToBOProperty maps to TordeniaTransportStatusRB.Unknown.
            /// </summary>
            public const string DEFAULT_VALUE = "U";
         }

         /// <summary>
         /// The volume, weight and loading length columns are DECIMAL(19,6) with no length
         /// constant, because their size exists only as precision and scale in the XML; the XML
         /// does not mark them nullable.
         /// </summary>
         public class TotalVolume
         {
            public const string NAME = "TotalVolume";
            public const string DESCR = "The total volume";
         }

         public class TotalWeight
         {
            public const string NAME = "TotalWeight";
            public const string DESCR = "The total weight";
         }

         public class LoadingLength
         {
            public const string NAME = "LoadingLength";
            public const string DESCR = "The loading length";
         }

         /// <summary>
         /// Limited to 15 characters, the length also used for card codes in the inventory locking
         /// table.
         /// </summary>
         public class TransporterCardCode
         {
            public const string NAME = "TransporterCardCode";
            public const string DESCR = "The transporter card code";
            public const int LENGTH = 15;
         }

         /// <summary>
         /// Declared without a nullable attribute in the XML, matching CanBeNull = false and the
         /// non-nullable double on the business object.
         /// </summary>
         public class EstimatedCost
         {
            public const string NAME = "EstimatedCost";
            public const string DESCR = "The estimated cost";
         }

         /// <summary>
         /// Required text of up to 254 characters; unlike Remarks it has no nullable attribute in
         /// the XML, which is consistent with CanBeNull = false on the business object.
         /// </summary>
         public class ShipToAddress
         {
            public const string NAME = "ShipToAddress";
            public const string DESCR = "The ship to address";
            public const int LENGTH = 254;
         }

         /// <summary>
         /// Nullable, so an order can be saved without remarks.
         /// </summary>
         public class Remarks
         {
            public const string NAME = "Remarks";
            public const string DESCR = "The remarks";
            public const int LENGTH = 254;
         }

         /// <summary>
         /// A nullable TIMESTAMP column; the business object carries it as DateTime?, so a missing
         /// load date stays null instead of becoming a default date.
         /// </summary>
         public class LoadDate
         {
            public const string NAME = "LoadDate";
            public const string DESCR = "The load date";
         }

         /// <summary>
         /// Nullable integer; an empty value means the order is not invoiced.
         /// </summary>
         public class InvoiceDocEntry
         {
            public const string NAME = "InvoiceDocEntry";
            public const string DESCR = "The Invoice Doc Entry";
         }

         /// <summary>
         /// Nullable text of up to 54 characters; it is the counterpart of InvoiceDocEntry on the
         /// business object.
         /// </summary>
         public class InvoiceDocNum
         {
            public const string NAME = "InvoiceDocNum";
            public const string DESCR = "The Invoice DocNum";
            public const int LENGTH = 54;
         }

         /// <summary>
         /// This column and the remaining amount columns (Amount, DieselTax, Insurance, Vertolling,
         /// DeliveryToIsland, ExtraCosts, CashOnDelivery) are nullable DECIMAL(19,6) and map to
         /// double? properties, so an empty column can stay null instead of reading as 0.
         /// </summary>
         public class TotalAmount
         {
            public const string NAME = "TotalAmount";
            public const string DESCR = "The total amount";
         }

         /// <summary>
         /// Nullable free text of up to 254 characters, not an amount, although it sits among the
         /// cost columns.
         /// </summary>
         public class SecondDelivery
         {
            public const string NAME = "SecondDelivery";
            public const string DESCR = "The second delivery";
            public const int LENGTH = 254;
         }

         public class Amount
         {
            public const string NAME = "Amount";
            public const string DESCR = "The amount";
         }

         public class DieselTax
         {
            public const string NAME = "DieselTax";
            public const string DESCR = "The desel tax";
         }

         public class Insurance
         {
            public const string NAME = "Insurance";
            public const string DESCR = "The insurance";
         }

         public class Vertolling
         {
            public const string NAME = "Vertolling";
            public const string DESCR = "The vertolling";
         }

         public class DeliveryToIsland
         {
            public const string NAME = "DeliveryToIsland";
            public const string DESCR = "The delivery to islands";
         }

         public class ExtraCosts
         {
            public const string NAME = "ExtraCosts";
            public const string DESCR = "The amount";
         }

         /// <summary>
         /// One character, written and read through the boolean convertor on the business object.
         /// </summary>
         public class SmallVehicle
         {
            public const string NAME = "SmallVehicle";
            public const string DESCR = "Is small vehicle";
            /// <summary>
            /// The XML gives this CHAR(1) column neither a default nor a nullable attribute.
            /// </summary>
            public const int LENGTH = 1;
         }

         public class CashOnDelivery
         {
			/// <summary>
			/// Must match both the columnDef name and the propertyName CashOnDelivery in
			/// TableDefXml, since the business object's column attribute refers to this constant.
			/// </summary>
			public const string NAME = "CashOnDelivery";
			public const string DESCR = "Cash on delivery";
         }
		 #endregion Inner classes

		 #endregion Public members
	  }
	  #endregion Inner classes

	  #endregion Public members

	  #endregion Public members
   }
}
