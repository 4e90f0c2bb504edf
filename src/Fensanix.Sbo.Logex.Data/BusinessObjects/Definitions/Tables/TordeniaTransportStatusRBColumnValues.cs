/*
 * Transport status codes. Each nested class pairs a one-letter stored value with its display text:
 * N is Not picked, P is Picked up, U is Unknown.
 */
namespace Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Tables
{
    public static class TordeniaTransportStatusRBColumnValues
    {
        public static class NotPicked
        {
            public const string VALUE = "N";
            public const string DESCR = "Not picked";
        }

        public static class PickedUp
        {
            public const string VALUE = "P";
            public const string DESCR = "Picked up";
        }

        public static class Unknown
        {
            public const string VALUE = "U";
            public const string DESCR = "Unknown";
        }
    }
}
