using RalnoRa.Entities;

namespace RalnoRa.Data
{
    public class XConfigProvider : SimpleObjectProvider<XConfigBE>
    {
        public XConfigProvider() : base(config => 1)
        {
        }

        /// <summary>
        /// The one configuration stored, or null.
        /// </summary>
        public XConfigBE Get()
        {
            return Get(1);
        }
    }
}
