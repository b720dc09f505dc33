/*
 * Unit tests that pin down, through their expected outputs, how flat request parameters become
 * nested JSON, how a JS command string splits into key/value pairs, which defaults the config and
 * ad readers give for bad input, that strings that are not MRAID commands are refused, and when a
 * creative bundle counts as fully downloaded. ParseAd is the shared way to turn raw ad JSON into
 * an AdResponse. The bundle test fills the static InstanceManager before it builds the loader.
 */
using System.Collections.Generic;
using System.Text.Json.Nodes;
using ObleNex.Controllers.CreativeBundles.CreativeBundleLoaders;
using ObleNex.Controllers.MRAID;
using ObleNex.CrossCuttingConcerns;
using ObleNex.CrossCuttingConcerns.AbstractFactories;
using ObleNex.Models.CreativeBundles;
using ObleNex.Models.SerializationModels;
using ObleNex.Models.ServerModels.Responses;
using ObleNex.Models.ServerModels.Responses.JSON;
using Xunit;

namespace ObleNex.Tests
{
    /// <summary>
    /// The request JSON, the reply parsers, the MRAID command gate and bundle readiness.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// Wraps the raw JSON in a ParseAdResponseModel and lets a new AdResponse read its fields
        /// from it, so each test gets its own response object.
        /// </summary>
        private static AdResponse ParseAd(string json)
        {
            var response = new AdResponse();
            response.Parse(new ParseAdResponseModel(json));
            return response;
        }

        [Fact]
        public void DictionaryToJsonNestsBracketedKeysAndTypesTheValues()
        {
            // Trace: "device[w]" becomes device.w as the number 1280, "device[s(id)]" becomes
            // device.id kept as the string "42", "True" becomes the boolean true, the bracketed
            // text becomes a real array, the marker value becomes an empty string, and the null
            // value drops app.ver entirely.
            JsonObject json = JsonDictionaryModel.DictionaryToJson(new Dictionary<string, string>
            {
                { "device[w]", "1280" },
                { "device[s(id)]", "42" },
                { "request[header_bidding]", "True" },
                { "request[placements]", "[\"p\"]" },
                { "user[note]", "---EMPTY---_JSON--VALUE--" },
                { "app[id]", "app-1" },
                { "app[ver]", null }
            });

            // The comparison is on the serialized text, so both groups and keys must keep their
            // insertion order.
            Assert.Equal("{\"device\":{\"w\":1280,\"id\":\"42\"},\"request\":{\"header_bidding\":true,\"placements\":[\"p\"]},"
                + "\"user\":{\"note\":\"\"},\"app\":{\"id\":\"app-1\"}}", json.ToJsonString());
        }

        [Fact]
        public void SplitJSCommandKeepsOnlyWholePairs()
        {
            // The leading "?" is dropped, "broken" has no "=" and "a=b=c" has two, so only the
            // first two pairs survive.
            Dictionary<string, string> pairs = JsonDictionaryModel.SplitJSCommandToDictionary("?event=checkpoint.0&value=1&broken&a=b=c");

            Assert.Equal(new Dictionary<string, string> { { "event", "checkpoint.0" }, { "value", "1" } }, pairs);
        }

        [Fact]
        public void ConfigReadersGiveDefaultsForMissingNullOrMistypedValues()
        {
            // Each field is wrong on purpose: a string where a boolean is expected, 1.5 where an
            // integer is expected, and a null flag. The endpoints object is empty.
            var parser = new ParseConfigResponseModel("{\"placements\":[{\"reference_id\":\"p\",\"is_incentivized\":\"yes\","
                + "\"max_hb_cache\":1.5,\"header_bidding\":null}],\"endpoints\":{}}");
            JsonObject placement = parser.GetPlacementByIndex(0);

            Assert.Equal("p", parser.GetReferenceIdFromPlacement(placement));
            Assert.False(parser.GetIsIncentivzedFromPlacement(placement));
            Assert.False(parser.GetIsHeaderBiddingFromPlacement(placement));
            // A non-integer max_hb_cache reads as 0 rather than being rounded.
            Assert.Equal(0, parser.GetMaxHbCacheFromPlacement(placement));
            // An index past the end gives null instead of throwing.
            Assert.Null(parser.GetPlacementByIndex(1));
            // The refresh time falls back to this default because the reply has none.
            Assert.Equal(86400000, parser.GetRefreshTime());
            Assert.Equal(string.Empty, parser.GetAdEndpoint());
            // A body that is not JSON is reported as a parse failure.
            Assert.True(new ParseConfigResponseModel("Unknown app id").FailedToParse());
        }

        [Fact]
        public void AdReadersSplitTheCampaignAndSkipBadEntries()
        {
            // The campaign "c1|cr1|x" is split on "|": the first part is the campaign, the second
            // the creative, and the third is ignored.
            AdResponse response = ParseAd("{\"ads\":[{\"ad_markup\":{\"campaign\":\"c1|cr1|x\",\"templateSettings\":{\"normal_replacements\":{},"
                + "\"cacheable_replacements\":{\"APP_ICON\":{\"url\":\"http://h/i.png\"},\"FONT_URL\":{\"url\":\"http://h/f.ttf\",\"extension\":\"ttf\"}}},"
                + "\"tpat\":{\"checkpoint.0\":[\"http://h/t0\",null],\"clicked\":\"http://h/c\"}}}]}");

            Assert.Equal("c1", response.CampaignId);
            Assert.Equal("cr1", response.CreativeId);
            // APP_ICON has no extension, so only FONT_URL is kept as cacheable.
            Assert.Equal(new[] { "FONT_URL" }, response.CacheableReplacements.Keys);
            Assert.Equal(new[] { "http://h/t0" }, response.Tpats["checkpoint.0"]);
            // A tpat entry that is a string instead of an array is skipped, and the null URL in
            // checkpoint.0 is dropped.
            Assert.False(response.Tpats.ContainsKey("clicked"));
            // A reply with no sleep field gives 0 seconds.
            Assert.Equal(0, new ParseAdResponseModel("{\"ads\":[]}").GetSleepTimeInSeconds());
        }

        [Fact]
        public void CommandsThatAreNotMraidAreRefused()
        {
            var receiver = new MraidCommandReceiverController();

            // An ordinary web URL and plain text are both refused with false, even with a null
            // second argument.
            Assert.False(receiver.ProcessReceivedMraidCommand("https://example.com/close", null));
            Assert.False(receiver.ProcessReceivedMraidCommand("not a command", null));
        }

        [Fact]
        public void ABundleIsReadyOnceEachDistinctPartIsStored()
        {
            // The static InstanceManager must be filled before the loader is created.
            InstanceManager.CreateInstances(new ZentezaSdkConcreteFactory());
            // Both replacements point to the same image URL, so the bundle has three references
            // but only two distinct URLs.
            AdResponse response = ParseAd("{\"ads\":[{\"ad_markup\":{\"id\":\"e1\",\"templateURL\":\"http://h/t.zip\",\"templateSettings\":{\"normal_replacements\":{},"
                + "\"cacheable_replacements\":{\"APP_ICON\":{\"url\":\"http://h/i.png\",\"extension\":\"png\"},\"MAIN_VIDEO\":{\"url\":\"http://h/i.png\",\"extension\":\"png\"}}},\"tpat\":{}}}]}");
            var model = new CreativeBundleModel(response);
            // Creating the loader fills model.PartsUrls; the loader object itself is not kept.
            new MraidBundleLoaderController(response, model, "p", "folder");

            // The template zip plus the one shared image URL gives 2.
            Assert.Equal(2, model.PartsUrls.Count);
            model.UrlsDownloaded.TryAdd("http://h/t.zip", "folder/t.zip");
            // Only the zip is stored, so the bundle is not ready yet.
            Assert.False(model.CheckIfAllPartsHaveBeenDownloaded());
            model.UrlsDownloaded.TryAdd("http://h/i.png", "folder/i.png");
            Assert.True(model.CheckIfAllPartsHaveBeenDownloaded());
        }
    }
}
