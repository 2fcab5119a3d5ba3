/*
 * Issues a token for posted login details through the injected AccountService at POST jwt/token,
 * which can be called without authentication.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PelnoRel.Models;
using PelnoRel.Services;

namespace PelnoRel.Controllers
{    
    [ApiController]
    [Route("[controller]")]
    [Produces("application/json")]
    public class JWTController : Controller
    {
        private readonly AccountService _accountService;

        public JWTController(AccountService accountService)
        {
            _accountService = accountService;
        }

        [AllowAnonymous]
        [HttpPost("token")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(401)]
        public IActionResult Login(Login login)
        {
            var token = _accountService.Login(login);
            // AccountService returns null for rejected credentials, which becomes 401; otherwise
            // the token itself is the 200 body.
            if (token == null)
            {
                return Unauthorized();
            }

            return Ok(token);
        }
    }
}
