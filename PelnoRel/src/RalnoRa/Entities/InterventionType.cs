/*
 * Holds the description text of an intervention type.
 */
namespace RalnoRa.Entities
{
    public class InterventionType
    {
        public string Description { get; set; }
    }
}
