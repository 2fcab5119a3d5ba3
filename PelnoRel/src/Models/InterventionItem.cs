/*
 * Pairs an item key with a decimal quantity.
 */
namespace PelnoRel.Models
{
    public class InterventionItem
    {
        public string ItemKeyId { get; set; }

        public decimal Quantity { get; set; }
    }
}
