/*
 * Serializable holder for the totals and shipping details of a set of base documents, filled by
 * the transport order provider. Volume, weight and loading length are added to for each document
 * type queried, while the ship-to address and shipping ID are overwritten.
 */
using System;
using Fensanix.Sbo.Logex.EvdeDex.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Utilities;

namespace Fensanix.Sbo.Logex.EvdeDex.DataObjects
{
    [Serializable]
    public class TordeniaTransportOrderInfoRB
    {
        /// <summary>
        /// These start at 0, and the provider adds to them with +=, so a fresh instance means
        /// nothing has been counted yet.
        /// </summary>
        private double m_totalVolume;
        private double m_totalWeight;
        private double m_loadingLength;
        private string m_shipToAddress;
        private string m_shippingID;

        public double TotalVolume
        {
            get { return m_totalVolume; }
            set { m_totalVolume = value; }
        }

        public double TotalWeight
        {
            get { return m_totalWeight; }
            set { m_totalWeight = value; }
        }

        public double LoadingLength
        {
            get { return m_loadingLength; }
            set { m_loadingLength = value; }
        }

        public string ShipToAddress
        {
            get { return m_shipToAddress; }
            set { m_shipToAddress = value; }
        }

        public string ShippingID
        {
            get { return m_shippingID; }
            set { m_shippingID = value; }
        }
    }
}
