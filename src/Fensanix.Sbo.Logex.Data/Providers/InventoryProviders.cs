using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.Providers.Generics;
using Fensanix.Sbo.Logex.Data.BusinessObjects;
using Fensanix.Sbo.Logex.Data.SearchParams;
using Fensanix.Sbo.Logex.Data.ViewObjects;

namespace Fensanix.Sbo.Logex.Data.Providers
{
    /// <summary>
    /// Stores inventory locking details (table TORDENIA_INLD).
    /// </summary>
    public class TordeniaInventoryLockingDetailProvider : TordeniaBusinessObjectProvider<TordeniaInventoryLockingDetail>
    {
        public TordeniaInventoryLockingDetailProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }

        /// <summary>
        /// The lockings of a base document, of one line when baseLine is given, in the order they
        /// were added (by line first when orderByBaseLine is set).
        /// </summary>
        public IEnumerable<TordeniaInventoryLockingDetail> GetInventoryLockingDetailsByBase(string baseType, int baseEntry, int? baseLine, bool orderByBaseLine)
        {
            string where = "\"BaseType\" = @p0 AND \"BaseEntry\" = @p1" + (baseLine.HasValue ? " AND \"BaseLine\" = @p2" : "");
            return GetBOsByWhereClause(where, (orderByBaseLine ? "\"BaseLine\", " : "") + "\"InternalKey\"", baseType, baseEntry, baseLine);
        }
    }

    /// <summary>
    /// Stores advance inventory lockings (table TORDENIA_AINL), with the fields of the subclass
    /// that is added.
    /// </summary>
    public class TordeniaAdvanceInventoryLockingProvider : TordeniaBusinessObjectProvider<TordeniaAdvanceInventoryLocking>
    {
        public TordeniaAdvanceInventoryLockingProvider(TordeniaDbConnection conn)
            : base(conn)
        {
        }
    }

    /// <summary>
    /// Reads quality statuses (table TORDENIA_QUST).
    /// </summary>
    public class TordeniaQualityStatusProvider
    {
        #region Private members

        private readonly TordeniaDbConnection m_connection;

        #endregion

        public TordeniaQualityStatusProvider(TordeniaDbConnection conn)
        {
            m_connection = conn;
        }

        /// <summary>
        /// The codes of the quality statuses whose stock can be shipped.
        /// </summary>
        public IEnumerable<string> GetQualityStatusesCanBeShippedAsCollection()
        {
            var result = new List<string>();
            using (IDbCommand command = m_connection.CreateCommand("SELECT \"Code\" FROM \"TORDENIA_QUST\" WHERE \"CanBeShipped\" = 'Y' ORDER BY \"Code\""))
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(reader.GetString(0));
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Reads stock (table TORDENIA_STCK on the bin locations of TORDENIA_BINL).
    /// </summary>
    public class TordeniaInventoryProvider
    {
        #region Private members

        // Stock of the item in the warehouse per batch and quality status, less all lockings of
        // that batch and status; SelectedNTimes is the number of those lockings. The order is
        // SelectedNTimesQuantity, the one there is: the batches locked most often first, then the
        // smallest free quantity.
        private const string FREE_STOCK_QUERY = @"
SELECT s.""ItemCode"", s.""ItemTransactionalInfoKey"", s.""QualityStatusCode"",
       SUM(s.""Quantity"") - COALESCE(MAX(l.""Quantity""), 0) AS ""Quantity"",
       SUM(s.""QuantityUom2"") - COALESCE(MAX(l.""QuantityUom2""), 0) AS ""QuantityUom2"", COALESCE(MAX(l.""Lockings""), 0) AS ""SelectedNTimes""
  FROM ""TORDENIA_STCK"" s JOIN ""TORDENIA_BINL"" b ON b.""Code"" = s.""BinLocationCode""
  LEFT JOIN (SELECT ""TordeniaWhsCode"", ""ItemCode"", ""ItemTransactionalInfoKey"", ""QualityStatusCode"", SUM(""Quantity"") AS ""Quantity"",
                    SUM(""QuantityUom2"") AS ""QuantityUom2"", COUNT(*) AS ""Lockings""
               FROM ""TORDENIA_INLD"" GROUP BY ""TordeniaWhsCode"", ""ItemCode"", ""ItemTransactionalInfoKey"", ""QualityStatusCode"") l
    ON l.""TordeniaWhsCode"" = b.""WhsCode"" AND l.""ItemCode"" = s.""ItemCode""
   AND l.""ItemTransactionalInfoKey"" IS NOT DISTINCT FROM s.""ItemTransactionalInfoKey"" AND l.""QualityStatusCode"" = s.""QualityStatusCode""
 WHERE b.""WhsCode"" = @whsCode AND s.""ItemCode"" = @itemCode AND s.""QualityStatusCode"" = ANY(@statuses)
   AND (b.""Disallowed"" = 'N' OR NOT @excludeDisallowed)
 GROUP BY s.""ItemCode"", s.""ItemTransactionalInfoKey"", s.""QualityStatusCode""
HAVING SUM(s.""Quantity"") - COALESCE(MAX(l.""Quantity""), 0) > 0
 ORDER BY ""SelectedNTimes"" DESC, ""Quantity"", s.""ItemTransactionalInfoKey"", s.""QualityStatusCode""";

        private readonly TordeniaDbConnection m_connection;

        #endregion

        public TordeniaInventoryProvider(TordeniaDbConnection conn)
        {
            m_connection = conn;
        }

        /// <summary>
        /// The free stock of the item in the warehouse product's warehouse, per batch and quality
        /// status (the one grouping level), of the quality statuses given, without the stock of
        /// disallowed locations when asked, in the order asked.
        /// </summary>
        public T GetFreeStock<T>(GetFreeStockParams stockParams) where T : TordeniaGetFreeStockDetailView, new()
        {
            var table = new DataTable();
            using (IDbCommand command = m_connection.CreateCommand(FREE_STOCK_QUERY))
            {
                AddParameter(command, "whsCode", stockParams.TordeniaWarehouseCode);
                AddParameter(command, "itemCode", stockParams.ItemCode);
                AddParameter(command, "statuses", stockParams.QualityStatusCodes.ToArray());
                AddParameter(command, "excludeDisallowed", stockParams.ExcludeDisallowedLocations);
                using (IDataReader reader = command.ExecuteReader())
                {
                    table.Load(reader);
                }
            }
            var view = new T();
            view.Load(table);
            return view;
        }

        #region Private methods

        private static void AddParameter(IDbCommand command, string name, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            parameter.ParameterName = name;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        #endregion
    }
}
