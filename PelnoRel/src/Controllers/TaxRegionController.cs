namespace PelnoRel.Controllers
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using RalnoRa.Data;
    using RalnoRa.Entities;
    using RalnoRa.Framework;

    /// <summary>
    /// TaxRegion API Controller
    /// </summary>
    [Route("pelnorel/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class TaxRegionController : Controller
    {
        /// <summary>
        /// TaxRegion provider instance
        /// </summary>
        private TaxRegionProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaxRegionController" /> class.
        /// </summary>
        public TaxRegionController()
        {
            this.provider = new TaxRegionProvider();
        }

        /// <summary>
        /// Gets all TaxRegions from the data store
        /// </summary>
        /// <returns>The ActionResult with TaxRegions collection</returns>
        [HttpGet(Name = "GetAllTaxRegions")]
        [ProducesResponseType(typeof(IEnumerable<XConfigRegionBE>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            IEnumerable<XConfigRegionBE> taxRegions = await Task.Run(() =>
            {
                return this.provider.GetAll();
            });

            if (taxRegions != null)
            {
                return this.Ok(taxRegions);
            }

            return this.StatusCode(500, "Database returned null");
        }
    }
}
