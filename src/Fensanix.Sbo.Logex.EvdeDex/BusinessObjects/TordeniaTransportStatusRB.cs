/*
 * Transport states valued 1, 2 and 4. The default value 0 matches no member.
 */
namespace Fensanix.Sbo.Logex.EvdeDex.BusinessObjects
{
    public enum TordeniaTransportStatusRB
    {
        Unknown = 1,
        NotPickedUp = 2,
        PickedUp = 4
    }
}
