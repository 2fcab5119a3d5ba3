namespace PelnoRel.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using RalnoRa.Business;
    using RalnoRa.Data;
    using RalnoRa.Entities;
    using RalnoRa.Framework;
    using RalnoRa.Utils;
    using RalnoRa.Utils.Localization;

    /// <summary>
    /// PriceTable API Controller
    /// </summary>
    [Route("pelnorel/[controller]")]
    [Produces("application/json")]
    [ProducesResponseType(401)]
    public class PriceTableController : Controller
    {
        /// <summary>
        /// Price Table provider instance
        /// </summary>
        private PriceTableProvider priceTableProvider;

        /// <summary>
        /// Price Table Item provider instance
        /// </summary>
        private PriceTableItemProvider priceTableItemProvider;

        /// <summary>
        /// Price Table manager instance
        /// </summary>
        private PriceTableManager priceTableManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="PriceTableController" /> class.
        /// </summary>
        public PriceTableController()
        {
            this.priceTableProvider = new PriceTableProvider();
            this.priceTableItemProvider = new PriceTableItemProvider();
            this.priceTableManager = new PriceTableManager();
        }

        /// <summary>
        /// Gets all Price Tables from the data store
        /// </summary>
        /// <returns>The ActionResult with PriceTable collection</returns>
        [HttpGet(Name = "GetAllPriceTables")]
        [ProducesResponseType(typeof(IEnumerable<PriceTable>), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get()
        {
            List<PriceTable> priceTables = await Task.Run(() =>
            {
                var list = this.priceTableProvider.GetAll();
                list.ForEach(x => x.Items = this.priceTableItemProvider.GetAllFromPriceTable(x.Id));

                return list;
            });

            if (priceTables != null)
            {
                return this.Ok(priceTables);
            }

            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Gets a Price Table instance, searched by id
        /// </summary>
        /// <param name="keyId">Primary key parameter</param>
        /// <returns>The ActionResult with PriceTable object</returns>
        [HttpGet("{keyId}", Name = "GetPriceTable")]
        [ProducesResponseType(typeof(PriceTable), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Get(string keyId)
        {
            int id = 0;
            if (string.IsNullOrEmpty(keyId) || int.TryParse(keyId, out id) == false)
            {
                return this.BadRequest();
            }

            PriceTable priceTable = await Task.Run(() =>
            {
                var entity = this.priceTableProvider.Get(id);
                if (entity != null)
                {
                    entity.Items = this.priceTableItemProvider.GetAllFromPriceTable(entity.Id);
                }

                return entity;
            });

            if (priceTable == null)
            {
                return this.NotFound();
            }

            return this.Ok(priceTable);
        }

        /// <summary>
        /// Gets a Price Table instance, searched by sync guid
        /// </summary>
        /// <param name="syncGuid">The sync guid parameter</param>
        /// <returns>The ActionResult with PriceTable object</returns>
        [HttpGet("guid/{syncGuid}", Name = "GetPriceTableBySyncGuid")]
        [ProducesResponseType(typeof(PriceTable), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> GetBySyncGuid(Guid syncGuid)
        {
            PriceTable priceTable = await Task.Run(() =>
            {
                var entity = this.priceTableProvider.Get(syncGuid);
                if (entity != null)
                {
                    entity.Items = this.priceTableItemProvider.GetAllFromPriceTable(entity.Id);
                }

                return entity;
            });

            if (priceTable == null)
            {
                return this.NotFound();
            }

            return this.Ok(priceTable);
        }

        /// <summary>
        /// Creates a Price Table
        /// </summary>
        /// <param name="value">The object to add in request body</param>
        /// <returns>The ActionResult with PriceTable object</returns>
        [HttpPost(Name = "PostPriceTable")]
        [ProducesResponseType(typeof(PriceTable), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(409)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Post([FromBody]PriceTable value)
        {
            if (value == null)
            {
                return this.BadRequest();
            }

            if (this.priceTableProvider.VerifyPriceTableSyncGuid(value.SyncGuid))
            {
                return this.StatusCode(409, $"PriceTable with SyncGuid {value.SyncGuid} already exists");
            }
            else if (value.Id < 6 || this.priceTableProvider.VerifyPriceTableId(value.Id))
            {
                value.Id = this.priceTableProvider.GetNextId();
            }

            PriceTable priceTable = await Task.Run(() =>
            {
                if (this.priceTableManager.Save(value, true))
                {
                    DataOperationsManager.OnCreate(value);
                    return this.priceTableProvider.Get(value.Id);
                }

                return null;
            });

            if (priceTable != null)
            {    
                return this.Ok(priceTable);
            }

            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Creates a Priority Price Table
        /// </summary>
        /// <param name="value">The object to add in request body</param>
        /// <returns>The ActionResult with PriceTable object</returns>
        [HttpPost("priority", Name = "PostPriorityPriceTable")]
        [ProducesResponseType(typeof(PriceTable), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(409)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> AddPriorityPriceTable([FromBody]PriceTable value)
        {
            if (value == null)
            {
                return this.BadRequest();
            }

            if (this.priceTableProvider.VerifyPriceTableSyncGuid(value.SyncGuid))
            {
                return this.StatusCode(409, $"PriceTable with SyncGuid {value.SyncGuid} already exists");
            }
            else if (value.Id < 6 || this.priceTableProvider.VerifyPriceTableId(value.Id))
            {
                value.Id = this.priceTableProvider.GetNextId();
            }

            PriceTable priceTable = await Task.Run(() =>
            {
                if (this.priceTableManager.Save(value, true))
                {
                    DataOperationsManager.OnCreate(value);
                    var entity = this.priceTableProvider.Get(value.Id);
                    this.SetMaximumPriority(entity);
                    return entity;
                }

                return null;
            });

            if (priceTable != null)
            {    
                return this.Ok(priceTable);
            }

            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Updates a Price Table instance, searched by id
        /// </summary>
        /// <param name="keyId">Primary key parameter</param>
        /// <param name="value">The object to add in request body</param>
        /// <returns>The ActionResult with PriceTable object</returns>
        [HttpPut("{keyId}", Name = "PutPriceTable")]
        [ProducesResponseType(typeof(PriceTable), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Put(string keyId, [FromBody]PriceTable value)
        {
            int id = 0;
            if (value == null || value.Id.ToString() != keyId || int.TryParse(keyId, out id) == false)
            {
                return this.BadRequest();
            }

            PriceTable priceTable = await Task.Run(() =>
            {
                if (this.priceTableManager.Save(value, false))
                {
                    DataOperationsManager.OnUpdate(value);
                    return this.priceTableProvider.Get(id);
                }

                return null;
            });

            if (priceTable != null)
            {    
                return this.Ok(priceTable);
            }

            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Updates a Price Table instance, searched by sync guid
        /// </summary>
        /// <param name="syncGuid">The sync guid parameter</param>
        /// <param name="value">The object to add in request body</param>
        /// <returns>The ActionResult with PriceTable object</returns>
        [HttpPut("guid/{syncGuid}", Name = "PutPriceTableBySyncGuid")]
        [ProducesResponseType(typeof(PriceTable), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Put(Guid syncGuid, [FromBody]PriceTable value)
        {
            if (value == null || value.SyncGuid != syncGuid)
            {
                return this.BadRequest();
            }

            if (this.priceTableProvider.VerifyPriceTableSyncGuid(syncGuid) == false)
            {
                return this.NotFound();
            }

            PriceTable priceTable = await Task.Run(() =>
            {
                // Here, it replaces the value.Id property from the updated entity to the one with the sync guid from the database. 
                // This is made because, the value.Id property is not passed in the client side.
                value.Id = this.priceTableProvider.GetId(value.SyncGuid);
                if (this.priceTableManager.Save(value, false))
                {
                    DataOperationsManager.OnUpdate(value);
                    return this.priceTableProvider.Get(syncGuid);
                }

                return null;
            });

            if (priceTable != null)
            {    
                return this.Ok(priceTable);
            }

            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Updates a priority Price Table instance, searched by sync guid
        /// </summary>
        /// <param name="syncGuid">The sync guid parameter</param>
        /// <param name="value">The object to add in request body</param>
        /// <returns>The ActionResult with PriceTable object</returns>
        [HttpPut("priority/{syncGuid}", Name = "PutPriorityPriceTableBySyncGuid")]
        [ProducesResponseType(typeof(PriceTable), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> UpdatePriorityPriceTable(Guid syncGuid, [FromBody]PriceTable value)
        {
            if (value == null || value.SyncGuid != syncGuid)
            {
                return this.BadRequest();
            }

            if (this.priceTableProvider.VerifyPriceTableSyncGuid(syncGuid) == false)
            {
                return this.NotFound();
            }

            PriceTable priceTable = await Task.Run(() =>
            {
                // Here, it replaces the value.Id property from the updated entity to the one with the sync guid from the database. 
                // This is made because, the value.Id property is not passed in the client side.
                value.Id = this.priceTableProvider.GetId(value.SyncGuid);
                if (this.priceTableManager.Save(value, false))
                {
                    DataOperationsManager.OnUpdate(value);
                    var entity = this.priceTableProvider.Get(value.Id);
                    this.SetMaximumPriority(entity);
                    return entity;
                }

                return null;
            });

            if (priceTable != null)
            {    
                return this.Ok(priceTable);
            }

            return this.StatusCode(500, "Database returned null");
        }

        /// <summary>
        /// Deletes a Price Table instance, searched by id
        /// </summary>
        /// <param name="keyId">Primary key parameter</param>
        /// <returns>The ActionResult</returns>
        [HttpDelete("{keyId}", Name = "DeletePriceTable")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Delete(string keyId)
        {
            int id = 0;
            if (string.IsNullOrEmpty(keyId) || int.TryParse(keyId, out id) == false)
            {
                return this.BadRequest();
            }

            PriceTable priceTable = await Task.Run(() =>
            {
                return this.priceTableProvider.Get(id);
            });

            if (priceTable == null)
            {
                return this.NotFound();
            }
            else if (this.priceTableProvider.Delete(priceTable))
            {
                DataOperationsManager.OnDelete(priceTable);
            }
            else
            {
                return this.StatusCode(500, "Database did not delete");
            }

            return this.Ok();
        }

        /// <summary>
        /// Deletes a Price Table instance, searched by sync guid
        /// </summary>
        /// <param name="syncGuid">The sync guid parameter</param>
        /// <returns>The ActionResult</returns>
        [HttpDelete("guid/{syncGuid}", Name = "DeletePriceTableBySyncGuid")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> DeleteBySyncGuid(Guid syncGuid)
        {
            PriceTable priceTable = await Task.Run(() =>
            {
                return this.priceTableProvider.Get(syncGuid);
            });

            if (priceTable == null)
            {
                return this.NotFound();
            }
            else if (this.priceTableProvider.Delete(priceTable))
            {
                DataOperationsManager.OnDelete(priceTable);
            }
            else
            {
                return this.StatusCode(500, "Database did not delete");
            }

            return this.Ok();
        }

        private void SetMaximumPriority(PriceTable priceTable)
        {
            var priorityList = GlobalVars.GlobalXConfigBE.OtherConfigurations.PriceTablePrioritiesList;
            var priority = priorityList.FirstOrDefault(pt => pt.PriceLineId.Equals(priceTable.Id));
            if (priority != null)
            {
                priorityList.Remove(priority);
            }
            else
            {
                priority = new PriceTablePriorities
                {
                    PriceLineId = priceTable.Id,
                    DescriptionHolder = priceTable.Description,
                    StartDate = priceTable.StartDate,
                    EndDate = priceTable.EndDate
                };
            }

            priorityList.Insert(0, priority);

            var provider = new XConfigProvider();
            provider.Save(GlobalVars.GlobalXConfigBE, false);
            DataOperationsManager.OnUpdate(GlobalVars.GlobalXConfigBE);

            var titleLocalization = Language.Translate(40731);
            var messageLocalization = Language.Translate(40732);
            MessageDispatcher.Notify(titleLocalization, messageLocalization, MessageImage.Information, NotificationTarget.Network);
        }
    }
}
