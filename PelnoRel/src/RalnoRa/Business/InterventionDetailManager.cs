using RalnoRa.Data;
using RalnoRa.Entities;

namespace RalnoRa.Business
{
    /// <summary>
    /// Builds a detail line of an intervention.
    /// </summary>
    public class InterventionDetailManager
    {
        public Intervention CurrentIntervention { get; set; }

        public ServiceOrderDetail CurrentDetail { get; private set; }

        /// <summary>
        /// Starts a new detail for that item, with the item's description.
        /// </summary>
        public void SetItem(string keyId)
        {
            ItemBE item = new ItemProvider().Get(keyId);
            CurrentDetail = new ServiceOrderDetail { ItemKeyId = keyId, Description = item == null ? null : item.Description };
        }

        public void SetQuantity(decimal quantity)
        {
            CurrentDetail.Quantity = quantity;
        }
    }
}
