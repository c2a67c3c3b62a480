using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;

namespace LorvaVik.Queues
{
    /// <summary>
    /// Runs jobs one at a time on a single background thread. After a job's action returns, the
    /// worker waits on jobDone before taking the next job.
    /// </summary>
    public class BlockingQueue   
    {   Thread thread;
        /// <summary>
        /// Static, so every queue instance and every job share one signal. Jobs call Set when their
        /// work has finished.
        /// </summary>
        public static ManualResetEvent jobDone = new ManualResetEvent(false);
        public static bool wasError = false; 
        BlockingCollection<aJob> _jobs =new BlockingCollection<aJob>();

        public BlockingQueue()
        {// Запускаем фоновую задачу

          // The worker starts in the constructor and is already marked as background here, so it
          // does not keep the process alive.
          thread = new Thread(OnStart);
          thread.IsBackground = true;
          thread.Start();

        }


        public void Enqueue(aJob job)
        {
            try
            {
                // TryAdd returns false or throws once adding has been completed or the collection
                // disposed. Either way the job is dropped silently.
                _jobs.TryAdd(job);
            }
            catch (Exception)
            { }
        }


        public void StartTread()
        {
            if(!thread.IsBackground)
            {
                thread.IsBackground = true;
                thread.Start();
            }

        }
        public void RemoveAll()
        {
            if (_jobs == null) return;
            if (_jobs.Count == 0) return;
            // Only the pending jobs are taken out; the worker keeps consuming the same collection,
            // so later jobs still run.
            while (_jobs.TryTake(out aJob job)) { }
        }

        public void OnStop()
        {
            _jobs.CompleteAdding();
            thread.Abort();

        }
       

        private void OnStart()
        {
            try
            {
                // блокируемся с помощью GetConsumingEnumerable
                foreach (aJob job in _jobs.GetConsumingEnumerable())
                {

                    // обрабатываем элемент на стороне потребления
                    // Cleared before each job, so the wait below lasts until this job signals.
                    jobDone.Reset();
                    job.ActionWrappers_.Invoke();
                    jobDone.WaitOne();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("+++++++++++++++" + ex.Message);
            }
        }

    }
}
