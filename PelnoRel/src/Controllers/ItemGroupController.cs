/*
 * Serves item groups as JSON under pelnorel/itemgroup and passes each request to an
 * ItemGroupProvider created with the controller. Groups are addressed by an integer Id: reads and
 * deletes reject negative ids with 400 and turn a missing group into 404. Create and update save
 * through the provider and fire the DataOperationsManager hook only on success. They then read the
 * group back by Id for the response, and any failed save becomes 500.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using RalnoRa.Entities;
using RalnoRa.Data;
using RalnoRa.Framework;

namespace PelnoRel.Controllers
{
    [Route("pelnorel/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class ItemGroupController : Controller
    {
        // Constructor
        private ItemGroupProvider provider;
        public ItemGroupController()
        {
            // The provider is created per controller instance rather than injected.
            provider = new ItemGroupProvider();
        }

        // GET: /<controller>/
        [HttpGet(Name = "GetAllItemGroups")]
        [ProducesResponseType(typeof(IEnumerable<ItemGroupBE>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            List<ItemGroupBE> result = null;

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

        // GET: pelnorel/<controller>/{id}
        [HttpGet("{id}", Name = "GetItemGroup")]
        [ProducesResponseType(typeof(ItemGroupBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get(int id)
        {
            // Only negative ids are rejected: -1 gives 400, while 0 is passed on to the provider.
            if (id < 0)
            {
                return BadRequest();
            }

            ItemGroupBE result = null;

            result = await Task.Run(() =>
            {
                return provider.Get(id);
            });

            if (result == null)
            {
                return NotFound();
            }

            return Ok(result);
        }

        // POST: pelnorel/<controller>
        [HttpPost(Name = "PostItemGroup")]
        [ProducesResponseType(typeof(ItemGroupBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Post([FromBody]ItemGroupBE value)
        {
            if (value == null)
            {
                return BadRequest();
            }

            // An Id above 0 is kept only if Get finds no group with it; an Id already in use, or
            // one that is 0 or negative, is replaced by GetNextSugestedId. For example, Id 7 with
            // group 7 stored becomes the suggested Id, Id 7 with none stored stays 7, and Id -1
            // becomes the suggested Id.
            if (value.Id > 0)
            {
                if (provider.Get(value.Id) != null)
                {
                    value.Id = provider.GetNextSugestedId();
                }
            }
            else
            {
                value.Id = provider.GetNextSugestedId();
            }

            ItemGroupBE result = await Task.Run(() =>
            {
                // Save with true marks a create; the group is read back by its final Id, which may
                // not be the posted one.
                if (provider.Save(value, true))
                {
                    DataOperationsManager.OnCreate(value);

                    return provider.Get(value.Id);
                }
                else
                {
                    return null;
                }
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

        // PUT: pelnorel/<controller>/{id}
        [HttpPut("{id}", Name = "PutItemGroup")]
        [ProducesResponseType(typeof(ItemGroupBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Put(int id, [FromBody]ItemGroupBE value)
        {
            // The route id must equal the body Id, so PUT .../3 with body Id 4 gives 400.
            if (value == null || value.Id != id)
            {
                return BadRequest();
            }

            ItemGroupBE result = await Task.Run(() =>
            {
                // Save with false marks an update; a failed save returns null, which becomes 500,
                // and OnUpdate is skipped.
                if (provider.Save(value, false))
                {
                    DataOperationsManager.OnUpdate(value);

                    return provider.Get(id);
                }
                else
                {
                    return null;
                }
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

        // DELETE: pelnorel/<controller>/{id}
        [HttpDelete("{id}", Name = "DeleteItemGroup")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Delete(int id)
        {
            // Uses the same bound as the single read: -1 gives 400 and 0 is looked up.
            if (id < 0)
            {
                return BadRequest();
            }

            // The group is loaded first so that Delete and OnDelete receive the full entity rather
            // than just the id.
            ItemGroupBE value = await Task.Run(() =>
            {
                return provider.Get(id);
            });

            if (value == null)
            {
                return NotFound();
            }
            else
            {
                // A missing group gives 404, and OnDelete runs only when Delete reports success; else the response is 500.
                if (provider.Delete(value))
                {
                    DataOperationsManager.OnDelete(value);
                }
                else
                {
                    return StatusCode(500, "Database did not delete");
                }
            }

            return Ok();
        }
    }
}
