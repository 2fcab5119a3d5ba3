/*
 * Serves HTTP endpoints under pelnorel/user that list, read, create, update and delete users,
 * return a user's photo and check a name and password pair. Every action that reads or writes runs
 * its synchronous provider call inside Task.Run, then maps a null result to 404 or 500. Create,
 * update and delete call the matching DataOperationsManager hook only after the provider reports
 * success. Create and update then read the user back, so the response shows what the store holds
 * rather than the request body.
 */
namespace PelnoRel.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using RalnoRa.Business;
    using RalnoRa.Data;
    using RalnoRa.Entities;
    using RalnoRa.Framework;
    using RalnoRa.Utils;

    /// <summary>
    /// System User API Controller
    /// </summary>
    [Route("pelnorel/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class UserController : Controller
    {
        /// <summary>
        /// SystemUser provider instance
        /// </summary>
        private UserProvider provider;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserController" /> class.
        /// </summary>
        public UserController()
        {
            // Each controller instance builds its own provider, and all actions of that instance
            // share it.
            this.provider = new UserProvider();
        }

        /// <summary>
        /// Gets all Users from the data store
        /// </summary>
        /// <returns>The ActionResult with Users collection</returns>
        [HttpGet(Name = "GetAllUsers")]
        [ProducesResponseType(typeof(IEnumerable<UserBE>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            // Task.Run runs the provider call on a thread pool thread so the action can await it.
            IEnumerable<UserBE> users = await Task.Run(() =>
            {
                return this.provider.GetAll();
            });

            if (users != null)
            {
                return this.Ok(users);
            }

            // A null list from the provider is treated as a store failure and answered with 500,
            // not with an empty list.
            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Gets all Active Users from the data store
        /// </summary>
        /// <returns>The ActionResult with Users collection</returns>
        [HttpGet("active", Name = "GetActiveUsers")]
        [ProducesResponseType(typeof(IEnumerable<UserBE>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> GetActiveUsers()
        {
            IEnumerable<UserBE> users = await Task.Run(() =>
            {
                // Same flow as Get, but the "active" route is served by GetAllForLogin instead of
                // GetAll.
                return this.provider.GetAllForLogin();
            });

            if (users != null)
            {
                return this.Ok(users);
            }

            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Gets a User instance, searched by id
        /// </summary>
        /// <param name="id">Primary key parameter</param>
        /// <returns>The ActionResult with SystemUser object</returns>
        [HttpGet("{id}", Name = "GetUser")]
        [ProducesResponseType(typeof(UserBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get(int id)
        {
            // Ids of zero or below are rejected with 400 before the store is queried.
            if (id <= 0)
            {
                return this.BadRequest();
            }

            UserBE user = await Task.Run(() =>
            {
                return this.provider.Get(id);
            });

            if (user == null)
            {
                return this.NotFound();
            }

            return this.Ok(user);
        }

        /// <summary>
        /// Gets a User photo, searched by id
        /// </summary>
        /// <param name="id">Primary key parameter</param>
        /// <returns>The ActionResult with the photo as a base64 string</returns>
        [HttpGet("{id}/photo", Name = "GetUserPhoto")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> GetPhoto(int id)
        {
            if (id <= 0)
            {
                return this.BadRequest();
            }

            UserBE entity = await Task.Run(() =>
            {
                return this.provider.Get(id);
            });

            if (entity == null)
            {
                return this.NotFound();
            }

            // The photo is looked up by the user's PictureId. An unknown user gives 404, while a
            // user whose image stream is null or empty gives 204.
            System.IO.MemoryStream ms = await Task.Run(() =>
            {
                return PictureResourceManager.GetImageStream(entity.PictureId);
            });

            if (ms == null || ms.Length <= 0)
            {
                return this.NoContent();
            }

            // ToArray copies the whole buffer whatever the stream position is. The bytes are sent
            // as a base64 JSON string, so for example 3 bytes become 4 characters.
            return this.Ok(Convert.ToBase64String(ms.ToArray()));
        }

        /// <summary>
        /// Creates a User
        /// </summary>
        /// <param name="value">The object to add in request body</param>
        /// <returns>The ActionResult with SystemUser object</returns>
        [HttpPost(Name = "PostUser")]
        [ProducesResponseType(typeof(UserBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Post([FromBody]UserBE value)
        {
            if (value == null)
            {
                return this.BadRequest();
            }

            // Any Id sent by the client is overwritten with the next free id, computed before the
            // save.
            value.Id = this.provider.GetNextFreeUserIdInt();

            UserBE user = await Task.Run(() =>
            {
                // Save is called with true here and with false in Put. OnCreate runs only after a
                // successful save. If the read-back then returns null, the caller still gets 500
                // even though the row was written.
                if (this.provider.Save(value, true))
                {
                    DataOperationsManager.OnCreate(value);
                    return this.provider.Get(value.Id);
                }

                return null;
            });

            if (user != null)
            {    
                return this.Ok(user);
            }

            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Updates a User instance, searched by id
        /// </summary>
        /// <param name="id">Primary key parameter</param>
        /// <param name="value">The object to add in request body</param>
        /// <returns>The ActionResult with SystemUser object</returns>
        [HttpPut("{id}", Name = "PutUser")]
        [ProducesResponseType(typeof(UserBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Put(int id, [FromBody]UserBE value)
        {
            // The body's Id must equal the route id, or the request gets 400. Existence is not
            // checked first, so a Save that returns false gives 500 rather than 404.
            if (value == null || value.Id != id)
            {
                return this.BadRequest();
            }

            UserBE user = await Task.Run(() =>
            {
                if (this.provider.Save(value, false))
                {
                    DataOperationsManager.OnUpdate(value);
                    return this.provider.Get(id);
                }

                return null;
            });

            if (user != null)
            {    
                return this.Ok(user);
            }

            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Deletes a User instance, searched by id
        /// </summary>
        /// <param name="id">Primary key parameter</param>
        /// <returns>The ActionResult</returns>
        [HttpDelete("{id}", Name = "DeleteUser")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Delete(int id)
        {
            if (id <= 0)
            {
                return this.BadRequest();
            }

            UserBE user = await Task.Run(() =>
            {
                return this.provider.Get(id);
            });

            // The user is fetched first so a missing id gives 404. OnDelete is raised only when
            // Delete returns true, and a false result gives 500.
            if (user == null)
            {
                return this.NotFound();
            }
            else if (this.provider.Delete(user))
            {
                DataOperationsManager.OnDelete(user);
            }
            else
            {
                return this.StatusCode(500, "Database did not delete");
            }

            return this.Ok();
        }

        /// <summary>
        /// Validates if the user has access to the system
        /// </summary>
        /// <param name="authValue">The authorization string value</param>
        /// <returns>The ActionResult</returns>
        [HttpPost("authentication/{authValue}", Name = "Validate")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Validate(string authValue)
        {
            // Every malformed input below gets this same 400 message, so the reply does not show
            // which check failed.
            if (authValue == null)
            {
                return this.StatusCode(400, "Invalid User or Password");
            }

            string[] authValueTuple;
            try
            {
                // The route value must be base64 of UTF-8 "name:password". Split stops at the
                // first colon, so "bob:a:b" gives name "bob" and password "a:b". Invalid base64
                // throws FormatException, which is turned into 400.
                authValueTuple = Encoding.UTF8.GetString(Convert.FromBase64String(authValue)).Split(":", 2);
            }
            catch (FormatException)
            {
                return this.StatusCode(400, "Invalid User or Password");
            }

            // A decoded value without any colon yields one element and is rejected.
            if (authValueTuple.Length < 2)
            {
                return this.StatusCode(400, "Invalid User or Password");
            }

            UserBE foundUser = await Task.Run(() =>
            {
                // The string overload of Get looks the user up by the name part.
                return this.provider.Get(authValueTuple[0]);
            });

            if (foundUser == null)
            {
                return this.NotFound();
            }
            else if (string.IsNullOrWhiteSpace(foundUser.Password))
            {
                // When the stored password is blank or whitespace, the answer is true only if the
                // supplied password is also blank or whitespace.
                return this.Ok(string.IsNullOrWhiteSpace(authValueTuple[1]));
            }

            // Otherwise the strings must match exactly. Both true and false are sent with 200,
            // while an unknown name gives 404.
            return this.Ok(foundUser.Password.Equals(authValueTuple[1]));
        }
    }
}
