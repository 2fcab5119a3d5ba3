using System.Linq;
using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class ItemProvider : SimpleObjectProvider<ItemBE>
    {
        public ItemProvider() : base(item => item.KeyId)
        {
        }

        /// <summary>
        /// True when an item is stored under that key.
        /// </summary>
        public bool VerifyItemKeyId(string keyId)
        {
            return Get(keyId) != null;
        }

        /// <summary>
        /// One above the highest numeric key; keys that are not numbers are passed over.
        /// </summary>
        public string GetNewSugestedKeyId()
        {
            return (GetAll().Select(item => long.TryParse(item.KeyId, out long key) ? key : 0).DefaultIfEmpty(0).Max() + 1).ToString();
        }
    }
}
