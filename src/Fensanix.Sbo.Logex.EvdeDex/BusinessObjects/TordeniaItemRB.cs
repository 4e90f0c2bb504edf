/*
 * Extends SboItem with a loading length user field that is stored as a float with the quantity sub
 * type.
 */
using System;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using SAPbobsCOM;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects
{
   public class TordeniaItemRB : SboItem
   {
      #region Public members

      [CLSCompliant(false)]
      protected internal TordeniaItemRB(IItems item) : base(item)
      {
      }

      #region Public properties

      /// <summary>
      /// Only the type and the sub type are given here, and no size, unlike the transporter code
      /// field.
      /// </summary>
      [SboColumnDefinition("U_TORDENIA_RB_LOADING_MTR", "Loading length", SboFieldType.db_Float, FieldSubType = SboFieldSubType.st_Quantity)]
      public double LoadingLength { get; set; }

      #endregion Public properties

      #endregion Public members
   }
}
