/*
 * Adds the transporter code user field to the business partner column constants. Because it
 * extends TordeniaBusinessPartnerTable.Columns, the existing column names stay reachable through
 * the same nested type.
 */
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions;
using Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Tables;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions.Tables
{
   public class TordeniaBusinessPartnerTableRB
   {
      #region Public members

      #region Inner classes

      public class Columns : TordeniaBusinessPartnerTable.Columns
      {
         /// <summary>
         /// As a db_Alpha field of SIZE 50, the code holds at most 50 characters, and the sub type
         /// st_None applies no special formatting.
         /// </summary>
         public static class TransporterCode
         {
            /// <summary>
            /// Field name, type and size must stay equal to the attribute on
            /// TordeniaBusinessPartnerRB.TransporterCode.
            /// </summary>
            public const string NAME = "U_TORDENIA_RB_TRCD";
            public const string DESCR = "Transporter code";
            public const SboFieldType TYPE = SboFieldType.db_Alpha;
            public const int SIZE = 50;
            public const SboFieldSubType SUB_TYPE = SboFieldSubType.st_None;
         }
      }

      #endregion Inner classes

      #endregion Public members
   }
}
