/*
 * A warehouse with a numeric Id, which is its store key, and a name.
 */
namespace RalnoRa.Entities
{
    public class WarehouseBE
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
