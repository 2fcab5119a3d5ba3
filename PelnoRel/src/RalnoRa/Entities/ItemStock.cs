/*
 * The decimal quantity of one item held in one warehouse.
 */
namespace RalnoRa.Entities
{
    public class ItemStock
    {
        public string ItemKeyId { get; set; }

        public int WarehouseId { get; set; }

        public decimal Quantity { get; set; }
    }
}
