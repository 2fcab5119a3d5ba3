/*
 * Serves items and per-warehouse item stock as JSON under pelnorel/item by passing each request to
 * an ItemProvider or, for stock, to a new ItemStockProvider. Each action runs the blocking
 * provider work inside Task.Run, then turns a null result into 404 or 500 and anything else into
 * 200. Create, update and delete call the matching DataOperationsManager hook only after the
 * provider reports success. Create and update then read the item back, so the response shows what
 * was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using RalnoRa.Entities;
using RalnoRa.Data;
using RalnoRa.Framework;
using PelnoRel.Models;

namespace PelnoRel.Controllers
{
    [Route("pelnorel/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class ItemController : Controller
    {
        // Constructor
        private ItemProvider provider;
        /// <summary>
        /// The provider is created here rather than injected, so each controller instance, and so
        /// each request, uses its own ItemProvider.
        /// </summary>
        public ItemController()
        {
            provider = new ItemProvider();
        }

        // GET: /<controller>/
        [HttpGet(Name = "GetAllItems")]
        [ProducesResponseType(typeof(IEnumerable<ItemBE>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            List<ItemBE> result = null;

            // A null list is treated as a data-layer failure and becomes 500, while an empty list
            // is still returned with 200.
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

        // GET: pelnorel/<controller>/stock/{warehouseId}
        [HttpGet("stock/{warehouseId}", Name = "GetAllItemStockForWarehouse")]
        [ProducesResponseType(typeof(IEnumerable<SimpleItemStock>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> GetAllItemStockForWarehouse(int warehouseId)
        {
            ItemStockProvider itemStockProvider = new ItemStockProvider();
            IEnumerable<SimpleItemStock> result = null;

            // Only GetAllForWarehouse runs inside Task.Run. Select is deferred, so each
            // SimpleItemStock is built when the response is serialized. Only the Values are
            // projected, and the keys are dropped.
            result = await Task.Run(() =>
            {
                return itemStockProvider.GetAllForWarehouse(warehouseId).Values.Select(itemStock => new SimpleItemStock(itemStock));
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

        // GET: pelnorel/<controller>/stock/{warehouseId}/{keyId}
        [HttpGet("stock/{warehouseId}/{keyId}", Name = "GetItemStockForWarehouse")]
        [ProducesResponseType(typeof(SimpleItemStock), 200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> GetItemStockForWarehouse(int warehouseId, string keyId)
        {
            ItemStockProvider itemStockProvider = new ItemStockProvider();
            SimpleItemStock result = null;

            result = await Task.Run(() =>
            {
                // A missing stock record for this key and warehouse pair comes back null and gives
                // 404 rather than 500.
                var itemStock = itemStockProvider.Get(keyId, warehouseId);
                return itemStock == null ? null : new SimpleItemStock(itemStock);
            });

            if (result != null)
            {
                return Ok(result);
            }
            else
            {
                return NotFound();
            }
        }

        // GET: pelnorel/<controller>/{keyId}
        [HttpGet("{keyId}", Name = "GetItem")]
        [ProducesResponseType(typeof(ItemBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get(String keyId)
        {
            // An empty key is rejected with 400 before the provider is called; a key that matches
            // nothing gives 404.
            if (String.IsNullOrEmpty(keyId))
            {
                return BadRequest();
            }

            ItemBE result = null;

            result = await Task.Run(() =>
            {
                return provider.Get(keyId);
            });

            if (result == null)
            {
                return NotFound();
            }

            return Ok(result);
        }

        // POST: pelnorel/<controller>
        [HttpPost(Name = "PostItem")]
        [ProducesResponseType(typeof(ItemBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Post([FromBody]ItemBE value)
        {
            if (value == null)
            {
                return BadRequest();
            }

            // A supplied KeyId is kept unless VerifyItemKeyId returns true for it, in which case
            // GetNewSugestedKeyId replaces it; a null KeyId also gets a suggested key. For
            // example, a body with KeyId null is saved under the suggested key, and the response
            // shows that key.
            if (value.KeyId != null)
            {
                if (provider.VerifyItemKeyId(value.KeyId))
                {
                    value.KeyId = provider.GetNewSugestedKeyId();
                }
            }
            else
            {
                value.KeyId = provider.GetNewSugestedKeyId();
            }

            ItemBE result = await Task.Run(() =>
            {
                // Save with true here and false in Put; the item is read back by its final KeyId,
                // which may differ from the posted one. A failed save returns null and becomes
                // 500.
                if (provider.Save(value, true))
                {
                    DataOperationsManager.OnCreate(value);

                    return provider.Get(value.KeyId);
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

        // PUT: pelnorel/<controller>/{keyId}
        [HttpPut("{keyId}", Name = "PutItem")]
        [ProducesResponseType(typeof(ItemBE), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Put(String keyId, [FromBody]ItemBE value)
        {
            // The route key must equal the body's KeyId, so PUT .../A1 with body KeyId A2 gives
            // 400 and the item's key cannot change here.
            if (value == null || value.KeyId != keyId)
            {
                return BadRequest();
            }

            ItemBE result = await Task.Run(() =>
            {
                if (provider.Save(value, false))
                {
                    DataOperationsManager.OnUpdate(value);

                    // The route key is used for the read-back, and the check above has made it
                    // equal to value.KeyId.
                    return provider.Get(keyId);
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

        // DELETE: pelnorel/<controller>/{keyId}
        [HttpDelete("{keyId}", Name = "DeleteItem")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Delete(String keyId)
        {
            if (String.IsNullOrEmpty(keyId))
            {
                return BadRequest();
            }

            // The item is loaded first so that a missing key gives 404 before any delete is tried,
            // and Delete and OnDelete receive the full entity. Delete itself runs on the request
            // thread, not in Task.Run.
            ItemBE value = await Task.Run(() =>
            {
                return provider.Get(keyId);
            });

            if (value == null)
            {
                return NotFound();
            }

            // OnDelete runs only when Delete reports success; else the response is 500.
            if (provider.Delete(value))
            {
                DataOperationsManager.OnDelete(value);
            }
            else
            {
                return StatusCode(500, "Database did not delete");
            }

            return Ok();
        }
    }
}
