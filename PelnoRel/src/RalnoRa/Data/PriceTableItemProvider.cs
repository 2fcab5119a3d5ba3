/*
 * Stores price table lines keyed by table id and item key, e.g. "6/A10", so an item appears once
 * per table; lines are read back per table.
 */
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class PriceTableItemProvider : SimpleObjectProvider<PriceTableItem>
    {
        public PriceTableItemProvider() : base(item => item.PriceTableId + "/" + item.ItemKeyId)
        {
        }

        public List<PriceTableItem> GetAllFromPriceTable(int priceTableId)
        {
            return GetAll().Where(item => item.PriceTableId == priceTableId).ToList();
        }
    }
}
