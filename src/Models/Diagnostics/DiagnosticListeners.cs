/*
 * Keeps a set of diagnostic log handlers and calls them for each event. Adds, removals and
 * snapshots all take m_syncObject. Handlers run outside the lock on a copy, so a handler may add
 * or remove listeners without deadlock.
 */
using ObleNex.Public;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ObleNex.Models.Diagnostics
{
    internal class DiagnosticListeners
    {
        /// <summary>
        /// Returns the same delegate so the caller can keep it for removal. Adding the same handler
        /// twice registers it twice.
        /// </summary>
        internal EventHandler<DiagnosticLogEvent> AddDiagnosticEventHandler(EventHandler<DiagnosticLogEvent> listener)
        {
            lock (m_syncObject)
            {
                m_eventListeners.Add(listener);
                return listener;
            }
        }

        internal void RemoveDiagnosticEventHandler(EventHandler<DiagnosticLogEvent> listener)
        {
            lock (m_syncObject)
            {
                // A ConcurrentBag cannot remove a chosen item, so the bag is rebuilt from a list.
                // List.Remove drops only the first matching entry.
                List<EventHandler<DiagnosticLogEvent>> listeners = m_eventListeners.ToList(); 
                listeners.Remove(listener);
                m_eventListeners = new ConcurrentBag<EventHandler<DiagnosticLogEvent>>(listeners);
            }
        }

        internal void RunEventHandlers(DiagnosticLogEvent e)
        {
            List<EventHandler<DiagnosticLogEvent>> eventListenersCopy;

            lock (m_syncObject)
            {
                eventListenersCopy = m_eventListeners.ToList();
            }

            foreach (var handler in eventListenersCopy)
            {
                // A throwing handler is ignored so the remaining handlers still run.
                try
                {
                    // The event's SenderType is passed as the sender argument.
                    handler(e.SenderType, e);
                }
                catch (Exception)
                {
                }
            }
        }

        private ConcurrentBag<EventHandler<DiagnosticLogEvent>> m_eventListeners = new ConcurrentBag<EventHandler<DiagnosticLogEvent>>();

        private object m_syncObject = new object();
    }
}
