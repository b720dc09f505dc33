/*
 * Watches a playing creative and tears down its ad controller when no activity arrives in time. A
 * SmartTimer calls M_timer_Tick repeatedly, and each call to UpdateWithLatestEvent refreshes the
 * last-activity time. An event recognised as real video progress marks the creative healthy, so
 * the next tick stops monitoring. If more than four seconds pass without any event, the tick logs
 * an error, stops monitoring and runs TearDown on the UI thread. Pause suspends the timeout check
 * and Resume restarts the clock; the tick and UpdateWithLatestEvent share state under
 * m_syncObject.
 */
using ObleNex.Controllers;
using ObleNex.CrossCuttingConcerns;
using ObleNex.WinUI3.Models;
using System;

namespace ObleNex.Models.CreativeBundles
{
    /// <summary>
    /// We check to make sure the video is actually playing. 
    /// </summary>
    internal class CheckForCreativesThatCrashModel
    {
        private DisplayAdControllerBase m_displayAdControllerBase;

        private bool m_detectedVideoIsOk;
        
        /// <summary>
        /// Starts four seconds in the future, so the first timeout needs more than eight seconds
        /// without any event after construction: four seconds to reach this time, then four more
        /// beyond it.
        /// </summary>
        private DateTime m_lastCommandTime = DateTime.UtcNow.AddSeconds(MAX_SECONDS_TO_WAIT_BEFORE_HALT);
       
        private object m_syncObject = new object();

        private const int MAX_SECONDS_TO_WAIT_BEFORE_HALT = 4;

        /// <summary>
        /// Cleared only by StopMonitoring; once false, later ticks and events are ignored for good.
        /// </summary>
        private bool m_enabled = true; 

        private bool m_paused = false;

        internal SmartTimer m_smartTimer;

        public CheckForCreativesThatCrashModel(Controllers.DisplayAdControllerBase displayAdControllerBase) 
        {
            m_displayAdControllerBase = displayAdControllerBase;

            this.m_smartTimer = new SmartTimer(Constants.CHECK_FOR_BAD_CREATIVES_WAIT, this.M_timer_Tick);
        }

        /// <summary>
        /// Timer callback: returning true ends the timer and returning false keeps it running.
        /// Checks run in the order disabled, paused, healthy, timed out, so a paused monitor never
        /// times out.
        /// </summary>
        private bool M_timer_Tick()
        {
            try
            {
                lock (m_syncObject)
                {
                    if (m_enabled == false)
                    {
                        return false;
                    }

                    if (m_paused) 
                        return false; // restart timer

                    if (m_detectedVideoIsOk)
                    {
                        StopMonitoring(); // stop timer and teardown if needed. 
                        return true; // this stops timer. 
                    }

                    // Example: last event at 10.0 s and a tick at 14.5 s gives 4.5 > 4, so the
                    // creative is closed; a tick at exactly 14.0 s does not close it.
                    if ((DateTime.UtcNow - m_lastCommandTime).TotalSeconds > MAX_SECONDS_TO_WAIT_BEFORE_HALT)
                    {
                        Instrumentation.LogError($"AD IS BAD -- NO VIDEO OR TPAT EVENTS! Closing.", "M_timer_Tick");
                        
                        StopMonitoring();

                        // TearDown goes through the UI dispatcher rather than running on the
                        // timer's thread.
                        UiThreadDispatcherForWinUi3.InvokeActionOnUiThread(() =>
                        {
                            m_displayAdControllerBase.TearDown();
                        });

                        return true; 
                    }
                    return false; // don't stop timer. 
                }
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "M_timer_Tick");
                // Any failure ends the timer without tearing the controller down.
                return true; 
            }
        }

        private void StopMonitoring()
        {
            // The tick calls this while already holding m_syncObject; a C# lock is reentrant, so
            // this does not block.
            lock (m_syncObject)
            {                
                m_enabled = false;
                if (this.m_smartTimer != null)
                    this.m_smartTimer.TearDown();
            }
        }

        public void Resume()
        {
            // Not locked; the tick reads the flag under the lock, so a change is seen no later
            // than the next tick. The wait starts again, so time spent paused doesn't count.
            this.m_lastCommandTime = DateTime.UtcNow;
            this.m_paused = false;
        }

        internal void Pause()
        {
            this.m_paused = true;
        }

        public void UpdateWithLatestEvent(string latestEvent)
        {
            try
            {
                lock (m_syncObject)
                {
                    // Refreshed before every check, so even a blank event, or one after monitoring
                    // stopped, counts as activity and pushes back the timeout.
                    m_lastCommandTime = DateTime.UtcNow; 
                    if (m_enabled == false)
                    {
                        return; 
                    }
                    if (string.IsNullOrWhiteSpace(latestEvent))
                    {
                        return; 
                    }
                    
                        Instrumentation.LogMessage($"Checking for life {latestEvent}");
                    // A qualifying event only sets the flag; the next tick does the stopping.
                    if (this.IsATpatWeCareAbout(latestEvent))
                    {
                        m_detectedVideoIsOk = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Instrumentation.LogException(ex, "UpdateWithLatestEvent");
            }
        }

        private bool IsATpatWeCareAbout(string latestEvent)
        {            
            if (string.IsNullOrWhiteSpace(latestEvent))
                return false;

            latestEvent = latestEvent.ToLower();

            Instrumentation.LogMessage($"Do we care about {latestEvent}");

            const string videoLength = "mraid://actionwithvalue/?event=videolength";
            const string videoViewed = "mraid://actionwithvalue/?event=videoviewed";
            const string directEvent = "mraid://tpat/?";
            
            if (latestEvent.StartsWith( directEvent ) && latestEvent.Contains("checkpoint"))
            {
                return true;
            }

            if (latestEvent.StartsWith(videoLength))
            {
                return true;
            }

            if (latestEvent.StartsWith(videoViewed))
            {
                return true;
            }
            return false; 
        }
    }
}
