/*
 * Pairs a price line id and a text with a start and end date.
 */
using System;

namespace RalnoRa.Entities
{
    public class PriceTablePriorities
    {
        public int PriceLineId { get; set; }

        public string DescriptionHolder { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
