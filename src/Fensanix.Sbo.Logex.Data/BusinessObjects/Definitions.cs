namespace Fensanix.Sbo.Logex.Data.BusinessObjects.Definitions.Tables
{
    /// <summary>
    /// Columns of the ERP's business partner table (OCRD) that the warehouse product uses.
    /// </summary>
    public class TordeniaBusinessPartnerTable
    {
        public class Columns
        {
        }
    }

    /// <summary>
    /// Columns of the ERP's sales delivery note table (ODLN) that the warehouse product uses.
    /// </summary>
    public class TordeniaSalesDeliveryNoteTable
    {
        public class Columns
        {
        }
    }
}
