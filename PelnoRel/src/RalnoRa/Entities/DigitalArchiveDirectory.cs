/*
 * An archive folder; its Key joins a type name and an indexer key.
 */
namespace RalnoRa.Entities
{
    public class DigitalArchiveDirectory
    {
        public string Key { get; set; }

        public string Name { get; set; }
    }
}
