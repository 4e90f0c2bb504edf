using System.Collections.Generic;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Sbo.Logex.Data.Providers;
using Fensanix.Sbo.Logex.Data.ViewObjects;

namespace Fensanix.Sbo.Logex.Gui
{
    /// <summary>
    /// Data the warehouse product's screens share, read from the company the add-on is connected
    /// to.
    /// </summary>
    public class LogexGuiData
    {
        #region Private members

        private static readonly LogexGuiData s_instance = new LogexGuiData();
        private Dictionary<string, string> m_visibleSboWarehouses;

        #endregion

        public static LogexGuiData GI
        {
            get { return s_instance; }
        }

        /// <summary>
        /// The ERP warehouses the warehouse product manages (those of its warehouses that are not
        /// cancelled), code to name; read on first use.
        /// </summary>
        public Dictionary<string, string> VisibleSboWarehouses
        {
            get
            {
                if (m_visibleSboWarehouses == null)
                {
                    var warehouses = new Dictionary<string, string>();
                    using (var dbConn = TordeniaDbConnectionMgr.GI.GetOpenDbConnection(TordeniaDbConnectionType.Internal))
                    using (TordeniaOseWarehouseView view = new TordeniaOseWarehouseProvider(dbConn).GetAllOseWarehousesNotCancelled(false))
                    {
                        for (; !view.EoF; view.MoveNext())
                        {
                            warehouses[view.SboWhsCode] = view.SboWhsName;
                        }
                    }
                    m_visibleSboWarehouses = warehouses;
                }
                return m_visibleSboWarehouses;
            }
        }
    }
}
