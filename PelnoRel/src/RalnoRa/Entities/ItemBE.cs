/*
 * An item stored under its text KeyId, with a description.
 */
namespace RalnoRa.Entities
{
    public class ItemBE
    {
        public string KeyId { get; set; }

        public string Description { get; set; }
    }
}
