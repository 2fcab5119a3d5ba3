/*
 * Stores tax settings as JSON rows in the store, keyed by Id.
 */
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class TaxProvider : SimpleObjectProvider<XConfigTaxesBE>
    {
        public TaxProvider() : base(tax => tax.Id)
        {
        }
    }
}
