/*
 * A detail line: an item key, its description and a decimal quantity.
 */
namespace RalnoRa.Entities
{
    public class ServiceOrderDetail
    {
        public string ItemKeyId { get; set; }

        public string Description { get; set; }

        public decimal Quantity { get; set; }
    }
}
