/*
 * Runs an action on the publisher window's UI thread by queueing it on that window's
 * DispatcherQueue.
 */
using System;
using ObleNex.CrossCuttingConcerns;

namespace ObleNex.WinUI3.Models
{
    internal static class UiThreadDispatcherForWinUi3
    {
        /// <summary>
        /// Queues the action on the publisher window's UI thread.
        /// </summary>
        internal static void InvokeActionOnUiThread(Action action)
        {
            try
            {
                // This only queues: the action runs later on the UI thread, after this method
                // returns. Any exception from getting the window or queueing is logged, and the
                // action then never runs.
                InstanceManager.DeviceInfoController.GetPublisherWindow().DispatcherQueue.TryEnqueue(() => action());
            }
            catch (Exception e)
            {
                Instrumentation.LogException(e, nameof(InvokeActionOnUiThread));
            }
        }
    }
}
