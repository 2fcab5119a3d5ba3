/*
 * Turns a username and password into a signed token: Login checks them against the first user row
 * of that name, then signs a token carrying only the user's name with an HMAC-SHA256 key made from
 * the Jwt:Key setting.
 */
using System.Linq;
using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using PelnoRel.Models;
using RalnoRa.Data;
using RalnoRa.Entities;

namespace PelnoRel.Services
{
    public class AccountService
    {
        private readonly IConfiguration _configuration;

        public AccountService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        /// <summary>
        /// A signed token for an active user of that name whose password matches (a blank stored password
        /// matches only a blank one), else null.
        /// </summary>
        public string Login(Login login)
        {
            // Names are matched exactly, case included.
            UserBE user = new UserProvider().GetAllForLogin().FirstOrDefault(u => u.Name == login.Username);

            // A stored password that is null, empty or white space accepts a given password only
            // if it is also blank, such as ""; any other stored password needs an exact match, so
            // "pw" against "pw" passes and "pw" against "nope" fails.
            if (user == null || (string.IsNullOrWhiteSpace(user.Password) ? !string.IsNullOrWhiteSpace(login.Password) : user.Password != login.Password))
            {
                return null;
            }

            var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_configuration["Jwt:Key"]));

            return new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
            {
                Subject = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, user.Name) }),
                SigningCredentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256)
            });
        }
    }
}
