/*
 * One item's price within the price table that PriceTableId names.
 */
namespace RalnoRa.Entities
{
    public class PriceTableItem
    {
        public int PriceTableId { get; set; }

        public string ItemKeyId { get; set; }

        public decimal Price { get; set; }
    }
}
