/*
 * Static facade that a publisher's app calls. Initialize has InstanceManager create the
 * controllers and starts the config request, while LoadAd and PlayAdAsync hand off to the
 * placements controller. The internal Notify methods let controllers raise the public ad events.
 * Initialize, LoadAd and PlayAdAsync catch every exception, log it through Instrumentation and
 * turn it into a false or failed result, so those errors never reach the app.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using ObleNex.CrossCuttingConcerns;
using ObleNex.CrossCuttingConcerns.AbstractFactories;

namespace ObleNex.Public
{
    /// <summary>
    /// The entry point a publisher's app calls: Initialize once with its window, then LoadAd and,
    /// once OnAdPlayable says true, PlayAdAsync.
    /// </summary>
    public static class DravatorAds
    {
        public static event EventHandler<InitializationSuccessEventArgs> OnInitCompleted;
        public static event EventHandler<InitializationFailureEventArgs> OnInitFailed;
        public static event EventHandler<AdPlayableEventArgs> OnAdPlayable;
        public static event EventHandler<AdStartEventArgs> OnAdStart;
        public static event EventHandler<AdEndEventArgs> OnAdEnd;

        /// <summary>
        /// Creates the SDK's controllers and sends the config request; true means the request was
        /// sent, and its outcome arrives through OnInitCompleted or OnInitFailed.
        /// </summary>
        public static async Task<bool> Initialize(Window publisherWindow, string appId, ObleNexConfig config)
        {
            try
            {
                // Runs on every call, so a second Initialize, as in the tests that switch app ids,
                // calls CreateInstances again with a new factory.
                InstanceManager.CreateInstances(new ZentezaSdkConcreteFactory());
                InstanceManager.DeviceInfoController.SetPublisherWindow(publisherWindow);
                InstanceManager.PublisherAppInfoController.SetPublisherAppId(appId);
                // An empty Endpoint leaves the endpoint controller as it is; otherwise the given
                // base gets the config path, e.g. the local server's base URL in the tests.
                if (!string.IsNullOrEmpty(config.Endpoint))
                {
                    InstanceManager.EndpointController.AddConfigPathToUrl(config.Endpoint);
                }

                // The lambdas read the static events only when Start invokes them, so handlers
                // added after this call but before the reply arrives still get the outcome.
                return await InstanceManager.InitializationController.Start(appId, config,
                    (sender, args) => OnInitCompleted?.Invoke(sender, args),
                    (sender, args) => OnInitFailed?.Invoke(sender, args));
            }
            catch (Exception e)
            {
                // An exception here, including one thrown by Start, is only logged: OnInitFailed
                // is not raised on this path, so the false return is the only sign.
                Instrumentation.LogException(e, nameof(Initialize));
                return false;
            }
        }

        /// <summary>
        /// True means the placement is known and its load has started; OnAdPlayable tells when the
        /// ad can play.
        /// </summary>
        public static bool LoadAd(string placement)
        {
            try
            {
                // False both for a placement the controller doesn't know, which it logs as an
                // error, and for any exception.
                return InstanceManager.PlacementsController.LoadAd(placement);
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(LoadAd));
                return false;
            }
        }

        public static async Task<DravatorAdPlayInfo> PlayAdAsync(string placement, AdConfig config)
        {
            // Created before the try so the catch below can still return a result object; PlayAd
            // receives it to fill in on the normal path.
            DravatorAdPlayInfo info = new DravatorAdPlayInfo();
            try
            {
                return await InstanceManager.PlacementsController.PlayAd(placement, config, info);
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(PlayAdAsync));
                // On an exception the result still names the placement, with Success false and the
                // exception's message, so callers read failures from the result instead of
                // catching.
                info.Placement = placement;
                info.Success = false;
                info.ErrorMessage = e.Message;
                return info;
            }
        }

        /// <summary>
        /// Hands back whatever DiagnosticListeners returns; the tests keep that value and pass it
        /// to RemoveDiagnosticEventHandler. Unlike the calls above, nothing here catches
        /// exceptions.
        /// </summary>
        public static EventHandler<DiagnosticLogEvent> AddDiagnosticEventHandler(EventHandler<DiagnosticLogEvent> listener)
            => Instrumentation.DiagnosticListeners.AddDiagnosticEventHandler(listener);

        public static void RemoveDiagnosticEventHandler(EventHandler<DiagnosticLogEvent> listener)
            => Instrumentation.DiagnosticListeners.RemoveDiagnosticEventHandler(listener);

        /// <summary>
        /// Handlers run on the thread of the controller that calls this, since nothing here
        /// dispatches; with no handler attached the call does nothing.
        /// </summary>
        internal static void NotifyAdPlayable(object sender, AdPlayableEventArgs args) => OnAdPlayable?.Invoke(sender, args);

        internal static void NotifyAdStart(object sender, AdStartEventArgs args) => OnAdStart?.Invoke(sender, args);

        internal static void NotifyAdEnd(object sender, AdEndEventArgs args) => OnAdEnd?.Invoke(sender, args);
    }
}
