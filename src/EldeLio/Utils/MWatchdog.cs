using System;
using System.ComponentModel;
using System.Threading;

namespace EldeLio.Utils
{
    /// <summary>
    /// Raises TimeoutDetected once if StillAlive is not called within the timeout. It polls in
    /// steps of one tenth of the timeout, so detection can lag by up to one step.
    /// </summary>
    public class MWatchdog
    {
       
        private int m_timeoutMSec;                      // if the watchdog receives no alive message and this timeout expires it will raise TimeoutDetected.
        private volatile int m_elapsedTimeMSec;         // the elapsed time of inactivy.
        private volatile bool m_isActive;               // is resetted when the watchdog disarms (like on exit).
        private volatile int m_runId;                   // the start that the running worker belongs to.

        public event EventHandler<EventArgs> TimeoutDetected = delegate { }; // subscribe to this to handle the Timeout-Event.



        public MWatchdog()
        {
            m_timeoutMSec = 1000;
        }

        public bool IsActive()
        {
            return m_isActive;
        }

        /// <summary>
        /// Start the watchdog with a certain timeout in msec (e.g. 3000)
        /// </summary>
        /// <param name="timeoutMsec"></param>
        public void StartWatchdog(int timeoutMsec)
        {
            // While running, a new timeout is ignored. Disarm first, or wait for a timeout, to
            // change it.
            if(!m_isActive)
            {
                m_timeoutMSec = timeoutMsec;
                StartWatching();
            }
        }

        /// <summary>
        /// Tell the watchdog that the PLC is available, resets the elapsed time.
        /// </summary>
        public void StillAlive()
        {
            m_elapsedTimeMSec = 0;
        }

        /// <summary>
        /// Stops the watchdog.
        /// </summary>
        public void Disarm()
        {
            m_isActive = false;
        }

        /// <summary>
        /// Called on Timeout, invokes the TimeoutDetected-Event which can be cauth by any subscriber.
        /// </summary>
        private void OnTimeout()
        {
            // Runs on the background worker thread. Subscribers must marshal to the UI thread
            // themselves.
            if (TimeoutDetected != null)
                TimeoutDetected(this, new EventArgs());
        }

        /// <summary>
        /// Does all the checking and timing related stuff.
        /// </summary>
        private void StartWatching()
        {
            m_elapsedTimeMSec = 0;
            m_isActive = true;
            int runId = ++m_runId;

            BackgroundWorker _bw = new BackgroundWorker();
            _bw.DoWork += (sender, e) =>
            {
                // Example: a 3000 ms timeout polls every 300 ms and fires after about 10 steps
                // without StillAlive.
                int sleep_time = m_timeoutMSec / 10;
                // A worker left from before a Disarm ends once a newer start has begun.
                while (m_isActive && runId == m_runId)
                {
                    if (m_elapsedTimeMSec >= m_timeoutMSec)
                    {
                        OnTimeout();
                        // Clearing the flag ends the loop, so one start produces at most one
                        // event.
                        m_isActive = false;        // we're done :-)
                    }
                    else
                    {
                        Thread.Sleep(sleep_time);
                        // Added in one step, so a StillAlive between read and write is not lost.
                        Interlocked.Add(ref m_elapsedTimeMSec, sleep_time);
                    }
                }
            };
            _bw.RunWorkerAsync();
        }
    }
}
