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
            // Every field is copied from static XDLicence values, and nothing depends on the
            // request or a data provider.
            var info = new LicenceInfo();

            info.Address = XDPeople.Utils.XDLicence.ClientAddress;
            info.City = XDPeople.Utils.XDLicence.ClientCity;
            info.ComercialName = XDPeople.Utils.XDLicence.ClientComercialName;
            info.Country = XDPeople.Utils.XDLicence.ClientCountry;
            info.EmailAddress = XDPeople.Utils.XDLicence.ClientEmail;
            info.FiscalName = XDPeople.Utils.XDLicence.ClientFiscalName;
            info.Number = XDPeople.Utils.XDLicence.Number;
            info.PhoneNumber = XDPeople.Utils.XDLicence.ClientPhoneNumber;
            info.PostalCode = XDPeople.Utils.XDLicence.ClientPostalCode;
            info.State = XDPeople.Utils.XDLicence.ClientState;
            info.VatNumber = XDPeople.Utils.XDLicence.ClientVat;

            return Ok(info);
        }
    }
}
