/*
 * Checks tuning refresh. TuningData.Load records each shipped section's revision in a
 * TuningDBDocInfo. Compare names the known sections whose server _rev differs or has no record,
 * and LoadDocs applies fetched documents and records their new _rev. Section reads one shipped
 * tuning JSON file by name. The second test reads the shipped energy store through
 * PricesDataConverter.
 */
using System.IO;
using Newtonsoft.Json.Linq;
using SportsData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tuning updates as TuningCache runs them: the server lists every section with its _rev,
    /// Compare names the ones to fetch, LoadDocs takes the fetched documents.
    /// </summary>
    public class Jobs1TuningTests
    {
        private static JObject Section(string name)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(GameHost.TuningFolder(), name + ".json")));
        }

        [Fact]
        public void CompareNamesChangedSectionsAndLoadDocsTakesTheServerDocuments()
        {
            var docInfo = new TuningDBDocInfo();
            var tuning = new TuningData();
            tuning.Load(GameHost.TuningFolder(), docInfo);

            JObject teamnames = Section("teamnames");
            // Only the teamnames revision changes, so it alone should be named. The prices section
            // keeps its shipped revision.
            teamnames["_rev"] = "2-server";
            teamnames["Data"]["TeamNames"] = new JArray("Server Sharks");
            var server = new JObject
            {
                ["prices"] = Section("prices"),
                ["teamnames"] = teamnames,
                ["unknownsection"] = new JObject { ["_id"] = "unknownsection", ["_rev"] = "1-x" },
            };
            Assert.Equal(new[] { "teamnames" }, docInfo.Compare(server));
            // Nothing cached yet: every known section is fetched.
            Assert.Equal(new[] { "prices", "teamnames" }, new TuningDBDocInfo().Compare(server));

            Assert.True(tuning.LoadDocs(new JObject { ["teamnames"] = teamnames }, docInfo));
            Assert.Equal(new[] { "Server Sharks" }, tuning.teamnames.TeamNames);
            Assert.Equal("2-server", docInfo.GetDocInfo("teamnames")._rev);
            // Once LoadDocs has recorded the server revision, nothing differs and Compare returns
            // an empty list.
            Assert.Empty(docInfo.Compare(server));
        }

        [Fact]
        public void TheShippedEnergyStoreImprovedReadsThroughThePricesConverter()
        {
            var serializer = Newtonsoft.Json.JsonSerializer.Create(SerializerSettings.ReaderSettings);
            // PricesData is read with the reader settings plus this converter, as the shipped
            // energy store needs it.
            serializer.Converters.Add(new PricesDataConverter());
            var shipped = new JObject { ["EnergyStoreImproved"] = Section("prices")["Data"]["EnergyStoreImproved"] };
            PricesData prices = shipped.ToObject<PricesData>(serializer);

            Assert.Equal(new[] { "energy_video", "energy_small", "energy_full", "energy_bundle" }, prices.EnergyStoreImproved.ItemsOrder);
            Assert.Equal("Energy +5", prices.EnergyStoreImproved.EnergyStoreItems["energy_small"].Title);
        }
    }
}
