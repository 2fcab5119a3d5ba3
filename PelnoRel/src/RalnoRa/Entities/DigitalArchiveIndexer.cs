/*
 * Names one entity's archive folder by Key, with a display name.
 */
namespace RalnoRa.Entities
{
    public class DigitalArchiveIndexer
    {
        public string Key { get; set; }

        public string FriendlyName { get; set; }
    }
}
