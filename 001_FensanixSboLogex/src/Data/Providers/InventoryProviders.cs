using System;
using System.Collections.Generic;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Sbo.Logex.Data.BusinessObjects;
using Fensanix.Sbo.Logex.Data.SearchParams;
using Fensanix.Sbo.Logex.Data.ViewObjects;

namespace Fensanix.Sbo.Logex.Data.Providers
{
    /// <summary>
    /// Stores inventory locking details (table TORDENIA_INLD).
    /// </summary>
    public class TordeniaInventoryLockingDetailProvider
    {
        public TordeniaInventoryLockingDetailProvider(TordeniaDbConnection conn)
        {
        }

        public IEnumerable<TordeniaInventoryLockingDetail> GetInventoryLockingDetailsByBase(string baseType, int baseEntry, int? baseLine, bool orderByBaseLine)
        {
            throw new NotImplementedException();
        }

        public TordeniaInventoryLockingDetail GetNewBO()
        {
            throw new NotImplementedException();
        }

        public void AddBO(TordeniaInventoryLockingDetail bo)
        {
            throw new NotImplementedException();
        }

        public void UpdateBO(TordeniaInventoryLockingDetail bo)
        {
            throw new NotImplementedException();
        }

        public void DeleteBO(TordeniaInventoryLockingDetail bo)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Stores advance inventory lockings (table TORDENIA_AINL).
    /// </summary>
    public class TordeniaAdvanceInventoryLockingProvider
    {
        public TordeniaAdvanceInventoryLockingProvider(TordeniaDbConnection conn)
        {
        }

        public TordeniaAdvanceInventoryLocking GetNewBO()
        {
            throw new NotImplementedException();
        }

        public void AddBO(TordeniaAdvanceInventoryLocking bo)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Reads quality statuses.
    /// </summary>
    public class TordeniaQualityStatusProvider
    {
        public TordeniaQualityStatusProvider(TordeniaDbConnection conn)
        {
        }

        public IEnumerable<string> GetQualityStatusesCanBeShippedAsCollection()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Reads stock.
    /// </summary>
    public class TordeniaInventoryProvider
    {
        public TordeniaInventoryProvider(TordeniaDbConnection conn)
        {
        }

        public T GetFreeStock<T>(GetFreeStockParams stockParams) where T : TordeniaGetFreeStockDetailView
        {
            throw new NotImplementedException();
        }
    }
}
