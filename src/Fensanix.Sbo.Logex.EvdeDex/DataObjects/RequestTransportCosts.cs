/*
 * Data contract for a transport cost request: the destination country, postal code and city, the
 * load measures, and the Laadklep flag.
 */
using System.Runtime.Serialization;

namespace Fensanix.Sbo.Logex.EvdeDex.DataObjects
{
    [DataContract]
    public class RequestTransportCosts
    {
        /// <summary>
        /// Order fixes the serialized member sequence from 1 to 7.
        /// </summary>
        [DataMember(Order = 1)]
        public string CountryCode;

        [DataMember(Order = 2)]
        public string PostalCode;

        [DataMember(Order = 3)]
        public string City;

        [DataMember(Order = 4)]
        public double Loadmeter;

        [DataMember(Order = 5)]
        public double Weight;

        [DataMember(Order = 6)]
        public double Volume;

        [DataMember(Order = 7)]
        public bool Laadklep;

    }
}
