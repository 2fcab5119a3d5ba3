/*
 * Serves intervention records as JSON, keyed by Guid strings, along with lookup lists of status
 * names and type descriptions, filtered queries, merging of items into an intervention's detail
 * lines, and uploading, listing and downloading of files kept in a digital archive. Storage goes
 * through one InterventionProvider per controller. File actions locate the intervention's archive
 * subfolder with a DigitalArchiveIndexer whose Key is the intervention guid and whose FriendlyName
 * is its numeric Id, so uploads and listings reach the same folder. Successful writes call the
 * DataOperationsManager hooks. Several actions catch exceptions and return them as a 500 carrying
 * the exception message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using RalnoRa.Business;
using RalnoRa.Entities;
using PelnoRel.Models;

namespace PelnoRel.Controllers
{
    [Produces("application/json")]
    [Route("pelnorel/[controller]")]
    [ProducesResponseType(401)]
    public class InterventionController : Controller
    {
        RalnoRa.Data.InterventionProvider provider;
        
        public InterventionController()
        {
            provider = new RalnoRa.Data.InterventionProvider();
        }

        [HttpGet(Name = "GetAllInterventions")]
        [ProducesResponseType(typeof(IEnumerable<Intervention>), 200)]
        public IEnumerable<Intervention> Get()
        {
            // Unlike the other actions, this returns the provider's result directly, with no
            // Task.Run and no null check.
            return provider.GetAll();
        }

        [HttpGet("status", Name = "GetInterventionStatus")]
        [ProducesResponseType(typeof(IEnumerable<string>), 200)]
        public async Task<IActionResult> GetStatuses()
        {
            // A new provider is created on each call. Each InterventionStatus is reduced to its
            // Status text, so clients receive only names.
            RalnoRa.Data.SimpleObjectProvider<InterventionStatus> statusProvider = new RalnoRa.Data.SimpleObjectProvider<InterventionStatus>();

            List<string> statusList = await Task.Run(() =>
            {
                var statusClusterList = statusProvider.GetAll();
                return statusClusterList.Select(x => x.Status).ToList();
            });

            return Ok(statusList);
        }

        [HttpGet("type", Name = "GetInterventionTypes")]
        [ProducesResponseType(typeof(IEnumerable<string>), 200)]
        public async Task<IActionResult> GetTypes()
        {
            RalnoRa.Data.SimpleObjectProvider<InterventionType> typeProvider = new RalnoRa.Data.SimpleObjectProvider<InterventionType>();

            List<string> typesList = await Task.Run(() =>
            {
                var typesClusterList = typeProvider.GetAll();
                // Types are exposed by their Description text rather than as whole objects.
                return typesClusterList.Select(x => x.Description).ToList();
            });

            return Ok(typesList);
        }

        [HttpGet("filter", Name = "GetFilteredInterventions")]
        [ProducesResponseType(typeof(IEnumerable<Intervention>), 200)]
        [ProducesResponseType(400)]
        public async Task<IActionResult> GetFiltered([FromQuery(Name = "forUser")]int userId, [FromQuery(Name = "showConcludedOnly")]bool? concluded, [FromQuery(Name = "showExternalOnly")]bool? external)
        {
            // There are three cases. With only forUser set, GetAllForUser is used. If any value is
            // present, a criteria query runs. With none set, the result is 400. A missing forUser
            // binds to 0, which means no user filter: ?forUser=7 calls GetAllForUser(7), while
            // ?forUser=7&showConcludedOnly=true builds criteria with both user ids set to 7,
            // Concluded true and External null.
            if (userId != 0 && concluded == null && external == null)
            {
                List<Intervention> interventionList = await Task.Run(() =>
                {
                    return provider.GetAllForUser(userId);
                });

                return Ok(interventionList);
            }
            else if (userId != 0 || concluded != null || external != null)
            {
                List<Intervention> interventionList = await Task.Run(() =>
                {
                    InterventionSelectionCriteria criteria = new InterventionSelectionCriteria();

                    if (userId != 0)
                    {
                        // Both InitialUserId and FinalUserId get the same id. When forUser is 0,
                        // neither is set.
                        criteria.InitialUserId = userId;
                        criteria.FinalUserId = userId;
                    }

                    // The nullable flags are copied as they are, so a flag that was not given
                    // stays null in the criteria and is not turned into false.
                    criteria.Concluded = concluded;
                    criteria.External = external;

                    return provider.GetFiltered(criteria);
                });

                return Ok(interventionList);
            }
            else
                return BadRequest();
        }

        [HttpGet("{guid}", Name = "GetIntervention")]
        [ProducesResponseType(typeof(Intervention), 200)]
        [ProducesResponseType(404)]
        public async Task<IActionResult> Get(string guid)
        {
            Intervention intervention = await Task.Run(() =>
            {
                return provider.Get(guid);
            });

            // The 404 body echoes the requested guid.
            if (intervention == null)
                return NotFound(guid);

            return Ok(intervention);
        }

        [HttpPost(Name = "PostIntervention")]
        [ProducesResponseType(typeof(Intervention), 200)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Post([FromBody]Intervention value)
        {
            // result starts as the same object as value, so the new server-side Guid replaces any
            // guid the client sent. That Guid is later used to read back the saved record.
            Intervention result = value;
            result.Guid = Guid.NewGuid();

            try
            {
                result = await Task.Run(() =>
                {
                    if (provider.Save(value, true))
                    {
                        RalnoRa.Framework.DataOperationsManager.OnCreate(value);
                        return provider.Get(result.Guid);
                    }

                    return null;
                });
            }
            catch (Exception ex)
            {
                // Exceptions from Save, the OnCreate hook or the reread all end up here as a 500
                // carrying the exception message.
                return StatusCode(500, ex.Message);
            }

            if (result == null)
                return StatusCode(500, "Database returned null");

            return Ok(result);
        }

        [HttpPost("{interventionGuid}/item", Name = "PostInterventionItem")]
        [ProducesResponseType(typeof(IEnumerable<ServiceOrderDetail>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> PostItem(string interventionGuid, [FromBody]InterventionItem value)
        {
            if (interventionGuid == null || value == null)
                return BadRequest();

            IEnumerable<ServiceOrderDetail> data = null;

            try
            {
                data = await Task.Run(() =>
                {
                    // The intervention and its current detail lines are loaded. The detail lookup
                    // uses a temporary Intervention that carries only the parsed Guid. A malformed
                    // guid makes Guid.Parse throw, and the catch below turns that into a 500.
                    Intervention intervention = provider.Get(interventionGuid);
                    var detailList = provider.GetDocumentDetails(new Intervention() { Guid = Guid.Parse(interventionGuid) });

                    // Items are merged by ItemKeyId. If the item already has a detail line, the
                    // posted quantity is added to it, so an existing 2 plus a posted 3 gives 5.
                    // Otherwise InterventionDetailManager builds a new detail for the item and
                    // quantity, and that detail is appended.
                    var itemInDetailList = detailList.FirstOrDefault(d => d.ItemKeyId == value.ItemKeyId);
                    InterventionDetailManager idm = new InterventionDetailManager();
                    idm.CurrentIntervention = intervention;
                    if (itemInDetailList == null)
                    {
                        idm.SetItem(value.ItemKeyId);
                        idm.SetQuantity(value.Quantity);
                        detailList.Add(idm.CurrentDetail);
                    }
                    else
                        itemInDetailList.Quantity += value.Quantity;

                    // The whole list, including lines that did not change, is saved back for the
                    // intervention. It is then read again so the response shows the stored
                    // details.
                    provider.SaveDetailsForInterventionGuid(Guid.Parse(interventionGuid), detailList);

                    return provider.GetDocumentDetails(intervention);
                });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }

            if (data == null)
                return StatusCode(500, "Database returned null");

            return Ok(data);
        }

        [HttpPost("file", Name = "PostInterventionFile")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> PostFile([FromForm]string interventionGuid, IFormFile file)
        {
            if (string.IsNullOrEmpty(interventionGuid) || file == null)
                return BadRequest();

            // Backslashes are turned into forward slashes before GetFileName, so a client path
            // such as C:\docs\a.pdf becomes a.pdf even where Path only splits on '/'. Names that
            // are blank, "." or ".." after this step are rejected with 400.
            string fileName = Path.GetFileName((file.FileName ?? string.Empty).Replace('\\', '/'));
            if (string.IsNullOrWhiteSpace(fileName) || fileName == "." || fileName == "..")
                return BadRequest();

            MemoryStream documentStream = new MemoryStream();
            try
            {
                // A guid that does not parse throws here and leaves through the catch as a 500. A
                // well-formed guid with no matching intervention returns 404.
                var intervention = provider.Get(Guid.Parse(interventionGuid));
                if (intervention == null)
                    return NotFound(interventionGuid);

                await file.CopyToAsync(documentStream); // Gets the file that was sent.
                // The stream is rewound after the copy. Without this, the archive calls would
                // start reading at the end and find no data.
                documentStream.Position = 0;

                byte[] documentBinary = null;
                // JPEG and PNG uploads are passed to SavePicture as a stream. Any other content
                // type is buffered into a byte array and passed to SaveDocument. Both paths build
                // the same indexer and save into the same intervention subfolder.
                if (file.ContentType == "image/jpeg" || file.ContentType == "image/png")
                {
                    DigitalArchiveManager archiveManager = new DigitalArchiveManager();
                    DigitalArchiveIndexer indexer = new DigitalArchiveIndexer()
                    {
                        Key = interventionGuid,
                        FriendlyName = intervention.Id.ToString()
                    };
                    var directory = archiveManager.GetSubFolderBelongingToGeneric<Intervention>(indexer.FriendlyName, indexer);

                    archiveManager.SavePicture(fileName, documentStream, directory, false, "");
                }
                else
                {
                    documentBinary = documentStream.ToArray();
                    DigitalArchiveManager archiveManager = new DigitalArchiveManager();
                    DigitalArchiveIndexer indexer = new DigitalArchiveIndexer()
                    {
                        Key = interventionGuid,
                        FriendlyName = intervention.Id.ToString()
                    };
                    var directory = archiveManager.GetSubFolderBelongingToGeneric<Intervention>(indexer.FriendlyName, indexer);

                    archiveManager.SaveDocument(fileName, documentBinary, directory, false, "");
                }
                return Ok();
            }
            catch (Exception ex)
            {
                if (documentStream != null)
                    documentStream.Dispose();

                return StatusCode(500, ex.Message);
            }
        }

        [HttpGet("{interventionGuid}/file/{fileGuid}", Name = "GetInterventionFile")]
        [ProducesResponseType(typeof(string), 200)]
        [ProducesResponseType(204)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> GetFile(Guid interventionGuid, Guid fileGuid)
        {
            var manager = new DigitalArchiveManager();

            // Only fileGuid is used to find the file; interventionGuid takes no part in the
            // lookup. Missing metadata gives 404, and metadata whose content returns null gives
            // 204.
            DigitalArchive file = await Task.Run(() =>
            {
                return manager.Get(fileGuid);
            });

            if (file != null)
            {
                byte[] fileBinary = await Task.Run(() =>
                 {
                     return manager.GetContentFor(fileGuid);
                 });

                if (fileBinary != null)
                {
                    // The file bytes are sent as a Base64 string inside the JSON response rather
                    // than as a raw download.
                    return Ok(Convert.ToBase64String(fileBinary));
                }
                else
                {
                    return NoContent();
                }
            }
            else
                return NotFound();
        }

        [HttpGet("{interventionGuid}/file", Name = "ListInterventionFiles")]
        [ProducesResponseType(typeof(List<DigitalArchive>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> ListFiles(Guid interventionGuid)
        {
            var manager = new DigitalArchiveManager();

            // An empty guid returns 400 and an unknown intervention returns 404. An intervention
            // with no folder or no file list returns an empty list with 200.
            if (interventionGuid.Equals(Guid.Empty))
            {
                return BadRequest();
            }

            Intervention intervention = await Task.Run(() =>
            {
                return provider.Get(interventionGuid);
            });

            if (intervention == null)
            {
                return NotFound();
            }

            // The indexer is built just as in PostFile, so the listing reads the folder that
            // uploads write to.
            DigitalArchiveDirectory interventionDirectory = await Task.Run(() =>
            {
                var interventionIndexer = new DigitalArchiveIndexer
                {
                    Key = interventionGuid.ToString(),
                    FriendlyName = intervention.Id.ToString()
                };

                return manager.GetSubFolderBelongingToGeneric<Intervention>(interventionIndexer.FriendlyName, interventionIndexer);
            });

            if (interventionDirectory == null)
            {
                return Ok(new List<DigitalArchive>());
            }

            List<DigitalArchive> docs = await Task.Run(() =>
             {
                 return manager.ListFilesInDirectory(interventionDirectory);
             });

            if (docs == null)
            {
                return Ok(new List<DigitalArchive>());
            }

            return Ok(docs);
        }

        [HttpPut("{guid}", Name = "PutIntervention")]
        [ProducesResponseType(typeof(Intervention), 200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Put(string guid, [FromBody]Intervention value)
        {
            // The intervention must already exist, otherwise the result is 404. The route guid
            // then replaces any guid in the body, so the update always targets the route's record.
            if (provider.Get(Guid.Parse(guid)) == null)
                return NotFound(guid);

            value.Guid = Guid.Parse(guid);
            Intervention result = value;
            try
            {
                result = await Task.Run(() =>
                {
                    if (provider.Save(value, false))
                    {
                        RalnoRa.Framework.DataOperationsManager.OnUpdate(value);
                        return provider.Get(Guid.Parse(guid));
                    }

                    return null;
                });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }

            if (result == null)
                return StatusCode(500, "Database returned null");

            return Ok(result);
        }

        [HttpDelete("{guid}", Name = "DeleteIntervention")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> Delete(string guid)
        {
            Intervention data = null;

            try
            {
                data = await Task.Run(() =>
                {
                    // A missing record and a delete that returns false both yield null, and both
                    // are reported as 404. OnDelete runs only after Delete succeeds.
                    var row = provider.Get(guid);

                    if (row != null)
                    {
                        if (provider.Delete(row))
                        {
                            RalnoRa.Framework.DataOperationsManager.OnDelete(row);
                            return row;
                        }

                        return null;
                    }

                    return null;
                });
            }
            catch (Exception ex)
            {
                return StatusCode(500, ex.Message);
            }

            if (data == null)
                return NotFound(guid);

            return Ok();
        }
    }
}
