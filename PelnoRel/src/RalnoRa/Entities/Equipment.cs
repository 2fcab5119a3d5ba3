/*
 * A piece of equipment: a numeric Id, its store key, and a description.
 */
namespace RalnoRa.Entities
{
    public class Equipment
    {
        public int Id { get; set; }

        public string Description { get; set; }
    }
}
