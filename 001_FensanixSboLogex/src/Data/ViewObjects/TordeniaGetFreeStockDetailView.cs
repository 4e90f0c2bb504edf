using System;

namespace Fensanix.Sbo.Logex.Data.ViewObjects
{
    /// <summary>
    /// Rows of free stock, read one after the other.
    /// </summary>
    public class TordeniaGetFreeStockDetailView : IDisposable
    {
        public int RecordCount
        {
            get { throw new NotImplementedException(); }
        }

        public bool EoF
        {
            get { throw new NotImplementedException(); }
        }

        public double Quantity
        {
            get { throw new NotImplementedException(); }
        }

        public int? ItemTransactionalInfoKey
        {
            get { throw new NotImplementedException(); }
        }

        public string ItemCode
        {
            get { throw new NotImplementedException(); }
        }

        public string QualityStatusCode
        {
            get { throw new NotImplementedException(); }
        }

        public double? QuantityUom2
        {
            get { throw new NotImplementedException(); }
        }

        public void MoveNext()
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }
    }
}
