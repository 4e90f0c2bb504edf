using System.Collections.Generic;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Sbo.Logex.Data.ViewObjects;

namespace Fensanix.Sbo.Logex.Data.Providers
{
    /// <summary>
    /// Reads the warehouses of the warehouse product (table TORDENIA_OSWH).
    /// </summary>
    public class TordeniaOseWarehouseProvider
    {
        #region Private members

        private const string QUERY_NOT_CANCELLED = @"SELECT ""TORDENIA_OSWH"".""Code"", ""TORDENIA_OSWH"".""Name"", ""TORDENIA_OSWH"".""SboWhsCode"", ""OWHS"".""WhsName"" AS ""SboWhsName""
  FROM ""TORDENIA_OSWH"" JOIN ""OWHS"" ON ""OWHS"".""WhsCode"" = ""TORDENIA_OSWH"".""SboWhsCode""
 WHERE ""TORDENIA_OSWH"".""Cancelled"" = 'N'";

        /// <summary>
        /// ERP warehouse code of each warehouse looked up since ClearListOfWhsByOse(true); null
        /// while lookups are not kept.
        /// </summary>
        private static Dictionary<string, string> s_listOfWhsByOse;

        private readonly TordeniaCommandProviderInternal m_commandProvider;

        #endregion

        public TordeniaOseWarehouseProvider(TordeniaDbConnection conn)
        {
            m_commandProvider = new TordeniaCommandProviderInternal(conn);
        }

        /// <summary>
        /// Forgets the ERP warehouses looked up so far. With keepList set, the lookups that follow
        /// are kept until the next call, so a run over many documents reads each warehouse once;
        /// without it every lookup reads the database.
        /// </summary>
        public static void ClearListOfWhsByOse(bool keepList)
        {
            s_listOfWhsByOse = keepList ? new Dictionary<string, string>() : null;
        }

        /// <summary>
        /// The warehouses that are not cancelled, with the code and name of the ERP warehouse each
        /// one manages, ordered by code when asked.
        /// </summary>
        public TordeniaOseWarehouseView GetAllOseWarehousesNotCancelled(bool orderByCode)
        {
            string query = QUERY_NOT_CANCELLED + (orderByCode ? @" ORDER BY ""TORDENIA_OSWH"".""Code""" : "");
            return new TordeniaOseWarehouseView(m_commandProvider.RunQuery(query));
        }

        /// <summary>
        /// Code of the ERP warehouse the warehouse manages, or null for an unknown warehouse.
        /// </summary>
        internal string GetSboWhsCode(string whsCode)
        {
            string sboWhsCode;
            if (s_listOfWhsByOse == null || !s_listOfWhsByOse.TryGetValue(whsCode, out sboWhsCode))
            {
                sboWhsCode = (string)m_commandProvider.Scalar(@"SELECT ""SboWhsCode"" FROM ""TORDENIA_OSWH"" WHERE ""Code"" = @p0", whsCode);
                if (s_listOfWhsByOse != null)
                {
                    s_listOfWhsByOse[whsCode] = sboWhsCode;
                }
            }
            return sboWhsCode;
        }
    }

    /// <summary>
    /// Reads the loading docks of the warehouses (table TORDENIA_OSDK).
    /// </summary>
    public class TordeniaOseDockProvider
    {
        #region Private members

        private readonly TordeniaCommandProviderInternal m_commandProvider;

        #endregion

        public TordeniaOseDockProvider(TordeniaDbConnection conn)
        {
            m_commandProvider = new TordeniaCommandProviderInternal(conn);
        }

        /// <summary>
        /// Code of the warehouse's loading dock that comes first by code, or null when it has none.
        /// </summary>
        public string GetFirstLoadingDockOfWarehouse(string whsCode)
        {
            return (string)m_commandProvider.Scalar(@"SELECT MIN(""Code"") FROM ""TORDENIA_OSDK"" WHERE ""WhsCode"" = @p0", whsCode);
        }
    }
}
