/*
 * Stores each item's stock per warehouse, keyed by warehouse id and item key joined by a slash, so
 * warehouse 2 and item "A10" give "2/A10". Stock is read by that pair or as one warehouse's whole
 * list.
 */
using System.Collections.Generic;
using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class ItemStockProvider : SimpleObjectProvider<ItemStock>
    {
        public ItemStockProvider() : base(stock => stock.WarehouseId + "/" + stock.ItemKeyId)
        {
        }

        /// <summary>
        /// The stock of each item in that warehouse, by item key.
        /// </summary>
        public Dictionary<string, ItemStock> GetAllForWarehouse(int warehouseId)
        {
            return GetAll().Where(stock => stock.WarehouseId == warehouseId).ToDictionary(stock => stock.ItemKeyId);
        }

        public ItemStock Get(string keyId, int warehouseId)
        {
            return Get(warehouseId + "/" + keyId);
        }
    }
}
