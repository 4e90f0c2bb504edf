using System.Collections.Generic;

namespace Fensanix.Sbo.Logex.Data
{
    /// <summary>
    /// The level stock is summed up to.
    /// </summary>
    public enum InventoryGroupingLevel
    {
        BatchNumberQualityStatus
    }
}

namespace Fensanix.Sbo.Logex.Data.SearchParams
{
    /// <summary>
    /// Order in which free stock is returned.
    /// </summary>
    public enum FreeStockOrderBy
    {
        SelectedNTimesQuantity
    }

    /// <summary>
    /// What free stock to look for.
    /// </summary>
    public class GetFreeStockParams
    {
        public InventoryGroupingLevel GroupingLevel { get; set; }

        public string ItemCode { get; set; }

        public string TordeniaWarehouseCode { get; set; }

        public List<string> QualityStatusCodes { get; set; }

        public bool ExcludeDisallowedLocations { get; set; }

        public FreeStockOrderBy OrderBy { get; set; }
    }
}
