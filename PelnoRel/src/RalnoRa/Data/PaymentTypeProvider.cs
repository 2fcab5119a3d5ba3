/*
 * Stores payment types as JSON rows in the store, keyed by Id.
 */
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class PaymentTypeProvider : SimpleObjectProvider<PaymentTypeBE>
    {
        public PaymentTypeProvider() : base(type => type.Id)
        {
        }
    }
}
