using System;
using System.Threading;

namespace ObleNex.WinUI3.Models
{
    /// <summary>
    /// Calls tick every period, on a pool thread, until tick returns true or TearDown is called.
    /// </summary>
    internal class SmartTimer
    {
        private Timer m_timer;
        private Func<bool> m_tick;

        public SmartTimer(TimeSpan period, Func<bool> tick)
        {
            m_tick = tick;
            m_timer = new Timer(Timer_Tick, null, period, period);
        }

        private void Timer_Tick(object state)
        {
            if (m_tick())
            {
                TearDown();
            }
        }

        internal void TearDown()
        {
            m_timer.Dispose();
        }
    }
}
