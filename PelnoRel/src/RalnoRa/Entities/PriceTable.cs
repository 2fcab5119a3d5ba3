/*
 * A price table with its date range. The store keys it by Id, SyncGuid also finds it, and its
 * Items are stored apart.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    public class PriceTable
    {
        public int Id { get; set; }

        public Guid SyncGuid { get; set; }

        public string Description { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public List<PriceTableItem> Items { get; set; }
    }
}
