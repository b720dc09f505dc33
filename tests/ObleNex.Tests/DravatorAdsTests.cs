/*
 * xUnit tests drive DravatorAds' public calls against a local ad server. They judge the SDK by its
 * events, its return values and the requests the server recorded. Every test calls Initialize with
 * that server as Endpoint and a null window. Handlers are attached to the static events inside
 * try/finally so they don't outlive the test. Results of LoadAd arrive asynchronously, so checks
 * wait through TestSupport.WaitFor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using AdServerStandIn;
using ObleNex.CrossCuttingConcerns;
using ObleNex.Public;
using Xunit;

namespace ObleNex.Tests
{
    /// <summary>
    /// The SDK's jobs, called as a publisher's app calls them (no window), against the ad server
    /// stand-in.
    /// </summary>
    public class DravatorAdsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own server
        /// and request log; Dispose stops it.
        /// </summary>
        private readonly AdServer m_server = TestSupport.StartAdServer();

        public void Dispose() => m_server.Stop();

        /// <summary>
        /// Passing the server's base URL as Endpoint makes the SDK send its /config request there.
        /// </summary>
        private Task<bool> Initialize(string appId)
            => DravatorAds.Initialize(null, appId, new ObleNexConfig { Endpoint = m_server.BaseUrl });

        /// <summary>
        /// Compares the full path and query, so requests carrying a query string, such as tracking
        /// calls, never match a bare path.
        /// </summary>
        private List<ReceivedRequest> RequestsTo(string path) => m_server.Requests.Where(r => r.Path == path).ToList();

        [Fact]
        public async Task InitializeWithAKnownAppReportsItsPlacements()
        {
            InitializationSuccessEventArgs completed = null;
            EventHandler<InitializationSuccessEventArgs> handler = (sender, args) => completed = args;
            DravatorAds.OnInitCompleted += handler;
            try
            {
                Assert.True(await Initialize("app-known"));
            }
            finally
            {
                DravatorAds.OnInitCompleted -= handler;
            }

            // The server copies placements in the order apps.json lists them, which these names
            // and the index 1 below rely on.
            Assert.Equal(new[] { "interstitial", "rewarded", "non_rewarded", "unfilled" }, completed.Placements.Select(p => p.Name));
            Assert.True(completed.Placements[1].IsIncentivized);
            Assert.Equal(2, completed.Placements[1].MaxHeaderBiddingCache);
            // Single: one Initialize must send exactly one /config request.
            JsonNode config = JsonNode.Parse(RequestsTo("/config").Single().Body);
            Assert.Equal("app-known", (string)config["app"]["id"]);
            Assert.Equal("windows", (string)config["device"]["os"]);
        }

        [Fact]
        public async Task InitializeWithAnUnknownAppFails()
        {
            InitializationFailureEventArgs failed = null;
            EventHandler<InitializationFailureEventArgs> handler = (sender, args) => failed = args;
            DravatorAds.OnInitFailed += handler;
            try
            {
                // The result isn't asserted; the server answers an unknown app id with 404, and
                // the failure is checked only through OnInitFailed.
                await Initialize("app-unknown");
            }
            finally
            {
                DravatorAds.OnInitFailed -= handler;
            }

            Assert.NotNull(failed);
        }

        [Fact]
        public async Task LoadAdRequestsTheAdAndDownloadsItsParts()
        {
            await Initialize("app-known");

            Assert.True(DravatorAds.LoadAd("rewarded"));

            // LoadAd returns once the load starts, so the test waits until both parts the ad
            // markup names, the template zip and the APP_ICON replacement, have been fetched.
            await TestSupport.WaitFor(() => RequestsTo("/assets/template.zip").Any() && RequestsTo("/assets/icon.png").Any());
            JsonNode adRequest = JsonNode.Parse(RequestsTo("/ads").Single().Body);
            Assert.Equal("rewarded", (string)adRequest["request"]["placements"][0]);
            Assert.True((bool)adRequest["request"]["header_bidding"]);
            Assert.Equal("app-known", (string)adRequest["app"]["id"]);
        }

        [Fact]
        public async Task ASleepingPlacementSendsNoAdRequestAndLeavesAPlacementWhoseNameEndsItsOwnAwake()
        {
            await Initialize("app-known");
            var playable = new List<AdPlayableEventArgs>();
            EventHandler<AdPlayableEventArgs> handler = (sender, args) => { lock (playable) { playable.Add(args); } };
            DravatorAds.OnAdPlayable += handler;
            try
            {
                // Both loads of this placement must raise OnAdPlayable, yet after the delay below
                // only one /ads request may have been recorded.
                DravatorAds.LoadAd("non_rewarded");
                await TestSupport.WaitFor(() => playable.Count == 1);
                DravatorAds.LoadAd("non_rewarded");
                await TestSupport.WaitFor(() => playable.Count == 2);
                // Gives a late second request time to reach the server before counting, so Single
                // shows that none was sent.
                await Task.Delay(300);
                Assert.Single(RequestsTo("/ads"));

                // Loading a different placement still sends a request, so the missing request
                // above concerns only non_rewarded.
                DravatorAds.LoadAd("rewarded");
                await TestSupport.WaitFor(() => RequestsTo("/ads").Count == 2);
            }
            finally
            {
                DravatorAds.OnAdPlayable -= handler;
            }

            Assert.All(playable, args => Assert.False(args.AdPlayable));
            Assert.All(playable, args => Assert.Equal("non_rewarded", args.Placement));
            Assert.Equal("rewarded", (string)JsonNode.Parse(RequestsTo("/ads")[1].Body)["request"]["placements"][0]);
        }

        [Fact]
        public async Task AReplyWithNoAdsIsNotPlayableAndTheNextLoadRequestsAgain()
        {
            await Initialize("app-known");
            var playable = new List<AdPlayableEventArgs>();
            EventHandler<AdPlayableEventArgs> handler = (sender, args) => { lock (playable) { playable.Add(args); } };
            DravatorAds.OnAdPlayable += handler;
            try
            {
                // After the reply with an empty ads array is reported as not playable, a second
                // load must send a new /ads request, unlike the case above.
                DravatorAds.LoadAd("unfilled");
                await TestSupport.WaitFor(() => playable.Count == 1);
                DravatorAds.LoadAd("unfilled");
                await TestSupport.WaitFor(() => RequestsTo("/ads").Count == 2);
            }
            finally
            {
                DravatorAds.OnAdPlayable -= handler;
            }

            Assert.False(playable[0].AdPlayable);
            Assert.Equal("unfilled", playable[0].Placement);
        }

        [Fact]
        public async Task ConfigWithDisableAdIdWithholdsTheAdvertiserId()
        {
            await Initialize("app-known");
            // app-known's config lets the advertiser id through; after reinitializing with
            // app-no-ad-id, whose /config reply carries that app's disable_ad_id value, the same
            // call returns empty.
            Assert.Equal("advertiser-id", InstanceManager.PrivacyController.GetAdvertiserIdIfWeShould("advertiser-id"));

            await Initialize("app-no-ad-id");
            Assert.Equal(string.Empty, InstanceManager.PrivacyController.GetAdvertiserIdIfWeShould("advertiser-id"));
        }

        [Fact]
        public async Task LoadAdOfAnUnknownPlacementFailsAndLogsAnError()
        {
            await Initialize("app-known");
            var errors = new List<DiagnosticLogEvent>();
            // Only Error-level events are kept; the assertions after LoadAd rely on the error
            // being logged before LoadAd returns.
            var handler = DravatorAds.AddDiagnosticEventHandler((sender, e) => { if (e.Level == DiagnosticLogLevel.Error) { errors.Add(e); } });
            try
            {
                Assert.False(DravatorAds.LoadAd("no-such-placement"));
            }
            finally
            {
                DravatorAds.RemoveDiagnosticEventHandler(handler);
            }

            // Zero /ads requests shows that the unknown placement is rejected before any network
            // call.
            Assert.Contains(errors, e => e.Message == "Don't have a placement with that name!" && e.Caller == "LoadAd");
            Assert.Empty(RequestsTo("/ads"));
        }

        [Fact]
        public async Task PlayAdWithNothingLoadedFails()
        {
            await Initialize("app-known");

            // With nothing loaded, the failure comes back in the result rather than as an
            // exception, and Placement is filled on this path too.
            DravatorAdPlayInfo info = await DravatorAds.PlayAdAsync("interstitial", new AdConfig());

            Assert.False(info.Success);
            Assert.Equal("interstitial doesn't have any bundles to play!", info.ErrorMessage);
            Assert.Equal("interstitial", info.Placement);
        }
    }
}
