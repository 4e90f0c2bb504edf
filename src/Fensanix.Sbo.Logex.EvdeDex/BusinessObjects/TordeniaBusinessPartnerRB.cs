/*
 * Extends SboBusinessPartner with the transporter code user field. The field is bound to its
 * column through the SboColumnDefinition attribute on an auto-property.
 */
using System;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using SAPbobsCOM;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Definitions;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects
{
   public class TordeniaBusinessPartnerRB : SboBusinessPartner
   {
      #region Public members

      /// <summary>
      /// Takes the SAPbobsCOM business partner to wrap and hands it to the base class; only code in
      /// this assembly or a subclass can call this constructor.
      /// </summary>
      [CLSCompliant(false)]
      protected internal TordeniaBusinessPartnerRB(IBusinessPartners businessPartner) : base(businessPartner)
      {
      }

      #region Public properties

      /// <summary>
      /// Field name, type and size must stay equal to the TransporterCode constants in
      /// TordeniaBusinessPartnerTableRB.
      /// </summary>
      [SboColumnDefinition("U_TORDENIA_RB_TRCD", "Transporter code", SboFieldType.db_Alpha, 50, SboFieldSubType.st_None)]
      public string TransporterCode { get; set; }

      #endregion Public properties

      #endregion Public members
   }
}
