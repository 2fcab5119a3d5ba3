/*
 * Drives the PelnoRel program end to end through an in-memory test server. PelnoRelFixture sets
 * process environment variables for a fresh temp data folder, the licence VAT and the fake B2B
 * address before the factory first builds the program. Each PelnoRelTests instance signs in as
 * Admin with a blank password and sends all later requests with that token. Send turns an object
 * into JSON or passes given content through and parses any non-empty reply, while Seed writes rows
 * straight into the store so routes can be tested against data they did not create. All tests of
 * the class share one program and data folder, so rows a test leaves are seen by the others.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PelnoRel.Clients;
using RalnoRa.Data;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The program as it starts, on a data folder of its own, with the B2B service of FakeServices.
    /// </summary>
    public class PelnoRelFixture
    {
        public PelnoRelFixture()
        {
            // Each fixture gets its own uniquely named folder under the temp path.
            DataFolder = Directory.CreateTempSubdirectory("pelnorel").FullName;
            Environment.SetEnvironmentVariable("DataFolder", DataFolder);
            // The environment variable source of configuration reads a double underscore as the
            // section separator, so this becomes the setting Licence:ClientVat.
            Environment.SetEnvironmentVariable("Licence__ClientVat", "123456789");
            // Reading FakeServices.Url here starts the fake services if nothing has yet.
            Environment.SetEnvironmentVariable("B2B__BaseUrl", FakeServices.Url + "/");
            Factory = new WebApplicationFactory<PelnoRel.Program>();
        }

        public string DataFolder { get; }

        public WebApplicationFactory<PelnoRel.Program> Factory { get; }
    }

    /// <summary>
    /// xUnit builds one PelnoRelFixture for the class and a new PelnoRelTests for each test, so the
    /// constructor's sign-in runs once per test.
    /// </summary>
    public class PelnoRelTests : IClassFixture<PelnoRelFixture>
    {
        private readonly PelnoRelFixture fixture;

        private readonly HttpClient client;

        public PelnoRelTests(PelnoRelFixture fixture)
        {
            this.fixture = fixture;
            client = fixture.Factory.CreateClient();
            // The token comes back as a plain JSON string; .Result blocks the constructor until
            // the sign-in reply has arrived.
            string token = SignIn("Admin", "").Result.Body.Value<string>();
            // As a default header the token goes with every request this client sends, including
            // later calls to SignIn.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        private Task<(HttpStatusCode Status, JToken Body)> SignIn(string username, string password)
        {
            return Send(HttpMethod.Post, "/JWT/token", new { Username = username, Password = password });
        }

        private async Task<(HttpStatusCode Status, JToken Body)> Send(HttpMethod method, string url, object body = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
            {
                // Content that is already HttpContent, such as the multipart uploads, is sent as
                // it is; anything else is serialized by Newtonsoft.Json into a UTF-8 JSON body.
                request.Content = body as HttpContent ?? new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }

            var response = await client.SendAsync(request);
            string text = await response.Content.ReadAsStringAsync();
            // An empty reply gives a null Body instead of a parse error, as for the photo route's
            // 204; a non-empty reply that is not JSON makes JToken.Parse throw.
            return (response.StatusCode, text.Length == 0 ? null : JToken.Parse(text));
        }

        /// <summary>
        /// Stores a row as one would by hand with sqlite3.
        /// </summary>
        private static void Seed(string type, object key, object entity)
        {
            // The key goes in as text, so the number 1 and the string "1" give the same key, and
            // the entity is stored as Newtonsoft JSON with its property names as written.
            Store.Execute("INSERT OR REPLACE INTO Entity (Type, Key, Data) VALUES ($type, $key, $data)", type, key.ToString(), JsonConvert.SerializeObject(entity));
        }

        [Fact]
        public async Task SignInChecksThePasswordAndEveryOtherRouteNeedsTheToken()
        {
            // This client has no Authorization header, so both routes answer 401.
            var anonymous = fixture.Factory.CreateClient();
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("/pelnorel/item")).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await anonymous.GetAsync("/api/licence/info")).StatusCode);

            await Send(HttpMethod.Post, "/pelnorel/user", new { Name = "Rita", Password = "pw", Active = true });
            // Gone is inactive and has a blank password, so its refusal below can only come from
            // being inactive.
            await Send(HttpMethod.Post, "/pelnorel/user", new { Name = "Gone", Password = "", Active = false });

            Assert.Equal(HttpStatusCode.OK, (await SignIn("Rita", "pw")).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, (await SignIn("Rita", "nope")).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, (await SignIn("Nobody", "")).Status);
            Assert.Equal(HttpStatusCode.Unauthorized, (await SignIn("Gone", "")).Status);
            // The constructor signs Admin in with a blank password, so Admin's stored password is
            // blank and any non-blank one is refused.
            Assert.Equal(HttpStatusCode.Unauthorized, (await SignIn("Admin", "anything")).Status);
        }

        [Fact]
        public async Task LicenceInfoComesFromTheSettings()
        {
            var info = await Send(HttpMethod.Get, "/api/licence/info");

            Assert.Equal(HttpStatusCode.OK, info.Status);
            // The value set through Licence__ClientVat in the fixture reaches the VatNumber field.
            Assert.Equal("123456789", (string)info.Body["VatNumber"]);
        }

        /// <summary>
        /// Each route is paired with the stored type it lists; expecting a single row assumes no
        /// other test stores rows of these types.
        /// </summary>
        [Theory]
        [InlineData("paymentmode", "PaymentModeBE")]
        [InlineData("paymenttype", "PaymentTypeBE")]
        [InlineData("tax", "XConfigTaxesBE")]
        [InlineData("taxregion", "XConfigRegionBE")]
        public async Task ListsGiveTheStoredRows(string route, string type)
        {
            Seed(type, 1, new { Id = 1, Description = "stored " + type });

            var list = await Send(HttpMethod.Get, "/pelnorel/" + route);

            Assert.Equal("stored " + type, (string)list.Body.Single()["Description"]);
        }

        [Fact]
        public async Task ItemsAreCreatedWithAFreeKeyUpdatedAndDeleted()
        {
            // Posted without a KeyId, the item gets one from the program, which must parse as a
            // number for the next check.
            string first = (string)(await Send(HttpMethod.Post, "/pelnorel/item", new { Description = "Bolt" })).Body["KeyId"];
            // A key already taken is not overwritten: the new item gets the next number, so a
            // first key of "7" makes the second "8".
            string second = (string)(await Send(HttpMethod.Post, "/pelnorel/item", new { KeyId = first, Description = "Nut" })).Body["KeyId"];
            Assert.Equal(int.Parse(first) + 1, int.Parse(second));
            // A free key, even a non-numeric one, is kept as posted.
            Assert.Equal("A-1", (string)(await Send(HttpMethod.Post, "/pelnorel/item", new { KeyId = "A-1", Description = "Washer" })).Body["KeyId"]);

            // A PUT whose body key differs from the route key is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Put, "/pelnorel/item/" + first, new { KeyId = second })).Status);
            Assert.Equal("Bolt M8", (string)(await Send(HttpMethod.Put, "/pelnorel/item/" + first, new { KeyId = first, Description = "Bolt M8" })).Body["Description"]);
            Assert.Equal("Bolt M8", (string)(await Send(HttpMethod.Get, "/pelnorel/item/" + first)).Body["Description"]);
            Assert.Contains((await Send(HttpMethod.Get, "/pelnorel/item")).Body, item => (string)item["KeyId"] == "A-1");

            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, "/pelnorel/item/" + second)).Status);
            // Deleting a key that is gone gives 404, and reading it does too.
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Delete, "/pelnorel/item/" + second)).Status);
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "/pelnorel/item/" + second)).Status);
        }

        [Fact]
        public async Task StockIsReadPerWarehouseAndItem()
        {
            // Stock rows are stored under "warehouse/item" keys; S2 exists only in warehouse 41.
            Seed("ItemStock", "40/S1", new { ItemKeyId = "S1", WarehouseId = 40, Quantity = 12.5 });
            Seed("ItemStock", "41/S2", new { ItemKeyId = "S2", WarehouseId = 41, Quantity = 3 });

            var list = await Send(HttpMethod.Get, "/pelnorel/item/stock/40");
            Assert.Equal("S1", (string)list.Body.Single()["ItemKeyId"]);
            Assert.Equal(12.5m, (decimal)(await Send(HttpMethod.Get, "/pelnorel/item/stock/40/S1")).Body["Quantity"]);
            // S2 is not in warehouse 40, so the per-warehouse read gives 404 rather than another
            // warehouse's row.
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "/pelnorel/item/stock/40/S2")).Status);
        }

        /// <summary>
        /// keepsAFreeId tells whether a posted Id that is free is kept: item groups keep it,
        /// warehouses and equipment take the next Id anyway.
        /// </summary>
        [Theory]
        [InlineData("itemgroup", "Description", true)]
        [InlineData("warehouse", "Name", false)]
        [InlineData("equipment", "Description", false)]
        public async Task GroupsWarehousesAndEquipmentTakeTheNextIdAndKeepTheirRules(string route, string field, bool keepsAFreeId)
        {
            string url = "/pelnorel/" + route;
            int first = (int)(await Send(HttpMethod.Post, url, new JObject { [field] = "first" })).Body["Id"];
            int second = (int)(await Send(HttpMethod.Post, url, new JObject { ["Id"] = first, [field] = "second" })).Body["Id"];
            Assert.Equal(first + 1, second);
            // With first = 1, second is 2 because Id 1 was taken; this post asks for 901, which
            // item groups return as 901 and the other two replace with 3.
            int free = (int)(await Send(HttpMethod.Post, url, new JObject { ["Id"] = 900 + first, [field] = "third" })).Body["Id"];
            Assert.Equal(keepsAFreeId ? 900 + first : second + 1, free);

            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Put, url + "/" + first, new JObject { ["Id"] = second })).Status);
            Assert.Equal("changed", (string)(await Send(HttpMethod.Put, url + "/" + first, new JObject { ["Id"] = first, [field] = "changed" })).Body[field]);
            Assert.Equal("changed", (string)(await Send(HttpMethod.Get, url + "/" + first)).Body[field]);
            // A negative route Id gives 400, not 404.
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Get, url + "/-1")).Status);

            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, url + "/" + first)).Status);
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Delete, url + "/" + first)).Status);
            // After the delete, the list no longer holds the row.
            Assert.DoesNotContain((await Send(HttpMethod.Get, url)).Body, row => (int)row["Id"] == first);
        }

        [Fact]
        public async Task UsersHavePhotosAndAreAuthenticatedByNameAndPassword()
        {
            // The colon inside Tom's password checks that authentication splits name from password
            // without losing later colons.
            var user = (await Send(HttpMethod.Post, "/pelnorel/user", new { Name = "Tom", Password = "p:w", PictureId = 77, Active = true })).Body;
            // Idle is inactive and has no password at all.
            var idle = (await Send(HttpMethod.Post, "/pelnorel/user", new { Name = "Idle", PictureId = 78, Active = false })).Body;
            string url = "/pelnorel/user/" + (int)user["Id"];

            Assert.Contains((await Send(HttpMethod.Get, "/pelnorel/user/active")).Body, u => (string)u["Name"] == "Tom");
            Assert.DoesNotContain((await Send(HttpMethod.Get, "/pelnorel/user/active")).Body, u => (string)u["Name"] == "Idle");
            Assert.Contains((await Send(HttpMethod.Get, "/pelnorel/user")).Body, u => (string)u["Name"] == "Idle");

            // With no picture file yet, the photo route answers 204 with an empty body.
            Assert.Equal(HttpStatusCode.NoContent, (await Send(HttpMethod.Get, url + "/photo")).Status);
            Directory.CreateDirectory(Path.Combine(fixture.DataFolder, "pictures"));
            // Photos are read from pictures/<PictureId>.png in the data folder, here 77.png for
            // Tom.
            File.WriteAllBytes(Path.Combine(fixture.DataFolder, "pictures", "77.png"), new byte[] { 1, 2, 3 });
            Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2, 3 }), (await Send(HttpMethod.Get, url + "/photo")).Body.Value<string>());

            // The credentials travel in the route as Base64 of "name:password".
            string Auth(string text) => "/pelnorel/user/authentication/" + Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            Assert.True((await Send(HttpMethod.Post, Auth("Tom:p:w"))).Body.Value<bool>());
            Assert.False((await Send(HttpMethod.Post, Auth("Tom:no"))).Body.Value<bool>());
            // Unlike token sign-in, this check accepts the inactive Idle with an empty password; a
            // wrong password gives false, and an unknown name gives 404.
            Assert.True((await Send(HttpMethod.Post, Auth("Idle:"))).Body.Value<bool>());
            Assert.False((await Send(HttpMethod.Post, Auth("Idle:any"))).Body.Value<bool>());
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Post, Auth("Nobody:pw"))).Status);

            Assert.Equal("Thomas", (string)(await Send(HttpMethod.Put, url, new { Id = (int)user["Id"], Name = "Thomas", Active = true })).Body["Name"]);
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, "/pelnorel/user/" + (int)idle["Id"])).Status);
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "/pelnorel/user/" + (int)idle["Id"])).Status);
        }

        [Fact]
        public async Task PriceTablesKeepTheirItemsAndIdsFromSixUp()
        {
            Guid syncGuid = Guid.NewGuid();
            // The posted Id 2 is not kept: the new table gets an Id of 6 or more.
            var created = await Send(HttpMethod.Post, "/pelnorel/pricetable", new { Id = 2, SyncGuid = syncGuid, Description = "Retail", Items = new[] { new { ItemKeyId = "1", Price = 2.5 } } });
            int id = (int)created.Body["Id"];
            Assert.True(id >= 6);
            // A second table with the same SyncGuid is refused with 409, whatever Id it asks for.
            Assert.Equal(HttpStatusCode.Conflict, (await Send(HttpMethod.Post, "/pelnorel/pricetable", new { Id = 99, SyncGuid = syncGuid })).Status);
            // Asking for an Id already in use gives the new table a different one.
            var other = await Send(HttpMethod.Post, "/pelnorel/pricetable", new { Id = id, SyncGuid = Guid.NewGuid(), Description = "Other" });
            Assert.NotEqual(id, (int)other.Body["Id"]);

            var read = await Send(HttpMethod.Get, "/pelnorel/pricetable/" + id);
            Assert.Equal(2.5m, (decimal)read.Body["Items"].Single()["Price"]);
            Assert.Equal(id, (int)(await Send(HttpMethod.Get, "/pelnorel/pricetable/guid/" + syncGuid)).Body["Id"]);
            Assert.Contains((await Send(HttpMethod.Get, "/pelnorel/pricetable")).Body, table => (int)table["Id"] == id && table["Items"].Count() == 1);

            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Put, "/pelnorel/pricetable/" + id, new { Id = id + 1, SyncGuid = syncGuid })).Status);
            // The PUT replaces the item list rather than merging it, so only item "2" remains.
            await Send(HttpMethod.Put, "/pelnorel/pricetable/" + id, new { Id = id, SyncGuid = syncGuid, Description = "Retail 2", Items = new[] { new { ItemKeyId = "2", Price = 4 } } });
            Assert.Equal("2", (string)(await Send(HttpMethod.Get, "/pelnorel/pricetable/" + id)).Body["Items"].Single()["ItemKeyId"]);
            // The guid route updates the table found by its SyncGuid and returns it; an unknown
            // guid gives 404.
            Assert.Equal("Retail 3", (string)(await Send(HttpMethod.Put, "/pelnorel/pricetable/guid/" + syncGuid, new { SyncGuid = syncGuid, Description = "Retail 3" })).Body["Description"]);
            Guid unknown = Guid.NewGuid();
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Put, "/pelnorel/pricetable/guid/" + unknown, new { SyncGuid = unknown })).Status);

            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, "/pelnorel/pricetable/guid/" + syncGuid)).Status);
            // The guid delete removed the table this Id names, so deleting by Id now gives 404.
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Delete, "/pelnorel/pricetable/" + id)).Status);
            // Both tables are removed, so neither is left for other tests.
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, "/pelnorel/pricetable/" + (int)other.Body["Id"])).Status);
        }

        /// <summary>
        /// Each case names the route to delete, the type and key the row is seeded under, and the
        /// row's JSON, whose own KeyId or Id is one past that key; the guid case stores under 952 a
        /// row with Id 953 that the route reaches through its SyncGuid.
        /// </summary>
        [Theory]
        [InlineData("item/K-950", "ItemBE", "K-950", "{\"KeyId\":\"K-951\"}")]
        [InlineData("itemgroup/950", "ItemGroupBE", "950", "{\"Id\":951}")]
        [InlineData("warehouse/950", "WarehouseBE", "950", "{\"Id\":951}")]
        [InlineData("user/950", "UserBE", "950", "{\"Id\":951}")]
        [InlineData("pricetable/950", "PriceTable", "950", "{\"Id\":951}")]
        [InlineData("pricetable/guid/5a0c3d0e-0000-4000-8000-000000000950", "PriceTable", "952", "{\"Id\":953,\"SyncGuid\":\"5a0c3d0e-0000-4000-8000-000000000950\"}")]
        public async Task ADeleteThatRemovesNothingIsAnError(string route, string type, string key, string row)
        {
            // A row added by hand under a key that is not its own is found, but deleting it by its own key removes nothing.
            Seed(type, key, JObject.Parse(row));

            Assert.Equal(HttpStatusCode.InternalServerError, (await Send(HttpMethod.Delete, "/pelnorel/" + route)).Status);
            // Store.Read gives the rows of that type under that key; exactly one still being there
            // shows the failed delete left the row in place.
            Assert.Single(Store.Read(type, key));
        }

        [Fact]
        public async Task PriorityPriceTablesGoFirstInTheStoredPriorityList()
        {
            Guid first = Guid.NewGuid();
            Guid second = Guid.NewGuid();
            // One table is created through the priority route and the other through the plain
            // route.
            int firstId = (int)(await Send(HttpMethod.Post, "/pelnorel/pricetable/priority", new { SyncGuid = first, Description = "Promo" })).Body["Id"];
            int secondId = (int)(await Send(HttpMethod.Post, "/pelnorel/pricetable", new { SyncGuid = second, Description = "Sale" })).Body["Id"];

            await Send(HttpMethod.Put, "/pelnorel/pricetable/priority/" + second, new { SyncGuid = second, Description = "Sale" });
            // The second table is put last, yet the stored list must start with the first table
            // and then the second.
            await Send(HttpMethod.Put, "/pelnorel/pricetable/priority/" + first, new { SyncGuid = first, Description = "Promo" });

            // The priorities are kept in the XConfigBE row under key "1", at
            // OtherConfigurations.PriceTablePrioritiesList, each entry naming a price table by its
            // PriceLineId.
            var stored = JObject.Parse(Store.Read("XConfigBE", "1").Single());
            var order = stored["OtherConfigurations"]["PriceTablePrioritiesList"].Select(priority => (int)priority["PriceLineId"]).ToList();
            Assert.Equal(new[] { firstId, secondId }, order.Take(2));
            // The first table was both created and put as a priority, yet every Id must appear
            // only once.
            Assert.Equal(order.Count, order.Distinct().Count());
        }

        [Fact]
        public async Task InterventionsAreCreatedFilteredUpdatedAndDeleted()
        {
            Seed("InterventionStatus", "Open", new { Status = "Open" });
            Seed("InterventionType", "Repair", new { Description = "Repair" });
            // Users 501 and 502 appear only in this test, so the count and filters below see just
            // these two interventions.
            var open = (await Send(HttpMethod.Post, "/pelnorel/intervention", new { UserId = 501, Description = "Pump", Concluded = false, External = true })).Body;
            var done = (await Send(HttpMethod.Post, "/pelnorel/intervention", new { UserId = 502, Description = "Check", Concluded = true, External = true })).Body;
            Assert.NotEqual(Guid.Empty, (Guid)open["Guid"]);
            // Ids are given in sequence: the second post gets the first's Id plus one.
            Assert.Equal((int)open["Id"] + 1, (int)done["Id"]);

            Assert.Equal(2, (await Send(HttpMethod.Get, "/pelnorel/intervention")).Body.Count(i => (int)i["UserId"] > 500));
            Assert.Equal("Pump", (string)(await Send(HttpMethod.Get, "/pelnorel/intervention/" + open["Guid"])).Body["Description"]);
            // A route value that is not a GUID gives 404, not 400.
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "/pelnorel/intervention/not-a-guid")).Status);
            Assert.Equal("Pump", (string)(await Send(HttpMethod.Get, "/pelnorel/intervention/filter?forUser=501")).Body.Single()["Description"]);
            Assert.Equal("Check", (string)(await Send(HttpMethod.Get, "/pelnorel/intervention/filter?forUser=502&showExternalOnly=true")).Body.Single()["Description"]);
            // User 502's only intervention is concluded, so asking for unconcluded ones gives an
            // empty list.
            Assert.Empty((await Send(HttpMethod.Get, "/pelnorel/intervention/filter?forUser=502&showConcludedOnly=false")).Body);
            Assert.Contains((await Send(HttpMethod.Get, "/pelnorel/intervention/filter?showConcludedOnly=true")).Body, i => (string)i["Description"] == "Check");
            // The filter route needs at least one filter; none at all gives 400.
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Get, "/pelnorel/intervention/filter")).Status);
            // Statuses and types come back as bare strings from the seeded rows.
            Assert.Equal("Open", (string)(await Send(HttpMethod.Get, "/pelnorel/intervention/status")).Body.Single());
            Assert.Equal("Repair", (string)(await Send(HttpMethod.Get, "/pelnorel/intervention/type")).Body.Single());

            open["Concluded"] = true;
            // The intervention as read back can be sent whole as the PUT body, and the reply
            // carries the change.
            Assert.True((bool)(await Send(HttpMethod.Put, "/pelnorel/intervention/" + open["Guid"], open)).Body["Concluded"]);
            // This body has no Guid, so the route's guid alone picks the row to update.
            await Send(HttpMethod.Put, "/pelnorel/intervention/" + done["Guid"], new { UserId = 502, Description = "Checked", Concluded = true, External = true });
            Assert.Equal("Checked", (string)(await Send(HttpMethod.Get, "/pelnorel/intervention/" + done["Guid"])).Body["Description"]);
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Delete, "/pelnorel/intervention/" + done["Guid"])).Status);
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Delete, "/pelnorel/intervention/" + done["Guid"])).Status);
        }

        [Fact]
        public async Task InterventionItemsAddUpPerItem()
        {
            Seed("ItemBE", "I-9", new { KeyId = "I-9", Description = "Valve" });
            // I-9 is seeded as an item so its description can be looked up; I-10 has no item row.
            string guid = (string)(await Send(HttpMethod.Post, "/pelnorel/intervention", new { UserId = 1, Description = "Valves" })).Body["Guid"];
            string url = "/pelnorel/intervention/" + guid + "/item";

            await Send(HttpMethod.Post, url, new { ItemKeyId = "I-9", Quantity = 2 });
            // A second line for the same item adds to the first: 2 + 3 gives one line of 5.
            await Send(HttpMethod.Post, url, new { ItemKeyId = "I-9", Quantity = 3 });
            // Each post returns the intervention's full list of lines, in the order the items were
            // first added.
            var details = (await Send(HttpMethod.Post, url, new { ItemKeyId = "I-10", Quantity = 1 })).Body;

            Assert.Equal(2, details.Count());
            Assert.Equal("Valve", (string)details[0]["Description"]);
            Assert.Equal(5m, (decimal)details[0]["Quantity"]);
            // An item with no item row still gets a line.
            Assert.Equal("I-10", (string)details[1]["ItemKeyId"]);
        }

        [Fact]
        public async Task InterventionFilesAreUploadedListedAndRead()
        {
            string guid = (string)(await Send(HttpMethod.Post, "/pelnorel/intervention", new { UserId = 1, Description = "Photos" })).Body["Guid"];

            HttpContent Upload(string interventionGuid, string name, string contentType, byte[] bytes)
            {
                var file = new ByteArrayContent(bytes);
                file.Headers.ContentType = new MediaTypeHeaderValue(contentType);
                // The guid goes as the form field interventionGuid, and the bytes as the form file
                // "file" with the given name and content type.
                return new MultipartFormDataContent { { new StringContent(interventionGuid), "interventionGuid" }, { file, "file", name } };
            }

            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/pelnorel/intervention/file", Upload(guid, "pump.png", "image/png", new byte[] { 9, 8 }))).Status);
            Assert.Equal(HttpStatusCode.OK, (await Send(HttpMethod.Post, "/pelnorel/intervention/file", Upload(guid, "report.txt", "text/plain", Encoding.UTF8.GetBytes("ok")))).Status);
            // A well-formed GUID of no intervention gives 404, while one that is not a GUID gives
            // 500 with the error as a JSON string.
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Post, "/pelnorel/intervention/file", Upload(Guid.NewGuid().ToString(), "x.txt", "text/plain", new byte[] { 1 }))).Status);
            var failed = await Send(HttpMethod.Post, "/pelnorel/intervention/file", Upload("not-a-guid", "x.txt", "text/plain", new byte[] { 1 }));
            Assert.Equal(HttpStatusCode.InternalServerError, failed.Status);
            Assert.Equal(JTokenType.String, failed.Body.Type);

            var files = (await Send(HttpMethod.Get, "/pelnorel/intervention/" + guid + "/file")).Body;
            // Files are listed by name in upload order.
            Assert.Equal(new[] { "pump.png", "report.txt" }, files.Select(f => (string)f["FileName"]));
            // A file is read by the intervention's guid and its own Guid, and comes back as Base64
            // of its bytes.
            var picture = await Send(HttpMethod.Get, "/pelnorel/intervention/" + guid + "/file/" + files[0]["Guid"]);
            Assert.Equal(Convert.ToBase64String(new byte[] { 9, 8 }), picture.Body.Value<string>());
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "/pelnorel/intervention/" + Guid.NewGuid() + "/file")).Status);
        }

        [Fact]
        public async Task WidgetHtmlIsMadeFromItsTemplateAndParameters()
        {
            Directory.CreateDirectory(Path.Combine(fixture.DataFolder, "widgets"));
            // The template's {Title} and {Year} placeholders are filled from the widget's
            // parameter values.
            File.WriteAllText(Path.Combine(fixture.DataFolder, "widgets", "sales.html"), "<h1>{Title}</h1><p>{Year}</p>");
            Seed("CloudWidget", "w-1", new { Guid = "w-1", Name = "Sales", FileName = "sales.html", ParametersValues = new { Title = "Sales", Year = "2026" } });
            // Request parameters go as Base64 JSON; its "year" replaces the stored Year, so
            // parameter names match regardless of case.
            string parameters = Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"year\":\"2025\"}"));

            var widget = await Send(HttpMethod.Get, "/pelnorel/widget/w-1?withParameters=" + parameters);

            Assert.Equal("<h1>Sales</h1><p>2025</p>", (string)widget.Body["Html"]);
            // Without withParameters the widget route gives 400; an unknown widget gives 404.
            Assert.Equal(HttpStatusCode.BadRequest, (await Send(HttpMethod.Get, "/pelnorel/widget/w-1")).Status);
            Assert.Equal(HttpStatusCode.NotFound, (await Send(HttpMethod.Get, "/pelnorel/widget/w-2?withParameters=" + parameters)).Status);
        }

        [Fact]
        public async Task B2BClientReadsTheConfigsSharedWithTheLicencesVat()
        {
            // The client comes from the program's own services, so it uses the B2B__BaseUrl set by
            // the fixture.
            var b2b = fixture.Factory.Services.GetRequiredService<XDB2BClientInterface>();

            // The fake service accepts any name with password "secret" and echoes the VAT asked
            // for, so the DestinationVat shows the client asked for the licence's VAT.
            var configs = await b2b.GetCurrentSharedConfigs("b2b", "secret");
            Assert.Equal("123456789", configs.Single().DestinationVat);
            // A refused sign-in yields an empty list rather than an exception.
            Assert.Empty(await fixture.Factory.Services.GetRequiredService<XDB2BClientInterface>().GetCurrentSharedConfigs("b2b", "wrong"));
        }
    }
}
