using System;
using System.Collections.Generic;
using System.IO;
using RalnoRa.Utils;

namespace RalnoRa.GC.Widgets
{
    /// <summary>
    /// A dashboard widget: its html is made from the template file named FileName, in the data folder's widgets/.
    /// </summary>
    public class CloudWidget : ICloudWidget
    {
        public string Guid { get; set; }

        public string Name { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// The parameters, stored with their default values.
        /// </summary>
        public Dictionary<string, string> ParametersValues { get; set; }

        public string Html { get; set; }

        public void SetParameters(Dictionary<string, string> values)
        {
            ParametersValues = values;
        }

        /// <summary>
        /// Each {Key} of the template is replaced by the value of that parameter.
        /// </summary>
        public void Refresh()
        {
            string html = File.ReadAllText(Path.Combine(GlobalVars.DataFolder, "widgets", FileName));

            foreach (KeyValuePair<string, string> parameter in ParametersValues)
            {
                html = html.Replace("{" + parameter.Key + "}", parameter.Value, StringComparison.InvariantCultureIgnoreCase);
            }

            Html = html;
        }
    }
}
