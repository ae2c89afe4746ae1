/*
 * AddTask enqueues under a lock on the queue and pulses one waiting worker; each of the three
 * workers dequeues in order and runs the task outside the lock, so up to three downloads run at
 * once. Setting isStop ends a worker after its current task, or within about 100 ms when idle;
 * tasks still queued then are not carried to the next pool.
 */
using System.Collections.Generic;
using System.Threading;

namespace MyThread
{
    /// <summary>
    /// A few background threads that run queued downloads; isStop ends them, and the next use of
    /// instance starts a new pool.
    /// </summary>
    public class DownLoadThreadPool
    {
        private const int THREAD_COUNT = 3;
        private static DownLoadThreadPool m_instance;

        public volatile bool isStop;
        private Queue<ThreadStart> m_tasks = new Queue<ThreadStart>();

        public static DownLoadThreadPool instance
        {
            get
            {
                if (m_instance == null || m_instance.isStop)
                {
                    m_instance = new DownLoadThreadPool();
                }
                return m_instance;
            }
        }

        private DownLoadThreadPool()
        {
            for (int i = 0; i < THREAD_COUNT; i++)
            {
                Thread thread = new Thread(Work);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        public void AddTask(ThreadStart task)
        {
            lock (m_tasks)
            {
                m_tasks.Enqueue(task);
                Monitor.Pulse(m_tasks);
            }
        }

        private void Work()
        {
            while (!isStop)
            {
                ThreadStart task = null;
                lock (m_tasks)
                {
                    if (m_tasks.Count == 0)
                    {
                        // The timed wait lets an idle worker see isStop; a task added before the
                        // wait is not missed, since the count is checked under the same lock.
                        Monitor.Wait(m_tasks, 100);
                    }
                    // Checked again because the wait may time out, or another worker may take the
                    // task first.
                    if (m_tasks.Count > 0)
                    {
                        task = m_tasks.Dequeue();
                    }
                }
                if (task != null)
                {
                    task();
                }
            }
        }
    }
}
