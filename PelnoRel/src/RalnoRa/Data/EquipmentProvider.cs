/*
 * Stores equipment keyed by Id; the next free Id is one above the highest stored, 1 when none.
 */
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class EquipmentProvider : SimpleObjectProvider<Equipment>
    {
        public EquipmentProvider() : base(equipment => equipment.Id)
        {
        }

        public int GetNextFreeId()
        {
            return NextId(equipment => equipment.Id);
        }
    }
}
