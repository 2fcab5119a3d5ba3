/*
 * Stores item groups keyed by Id and suggests one above the highest stored Id, 1 when none.
 */
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class ItemGroupProvider : SimpleObjectProvider<ItemGroupBE>
    {
        public ItemGroupProvider() : base(group => group.Id)
        {
        }

        public int GetNextSugestedId()
        {
            return NextId(group => group.Id);
        }
    }
}
