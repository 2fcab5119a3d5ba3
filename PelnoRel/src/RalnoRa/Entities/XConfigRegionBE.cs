/*
 * A tax region with a numeric Id and a description.
 */
namespace RalnoRa.Entities
{
    public class XConfigRegionBE
    {
        public int Id { get; set; }

        public string Description { get; set; }
    }
}
