/*
 * A payment mode with a numeric Id and a description.
 */
namespace RalnoRa.Entities
{
    public class PaymentModeBE
    {
        public int Id { get; set; }

        public string Description { get; set; }
    }
}
