/*
 * Maps one row of TORDENIA_TOLI_RB to a line object, adding base type and base entry to the fields
 * that TordeniaBasicDocumentLine provides. Each property is bound to its column through
 * SboColumnDefinition, using the name constants of TordeniaTransportOrderLineRBTable.
 */
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Generics;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions.Tables;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects
{
   [SboTableDefinition(TordeniaTransportOrderLineRBTable.NAME)]
   public class TordeniaTransportOrderLineRB : TordeniaBasicDocumentLine
   {
      #region Private members 

      private string m_baseType;
      /// <summary>
      /// On a new line this field starts as null, while the column definition for it sets CanBeNull
      /// = false.
      /// </summary>
      private int? m_baseEntry;

      #endregion Private members 

      #region Constructors 

      public TordeniaTransportOrderLineRB() :
         base()
      {

      }

      #endregion Constructors 

      #region Public properties

      /// <summary>
      /// Per the table definition, BaseType is text of up to 20 characters, and BaseEntry is an
      /// INTEGER column.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderLineRBTable.Columns.BaseType.NAME, CanBeNull = false)]
      public string BaseType
      {
         get
         {
            return m_baseType;
         }
         set
         {
            m_baseType = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderLineRBTable.Columns.BaseEntry.NAME, CanBeNull = false)]
      public int? BaseEntry
      {
         get
         {
            return m_baseEntry;
         }
         set
         {
            m_baseEntry = value;
         }
      }




      #endregion Public properties
   }
}
