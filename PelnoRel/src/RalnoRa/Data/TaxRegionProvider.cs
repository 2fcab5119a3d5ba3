/*
 * Stores tax regions as JSON rows in the store, keyed by Id.
 */
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class TaxRegionProvider : SimpleObjectProvider<XConfigRegionBE>
    {
        public TaxRegionProvider() : base(region => region.Id)
        {
        }
    }
}
