/*
 * Stores payment modes as JSON rows in the store, keyed by Id.
 */
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class PaymentModeProvider : SimpleObjectProvider<PaymentModeBE>
    {
        public PaymentModeProvider() : base(mode => mode.Id)
        {
        }
    }
}
