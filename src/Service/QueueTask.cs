using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// A queue worked off one item at a time in the background; ProcessQueue starts the worker
    /// unless one is already running.
    /// </summary>
    public abstract class QueueTask<T>
    {
        private readonly Queue<T> _jobs = new Queue<T>();
        private bool _running;

        public bool IsActiveJob
        {
            get
            {
                lock (_jobs)
                {
                    return _jobs.Count > 0;
                }
            }
        }

        public virtual void Enqueue(T item)
        {
            lock (_jobs)
            {
                _jobs.Enqueue(item);
            }
        }

        public void ProcessQueue()
        {
            lock (_jobs)
            {
                if (_running)
                {
                    return;
                }
                _running = true;
            }
            Task.Run(ProcessQueuedItems);
        }

        private async Task ProcessQueuedItems()
        {
            while (true)
            {
                T item;
                lock (_jobs)
                {
                    if (_jobs.Count == 0)
                    {
                        _running = false;
                        return;
                    }
                    item = _jobs.Dequeue();
                }
                try
                {
                    await Process(item);
                }
                catch (Exception ex)
                {
                    Console.WriteLine(GetType().Name + " failed: " + ex.Message);
                }
            }
        }

        protected abstract Task Process(T item);
    }
}
