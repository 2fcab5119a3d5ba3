namespace PelnoRel.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using RalnoRa.Data;
    using RalnoRa.Entities;
    using RalnoRa.Framework;

    /// <summary>
    /// Tax API Controller
    /// </summary>
    [Route("pelnorel/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class TaxController : Controller
    {
        /// <summary>
        /// Tax provider instance
        /// </summary>
        private TaxProvider _provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="TaxController" /> class.
        /// </summary>
        public TaxController()
        {
            _provider = new TaxProvider();
        }

        /// <summary>
        /// Gets all Taxes from the data store
        /// </summary>
        /// <returns>The ActionResult with Taxes collection</returns>
        [HttpGet(Name = "GetAllTaxes")]
        [ProducesResponseType(typeof(IEnumerable<XConfigTaxesBE>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            List<XConfigTaxesBE> taxes = await Task.Run(() =>
            {
                return this._provider.GetAll();
            });

            if (taxes != null)
            {
                return this.Ok(taxes);
            }

            return this.StatusCode(500, "Database returned null");
        }
    }
}
