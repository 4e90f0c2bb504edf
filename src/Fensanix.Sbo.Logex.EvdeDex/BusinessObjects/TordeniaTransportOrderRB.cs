/*
 * Maps a transport order header row to an object whose lines are TordeniaTransportOrderLineRB. The
 * class is registered through SboTableDefinition and SboObjectType under the same table name, and
 * through SboBusinessObject with TordeniaTransportOrderRBProvider. Every property is a plain
 * accessor bound to a column of TordeniaTransportOrderRBTable, and none of them validates or
 * derives a value, so totals and costs hold whatever the caller or the load sets. Two columns pass
 * through converters: TransportStatus uses TordeniaTransportStatusRBConvertor and SmallVehicle
 * uses SboBooleanConvertor.
 */
using System;
using Fensanix.Foundation;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Attributes;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Convertors;
using Fensanix.Foundation.Data.Sbo.BusinessObjects.Generics;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Convertors;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects.Definitions.Tables;

namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects
{
   /// <summary>
   /// Table and object type are both keyed to the same NAME constant, so renaming the table also
   /// changes the registered object type.
   /// </summary>
   [SboTableDefinition(TordeniaTransportOrderRBTable.NAME)]
   [SboObjectType(TordeniaTransportOrderRBTable.NAME)]
   [SboBusinessObject(typeof(Providers.TordeniaTransportOrderRBProvider), true, TordeniaBoStyleVersion = 2)]
   public class TordeniaTransportOrderRB : TordeniaBasicDocument<TordeniaTransportOrderLineRB>
   {
      #region Private members 

      /// <summary>
      /// The column holds a one-letter code, and on load the converter turns any unrecognised code
      /// into Unknown.
      /// </summary>
      private TordeniaTransportStatusRB m_transportStatus;
      /// <summary>
      /// These three fields are non-nullable doubles, so a new order reports 0 for volume, weight
      /// and loading length even though their columns allow null.
      /// </summary>
      private double m_totalVolume;
      private double m_totalWeight;
      private double m_loadingLength;
      private string m_transporterCardCode;
      /// <summary>
      /// This is a non-nullable double, so the estimate is always written as a number, 0 on a new
      /// order.
      /// </summary>
      private double m_estimatedCost;
      private string m_shipToAddress;
      private string m_remarks;
      private DateTime? m_loadDate;
      private int? m_invoiceDocEntry;
      private string m_invoiceDocNum;
      /// <summary>
      /// The charge fields are nullable, so null keeps an unset charge apart from an explicit 0.
      /// </summary>
      private double? m_totalAmount;
      private string m_secondDelivery;
      private double? m_dieselTax;
      private double? m_amount;
      private double? m_insurance;
      private double? m_vertolling;
      private double? m_deliveryToIsland;
      private double? m_extraCosts;
      private bool m_smallVehicle;
	  private double? m_cashOnDelivery;
	  #endregion Private members 

	  #region Constructors 

	  /// <summary>
	  /// Every field keeps its default: null for strings and nullables, 0 for doubles and false for
	  /// SmallVehicle.
	  /// </summary>
	  public TordeniaTransportOrderRB() :
         base()
      {

      }

      #endregion Constructors 

      #region Public properties 


      /// <summary>
      /// The converter maps between the enum and the single letter, so the column holds U, N or P.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.TransportStatus.NAME, SboBOColumnConverterType = typeof(TordeniaTransportStatusRBConvertor))]
      public TordeniaTransportStatusRB TransportStatus
      {
         get
         {
            return m_transportStatus;
         }
         set
         {
            m_transportStatus = value;
         }
      }

      /// <summary>
      /// CanBeNull = true is set here, but the property is a plain double, so it can never return
      /// null.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.TotalVolume.NAME, CanBeNull = true)]
      public double TotalVolume
      {
         get
         {
            return m_totalVolume;
         }
         set
         {
            m_totalVolume = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.TotalWeight.NAME, CanBeNull = true)]
      public double TotalWeight
      {
         get
         {
            return m_totalWeight;
         }
         set
         {
            m_totalWeight = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.LoadingLength.NAME, CanBeNull = true)]
      public double LoadingLength
      {
         get
         {
            return m_loadingLength;
         }
         set
         {
            m_loadingLength = value;
         }
      }

      /// <summary>
      /// The column is marked CanBeNull = false, while this string field starts as null on a new
      /// order; the same holds for ShipToAddress.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.TransporterCardCode.NAME, CanBeNull = false)]
      public string TransporterCardCode
      {
         get
         {
            return m_transporterCardCode;
         }
         set
         {
            m_transporterCardCode = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.EstimatedCost.NAME, CanBeNull = false)]
      public double EstimatedCost
      {
         get
         {
            return m_estimatedCost;
         }
         set
         {
            m_estimatedCost = value;
         }
      }


      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.ShipToAddress.NAME, CanBeNull = false)]
      public string ShipToAddress
      {
         get
         {
            return m_shipToAddress;
         }
         set
         {
            m_shipToAddress = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.Remarks.NAME, CanBeNull = true)]
      public string Remarks
      {
         get
         {
            return m_remarks;
         }
         set
         {
            m_remarks = value;
         }
      }

      /// <summary>
      /// LoadDate is nullable, so a missing load date reads as null rather than as a default
      /// DateTime.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.LoadDate.NAME, CanBeNull = true)]
      public DateTime? LoadDate
      {
         get
         {
            return m_loadDate;
         }
         set
         {
            m_loadDate = value;
         }
      }


      /// <summary>
      /// InvoiceDocEntry is numeric and InvoiceDocNum is text; both stay null until set, and
      /// nothing here keeps the two in step.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.InvoiceDocEntry.NAME, CanBeNull = true)]
      public int? InvoiceDocEntry
      {
         get
         {
            return m_invoiceDocEntry;
         }
         set
         {
            m_invoiceDocEntry = value;
         }
      }


      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.InvoiceDocNum.NAME, CanBeNull = true)]
      public string InvoiceDocNum
      {
         get
         {
            return m_invoiceDocNum;
         }
         set
         {
            m_invoiceDocNum = value;
         }
      }



      /// <summary>
      /// TotalAmount is not computed from Amount and the separate charges; it is stored and read as
      /// its own column.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.TotalAmount.NAME, CanBeNull = true)]
      public double? TotalAmount
      {
         get
         {
            return m_totalAmount;
         }
         set
         {
            m_totalAmount = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.SecondDelivery.NAME, CanBeNull = true)]
      public string SecondDelivery
      {
         get
         {
            return m_secondDelivery;
         }
         set
         {
            m_secondDelivery = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.Amount.NAME, CanBeNull = true)]
      public double? Amount
      {
         get
         {
            return m_amount;
         }
         set
         {
            m_amount = value;
         }
      }

      /// <summary>
      /// Unlike its neighbours, DocNum is an auto-property, so it has no m_ field among the private
      /// members, and here it is a string.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.DocNum.NAME, CanBeNull = true)]
      public string DocNum { get; set; }


      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.DieselTax.NAME, CanBeNull = true)]
      public double? DieselTax
      {
         get
         {
            return m_dieselTax;
         }
         set
         {
            m_dieselTax = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.Insurance.NAME, CanBeNull = true)]
      public double? Insurance
      {
         get
         {
            return m_insurance;
         }
         set
         {
            m_insurance = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.Vertolling.NAME, CanBeNull = true)]
      public double? Vertolling
      {
         get
         {
            return m_vertolling;
         }
         set
         {
            m_vertolling = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.DeliveryToIsland.NAME, CanBeNull = true)]
      public double? DeliveryToIsland
      {
         get
         {
            return m_deliveryToIsland;
         }
         set
         {
            m_deliveryToIsland = value;
         }
      }

      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.ExtraCosts.NAME, CanBeNull = true)]
      public double? ExtraCosts
      {
         get
         {
            return m_extraCosts;
         }
         set
         {
            m_extraCosts = value;
         }
      }

      /// <summary>
      /// SboBooleanConvertor decides how true and false are written to the column.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.SmallVehicle.NAME, SboBOColumnConverterType = typeof(SboBooleanConvertor))]
      public bool SmallVehicle
      {
         get
         {
            return m_smallVehicle;
         }
         set
         {
            m_smallVehicle = value;
         }
      }

      
      /// <summary>
      /// CashOnDelivery is nullable like the other charge fields, so an absent cash-on-delivery
      /// amount reads as null rather than 0.
      /// </summary>
      [SboColumnDefinition(TordeniaTransportOrderRBTable.Columns.CashOnDelivery.NAME, CanBeNull = true)]
      public double? CashOnDelivery
      {
         get
         {
            return m_cashOnDelivery;
         }
         set
         {
            m_cashOnDelivery = value;
         }
      }

      #endregion Public properties 
   }
}
