/*
 * Returns the licence holder's details as JSON by copying static values from
 * RalnoRa.Utils.XDLicence into a new LicenceInfo on each request. Nothing is cached between calls,
 * so each response reflects the XDLicence values at that moment.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using PelnoRel.Models;

namespace PelnoRel.Controllers
{    
    /// <summary>
    /// This controller is routed under api/ rather than pelnorel/ like the others, so the endpoint
    /// is api/licence/info.
    /// </summary>
    [Route("api/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class LicenceController : Controller
    {
        [HttpGet("info", Name = "GetLicenceInfo")]
        [ProducesResponseType(typeof(LicenceInfo), 200)]
        [ProducesResponseType(500)]
        public async System.Threading.Tasks.Task<IActionResult> Get()
        {
            var info = new LicenceInfo();

            // Each LicenceInfo property is filled from one XDLicence property; Number is the only
            // one not read from a Client-prefixed member.
            info.Address = RalnoRa.Utils.XDLicence.ClientAddress;
            info.City = RalnoRa.Utils.XDLicence.ClientCity;
            info.ComercialName = RalnoRa.Utils.XDLicence.ClientComercialName;
            info.Country = RalnoRa.Utils.XDLicence.ClientCountry;
            info.EmailAddress = RalnoRa.Utils.XDLicence.ClientEmail;
            info.FiscalName = RalnoRa.Utils.XDLicence.ClientFiscalName;
            info.Number = RalnoRa.Utils.XDLicence.Number;
            info.PhoneNumber = RalnoRa.Utils.XDLicence.ClientPhoneNumber;
            info.PostalCode = RalnoRa.Utils.XDLicence.ClientPostalCode;
            info.State = RalnoRa.Utils.XDLicence.ClientState;
            info.VatNumber = RalnoRa.Utils.XDLicence.ClientVat;

            return Ok(info);
        }
    }
}
