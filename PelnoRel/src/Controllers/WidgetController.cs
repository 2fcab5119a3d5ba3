using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Widgets;

namespace PelnoRel.Controllers
{
    /// <summary>
    /// Widget controller returns information to the clients about the Widgets
    /// </summary>
    [Route("pelnorel/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class WidgetController : Controller
    {
        private CloudDashboardService provider = null;


        public WidgetController()
        {
            provider = new CloudDashboardService();
        }

        /// <summary>
        /// Return widget with generated html
        /// </summary>
        /// <param name="guid">The guid for the required widget</param>
        /// <param name="parameters">An object as base64 that contains all the parameters needed for generating the widget html.</param>       
        /// <remarks>
        /// Widget strucure as follow:
        /// 
        /// {
        ///     CloudWidgetTypeBE CloudWidgetType;
        ///     string FileName;
        ///     int bayingInterval;
        ///     string Guid;
        ///     Type Type;
        ///     int Id;
        ///     string Object;
        ///     bool IsDefault;
        ///     string Name;
        ///     string Parameters;
        /// }
        /// 
        /// </remarks>
        [HttpGet("{guid}", Name = "GetWidget")]
        [ProducesResponseType(typeof(ICloudWidget), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get(string guid, [FromQuery(Name = "withParameters")]string parameters)
        {
            if (string.IsNullOrEmpty(guid) || string.IsNullOrEmpty(parameters))
            {
                return BadRequest();
            }

            ICloudWidget widget = null;
            var widgetTask = Task.Run(() =>
            {
                ICloudWidget w = provider.GetWidget(guid);
                if (w != null)
                {
                    var base64EncodedBytes = Convert.FromBase64String(parameters);
                    string json = Encoding.UTF8.GetString(base64EncodedBytes);

                    Dictionary<string, string> values = new Dictionary<string, string>(JsonConvert.DeserializeObject<Dictionary<string, string>>(json), StringComparer.InvariantCultureIgnoreCase);

                    if (w.ParametersValues != null && w.ParametersValues.Count > 0)
                    {
                        foreach (KeyValuePair<String, String> kv in w.ParametersValues)
                        {
                            if (!values.ContainsKey(kv.Key))
                            {
                                values.Add(kv.Key, kv.Value);
                            }
                        }
                    }

                    w.SetParameters(values);
                    w.Refresh();
                }

                return w;
            });
            try
            {
                widget = await widgetTask;
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException || ex is ArgumentException)
            {
                // withParameters is not base64 of a JSON object, or names a parameter twice.
                return BadRequest();
            }

            if (widget == null)
            {
                return NotFound();
            }
            
            return Ok(widget);
        }
    }
}
