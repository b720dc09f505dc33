/*
 * Holds requests of one type in memory, keyed by string id, and hands out those ready to send.
 * Every operation locks the dictionary, so a scan in GetPendingRequests sees no concurrent change.
 */
using ObleNex.Models.ServerModels.Requests;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace ObleNex.Models.Database
{
    internal class DbTable<T> where T : RequestBase
    {
        /// <summary>
        /// TryAdd leaves an existing entry in place when the id is already present, whereas
        /// UpdateRequest replaces or inserts.
        /// </summary>
        internal void AddRequest(string id, T request)
        {
            lock (m_dict)
            {
                this.m_dict.TryAdd(id, request);
            }
        }

        internal void UpdateRequest(string id, T request)
        {
            lock (m_dict)
            {
                this.m_dict[id] = request;
            }
        }

        /// <summary>
        /// Returns a new list of requests still in state NEW whose When time has arrived; a request
        /// scheduled in the future stays put until a later call.
        /// </summary>
        internal List<T> GetPendingRequests()
        {
            lock (m_dict)
            {
                List<T> pendingRequests = new List<T>();

                foreach (var kvp in m_dict)
                {
                    if (kvp.Value.State == NetworkRequestState.NEW)
                    {
                        if (kvp.Value.When <= DateTime.UtcNow)
                        {
                            pendingRequests.Add(kvp.Value);
                        }
                    }
                }
                return pendingRequests;
            }
        }

        internal void RemoveRequest(RequestBase item)
        {
            lock (m_dict)
            {
                // Looks up by item.Id, so removing a clone removes the entry with the same id.
                m_dict.TryRemove(item.Id, out _);
            }
        }

        private ConcurrentDictionary<string, T> m_dict = new ConcurrentDictionary<string, T>();
    }
}
