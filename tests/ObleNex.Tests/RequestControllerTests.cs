/*
 * Tests the request table and RequestController against a local AdServer. They cover which stored
 * requests count as pending, how a send with no answer is retried before it comes out as ERROR,
 * how a 404 finishes at once as DONE, and that a tracking reply raises no error diagnostic and no
 * init event. Each test gets its own server on a free port, which Dispose stops. The async tests
 * initialize the SDK against that server and collect every RequestComplete response in a list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using AdServerStandIn;
using ObleNex.CrossCuttingConcerns;
using ObleNex.Models.Database;
using ObleNex.Models.ServerModels.Requests;
using ObleNex.Models.ServerModels.Responses;
using ObleNex.Public;
using Xunit;

namespace ObleNex.Tests
{
    /// <summary>
    /// The request table, retries and the routing of finished requests that every job rests on.
    /// </summary>
    public class RequestControllerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so every test starts and stops its own
        /// server.
        /// </summary>
        private readonly AdServer m_server = TestSupport.StartAdServer();

        public void Dispose() => m_server.Stop();

        private async Task<List<ResponseBase>> InitializeAndWatchResponses()
        {
            // Initialize must run first: it fills InstanceManager, whose RequestController the
            // handler then subscribes to.
            await DravatorAds.Initialize(null, "app-known", new ObleNexConfig { Endpoint = m_server.BaseUrl });
            var responses = new List<ResponseBase>();
            // The list is locked while adding because the event may be raised from a thread other
            // than the test's.
            InstanceManager.RequestController.RequestComplete += (sender, response) => { lock (responses) { responses.Add(response); } };
            return responses;
        }

        [Fact]
        public void TheTableGivesOnlyNewRequestsWhoseTimeHasCome()
        {
            var table = new DbTable<RequestBase>();
            var due = new TpatRequest();
            // Kept out of the pending set because its When is still in the future.
            var later = new TpatRequest { When = DateTime.UtcNow.AddMinutes(1) };
            // Already SENT, so not pending.
            var sent = new TpatRequest { State = NetworkRequestState.SENT };
            table.AddRequest(due.Id, due);
            table.AddRequest(later.Id, later);
            table.AddRequest(sent.Id, sent);
            // Adding under an Id that is already used leaves the first request in place, as the
            // Assert.Same below shows.
            table.AddRequest(due.Id, new TpatRequest());

            Assert.Same(due, table.GetPendingRequests().Single());

            // A clone, not the stored instance, is enough to remove the entry.
            table.RemoveRequest(due.Clone());
            Assert.Empty(table.GetPendingRequests());
        }

        [Fact]
        public async Task ASendWithNoAnswerIsRetriedThenGoesOutAsError()
        {
            List<ResponseBase> responses = await InitializeAndWatchResponses();
            // These retry settings are static and shared by every test, so they are saved here and
            // restored in finally.
            int attempts = RequestRetryModel.RetryAttemptsCritical;
            TimeSpan delay = RequestRetryModel.DelayForSoftError;
            RequestRetryModel.RetryAttemptsCritical = 3;
            RequestRetryModel.DelayForSoftError = TimeSpan.FromMilliseconds(200);
            var watch = Stopwatch.StartNew();
            try
            {
                // A free port with nothing listening makes every attempt fail.
                await InstanceManager.RequestController.SendTpat($"http://127.0.0.1:{TestSupport.FreePort()}/tpat");
                await TestSupport.WaitFor(() => responses.Count == 1);
            }
            finally
            {
                RequestRetryModel.RetryAttemptsCritical = attempts;
                RequestRetryModel.DelayForSoftError = delay;
            }

            // With 3 attempts and a 200 ms delay between them, there are at least two waits, so
            // 400 ms or more must pass.
            Assert.True(watch.Elapsed >= TimeSpan.FromMilliseconds(400));
            Assert.Equal(NetworkResultStatus.ERROR, responses[0].Result);
            Assert.Equal(3, responses[0].OriginalRequest.RetryPass);
        }

        [Fact]
        public async Task AClientErrorIsDoneAtOnceWithItsStatus()
        {
            List<ResponseBase> responses = await InitializeAndWatchResponses();

            // The server answers 404 for this path. Only one request reaches it, so a client error
            // is not retried.
            await InstanceManager.RequestController.SendTpat(m_server.BaseUrl + "/missing");

            Assert.Equal(NetworkResultStatus.DONE, responses.Single().Result);
            Assert.Equal(404, responses.Single().Status);
            Assert.Single(m_server.Requests, r => r.Path == "/missing");
        }

        [Fact]
        public async Task ATrackingReplyReachesNeitherConfigNorPlacements()
        {
            List<ResponseBase> responses = await InitializeAndWatchResponses();
            var errors = new List<DiagnosticLogEvent>();
            int initEvents = 0;
            EventHandler<InitializationSuccessEventArgs> initHandler = (sender, args) => initEvents++;
            DravatorAds.OnInitCompleted += initHandler;
            var handler = DravatorAds.AddDiagnosticEventHandler((sender, e) => { if (e.Level == DiagnosticLogLevel.Error) { errors.Add(e); } });
            try
            {
                // The tracking reply has to come back in the TPAT group, with no error diagnostic
                // and no init event along the way.
                await InstanceManager.RequestController.SendTpat(m_server.BaseUrl + "/tpat?event=checkpoint.0");
            }
            finally
            {
                DravatorAds.RemoveDiagnosticEventHandler(handler);
                DravatorAds.OnInitCompleted -= initHandler;
            }

            Assert.Equal(InstanceManager.RequestController.TPATGroup, responses.Single().OriginalRequest.Group);
            Assert.Empty(errors);
            Assert.Equal(0, initEvents);
        }
    }
}
