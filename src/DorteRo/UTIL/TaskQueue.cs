/*
 * Runs queued callbacks one at a time, in the order they were added, on a single worker thread.
 * That thread is created by the first AddTask and then sleeps on an auto-reset event. One lock
 * guards the list; the worker pops under the lock but runs each callback outside it, so tasks can
 * be added while another runs. Stop aborts and joins the worker and empties the queue; a later
 * AddTask starts a fresh thread.
 */
using InfoTracker;
using System;
using System.Collections.Generic;
using System.Threading;

namespace DorteRo.UTIL
{
    class TaskQueue
    {
        object m_lock = new object();
        List<WaitCallback> m_queue = new List<WaitCallback>();
        AutoResetEvent m_newTaskEvent = new AutoResetEvent(false);
        Thread m_taskThread = null;
        bool m_bBackground = false;

        /// <summary>
        /// A foreground worker keeps the process alive until it ends; a background one does not.
        /// </summary>
        internal TaskQueue(bool bBackground = false)
        {
            m_bBackground = bBackground;
        }

        ~TaskQueue()
        {
            Stop();
        }
        
        void ThreadHandler(object obj)
        {
            while (true)
            {
                // One Set wakes the worker once, and the inner loop then drains everything queued,
                // so several AddTask calls made before it wakes are handled in a single pass.
                m_newTaskEvent.WaitOne(Timeout.Infinite);

                Thread.Sleep(0);

                while (true)
                {
                    WaitCallback task = PopTask();

                    if (task == null)
                        break;

                    // Each task receives the thread's start argument, which is null because Start
                    // is called with no argument.
                    task(obj);
                }

            }
        }

        internal void AddTask(WaitCallback task)
        {
            try
            {
                lock (m_lock)
                {
                    m_queue.Add(task);
                    m_newTaskEvent.Set();

                    // Creating the thread inside the lock means concurrent first calls start only
                    // one worker.
                    if (m_taskThread == null)
                    {
                        m_taskThread = new Thread(ThreadHandler);
                        m_taskThread.IsBackground = m_bBackground;
                        m_taskThread.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: {0}", ex);
            }
        }

        internal void Stop()
        {
            try
            {
                lock (m_lock)
                {
                    if (m_taskThread == null)
                        return;

                    m_taskThread.Abort();
                    m_newTaskEvent.Set();
                    m_taskThread.Join();
                    m_taskThread = null;
                    m_queue.Clear();
                }
            }
            catch (Exception ex)
            {
                CAVerDebug.Log("error: {0}", ex);
            }
        }

        internal void Clear()
        {
            lock (m_lock)
            {
                m_queue.Clear();
            }
        }

        /// <summary>
        /// Takes from the front to keep FIFO order, and returns null when the list is empty, which
        /// ends the worker's drain loop.
        /// </summary>
        WaitCallback PopTask()
        {
            WaitCallback task = null;

            lock (m_lock)
            {
                if (m_queue.Count > 0)
                {
                    task = m_queue[0];
                    m_queue.RemoveAt(0);
                }
            }

            return task;
        }

        public int GetQueueCount { get { return m_queue.Count; } }
    }
}
