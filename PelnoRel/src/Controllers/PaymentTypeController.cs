/*
 * Lists every payment type as JSON at GET pelnorel/paymenttype, read through a PaymentTypeProvider
 * that the controller creates for itself. The blocking GetAll call runs inside Task.Run. A null
 * result is reported as 500, and any non-null sequence, even an empty one, is returned with 200.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using RalnoRa.Data;
using RalnoRa.Entities;

namespace PelnoRel.Controllers
{
    [Route("pelnorel/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class PaymentTypeController : Controller
    {
        // Constructor
        private PaymentTypeProvider provider;
        /// <summary>
        /// The provider is built per controller instance rather than injected.
        /// </summary>
        public PaymentTypeController()
        {
            provider = new PaymentTypeProvider();
        }

        // GET: /<controller>/
        [HttpGet(Name = "GetAllPaymentTypes")]
        [ProducesResponseType(typeof(IEnumerable<PaymentTypeBE>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            IEnumerable<PaymentTypeBE> result = null;

            result = await Task.Run(() =>
            {
                return provider.GetAll();
            });

            if (result != null)
            {
                return Ok(result);
            }
            else
            {
                return StatusCode(500, "Database returned null");
            }
        }
    }
}
