using RalnoRa.Entities;

namespace PelnoRel.Models
{
    /// <summary>
    /// The stock of an item in a warehouse, as the API sends it.
    /// </summary>
    public class SimpleItemStock
    {
        public SimpleItemStock(ItemStock itemStock)
        {
            ItemKeyId = itemStock.ItemKeyId;
            WarehouseId = itemStock.WarehouseId;
            Quantity = itemStock.Quantity;
        }

        public string ItemKeyId { get; set; }

        public int WarehouseId { get; set; }

        public decimal Quantity { get; set; }
    }
}
