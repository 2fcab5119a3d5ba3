/*
 * Exposes JSON create, read, update and delete actions for equipment records under the route
 * pelnorel/equipment, passing all storage work to one provider held by the controller. Each action
 * runs its provider call through Task.Run and turns null or false results into 400, 404 or 500
 * responses. After a successful create, update or delete, the matching DataOperationsManager hook
 * is called, and create and update read the record back so the response shows what was stored.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using RalnoRa.Entities;

namespace PelnoRel.Controllers
{
    [Produces("application/json")]
    [Route("pelnorel/[controller]")]
    [ProducesResponseType(401)]
    public class EquipmentController : Controller
    {
        /// <summary>
        /// Built in the constructor, so each controller instance has its own provider. ASP.NET Core
        /// creates a controller per request by default, so providers are not shared between
        /// requests.
        /// </summary>
        RalnoRa.Data.EquipmentProvider provider;
        
        public EquipmentController()
        {
            provider = new RalnoRa.Data.EquipmentProvider();
        }

        [HttpGet(Name = "GetAllEquipments")]
        [ProducesResponseType(typeof(IEnumerable<Equipment>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            // A null list is reported as a 500 rather than an empty 200, so clients can tell a
            // failed read from a table with no rows.
            IEnumerable<Equipment> data = await Task.Run(() =>
            {
                return provider.GetAll();
            });

            if (data != null)
                return Ok(data);

            return StatusCode(500, "Database returned null");
        }

        [HttpGet("{id}", Name = "GetEquipment")]
        [ProducesResponseType(typeof(Equipment), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get(int id)
        {
            // Ids of zero or below are rejected before the provider is queried, so GET
            // pelnorel/equipment/0 returns 400, not 404.
            if (id <= 0)
                return BadRequest();

            Equipment data = await Task.Run(() =>
            {
                return provider.Get(id);
            });

            if (data == null)
                return NotFound();

            return Ok(data);
        }

        [HttpPost(Name = "PostEquipment")]
        [ProducesResponseType(typeof(Equipment), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Post([FromBody]Equipment value)
        {
            if (value == null)
                return BadRequest();

            // The server picks the id and overwrites any Id the client sent. The record is later
            // read back by this same id.
            value.Id = provider.GetNextFreeId();

            Equipment data = await Task.Run(() =>
            {
                // Save gets true here and false in Put. OnCreate runs only when Save reports
                // success, and the reread result becomes the response body.
                if (provider.Save(value, true))
                {
                    RalnoRa.Framework.DataOperationsManager.OnCreate(value);
                    return provider.Get(value.Id);
                }

                return null;
            });

            if (data != null)
                return Ok(data);

            return StatusCode(500, "Database returned null");
        }

        [HttpPut("{id}", Name = "PutEquipment")]
        [ProducesResponseType(typeof(Equipment), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Put(int id, [FromBody]Equipment value)
        {
            // The body must carry the same id as the route: PUT pelnorel/equipment/5 with a body
            // Id of 6 returns 400 before anything is saved.
            if (value == null || value.Id != id)
                return BadRequest();

            Equipment data = await Task.Run(() =>
            {
                if (provider.Save(value, false))
                {
                    RalnoRa.Framework.DataOperationsManager.OnUpdate(value);
                    return provider.Get(id);
                }

                return null;
            });

            if (data != null)
                return Ok(data);

            return StatusCode(500, "Database returned null");
        }

        [HttpDelete("{id}", Name = "DeleteEquipment")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Delete(int id)
        {
            if (id <= 0)
                return BadRequest();

            // The record is loaded first so a missing id gives 404 instead of a failed delete. The
            // loaded entity is the one passed to both Delete and OnDelete.
            Equipment data = await Task.Run(() =>
            {
                return provider.Get(id);
            });

            if (data == null)
                return NotFound();
            else if (provider.Delete(data))
                RalnoRa.Framework.DataOperationsManager.OnDelete(data);
            else
                return StatusCode(500, "Database did not delete");
            
            return Ok();
        }
    }
}
