/*
 * Lists every payment mode as JSON at GET pelnorel/paymentmode, read through a PaymentModeProvider
 * that the controller creates for itself. The provider call runs inside Task.Run. A null result
 * becomes 500, and any non-null sequence, including an empty one, is returned with 200.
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
    public class PaymentModeController : Controller
    {
        // Constructor
        private PaymentModeProvider provider;
        /// <summary>
        /// Each controller instance builds its own provider instead of receiving one through
        /// dependency injection.
        /// </summary>
        public PaymentModeController()
        {
            provider = new PaymentModeProvider();
        }

        // GET: /<controller>/
        [HttpGet(Name = "GetAllPaymentModes")]
        [ProducesResponseType(typeof(IEnumerable<PaymentModeBE>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            IEnumerable<PaymentModeBE> result = null;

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
