/*
 * Exposes create, read, update and delete endpoints for warehouses under pelnorel/Warehouse, each
 * delegating to a WarehouseProvider made with the controller. Provider calls run through Task.Run,
 * except GetNextSugestedId and Delete, which run on the request thread. Provider results are
 * mapped to HTTP codes: a null single read gives 404, while a null list or a failed write gives
 * 500. Successful writes are then reported to DataOperationsManager: create and update pass the
 * entity that was sent, and delete passes the entity read before deleting.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.Framework;

namespace PelnoRel.Controllers
{
    /// <summary>
    /// Warehouse controller returns information to the clients about the Warehouses
    /// </summary>
    [Route("pelnorel/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class WarehouseController : Controller
    {
        /// <summary>
        /// ASP.NET Core creates a controller per request by default, so each request gets its own
        /// provider.
        /// </summary>
        private WarehouseProvider provider;

        public WarehouseController()
        {
            provider = new WarehouseProvider();
        }

		/// <summary>
        /// Returns all Warehouses 
        /// </summary>
        /// <remarks>
        /// Warehouse strucure as follow:
        /// 
        /// {
        ///     "Id" : -2147483648, 
        ///     "Name" : "string" 
        /// }
        /// 
        /// </remarks>
        [HttpGet(Name = "GetAllWarehouses")]
        [ProducesResponseType(typeof(IEnumerable<WarehouseBE>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            // A null sequence from GetAll becomes a 500, while an empty one still returns 200 with
            // an empty JSON array.
            IEnumerable<WarehouseBE> items = await Task.Run(() => provider.GetAll());

            if (items != null)
            {
                return Ok(items);
            }
            return StatusCode(StatusCodes.Status500InternalServerError, "Database returned null");
        }

        /// <summary>
        /// Returns Warehouse 
        /// </summary>
        /// <remarks>
        /// Warehouse strucure as follow:
        /// 
        /// {
        ///     "Id" : -2147483648, 
        ///     "Name" : "string" 
        /// }
        /// 
        /// </remarks>
        [HttpGet("{id}", Name = "GetWarehouse")]
        [ProducesResponseType(typeof(WarehouseBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get(int id)
        {
            // Ids of zero or below get 400 before the provider is called; for example, GET .../0
            // gives 400, and GET .../5 with no stored warehouse gives 404.
            if (id <= 0)
            {
                return BadRequest();
            }

            WarehouseBE warehouse = await Task.Run(() => provider.Get(id));

            if (warehouse == null)
            {
                return NotFound();
            }

            return Ok(warehouse);
        }

		/// <summary>
        /// Creates a Warehouse
        /// </summary>
        /// <param name="value">The Warehouse object to create</param>
        /// <remarks>
        /// Warehouse strucure as follow:
        /// 
        /// {
        ///     "Id" : -2147483648, 
        ///     "Name" : "string" 
        /// }
        /// 
        /// </remarks>
        [HttpPost(Name = "PostWarehouse")]
        [ProducesResponseType(typeof(WarehouseBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Post([FromBody]WarehouseBE value)
        {
            if (value == null)
            {
                return BadRequest();
            }

            // Any Id sent in the body is overwritten with the provider's suggested Id before
            // saving, so the client's value is ignored.
            value.Id = provider.GetNextSugestedId();
            WarehouseBE warehouse = await Task.Run(() =>
            {
                // Post passes true to Save and Put passes false. OnCreate runs only after Save
                // succeeds, and the response is what provider.Get returns for the new Id, not the
                // posted object.
                if (provider.Save(value, true))
                {
                    DataOperationsManager.OnCreate(value);
                    return provider.Get(value.Id);
                }
                return null;
            });

            // Null means either Save failed or the re-read found nothing; both cases give the same
            // 500 message.
            if (warehouse != null)
            {
                return Ok(warehouse);
            }
            return StatusCode(StatusCodes.Status500InternalServerError, "Database returned null");
        }

		/// <summary>
        /// Updates a Warehouse
        /// </summary>
        /// <param name="id">The Warehouse Id</param>
        /// <param name="value">The Warehouse object to update</param>
        /// <remarks>
        /// Warehouse strucure as follow:
        /// 
        /// {
        ///     "Id" : -2147483648, 
        ///     "Name" : "string" 
        /// }
        /// 
        /// </remarks>
        [HttpPut("{id}", Name = "PutWarehouse")]
        [ProducesResponseType(typeof(WarehouseBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Put(int id, [FromBody]WarehouseBE value)
        {
            // The route id must equal the body Id; for example, PUT .../3 with a body Id of 4
            // gives 400.
            if (value == null || value.Id != id)
            {
                return BadRequest();
            }

            WarehouseBE warehouse = await Task.Run(() =>
            {
                // OnUpdate runs only after a successful Save, and the response is re-read by the
                // route id.
                if (provider.Save(value, false))
                {
                    DataOperationsManager.OnUpdate(value);
                    return provider.Get(id);
                }
                return null;
            });

            if (warehouse != null)
            {                
                return Ok(warehouse);
            }
            return StatusCode(StatusCodes.Status500InternalServerError, "Database returned null");
        }

		/// <summary>
        /// Deletes a Warehouse
        /// </summary>
        /// <param name="id">The Warehouse Id</param>
        /// <remarks>
        /// Warehouse strucure as follow:
        /// 
        /// {
        ///     "Id" : -2147483648, 
        ///     "Name" : "string" 
        /// }
        /// 
        /// </remarks>
        [HttpDelete("{id}", Name = "DeleteWarehouse")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Delete(int id)
        {
            if (id <= 0)
            {
                return BadRequest();
            }

            // Loading first means a missing id gives 404, and Delete and OnDelete get the stored
            // entity rather than one sent by the client.
            WarehouseBE warehouse = await Task.Run(() => provider.Get(id));

            if (warehouse == null)
            {
                return NotFound();
            }
            else 
            {
                // A false result returns 500 and skips OnDelete.
                if (provider.Delete(warehouse))
                {
                    DataOperationsManager.OnDelete(warehouse);
                }
                else
                {
                    return StatusCode(500, "Database did not delete");
                }
            }

            // Success returns 200 with no body.
            return Ok();
        }
    }
}
