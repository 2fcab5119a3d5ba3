using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace RalnoRa.Utils.Localization
{
    public static class Language
    {
        /// <summary>
        /// The text for that id from the data folder's language.json ({"id": "text"}), else the id itself.
        /// </summary>
        public static string Translate(int id)
        {
            string file = Path.Combine(GlobalVars.DataFolder, "language.json");
            Dictionary<string, string> texts = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();

            return texts.TryGetValue(id.ToString(), out string text) ? text : id.ToString();
        }
    }
}
