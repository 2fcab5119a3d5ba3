using System.Collections.Generic;
using RalnoRa.Data;
using RalnoRa.Entities;

namespace RalnoRa.Business
{
    public class PriceTableManager
    {
        private PriceTableProvider priceTableProvider = new PriceTableProvider();

        private PriceTableItemProvider priceTableItemProvider = new PriceTableItemProvider();

        /// <summary>
        /// Saves the price table, and its items in place of those it had; false when the table's save fails.
        /// </summary>
        public bool Save(PriceTable priceTable, bool isNew)
        {
            // The items are stored apart from the table, by PriceTableItemProvider.
            List<PriceTableItem> items = priceTable.Items ?? new List<PriceTableItem>();
            priceTable.Items = null;
            bool saved = priceTableProvider.Save(priceTable, isNew);
            priceTable.Items = items;

            if (!saved)
            {
                return false;
            }

            priceTableItemProvider.GetAllFromPriceTable(priceTable.Id).ForEach(item => priceTableItemProvider.Delete(item));
            foreach (PriceTableItem item in items)
            {
                item.PriceTableId = priceTable.Id;
                priceTableItemProvider.Save(item, true);
            }

            return true;
        }
    }
}
