using RalnoRa.Data;
using RalnoRa.Entities;

namespace RalnoRa.Utils
{
    public static class GlobalVars
    {
        private static XConfigBE globalXConfigBE;

        /// <summary>
        /// The folder of the store and of the files the program keeps, from the setting DataFolder.
        /// </summary>
        public static string DataFolder { get; set; }

        /// <summary>
        /// The stored configuration, read on first use; a new one is stored when there is none.
        /// </summary>
        public static XConfigBE GlobalXConfigBE
        {
            get
            {
                if (globalXConfigBE == null)
                {
                    XConfigProvider provider = new XConfigProvider();
                    globalXConfigBE = provider.Get();

                    if (globalXConfigBE == null)
                    {
                        globalXConfigBE = new XConfigBE();
                        provider.Save(globalXConfigBE, true);
                    }
                }

                return globalXConfigBE;
            }
        }
    }
}
