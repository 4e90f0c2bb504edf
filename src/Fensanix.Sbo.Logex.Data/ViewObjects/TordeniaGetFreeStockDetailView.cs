using System;
using System.Data;
using System.Globalization;

namespace Fensanix.Sbo.Logex.Data.ViewObjects
{
    /// <summary>
    /// Rows of free stock, read one after the other.
    /// </summary>
    public class TordeniaGetFreeStockDetailView : IDisposable
    {
        #region Private members

        private DataTable m_table = new DataTable();
        private int m_position;

        #endregion

        /// <summary>
        /// The number of rows.
        /// </summary>
        public int RecordCount
        {
            get { return m_table.Rows.Count; }
        }

        /// <summary>
        /// True when past the last row.
        /// </summary>
        public bool EoF
        {
            get { return m_position >= m_table.Rows.Count; }
        }

        /// <summary>
        /// The free quantity of the row.
        /// </summary>
        public double Quantity
        {
            get { return Convert.ToDouble(Value("Quantity"), CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// The batch of the row; null for stock without batch.
        /// </summary>
        public int? ItemTransactionalInfoKey
        {
            get { return Value("ItemTransactionalInfoKey") as int?; }
        }

        public string ItemCode
        {
            get { return (string)Value("ItemCode"); }
        }

        public string QualityStatusCode
        {
            get { return (string)Value("QualityStatusCode"); }
        }

        /// <summary>
        /// The free quantity in the second unit of measure; null when the stock has none.
        /// </summary>
        public double? QuantityUom2
        {
            get
            {
                object value = Value("QuantityUom2");
                return value == null ? (double?)null : Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
        }

        public void MoveNext()
        {
            m_position++;
        }

        public void Dispose()
        {
            m_table.Dispose();
        }

        #region Internal methods

        /// <summary>
        /// Takes the rows of a query, positioned on the first one.
        /// </summary>
        internal void Load(DataTable table)
        {
            m_table = table;
            m_position = 0;
        }

        #endregion

        #region Private methods

        private object Value(string column)
        {
            object value = m_table.Rows[m_position][column];
            return value is DBNull ? null : value;
        }

        #endregion
    }
}
