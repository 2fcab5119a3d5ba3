/*
 * A payment type with a numeric Id and a description.
 */
namespace RalnoRa.Entities
{
    public class PaymentTypeBE
    {
        public int Id { get; set; }

        public string Description { get; set; }
    }
}
