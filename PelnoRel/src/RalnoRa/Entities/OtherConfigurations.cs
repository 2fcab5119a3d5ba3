/*
 * Extra settings; the price table priority list starts as an empty list.
 */
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    public class OtherConfigurations
    {
        public List<PriceTablePriorities> PriceTablePrioritiesList { get; set; } = new List<PriceTablePriorities>();
    }
}
