/*
 * Stores warehouses keyed by Id and suggests the next Id: one above the highest, 1 when none.
 */
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class WarehouseProvider : SimpleObjectProvider<WarehouseBE>
    {
        public WarehouseProvider() : base(warehouse => warehouse.Id)
        {
        }

        public int GetNextSugestedId()
        {
            return NextId(warehouse => warehouse.Id);
        }
    }
}
