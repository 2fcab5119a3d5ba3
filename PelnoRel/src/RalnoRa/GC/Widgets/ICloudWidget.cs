using System.Collections.Generic;

namespace RalnoRa.GC.Widgets
{
    public interface ICloudWidget
    {
        Dictionary<string, string> ParametersValues { get; }

        void SetParameters(Dictionary<string, string> values);

        /// <summary>
        /// Makes the widget's html anew from its template and parameters.
        /// </summary>
        void Refresh();
    }
}
