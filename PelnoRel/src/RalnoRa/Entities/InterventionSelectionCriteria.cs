/*
 * Intervention filters: an inclusive user id range and two flags; null means no filter.
 */
namespace RalnoRa.Entities
{
    public class InterventionSelectionCriteria
    {
        public int? InitialUserId { get; set; }

        public int? FinalUserId { get; set; }

        public bool? Concluded { get; set; }

        public bool? External { get; set; }
    }
}
