using System;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class PriceTableProvider : SimpleObjectProvider<PriceTable>
    {
        public PriceTableProvider() : base(priceTable => priceTable.Id)
        {
        }

        public PriceTable Get(Guid syncGuid)
        {
            return GetAll().FirstOrDefault(priceTable => priceTable.SyncGuid == syncGuid);
        }

        /// <summary>
        /// True when a price table has that id.
        /// </summary>
        public bool VerifyPriceTableId(int id)
        {
            return Get(id) != null;
        }

        /// <summary>
        /// True when a price table has that sync guid.
        /// </summary>
        public bool VerifyPriceTableSyncGuid(Guid syncGuid)
        {
            return Get(syncGuid) != null;
        }

        /// <summary>
        /// One above the highest id, never under 6: the ids under 6 are not for price tables.
        /// </summary>
        public int GetNextId()
        {
            return Math.Max(6, NextId(priceTable => priceTable.Id));
        }

        /// <summary>
        /// The id of the price table with that sync guid, 0 when there is none.
        /// </summary>
        public int GetId(Guid syncGuid)
        {
            PriceTable priceTable = Get(syncGuid);
            return priceTable == null ? 0 : priceTable.Id;
        }
    }
}
