/*
 * An item group with a numeric Id and a description.
 */
namespace RalnoRa.Entities
{
    public class ItemGroupBE
    {
        public int Id { get; set; }

        public string Description { get; set; }
    }
}
