using System;
using Fensanix.Foundation.Data.Sbo.Utilities;

namespace Fensanix.Sbo.Logex.Data.ViewObjects
{
    /// <summary>
    /// Warehouses of the warehouse product with the ERP warehouse each one manages, read one after
    /// the other.
    /// </summary>
    public class TordeniaOseWarehouseView : IDisposable
    {
        #region Private members

        private readonly ISboRecordset m_recordset;

        #endregion

        public TordeniaOseWarehouseView(ISboRecordset recordset)
        {
            m_recordset = recordset;
        }

        public int RecordCount
        {
            get { return m_recordset.RecordCount; }
        }

        public bool EoF
        {
            get { return m_recordset.EoF; }
        }

        public string Code
        {
            get { return m_recordset.GetTypedValue<string>("Code"); }
        }

        public string Name
        {
            get { return m_recordset.GetTypedValue<string>("Name"); }
        }

        /// <summary>
        /// Code of the ERP warehouse the warehouse manages.
        /// </summary>
        public string SboWhsCode
        {
            get { return m_recordset.GetTypedValue<string>("SboWhsCode"); }
        }

        /// <summary>
        /// Name of the ERP warehouse the warehouse manages.
        /// </summary>
        public string SboWhsName
        {
            get { return m_recordset.GetTypedValue<string>("SboWhsName"); }
        }

        public void MoveNext()
        {
            m_recordset.MoveNext();
        }

        public void Dispose()
        {
            m_recordset.Dispose();
        }
    }
}
