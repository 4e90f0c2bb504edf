/*
 * Adds the transport order user field to the sales delivery note column constants, on top of those
 * inherited from TordeniaSalesDeliveryNoteTable.Columns.
 */
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions;
using Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Tables;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions.Tables
{
   public class TordeniaSalesDeliveryTableRB
   {
      #region Public members

      #region Inner classes

      public class Columns : TordeniaSalesDeliveryNoteTable.Columns
      {
         /// <summary>
         /// The field is db_Numeric with size 11, so a delivery holds a number for its transport
         /// order, not text.
         /// </summary>
         public static class TransportOrder
         {
            public const string NAME = "U_TORDENIA_RB_TROR";
            public const string DESCR = "Transporter order";
            public const SboFieldType TYPE = SboFieldType.db_Numeric;
            public const int SIZE = 11;
            public const SboFieldSubType SUB_TYPE = SboFieldSubType.st_None;
         }
      }
      #endregion Inner classes

      #endregion Public members
   }
}
