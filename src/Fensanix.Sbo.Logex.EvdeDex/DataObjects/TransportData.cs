/*
 * Plain data holder that pairs a transporter order DocEntry with a code, a name and a cost.
 */
namespace Fensanix.Sbo.Logex.EvdeDex.DataObjects
{
    public class TransportData
    {
        public int TransporterOrderDocEntry;
        public string Code;
        public string Name;
        public decimal Cost;
    }
}
