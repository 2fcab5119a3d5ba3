/*
 * Holds an intervention status as a single text value.
 */
namespace RalnoRa.Entities
{
    public class InterventionStatus
    {
        public string Status { get; set; }
    }
}
